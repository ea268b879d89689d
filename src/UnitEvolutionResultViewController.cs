/*
 * Runs the evolution result sequence as an overlay. Start reads the request and result stored on
 * MenuManager and instantiates every piece hidden: the background, one light effect and one light
 * animation per material uid, the change animation, the evolution effect, the pawn and the
 * unit-get cut-in. Play stores the caller's callback, lowers the music and launches the lights.
 * When the last light's effect timer fires, the base unit sprite fades out, the pawn plays 0.2 s
 * later and the change animation starts. The pawn's end shows the cut-in, and the cut-in's end
 * runs whenEnd, so Play relies on Start having built the arrays first.
 */
using UnityEngine;
using System.Collections;

public class UnitEvolutionResultViewController : MonoBehaviour, IAnimationReceiver, IOverlayView
{
	private const string TAG = "UnitEvolutionResultViewController";
	
	/// <summary>
	/// 背景のプレハブ.
	/// </summary>
	public GameObject bgPrefab;
	/// <summary>
	/// 背景のルートオブジェクト.
	/// </summary>
	public GameObject bgRoot;
	/// <summary>
	/// 背景のインスタンス.
	/// </summary>
	private GameObject bgObj;
	
	/// <summary>
	/// 光アニメーションのプレハブ.
	/// </summary>
	public GameObject evoLightAnimationPrefab;
	/// <summary>
	/// 光アニメーションのルートオブジェクト.
	/// </summary>
	public GameObject evoLightAnimationRoot;
	/// <summary>
	/// 光アニメーションのインスタンス.
	/// </summary>
	private GameObject[] evoLightAnimationObjs; 
	
	/// <summary>
	/// 光エフェクトのプレハブ.
	/// </summary>
	public GameObject evoLightEffectPrefab;
	/// <summary>
	/// 光エフェクトのルートオブジェクト.
	/// </summary>
	public GameObject evoLightEffectRoot; 
	/// <summary>
	/// 光エフェクトのインスタンス.
	/// </summary>
	private GameObject[] evoLightEffectObjs;
	/// <summary>
	/// 変化アニメーションのルートオブジェクト.
	/// </summary>
	public GameObject evoChangeAnimationRoot;
	/// <summary>
	/// 変化アニメーションのインスタンス.
	/// </summary>
	private GameObject evoChangeAnimationObj; 
	
	/// <summary>
	/// ポーンのルートオブジェクト.
	/// </summary>
	public GameObject pawnEvoRoot; 
	/// <summary>
	/// ポーンのインスタンス.
	/// </summary>
	private GameObject pawnEvoObj;

	/// <summary>
	/// エフェクトのプレハブ.
	/// </summary>
	public GameObject evoEffectPrefab;
	/// <summary>
	/// エフェクトのルートオブジェクト.
	/// </summary>
	public GameObject evoEffectRoot; 
	/// <summary>
	/// エフェクトのインスタンス.
	/// </summary>
	private GameObject evoEffectObj;

	
	/// <summary>
	/// 合成前のユニット.
	/// </summary>
	public GameObject unitObj;
	/// <summary>
	/// 合成前のユニットのスプライト.
	/// </summary>
	private tk2dSprite unitSprite;

	/// <summary>
	/// キャラ獲得演出のプレハブ.
	/// </summary>
	public GameObject unitGetCutInViewPrefab;
	/// <summary>
	/// キャラ獲得演出のルートオブジェクト.
	/// </summary>
	public GameObject unitGetCutInViewAnchor;
	/// <summary>
	/// キャラ獲得演出のインスタンス.
	/// </summary>
	private UnitGetCutinViewController unitGetCutInView;
	
	/// <summary>
	/// 進化SE.
	/// </summary>
	public AudioClip seMonsterEvol;
	/// <summary>
	/// Played 0.3 s after each light effect starts.
	/// </summary>
	public AudioClip seMonsterEvolPhoton;
	/// <summary>
	/// Played 0.2 s after the pawn is activated.
	/// </summary>
	public AudioClip seMonsterEvolStandby;
	
	/// <summary>
	/// 進化リクエスト.
	/// </summary>
	private EvolutionRequestParams request;
	/// <summary>
	/// 進化結果.
	/// </summary>
	private EvolutionResultModel result;
	
	/// <summary>
	/// Set by Play to call the caller's finish and then restore music volume; Back runs it once the
	/// cut-in ends.
	/// </summary>
	private System.Action whenEnd;
	
	/// <summary>
	/// 新しいユニットのユーザUID.
	/// </summary>
	private int targetUid;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Cached in Awake because Start (SetUnitDetail) and UnitFadeOut both use it, and Awake
		// runs before Start.
		unitSprite = unitObj.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () 
	{
		// リクエストを取り出す
		request = MenuManager.Instance.EvolutionRequest;
		
		// リザルトを取り出す
		result = MenuManager.Instance.EvolutionResult;
		
		// 素材の数を取得する
		int materialCount = request.materialUids.Length;

		// 背景のプレハブを生成する
		bgObj = Instantiate(bgPrefab) as GameObject;
		bgObj.transform.parent = bgRoot.transform;
		bgObj.transform.localPosition = Vector3.zero;
		// Moves the whole background hierarchy onto this overlay's layer so it is drawn with the
		// rest of the sequence.
		GameUtility.ChangeLayersRecursively(bgObj, gameObject.layer);

		// 光エフェクトのプレハブを素材数分生成する
		evoLightEffectObjs = new GameObject[materialCount];
		// One light per material uid; for example 3 material uids give 3 effects and 3 animations.
		// With zero uids the arrays are empty, no light reaches the last-index branch in
		// CreateLightEffect, and the fade, pawn and end callback are never started.
		for(int i = 0; i < materialCount; ++i)
		{
			evoLightEffectObjs[i] = Instantiate(evoLightEffectPrefab) as GameObject;
			evoLightEffectObjs[i].transform.parent = evoLightEffectRoot.transform;
			evoLightEffectObjs[i].transform.localPosition = Vector3.zero;
			evoLightEffectObjs[i].transform.localScale = Vector3.one;
			evoLightEffectObjs[i].layer = gameObject.layer;
			// Kept inactive until CreateLightEffect activates it.
			evoLightEffectObjs[i].SetActive(false);
		}
		
		// 光アニメーションのプレハブを素材数分生成する
		evoLightAnimationObjs = new GameObject[materialCount];
		for(int i = 0; i < materialCount; ++i)
		{
			evoLightAnimationObjs[i] = Instantiate(evoLightAnimationPrefab) as GameObject;
			evoLightAnimationObjs[i].transform.parent = evoLightAnimationRoot.transform;
			evoLightAnimationObjs[i].transform.localPosition = Vector3.zero;
			evoLightAnimationObjs[i].transform.localScale = Vector3.one;
			evoLightAnimationObjs[i].layer = gameObject.layer;
			evoLightAnimationObjs[i].SetActive(false);
		}
		
		// 変化アニメーションを生成する
		evoChangeAnimationObj = Instantiate(evoLightAnimationPrefab) as GameObject;
		evoChangeAnimationObj.name = "evoChange";
		evoChangeAnimationObj.transform.parent = evoChangeAnimationRoot.transform;
		// The -0.1 z offset places it slightly in front of its root.
		evoChangeAnimationObj.transform.localPosition = new Vector3(0, 0, -0.1f);
		evoChangeAnimationObj.transform.localScale = Vector3.one;
		evoChangeAnimationObj.layer = gameObject.layer;
		evoChangeAnimationObj.SetActive(false);

		// エフェクトのプレハブを生成する
		evoEffectObj = Instantiate(evoEffectPrefab) as GameObject;
		evoEffectObj.transform.parent = evoEffectRoot.transform;
		evoEffectObj.transform.localPosition = Vector3.zero;
		evoEffectObj.transform.localScale = Vector3.one;
		evoEffectObj.layer = gameObject.layer;
		evoEffectObj.SetActive(false);
		
		// ポーンを生成する
		pawnEvoObj = CreatePawn();
		
		// ベースユニットを設定する
		UnitModel bu = MenuManager.Instance.EvolutionBaseUnit;
		// The base unit's detail sprite is shown on unitObj before UnitFadeOut hides it.
		SetUnitDetail(bu.Id, bu.DetailFileName);
		
		// 演出要素の作成
		CreateNewUnitInfo();
	}
	
	/// <summary>
	/// Creates the pawn.
	/// </summary>
	private GameObject CreatePawn()	
	{
		UnitMasterModel unitModel = MasterManager.Instance.GetUnit(result.unit.mid);
		// The evolved unit's rarity rank, read from master data, selects the pawn MenuFactory
		// builds.
		GameObject pawnObj = MenuFactory.Instance.CreateEvoPawn(Vector3.zero, unitModel.RarityRank);
		pawnObj.transform.parent = pawnEvoRoot.transform;
		pawnObj.transform.localPosition = Vector3.zero;
		pawnObj.SetActive(false);
		
		return pawnObj;
	}
	
	/// <summary>
	/// Creates the new unit info.
	/// </summary>
	private void CreateNewUnitInfo()
	{
		GameObject newUnitInfoObj = Instantiate(unitGetCutInViewPrefab) as GameObject;
		newUnitInfoObj.transform.parent = unitGetCutInViewAnchor.transform;
		newUnitInfoObj.transform.localPosition = Vector3.zero;
		// Kept so ShowUnitGetCutInView can play it later; CreateNewUnitInfo must therefore run in
		// Start before the pawn finishes.
		unitGetCutInView = newUnitInfoObj.GetComponent<UnitGetCutinViewController>();
	}
	
	/// <summary>
	/// Shows the new unit info.
	/// </summary>
	private void ShowUnitGetCutInView(System.Action callback)
	{
		AddUnitModel unitModel = MenuManager.Instance.EvolutionResult.unit;
		// Reads the added unit from the result on MenuManager; callback runs when the cut-in
		// finishes.
		unitGetCutInView.Play(unitModel.muid, false, callback);
	}
	
	public void Play(System.Action finish)
	{		
		// A null finish is allowed; the music volume is restored either way.
		this.whenEnd = () => {
			
			if(finish != null)
			{
				finish();
			}
			
			SoundManager.Instance.SetMusicVolume(1.0f, 1.0f);
		};

		// ライトエフェクトを生成する
		this.CreateLightEffect();
		
		// Music is lowered to 0.3 for the sequence and set back to 1.0 in whenEnd.
		SoundManager.Instance.SetMusicVolume(0.3f, 1.0f);
	}
	
	/// <summary>
	/// グループ非表示完了のコールバック.
	/// </summary>
	public void Hided()
	{
	}
	
	/// <summary>
	/// Back this instance.
	/// </summary>
	private void Back()	
	{
		// whenEnd is null if Play was never called, so Back then does nothing.
		if(whenEnd != null)
		{
			whenEnd();
		}
	}
	
	/// <summary>
	/// Creates the light effect.
	/// </summary>
	private void CreateLightEffect()
	{
		for(int i = 0; i < evoLightEffectObjs.Length; ++i)
		{
			// A C# for loop shares one variable across iterations, so this copy gives each closure
			// its own index; without it every callback would see the final value.
			int index = i;
			GameObject effObj = evoLightEffectObjs[i];
			effObj.SetActive(true);

			LightMover lightMover = effObj.AddComponent<LightMover>();
			// The third argument grows by 0.35 per index (0, 0.35, 0.70 for three lights),
			// staggering the lights.
			lightMover.Setup(evoLightEffectRoot.transform.position, 600.0f, 0.35f * i, 0.6f);
			
			lightMover.StartProduction(
			() => {
				// エフェクトを再生する
				EffectController effController = effObj.GetComponent<EffectController>(); 
				effController.Play();
				
				AnimationEventHandler eventHandler = effObj.AddComponent<AnimationEventHandler>();
				eventHandler.EventTimer(0.3f, () => {
					SoundManager.Instance.PlayOneShot(seMonsterEvolPhoton);
				});
				
				eventHandler.EventTimer(1.0f, () => {
					// エフェクトが再生終了したらオブジェクトを破棄する
					Destroy(effObj);
					
					// Only the light with the last index starts the next stage, so that stage
					// starts once, not once per light.
					if(index == evoLightEffectObjs.Length - 1)
					{
						StartCoroutine(UnitFadeOut());
						// Invoke looks the method up by its name string, so renaming
						// PlayPawnEvoAnim silently stops the pawn from playing.
						Invoke("PlayPawnEvoAnim", 0.2f);
						PlayEvoChangeEffAnim();
					}
				});
			},
			() => {
				// 光アニメーションを再生する
				CreateEvoLightAnim(index);
			});
		}
	}
	
	/// <summary>
	/// Plays the evo change eff animation.
	/// </summary>
	private void PlayEvoChangeEffAnim ()
	{
		// アニメーションを再生する
		AnimationController animController = evoChangeAnimationObj.GetComponent<AnimationController>();
		// Attaching this as receiver routes the animation's event tags to ReceiveMessage.
		animController.AttachReceiver(this);
		animController.Play (
			"evolight_change", 
			() => {
				// アニメーションが再生終了したらオブジェクトを破棄する
				Destroy(evoChangeAnimationObj);
			});
	}

	/// <summary>
	/// Creates the ev light animation.
	/// </summary>
	private void CreateEvoLightAnim(int index)
	{
		// アニメーションを再生する
		GameObject animObj = evoLightAnimationObjs[index];
		AnimationController animController = animObj.GetComponent<AnimationController>();
		animController.AttachReceiver(this);
		
		string animName = "evolight_into";
		
		animController.Play (
			animName, 
			() => {
				
				// アニメーションが再生終了したらオブジェクトを破棄する
				Destroy(animObj);
			});
	}
	
	/// <summary>
	/// ポーンによる進化.
	/// </summary>
	private void PlayPawnEvoAnim ()
	{
		GameObject pawnObj = this.pawnEvoObj;
		
		// The pawn has been inactive since CreatePawn.
		pawnObj.SetActive (true);
		
		// 成功演出
		EvoPawnController controller = pawnObj.GetComponent<EvoPawnController>();
		// The first callback plays the evolution SE and effect; the second shows the cut-in, whose
		// end calls Back, then destroys the pawn.
		controller.PlayOpen(
		() => {
			// SEを再生する
			SoundManager.Instance.PlayOneShot(this.seMonsterEvol);
			
			PlayEvoEffect ();
		},
		() => {
			ShowUnitGetCutInView(() => {
				Back();
			});
			
			// オブジェクトを破棄する
			Destroy(pawnObj);
		}, true);
		
		AnimationEventHandler eventHandler = pawnObj.AddComponent<AnimationEventHandler>();
		eventHandler.EventTimer(0.2f, () => {

			SoundManager.Instance.PlayOneShot(seMonsterEvolStandby);
		});
	}

	/// <summary>
	/// Plays the evo effect.
	/// </summary>
	private void PlayEvoEffect ()
	{
		// Activated on the first call; later calls only replay the effect.
		if(evoEffectObj.activeSelf == false)
		{
			evoEffectObj.SetActive(true);
		}
		
		EffectController effController = evoEffectObj.GetComponent<EffectController>();
		effController.Play();			
	}

	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		// Forwards an animation event tag to the AnimationEventHandler on the same object; without
		// a handler the tag is ignored.
		AnimationEventHandler handler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		
		if(handler != null)
		{
			handler.Dispatch(tag);
		}
	}
	
	/// <summary>
	/// Fades out the unit.
	/// </summary>
	private IEnumerator UnitFadeOut()
	{
		float time = 0.0f;
		float fadeOutTime = 0.3f;
		
		Color col = unitSprite.color;
		
		while(time < fadeOutTime)
		{
			// Alpha falls linearly from 1 to 0 over 0.3 s; for example at time 0.15 it is (0.3 -
			// 0.15) / 0.3 = 0.5. RGB stays as read before the loop.
			unitSprite.color = new Color(col.r, col.g, col.b, (fadeOutTime - time)/ fadeOutTime);
			
			yield return null;
			
			time += Time.deltaTime;
		}
		
		// The loop exits before alpha reaches exactly zero, so it is set to zero here.
		unitSprite.color = new Color(col.r, col.g, col.b, 0.0f);
	}
	
	/// <summary>
	/// Sets the unit detail.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="fName">F name.</param>
	private void SetUnitDetail(int id, string fName)
	{
		tk2dSpriteCollectionData collectionData = UnitFactory.Instance.GetUnitDetailSprite(id);

		// If no sprite collection is found, the sprite is left unchanged.
		if(collectionData == null)
		{
			return;
		}

		this.unitSprite.SetSprite(collectionData, fName);
	}
}
