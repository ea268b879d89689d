/*
 * Plays background music loaded from sound asset bundles, and short sound effects on extra
 * AudioSources added to the same object. LoadAssetBundle unloads the cached bundles and downloads
 * each named bundle in its own coroutine. It counts completions down and fires a single callback
 * when all are done. PlayMusic then loads the clip with the same name from the cached bundle and
 * plays it on the main audio source. Update runs timed fade-outs that end in a stop or a pause,
 * and the SE mute flag gates every effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameParameter;
using UnityEngine;

/// <summary>
/// SoundManager
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string TAG = "SoundManager";

    /// <summary>
    /// フェードアウトタイプ
    /// </summary>
    private enum Fadeout {
        none,
        stop,
        pause,
    }

    /// <summary>
    /// フェードアウトの状態
    /// </summary>
    private Fadeout fadeout;
    /// <summary>
    /// フェードアウトにかかる時間
    /// </summary>
    private float fadeoutTime;
    /// <summary>
    /// タイマー
    /// </summary>
    private float timer;
    /// <summary>
    /// 音量保持用
    /// </summary>
    private float volume;

    /// <summary>
    /// 追加コンボリスナー
    /// </summary>
    readonly int plusListner = 0;

    /// <summary>
    /// 最大コンボリスナー
    /// </summary>
    readonly int maxListner = GameUtility.MaxComboUnit;

	public int Version = 0;

    /// <summary>
    /// AssetBundlesインスタンスを保持させるディクショナリ
    /// </summary>
    Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// SE用
    /// </summary>
    AudioSource seAudio;
    /// <summary>
    /// プレファレンスSE用
    /// </summary>
    AudioSource preferenceSeAudio;
    /// <summary>
    /// コンボSE用
    /// </summary>
    AudioSource[] comboAudio;

    public AudioClip comboSE;
    public AudioClip attackSE;

    /// <summary>
    /// 非同期ローディングコールバック
    /// </summary>
    private System.Action loadAssetBundleEnd;
    /// <summary>
    /// 非同期カウンティング
    /// </summary>
    private int countingSemaphore;

	/// <summary>
	/// SEのミュート状態
	/// </summary>
	bool isMuteSE = false;

    /// <summary>
    /// ボタン用SE
    /// 決定音
    /// </summary>
    public AudioClip okSE;
    /// <summary>
    /// ボタン用SE
    /// キャンセル音
    /// </summary>
    public AudioClip cancelSE;

    public AudioClip lvUpSE;

    /// <summary>
    /// カウントアップSE
    /// </summary>
    private bool isCountUpSEPlaying = false;
    public AudioClip countUpSE;

	/// <summary>
	/// BGMのミュート状態
	/// </summary>
	private bool isMuteSound = false;

	/// <summary>
	/// デフォルトの音量
	/// </summary>
	private float defaultVolume = 1.0f;

	/// <summary>
	/// 最後に再生したBGMの名前
	/// </summary>
	private string currentMusic;

	/// <summary>
	/// BGMの再生処理中（音の鳴る前）
	/// </summary>
	private bool isLoading = false;

	/// <summary>
	/// シングルトン用
	/// </summary>
	private static SoundManager instance = null;

	/// <summary>
	/// 音が鳴っているか
	/// </summary>
	public bool isPlaying{
		get{
			// Also true while a clip is still being loaded from its bundle, before the source
			// starts playing.
			return isLoading || audio.isPlaying;
		}
	}

	public string GetMusicName(int bgm)
	{
		// Index 0 returns null, which PlayMusic treats as a request to replay the last music; an
		// index past the array's end throws.
		string[] names = { null, 
			"BM_Battle_Master", 
			"BM_Boss_Master",
		};
		
		return names[bgm];
	}	


    /// <summary>
    /// プロパティ
    /// </summary>
    public static SoundManager Instance {
		get {
			// Uses the same lookup as SceneManager, so both components end up on one
			// ManagerCollection object.
			if (instance == null) {
				var obj = GameObject.Find ("/ManagerCollection");
				if (obj == null) {
					var prefab = Resources.Load ("ManagerCollection");
					if (prefab) {
						obj = Instantiate (prefab) as GameObject;
					}
					if (obj == null) {
						obj = new GameObject ("ManagerCollection");
					}
				}

				if (obj) {
					if (obj.GetComponent<SoundManager> ()) {
						instance = obj.GetComponent<SoundManager> ();
					} else {
						instance = obj.AddComponent<SoundManager> ();
					}
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/// <summary>
	/// Dispose
	/// </summary>
	public void Dispose()
	{
		// StopMusic acts only if music is playing, but the clip and the singleton reference are
		// cleared either way.
		StopMusic();

        this.audio.clip = null;

        instance = null;
	}

	/// <summary>
	/// 最初に
	/// </summary>
	void Start()
	{
		// The inspector's volume becomes the reference that PlayMusicExec restores and
		// SetMusicVolume scales.
		defaultVolume = audio.volume;

		if (this.seAudio == null)
		{
			this.seAudio = this.gameObject.AddComponent<AudioSource>();
		}

		if (this.preferenceSeAudio == null)
		{
			this.preferenceSeAudio = this.gameObject.AddComponent<AudioSource>();
		}

		// Combo source i gets pitch 2^(i/10): index 0 plays at 1.0, each step raises it about 7%,
		// and index 10 would be 2.0, one octave up.
		if (this.comboAudio == null)
		{
			this.comboAudio = new AudioSource[this.maxListner + this.plusListner];
			for(int i=0;i<this.maxListner;i++)
			{
				this.comboAudio[i] = this.gameObject.AddComponent<AudioSource>();
				this.comboAudio[i].pitch = Mathf.Pow(2f, (float)i / 10);
			}
			for(int i=0; i < this.plusListner; i++)
			{
				this.comboAudio[this.maxListner+i] = this.gameObject.AddComponent<AudioSource>();
				this.comboAudio[this.maxListner+i].pitch = Mathf.Pow(2f, (float)this.maxListner / 10);
			}
		}
	}

    /// <summary>
    /// 外部のメソッドからの呼び出しを待受け、コルーチン起動
    /// </summary>
    /// <param name="name"></param>
    public void LoadAssetBundle(string name, System.Action _whenEnd)
    {
        // Only one completion callback is kept; a new call replaces it and resets the counter.
        loadAssetBundleEnd = _whenEnd;

        // Previously loaded bundles are unloaded here, so music not in the new list can no longer
        // be played.
        ClearCache();

        countingSemaphore = 1;
        StartCoroutine("LoadAssetBundleExec", name);
    }

    /// <summary>
    /// 動的に複数AssetBundleを並行にロードする
    /// </summary>
    /// <param name="names"></param>
    public void LoadAssetBundle(List<string> names, System.Action _whenEnd)
    {
        loadAssetBundleEnd = _whenEnd;

        ClearCache();

        // An empty list sets the counter to 0 and starts no coroutine, so the callback is never
        // called.
        countingSemaphore = names.Count;
        foreach (string name in names)
        {
            StartCoroutine("LoadAssetBundleExec", name);
        }
    }

    /// <summary>
    /// カウンティングセマフォが０になるまで外部のメソッドで使用したAssetBundleのリソースを解放させない
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    IEnumerator LoadAssetBundleExec(string name)
    {
        // The platform suffix is _i on iPhone, _a on Android and _p elsewhere, followed by 0; for
        // name X on Android the URL ends in /Sound/X_a0 plus AssetBundleExt.
        string fileAttr = "_p";
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                fileAttr = "_i";
                break;
            case RuntimePlatform.Android:
                fileAttr = "_a";
                break;
        }
        fileAttr += "0"; // Sound においては途中アップデートせずとも修正があったものだけDLしている

        var url = GameUtility.LocalAssetBundlePath + "/Sound/" + name + fileAttr + GameUtility.AssetBundleExt;

        WWW www = new WWW(url);
        // Yielding the WWW object suspends the coroutine until the download completes or fails.
        yield return www;

        // Add throws on a duplicate name, which would also skip the finish step and leave the
        // callback waiting. A failed download is not cached, so its music is simply not played.
        if (www.assetBundle != null)
            assetBundles.Add(name, www.assetBundle);

        LoadAssetBundleFinish();
    }

    void LoadAssetBundleFinish()
    {
        // Each finished download decrements the counter, and the callback fires when it drops
        // below 1; with three names, the third finish calls it.
        if (--countingSemaphore < 1)
        {
            loadAssetBundleEnd();
        }
    }

    /// <summary>
    /// キャッシュのクリア
    /// </summary>
    void ClearCache()
    {
        foreach (AssetBundle a in assetBundles.Values)
        {
            // Unload(false) frees the bundle but keeps objects already loaded from it, such as a
            // clip currently playing.
            a.Unload(false);
        }
        assetBundles.Clear();
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        if (this.fadeout == Fadeout.none)
        {
            return;
        }

        // Worked example for the fade: halfway, sin(45°)≈0.707 gives SmoothStep weight ≈0.79, so
        // the volume is about 21% of its starting level.
        this.timer += Time.deltaTime;
        if (this.timer < this.fadeoutTime)
        {
            // サインカーブを描いて減衰する式を使用してなめらかなフェードアウトを実現
            float sin = Mathf.Sin(90.0f * this.timer / this.fadeoutTime * Mathf.Deg2Rad);
            float volume = Mathf.SmoothStep(this.volume, 0, sin);
            audio.volume = volume;
        }
        else
        {
            // Volume is left at its faded level; PlayMusicExec restores defaultVolume the next
            // time music plays.
            this.fadeoutTime = 0;
            if (this.fadeout == Fadeout.stop)
            {
                this.StopMusic();
            }
            else
            {
                this.PauseMusic();
            }
            this.fadeout = Fadeout.none;
        }
    }

	/// <summary>
	/// SEのミュート状態を切り替える
	/// </summary>
	/// <param name="on">If set to <c>true</c> on.</param>
	public void MuteSE(bool on)
	{
		this.isMuteSE = on;
	}

    /// <summary>
    /// SE用の再生
    /// </summary>
    /// <param name="clip"></param>
    public void PlayOneShot(AudioClip clip)
    {
		// Muting blocks new effects only; sounds already playing are not stopped.
		if (this.isMuteSE || clip == null)
		{
			return;
		}
		
        this.seAudio.PlayOneShot(clip);
    }

    public void PlayOneShot(AudioClip clip, float delayTime)
    {
        if (this.isMuteSE || clip == null)
        {
            return;
        }

        // Mute is checked at call time, not when the delay ends.
        StartCoroutine(AudioPlay(clip, delayTime));
    }

    IEnumerator AudioPlay(AudioClip clip, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        this.seAudio.PlayOneShot(clip);
    }

    /// <summary>
    /// プレファレンスSE用の再生
    /// 多重再生されません。
    /// </summary>
    /// <param name="clip"></param>
    public void PlayPreferenceShot(AudioClip clip)
    {
        // The preference source never restarts or overlaps; a call while it plays is dropped.
        if (this.preferenceSeAudio.isPlaying || this.isMuteSE || clip == null)
        {
            return;
        }

        this.preferenceSeAudio.clip = clip;
        this.preferenceSeAudio.Play();
    }

    /// <summary>
    /// ボタンの決定音
    /// </summary>
    public void PlayOK()
    {
        PlayOneShot(okSE);
    }

    /// <summary>
    /// ボタンのキャンセル音
    /// </summary>
    public void PlayCancel()
    {
        PlayOneShot(cancelSE);
    }

    /// <summary>
    /// LVアップ音
    /// </summary>
    public void PlayLvUp()
    {
        PlayOneShot(lvUpSE);
    }

    /// <summary>
    /// 色付きテキストのコンボ音(毎秒のピッチを全体の0.1倍で遷移させる)
    /// </summary>
    public void PlayCombo(int index)
    {
        if (this.isMuteSE)
        {
            return;
        }
        // The index is clamped to 0..maxListner-1, so any larger index plays on the
        // highest-pitched source. Different indices use separate sources and can overlap;
        // repeating an index restarts that source.
        if (index < 0)
        {
            index = 0;
        }
        if (index >= this.maxListner)
        {
            index = this.maxListner - 1;
        }
        comboAudio[index].clip = this.comboSE;
        comboAudio[index].Play();
    }


    /// <summary>
    /// index is not used; only the attack clip's mute check and one-shot playback apply.
    /// </summary>
    public void PlayAttack(int index)
    {
        if (this.isMuteSE)
        {
            return;
        }
        this.PlayOneShot(attackSE);
    }

    /// <summary>
    /// カウントアップサウンド
    /// </summary>
    public void PlayCountUp()
    {
        // Throttles the sound: after playing, further calls are dropped until OffCountUpSEFlag
        // runs 0.06 s later. The flag is set even when muting suppressed the sound.
        var flag = isCountUpSEPlaying;

        if (flag == true)
        {
            return;
        }

        PlayOneShot(countUpSE);
        
        isCountUpSEPlaying = true;
        
        Invoke("OffCountUpSEFlag", 0.06f);
    }
    private void OffCountUpSEFlag()
    {
        isCountUpSEPlaying = false;
    }

    /// <summary>
    /// BGMのミュート状態を切り替える
    /// </summary>
    public void MuteSound(bool on)
    {
		// Muting stops the music but keeps currentMusic; unmuting calls PlayMusic with it, which
		// reloads the clip and starts it from the beginning.
		this.isMuteSound = on;
		if (this.isMuteSound)
		{
			if (!audio.isPlaying)
			{
				return;
			}
			this.audio.Stop();
		}
		else
		{
			if (audio.isPlaying)
			{
				return;
			}
			this.PlayMusic(this.currentMusic);
		}
    }

    /// <summary>
    /// 曲の再生
    /// </summary>
    /// <param name="name"></param>
    public void PlayMusic(string name = null)
    {
        // A request made while a clip is loading is dropped, not queued.
        if (this.isLoading)
        {
            // ロード中はスルー
            return;
        }

		// The name is remembered even while muted, so unmuting plays it.
		if (!string.IsNullOrEmpty(name)) {
			this.currentMusic = name;
			if (this.isMuteSound) {
				return;
			}
			StartCoroutine ("PlayMusicExec", name);
		} else {
			// nameが未指定の場合は最後に再生した曲の再生
			if (string.IsNullOrEmpty (this.currentMusic)) {
				return;
			}
			if (this.isMuteSound) {
				return;
			}
			StartCoroutine ("PlayMusicExec", this.currentMusic);
		}
    }

    /// <summary>
    /// 音楽の再生処理
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    IEnumerator PlayMusicExec(string name)
    {
        // A name with no cached bundle ends the coroutine without touching isLoading.
        if (string.IsNullOrEmpty(name) || !assetBundles.ContainsKey(name))
        {
            yield break;
        }

        this.isLoading = true;

        var assetBundle = assetBundles[name];
        AssetBundleRequest r;
        // The clip inside each bundle is looked up under the bundle's own name.
        r = assetBundle.LoadAsync(name, typeof(AudioClip));

        while (!r.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        AudioClip clip = r.asset as AudioClip;

        // isLoading is cleared on this failure path too, otherwise every later PlayMusic call
        // would be ignored.
        if (clip == null)
        {
            this.isLoading = false;
            yield break;
        }

        // Resetting to defaultVolume undoes any earlier fade or SetMusicVolume scaling.
        audio.clip = clip;
        audio.volume = this.defaultVolume;
        audio.Play();

        this.isLoading = false;
    }

	/// <summary>
	/// 再生の一時ストップ
	/// </summary>
	public void PauseMusic()
	{
		// Stop keeps currentMusic, so a later PlayMusic() without a name replays the same music
		// from its start.
		if (this.audio == null || !this.audio.isPlaying)
		{
			return;
		}

		this.audio.Stop();
	}

	/// <summary>
	/// 徐々に再生の一時停止
	/// </summary>
	/// <param name="fadeoutTime"></param>
	public void PauseMusic(float fadeoutTime)
	{
		if (this.audio == null || !this.audio.isPlaying)
		{
			return;
		}

		// Update reads these fields; a fadeoutTime of 0 ends the fade on the next frame.
		this.fadeoutTime = fadeoutTime;
		this.volume = audio.volume;
		this.timer = 0.0f;
		this.fadeout = Fadeout.pause;
	}

    /// <summary>
    /// 再生の停止
    /// </summary>
    public void StopMusic()
    {
        if (this.audio == null || !this.audio.isPlaying)
        {
            return;
        }

        // Clearing currentMusic makes a later PlayMusic() without a name, or unmuting, play
        // nothing.
        this.currentMusic = null;
        this.audio.Stop();
        this.audio.clip = null;
    }

    /// <summary>
    /// 徐々に再生の停止
    /// </summary>
    /// <param name="fadeoutTime"></param>
    public void StopMusic(float fadeoutTime)
    {
        if (this.audio == null || !this.audio.isPlaying)
        {
            return;
        }

        // 最後の曲を破棄
        this.currentMusic = null;

        // Update fades from the saved volume and then calls StopMusic.
        this.fadeoutTime = fadeoutTime;
        this.volume = audio.volume;
        this.timer = 0.0f;
        this.fadeout = Fadeout.stop;
    }

	/// <summary>
	/// ボリュームを変更する
	/// 呼び出し毎にデフォルトの音量値より変更する
	/// </summary>
	/// <param name="volume"></param>
	public void SetMusicVolume(float volume)
	{
		// Volume is always relative to defaultVolume, not cumulative; default 0.8 with volume 0.5
		// gives 0.4.
		this.audio.volume = this.defaultVolume * volume;
	}

	/// <summary>
	/// ボリュームを変更する
	/// 呼び出し毎にデフォルトの音量値より変更する
	/// </summary>
	/// <param name="volume"></param>
	public void SetMusicVolume(float volume, float smoothStep)
	{
		// The ramp starts from the source's current volume, which may already differ from
		// defaultVolume.
		StartCoroutine(this.SmoothVolume(this.audio.volume, this.defaultVolume * volume, smoothStep));
	}

	private IEnumerator SmoothVolume(float startVolume, float endVolume, float time)
	{
		float volumeTimer = 0;
		// A time of 0 or less skips the loop and sets the end volume immediately; with time 1, the
		// midpoint weight is SmoothStep(0.5)=0.5.
		while (volumeTimer < time)
		{
			// Both ends are already scaled by defaultVolume.
			this.audio.volume = Mathf.SmoothStep(startVolume, endVolume, volumeTimer/time);
			volumeTimer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// The loop exits before its weight reaches 1, so this final assignment makes the end
		// volume exact.
		this.audio.volume = endVolume;
	}
}
