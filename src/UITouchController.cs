/*
 * Base for touchable UI components. It decides whether input may be handled, given open dialogs,
 * overlay playback and GameManager's lock layer. It also plays the configured button sound and
 * keeps an isLock flag subclasses use against repeated taps, and offers a wait measured in real
 * time instead of scaled game time.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// タッチ操作を検知するコンポーネントのスーパークラス
/// </summary>
public abstract class UITouchController : MonoBehaviour {

    /// <summary>
    /// <para>レイヤー</para>
    /// 初期状態はDefault
    ///「GameManager.LockLayer」よりも大きな値を具備したレイヤーで操作がされた場合ボタンクリック判定を行う
    /// </summary>
	public int layer;

	/// <summary>
	/// ボタンが押下中かどうかのフラグ
	/// </summary>
	protected bool buttonDown = false;

	public enum TypeSE {
		None,
		Ok,
		Cancel,
		Auto,
	}
	public TypeSE typeSe;

    /// <summary>
    /// <para>ボタンロック状態かどうかを表すプロパティ</para>
    /// デフォルトはfalse（ロック状態ではない）
    /// ボタン押した際の連続タップを防ぐ
    /// </summary>
    protected bool isLock = false;
	
	/// <summary>
	/// ボタン押下後の待機時間
	/// 他の処理と連動している場合は調整する
	/// アプリ起動直後のチュートリアル待機時にも使用する
	/// </summary>
	public float pressedWaitTime = 0.3f;

	/// <summary>
	/// 操作検知していいかどうかの判定を行う
	/// </summary>
	/// <returns><c>true</c>, if touch was oked, <c>false</c> otherwise.</returns>
	protected bool IsTouchOK(){
		// タッチ操作が可能かどうかで判定を行う
		bool touchOK = true;
		
		// Components on the Dialog layer skip both checks. Others are blocked by an open dialog,
		// and non-overlay ones are also blocked while an overlay plays.
		if(!IsDialog) {
			if(DialogManager.Instance.IsShowDialog) {
				touchOK = false;
			}
			if(!IsOverlay && OverlayManager.Instance.Playing) {
				touchOK = false;
			}
		}
		
		// The layer field, not the GameObject layer, must be strictly greater than LockLayer: with
		// LockLayer 2, a value of 2 is blocked and 3 passes.
		if(layer <= GameManager.Instance.LockLayer) {
			touchOK = false;
		}
		
		return touchOK;
	}
	
	// ダイアログかどうか
	public bool IsDialog {
		get {
			return LayerMask.NameToLayer("Dialog") == gameObject.layer;
		}
	}
	// オーバーレイかどうか
	public bool IsOverlay {
		get {
			return LayerMask.NameToLayer("Overlay") == gameObject.layer;
		}
	}
	
	protected void PlayTypeSE(){
		// Only Ok and Cancel produce a sound; None and Auto play nothing here.
		switch(typeSe){
			case TypeSE.Ok: SoundManager.Instance.PlayOK(); break;
			case TypeSE.Cancel: SoundManager.Instance.PlayCancel(); break;
		}
	}
	protected void PlayTypeSE(TypeSE type){
		switch(type){
			case TypeSE.Ok: SoundManager.Instance.PlayOK(); break;
			case TypeSE.Cancel: SoundManager.Instance.PlayCancel(); break;
		}
	}
	
	
	public void OnLock() {
		isLock = true;
	}
	public void OffLock() {
		isLock = false;
	}
	public void OnShortLock() {
		isLock = true;
		// Unlocks after a fixed 0.2 seconds.
		Invoke("OffLock", 0.2f);
	}
	public void OffLock(float delayTime) {
		Invoke("OffLock", delayTime);
	}
	
	/// <summary>
	/// 指定秒数後に処理を行うコンポーネント
	/// UnityEngine標準のPC用タイマーと同じ動きをする
	/// </summary>
	/// <returns>The for seconds.</returns>
	protected IEnumerator LocalWaitForSeconds(float seconds)
	{
		// Time.realtimeSinceStartup keeps the wait running when Time.timeScale is 0. It is checked
		// once per frame, so the wait ends on the first frame at or after the deadline.
		float t0 = Time.realtimeSinceStartup;

		float s = 0;
		while(s < seconds)
		{
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
		}
	}
	
	
	/// <summary>
	/// 指定したAudioClipを再生する（割り込みあり）
	/// </summary>
	/// <param name="source">Source.</param>
	protected void PlaySound(AudioClip source) {
		SoundManager.Instance.PlayOneShot(source);
	}
}
