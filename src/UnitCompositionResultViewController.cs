/*
 * Plays the animated result of a composition, stepping a copy of the unit from its previous stats
 * to the new ones held in the user data. Start reads the request and result from MenuManager and
 * builds every effect object hidden, and Play starts the timer in Update and the magic square. At
 * lightTime the light, success animation, background effect and end sound fire. The success
 * animation's callback chains the property panel cut-in, the experience gauge, level-ups, skill
 * level-ups, an optional name-change cut-in and finally the next button, whose handler calls the
 * callback given to Play. OnSkip cuts this chain short at the gauge or skill stage.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UnitCompositionResultViewController : MonoBehaviour, IAnimationReceiver, IOverlayView {
	private const string TAG = "UnitCompositionResultViewController";
	
	public GameObject[] strengthenLightPrefabs;
	public GameObject lightRoot;
	private GameObject lightObj;
	
	public GameObject[] magicSquarePrefabs;
	private GameObject magicSquareObj;
	public GameObject magicSquareRoot;
	
	public GameObject nameChangedEffPrefab;
	private GameObject nameChangedEffObj;
	public GameObject nameChangedEffRoot;
	
	public GameObject successPrefab;
	public GameObject successRoot;
	private GameObject successObj;
	private AnimationController success;
	
	public GameObject bgPrefab;
	public GameObject bgRoot;
	private GameObject bgObj;
	
	public GameObject unitObj;
	private tk2dSprite unitSprite;
	
	public GameObject unitPropertyObj;
	private UnitPropertyController unitProperty;
	
	public GameObject gaugeObj;
	private MenuGaugeController gauge;
	
	public GameObject unitAnimRoot;
	private GameObject unitAnim;
	
	public GameObject levelupAnimPrefab;
	public GameObject levelupAnimRoot;
	private GameObject levelupAnimObj;
	
	public GameObject skipButton;
	public GameObject nextButton;
	
	public GameObject nameChangedCutinObj;
	private CutinController nameChangedCutin;
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;
	public GameObject rarityStarObj;
	private RarityStarController rarityStar;
	
	public AudioClip seMonsterFusionStart;
	public AudioClip seMonsterFusionEnd;
	public AudioClip seFusionResultNormal;
	public AudioClip seFusionResultSuccess;
	public AudioClip seFusionResultBigsuccess;
	public AudioClip seLevelup;
	
	/// <summary>
	/// Seconds counted by Update after Play: at lightTime the result effects fire once, and at
	/// endTime counting stops.
	/// </summary>
	public float lightTime = 1.6f;
	public float endTime = 4f;

	private GameManager gameManager;
	private CompositeRequestParams request;
	private CompositeResultModel result;
	private UnitModel prevUnitModel;
	private UnitModel unitModel;
	private float counter = 0;
	private bool started = false;
	private bool finished = false;
	
	private bool lightStarted = false;
	
	private bool skip = false;
	
	/// <summary>
	/// Built when the gauge completes and run at most once, by whichever comes first of the end of
	/// SlvUpProduction or OnSkip; both null it after calling.
	/// </summary>
	private Action afterSkillLevelUp;
	private Action afterNameChanged;
	
	/// <summary>
	/// Callback passed to Play, called once from Back and then cleared.
	/// </summary>
	private Action whenEnd;
	
	void Awake () {
		unitSprite = unitObj.GetComponent<tk2dSprite>();
		unitProperty = unitPropertyObj.GetComponent<UnitPropertyController>();
		gauge = gaugeObj.GetComponent<MenuGaugeController>();
	}
	
	void Start () {		
		request = MenuManager.Instance.CompositeRequest;
		result = MenuManager.Instance.CompositeResult;
		unitModel = UserManager.Instance.User.GetUnit(request.baseUid);
		// prevUnitModel is changed step by step during the animation (Lv, Exp, SLv), while
		// unitModel keeps the final values it is compared against.
		prevUnitModel = UnitModel.Clone(MenuManager.Instance.CompositePrevUnitModel);
		
		SetUnitDetail(unitModel.Id,unitModel.DetailFileName);

		bgObj = Instantiate(bgPrefab) as GameObject;
		bgObj.transform.parent = bgRoot.transform;
		bgObj.transform.localPosition = Vector3.zero;
		GameUtility.ChangeLayersRecursively(bgObj, gameObject.layer);
		
		// result.bonus cast to int picks the light prefab; the same value indexes the three result
		// sounds in CreateSuccessAnim, so there it must be 0 to 2.
		lightObj = Instantiate(strengthenLightPrefabs[(int)result.bonus]) as GameObject;
		lightObj.transform.parent = lightRoot.transform;
		lightObj.transform.localPosition = new Vector3(0f, 0f, -20f);
		lightObj.transform.localScale = Vector3.one;
		GameUtility.ChangeLayersRecursively(lightObj, gameObject.layer);
		lightObj.SetActive(false);
		
		// The magic square matches the sub attribute whose experience rose between the before and
		// after values; with none, prefab 5 is used, otherwise the attribute's int value.
		GameUtility.Attr attr = GameUtility.GetIncreasedSubAttr(result.bAttrExp, result.aAttrExp);
		if (attr == GameUtility.Attr.None) {
			magicSquareObj = Instantiate(magicSquarePrefabs[5]) as GameObject;
		} else {
			magicSquareObj = Instantiate(magicSquarePrefabs[(int)attr]) as GameObject;
		}
		
		magicSquareObj.transform.parent = magicSquareRoot.transform;
		magicSquareObj.transform.localPosition = Vector3.zero;
		magicSquareObj.transform.localScale = Vector3.one;
		magicSquareObj.layer = gameObject.layer;
		magicSquareObj.SetActive(false);
		
		nameChangedEffObj = Instantiate(nameChangedEffPrefab) as GameObject;
		nameChangedEffObj.transform.parent = nameChangedEffRoot.transform;
		nameChangedEffObj.transform.localPosition = Vector3.zero;
		nameChangedEffObj.transform.localScale = Vector3.one;
		nameChangedEffObj.layer = gameObject.layer;
		nameChangedEffObj.SetActive(false);
		
		successObj = Instantiate(successPrefab) as GameObject;
		successObj.transform.parent = successRoot.transform;
		successObj.transform.localPosition = Vector3.zero;
		successObj.layer = gameObject.layer;
		success = successObj.GetComponent<AnimationController>();
		successObj.SetActive(false);
		
		levelupAnimObj = Instantiate(levelupAnimPrefab) as GameObject;
		levelupAnimObj.transform.parent = levelupAnimRoot.transform;
		levelupAnimObj.transform.localPosition = Vector3.zero;
		levelupAnimObj.transform.localScale = Vector3.one;
		levelupAnimObj.layer = gameObject.layer;
		levelupAnimObj.AddComponent<AnimationEventHandler>();
		levelupAnimObj.SetActive(false);
		
		// Panel and gauge start from the previous state so the animation can climb to the new one.
		unitProperty.Setup(prevUnitModel);
		unitPropertyObj.SetActive(false);
		
		gauge.SetValue(prevUnitModel.GetExpRemainderRatio());
		
		skipButton.SetActive(false);
		nextButton.SetActive(false);
		
		nameChangedCutin = nameChangedCutinObj.GetComponent<CutinController>();
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rarityStar = rarityStarObj.GetComponent<RarityStarController>();
		
		nameChangedCutinObj.SetActive(false);
	}
		
	/// <summary>
	/// Waits for Play, then advances one counter; the lightStarted flag makes the light step fire
	/// on a single frame, e.g. the first frame where counter reaches 1.6 with the default
	/// lightTime.
	/// </summary>
	void Update () {
		if (started == false) {
			return;
		}
		
		if (finished == true) {
			return;
		}
		
		if (lightStarted == false && lightTime <= counter) {
			lightStarted = true;
			CreateLightAnim();
			CreateSuccessAnim();
			OnBgAnim();
			SoundManager.Instance.PlayOneShot(seMonsterFusionEnd);
		}

		if (endTime <= counter) {
			finished = true;
		} else {
			counter += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Music is lowered to 0.3 here and restored to 1 in Back.
	/// </summary>
	public void Play (Action finish) {
		whenEnd = finish;
		started = true;
		SoundManager.Instance.PlayOneShot(seMonsterFusionStart);
		
		CreateMagicSquare();
		SoundManager.Instance.SetMusicVolume(0.3f, 1f);
	}
	
	public void Hided () {
	}
	
	private void Back () {
		if (whenEnd != null) {
			whenEnd();
			whenEnd = null;
		}
		
		SoundManager.Instance.SetMusicVolume(1f, 1f);
	}
	
	private void OnBgAnim () {
		// Only bonus values of 2 or more trigger the background effect.
		if ((int)result.bonus < 2) {
			return;
		}
		
		UnitGetCutinBackgroundController ctrl = bgObj.GetComponent<UnitGetCutinBackgroundController>();
		ctrl.OnEffect();
	}
	
	private void CreateLightAnim () {
		EffectController ctrl = lightObj.GetComponent<EffectController>();
		ctrl.Play();
	}
	
	private void CreateMagicSquare () {
		EffectController ctrl = magicSquareObj.GetComponent<EffectController>();
		ctrl.Play();
	}
	
	private void CreateLevelup () {		
		AnimationController ctrl = levelupAnimObj.GetComponent<AnimationController>();
		// The animation hides its object when done; SlvUpProduction polls levelupAnimObj.active to
		// wait for this.
		ctrl.Play("levelup", delegate() {
			levelupAnimObj.SetActive(false);
		});
	}
	
	private void CreateSkillLevelup (Action whenEnd) {		
		AnimationController ctrl = levelupAnimObj.GetComponent<AnimationController>();
		ctrl.Play("skilllevelup", delegate() {
			levelupAnimObj.SetActive(false);
			
			if (whenEnd != null) {
				whenEnd();
			}
		});
	}
	
	private void StartGaugeAnimation () {
		CutinController ctrl = skipButton.GetComponent<CutinController>();
		ctrl.StartCutin(new Vector3(200f, 0f, 0f), 0.2f, null);
		skip = false;
		
		// The gauge runs from the previous remainder ratio to the new one across result.upLv
		// level-ups. The first callback rebuilds Exp from the gauge value: if the current level
		// starts at 100 exp and needs 50 more, val 0.4 gives 100 + 20 = 120. The second raises Lv
		// once per level passed, and the last snaps to the final Lv and Exp.
		gauge.StartProgress(unitModel.GetExpRemainderRatio(), result.upLv, 1f, delegate(float val) {
			prevUnitModel.Exp = prevUnitModel.GetExpOfLv(prevUnitModel.Lv) + (int)(val * prevUnitModel.GetNecessaryExpOfLevel());
			unitProperty.UpdateParam(prevUnitModel);
			SoundManager.Instance.PlayCountUp();
		}, delegate() {
			++prevUnitModel.Lv;
			unitProperty.UpdateParam(prevUnitModel);
			CreateLevelup();
			SoundManager.Instance.PlayOneShot(seLevelup);
		}, delegate () {
			prevUnitModel.Lv = unitModel.Lv;
			prevUnitModel.Exp = unitModel.Exp;
			gauge.SetValue(prevUnitModel.GetExpRemainderRatio());
			unitProperty.UpdateParam(prevUnitModel);
			
			afterSkillLevelUp = delegate() {
				if (skip) { // スキップ時は名前とかも更新しておく
					unitProperty.UpdateParam(unitModel);
				}
				
				// When the name changed, the new name and rarity are shown in a cut-in, and its
				// effect and the skip button's exit run after the cut-in ends.
				if (GameUtility.HasSubAttrNameChanged(prevUnitModel, unitModel)) {
					nameChangedCutinObj.SetActive(true);
					nameLabel.Text = unitModel.AttributedName;
					rarityStar.SetRarity(unitModel.Rarity);
					nameChangedCutin.StartCutin(new Vector3(0f, 200f, 0f), 0.2f, delegate() {
						nameChangedEffObj.GetComponent<EffectController>().Play();
						CutoutSkipButton();
					});
				} else {
					CutoutSkipButton();
				}
			};
			// Cleared before the coroutine starts, so its skip checks react only to a skip pressed
			// from here on.
			skip = false;
			
			StartCoroutine(SlvUpProduction());
		});
	}
	
	private void CreateSuccessAnim () {
		// The name counts down as bonus rises: bonus 0 gives "success03", bonus 2 gives
		// "success01".
		string animName = string.Format("success0{0}", 3 - (int)result.bonus);

		success.PlayToDisable(animName, new AnimationController.AnimationHandler(delegate() {
			unitPropertyObj.SetActive(true);
			
			CreateUnitAnim();
			
			CutinController ctrl2 = unitPropertyObj.GetComponent<CutinController>();
			ctrl2.StartCutin(new Vector3(500f, 0f, 0f), 0.2f, delegate() {
				// Invoke finds the method by name, so renaming StartGaugeAnimation breaks this
				// half-second delayed start.
				Invoke("StartGaugeAnimation", 0.5f);
			});
		}));
		
		AudioClip[] ses = {seFusionResultNormal, seFusionResultSuccess, seFusionResultBigsuccess};
		SoundManager.Instance.PlayOneShot(ses[(int)result.bonus]);
	}
	
	/// <summary>
	/// Forwards animation event tags to an AnimationEventHandler on the animating object, such as
	/// the one added to levelupAnimObj in Start.
	/// </summary>
	public void ReceiveMessage (AnimationController ctrl, string tag) {
		AnimationEventHandler animEvent = ctrl.gameObject.GetComponent<AnimationEventHandler>();		
		if (animEvent != null) {
			animEvent.Dispatch(tag);
		}
	}
	
	private void CreateUnitAnim () {
		// Any earlier unit animation is destroyed first so only one exists under unitAnimRoot.
		if (unitAnim != null) {
			UnitFactory.Instance.DestroyUnitAnim(unitAnim);
		}
		
		unitAnim = UnitFactory.Instance.CreateUnitAnim(unitModel.Id, true, unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		AnimationController ctrl = unitAnim.GetComponent<AnimationController>();
		ctrl.SetAlpha(1f);
		// Any nonzero Dir flips the animation.
		ctrl.Flip = !(unitModel.Dir == 0);
	}
	
	/// <summary>
	/// Each pass waits while the level-up object is active, raises SLv by one and plays the skill
	/// level-up; cnt starts at result.upSlv and drops only in that animation's end callback. On
	/// skip it exits without calling afterSkillLevelUp, since OnSkip calls it.
	/// </summary>
	private IEnumerator SlvUpProduction () {
		int cnt = result.upSlv;
		while (true) {
			while (levelupAnimObj.active) {
				yield return null;
				if (skip) {
					yield break;
				}
			}
			
			if (cnt <= 0) {
				break;
			}
			
			++prevUnitModel.SLv;
			unitProperty.UpdateParam(prevUnitModel);
			
			CreateSkillLevelup(delegate() {
				--cnt;
			});
			SoundManager.Instance.PlayOneShot(seLevelup);
			
			yield return null;
			if (skip) {
				yield break;
			}
		}
		
		if (afterSkillLevelUp != null) {
			afterSkillLevelUp();
			afterSkillLevelUp = null;
		}
	}
	
	private void OnSkip () {
		// Ignored while the skip button is still sliding.
		if (skipButton.GetComponent<CutinController>().Moving) {
			return;
		}
		
		// Setting skip makes SlvUpProduction stop at its next check, and the pending
		// afterSkillLevelUp runs here instead, which also updates the panel with the final unit.
		skip = true;
		if (afterSkillLevelUp != null) {
			afterSkillLevelUp();
			afterSkillLevelUp = null;
		}
		gauge.Stop();
	}
	
	private void OnNext () {
		Back();
	}
	
	private void SetUnitDetail(int id,string fName) {
		tk2dSpriteCollectionData collection = UnitFactory.Instance.GetUnitDetailSprite(id);
		// Without a sprite collection for the id, the sprite is left as it was.
		if(null == collection) {
			return;
		}
		
		unitSprite.SetSprite(collection, fName);
	}
	
	private void CutoutSkipButton () {
		CutinController ctrl = skipButton.GetComponent<CutinController>();
		// The skip button hides only when its slide-out ends, but the next button appears at once;
		// OnNext then calls Back.
		ctrl.StartCutout(new Vector3(400f, 0f, 0f), 0.4f, delegate() {
			skipButton.SetActive(false);
		});
		nextButton.SetActive(true);
	}
}
