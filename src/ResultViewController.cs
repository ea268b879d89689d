/*
 * Shows the end-of-battle result screen. The view slides down from one screen height above, then
 * counts up coins, versus tickets and slates in turn, and then fills the experience bar through
 * each level gained. After that it shows a rank-up bonus dialog and a first-clear animation,
 * reveals each gained unit, and finally enables the home button. The stages hand off through
 * Invoke-by-name and callbacks, and animState picks which per-frame handler Update runs. isStop
 * pauses the counting handlers while a rank-up animation or dialog is up. Build and Show must be
 * called on a component whose Awake has already cached its parts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ResultViewController : MonoBehaviour, IGameOverlayView {
	/// <summary>
	/// The member order is load-bearing: Update, ArrowAnimation and ReceiveMessageFromUFrame each
	/// index a six-entry array by (int)animState. Adding or reordering members must be mirrored in
	/// all three arrays. None and Unit map to null entries, so nothing runs for them.
	/// </summary>
	private enum AnimState : int {
		None,
		Coin,
		Vs,
		Slate,
		Exp,
		Unit
	}

	private readonly string TAG = "ResultViewController";
	/// <summary>
	/// Seconds the bar takes to fill one whole level; StartCoinAnimation also uses it as the coin
	/// count duration.
	/// </summary>
	private readonly float normExpTime = 1.0f;
	private readonly float rankTextAnimationTime = 0.3f;

	private delegate void AnimationHandler (float deltaTime);

	public GameObject dungeonName;
	public GameObject floorName;

	public GameObject coinNum;
	private tk2dTextMesh coinNumText;

	public GameObject coinTotal;
	private tk2dTextMesh coinTotalText;

	public GameObject coinArrow;
	private tk2dCustomSprite coinArrowSprite;

	public GameObject vsNum;
	private tk2dTextMesh vsNumText;

	public GameObject vsTotal;
	private tk2dTextMesh vsTotalText;

	public GameObject vsArrow;
	private tk2dCustomSprite vsArrowSprite;

	public GameObject slateNum;
	private tk2dTextMesh slateNumText;

	public GameObject slateTotal;
	private tk2dTextMesh slateTotalText;

	public GameObject slateArrow;
	private tk2dCustomSprite slateArrowSprite;

	public GameObject unitGetCutInViewPrefab;
	public GameObject unitGetCutInViewAnchor;
	private UnitGetCutinViewController unitGetCutInView;

	public GameObject getUnitEffectPrefab;
	private EffectController getUnitEffect;
	public GameObject getUnitEffectAnchor;

	public GameObject rankObj;
	private UIShadowTextController rankText;
	private int rank;
	/// <summary>
	/// Assigning the value already held does not refresh the text, so the label only changes on a
	/// real change.
	/// </summary>
	private int Rank {
		get {
			return rank;
		}
		set {
			if (rank == value) {
				return;
			}
			rank = value;
			rankText.Text = rank.ToString ();
		}
	}

	public GameObject expNumObj;
	private tk2dTextMesh expNumText;
	private int expNum;
	/// <summary>
	/// Negative values are clamped to 0 and the clamped value is what is stored, so SetExpAnimation
	/// reading ExpNum as its start sees 0, never a negative.
	/// </summary>
	private int ExpNum {
		get {
			return expNum;
		}
		set {
			if (expNum == value) {
				return;
			}
			expNum = value;
			if (expNum < 0) {
				expNum = 0;
			}
			expNumText.text = expNum.ToString ();
			expNumText.Commit ();
		}
	}

	public GameObject expTotalObj;
	private tk2dTextMesh expTotalText;
	private int expTotal;
	/// <summary>
	/// Same clamp as ExpNum: the stored and displayed total never go below 0.
	/// </summary>
	private int ExpTotal {
		get {
			return expTotal;
		}
		set {
			if (expTotal == value) {
				return;
			}
			expTotal = value;
			if (expTotal < 0) {
				expTotal = 0;
			}
			expTotalText.text = expTotal.ToString ();
			expTotalText.Commit ();
		}
	}

	public GameObject expArrow;
	private tk2dCustomSprite expArrowSprite;

	public GameObject progressBar;
	private tk2dSlicedSprite expProgressBar;
	private Vector2 expProgressDim;
	private float expProgRate;
	/// <summary>
	/// Scales only the bar's width from the full size captured in Awake; rate 0.5 on a 200x20 bar
	/// gives 100x20. No clamp or equality check, so every assignment rewrites the dimensions.
	/// </summary>
	private float ExpProgRate {
		get {
			return expProgRate;
		}
		set {
			expProgRate = value;
			expProgressBar.dimensions = new Vector3 (expProgRate * expProgressDim.x, expProgressDim.y);
		}
	}

	public GameObject rankUpRoot;
	public GameObject rankUpPrefab;
	private AnimationController rankUpAnim;


	public GameObject firstClearPrefab;
	private AnimationController firstClearAnim;
	public AudioClip firstClearSE;
	private bool isFirstClear;

	private bool isShowAnimation = false;
	public float showAnimationTime = 0.3f;
	private float showAnimationTimer = 0.0f;
	private float showAnimationLength = 0;

	public GameObject unitPrefab;
	public GameObject[] unitRoots;
	/// <summary>
	/// Holds the ResultUnitController of each gained unit in result.units order; unitShowCnt is the
	/// shared cursor, reset before the show pass and again before the open pass.
	/// </summary>
	private ArrayList unitArray = new ArrayList();
	private int unitShowCnt = 0;

	public GameObject HomeBtn;
	private tk2dUIButton homeBtn;

	ResultModel result;
	private IGameMain helper;

	private AnimState animState = AnimState.None;

	private long startCoin;
	private long endCoin;
	private int gainCoin;

	private int startVs;
	private int showedVs;
	private int endVs;
	private int gainVs;

	private int startSlate;
	private int showedSlate;
	private int endSlate;
	private int gainSlate;

	/// <summary>
	/// Level-ups already animated; it picks the current level's bounds as upExp[lvUpCnt] and
	/// upExp[lvUpCnt + 1].
	/// </summary>
	private int lvUpCnt = 0;

	private float expAnimationTime;
	private float expAnimationTimer = 0;

	private string getSearchDeck = null;

	private float rankTextAnimationTimer = 0.0f;
	private bool isRankTextAnimation = false;
	private Vector3 rankTextDefaultScale = Vector3.one;

	private float startExpRate;
	private float endExpRate;

	private int startExp;
	private int endExp;

	private int startTotalExp;
	private int endTotalExp;

	private float animationTime = 0;
	private float animationTimer = 0;
	private float arrowAnimationTimer = 0;
	/// <summary>
	/// While true, Update skips the arrow and counting handlers; the slide, the rank text pulse and
	/// the unit-open check still run.
	/// </summary>
	private bool isStop = false;
	/// <summary>
	/// Set by a unit's open callback and acted on by Update only once no cut-in is showing, so
	/// cut-ins and openings never overlap.
	/// </summary>
	private bool nextOpen;
	private bool isCutInOpend = false;
	private bool isEndExpAnimation;
	private bool onOpenUnit;
	/// <summary>
	/// One-shot request from CancelExp, consumed by the next ExpAnimation frame.
	/// </summary>
	private bool cancelExp;
	#region Initlaize

	/// <summary>
	/// Stores the helper that GoToHome uses to leave the screen.
	/// </summary>
	public void Build (IGameMain helper) {
		this.helper = helper;
	}

	private void OnDestroy () {
		helper = null;
	}

	/// <summary>
	/// Caches components and captures the bar's full dimensions and the rank text's scale before
	/// any animation changes them. It hides the arrows so ArrowAnimation can activate each one when
	/// its stage begins.
	/// </summary>
	private void Awake () {
		coinNumText = coinNum.GetComponent<tk2dTextMesh> ();
		coinTotalText = coinTotal.GetComponent<tk2dTextMesh> ();
		coinArrowSprite = coinArrow.GetComponent<tk2dCustomSprite> ();
		coinArrow.SetActive (false);
		vsNumText = vsNum.GetComponent<tk2dTextMesh> ();
		vsTotalText = vsTotal.GetComponent<tk2dTextMesh> ();
		vsArrowSprite = vsArrow.GetComponent<tk2dCustomSprite> ();
		vsArrow.SetActive (false);
		slateNumText = slateNum.GetComponent<tk2dTextMesh> ();
		slateTotalText = slateTotal.GetComponent<tk2dTextMesh> ();
		slateArrowSprite = slateArrow.GetComponent<tk2dCustomSprite> ();
		slateArrow.SetActive (false);
		rankText = rankObj.GetComponent<UIShadowTextController> ();
		rankTextDefaultScale = rankText.Scale;
		expNumText = expNumObj.GetComponent<tk2dTextMesh> ();
		expTotalText = expTotalObj.GetComponent<tk2dTextMesh> ();
		expArrowSprite = expArrow.GetComponent<tk2dCustomSprite> ();
		expProgressBar = progressBar.GetComponent<tk2dSlicedSprite> ();
		expArrow.SetActive (false);
		homeBtn = HomeBtn.GetComponent<tk2dUIButton> ();
		expProgressDim = expProgressBar.dimensions;
	}

	private void Start () {
		tk2dTextMesh dungeonNameText = dungeonName.GetComponent<tk2dTextMesh> ();
		dungeonNameText.text = GamePlayManager.Instance.DungeonModel.name;
		dungeonNameText.Commit ();
		tk2dTextMesh floorNameText = floorName.GetComponent<tk2dTextMesh> ();
		floorNameText.text = "- " + GamePlayManager.Instance.FloorModel.name + " -";
		floorNameText.Commit ();

		// Parks the view one screen height up, the same offset ShowAnimation slides from; the home
		// button stays disabled until OpenUnit runs out of units.
		gameObject.transform.localPosition = new Vector3 (0, GameManager.Instance.GetScreen ().y, 0);
		homeBtn.Disable = true;

		SoundManager.Instance.PlayMusic ("jingle_battle_result");
	}

	#endregion

	#region Update

	private void Update () {
		float deltaTime = Time.deltaTime;
		ShowAnimation (deltaTime);
		RankTextAnimation (deltaTime);
		// Placed before the isStop check so unit opening proceeds even while counting is paused.
		if(!isCutInOpend && nextOpen){
			nextOpen = false;
			OpenUnit();
		}
		if (isStop) {
			return;
		}
		ArrowAnimation (deltaTime);
		// Entries follow AnimState order: None and Unit get no handler.
		AnimationHandler[] handlers = new AnimationHandler[] { null, CoinAnimation, VsAnimation, SlateAnimation, ExpAnimation, null };
		AnimationHandler handler = handlers [(int)animState];
		if (handler != null) {
			handler (deltaTime);
		}
	}

	private void ArrowAnimation (float deltaTime) {
		tk2dCustomSprite[] arrowSpriteArray = new tk2dCustomSprite[] { null, coinArrowSprite, vsArrowSprite, slateArrowSprite, expArrowSprite, null };
		tk2dCustomSprite arroSprite = arrowSpriteArray [(int)animState];
		if (arroSprite == null) {
			return;
		}

		if (!arroSprite.gameObject.activeSelf) {
			arroSprite.gameObject.SetActive (true);
		}

		float animShiftSec = 2.0f;
		// Cosine with 2 cycles per second keeps alpha between 0.6 and 1.0; at 0 s it is 1.0 and at
		// 0.25 s it is 0.6.
		float alpha = Mathf.Cos (arrowAnimationTimer * Mathf.PI * 2 * animShiftSec) * 0.2f + 0.8f;
		arroSprite.color = new Color (1, 1, 1, alpha);
		arrowAnimationTimer += deltaTime;
	}

	private void ShowAnimation (float deltaTime) {
		if (!isShowAnimation) {
			return;
		}
		showAnimationTimer += deltaTime;

		if (showAnimationTimer < showAnimationTime) {
			// An ease-out curve from 0 to 1 over showAnimationTime. With 0.3 s, at 0.15 s the rate
			// is about 0.707, leaving the view at about 29% of the screen height.
			float rate = Mathf.Sin (90 * showAnimationTimer / showAnimationTime * Mathf.PI / 180);
			float value = Mathf.Lerp (showAnimationLength, 0, rate);
			gameObject.transform.localPosition = new Vector3 (0, value, 0);
		} else {
			gameObject.transform.localPosition = Vector3.zero;
			showAnimationTimer = 0;
			isShowAnimation = false;
			// Counting starts 0.3 s after the view settles; Invoke finds the method by its name
			// string, so renaming it silently breaks the chain.
			Invoke ("StartCoinAnimation", 0.3f);
		}
	}

	private void CoinAnimation (float deltaTime) {
		animationTimer += deltaTime;
		bool endAnimation = false;
		long showedCoin = 0;
		long showCoin = 0;
		if (animationTimer < animationTime) {
			float rate = animationTimer / animationTime;
			// Linear, truncated count. With gainCoin 250 over 1.0 s at 0.4 s, gain is 100, so the
			// total shows startCoin + 100 and the remaining 150. The last frame writes endCoin
			// exactly.
			int gain = (int)(gainCoin * rate);
			showedCoin = startCoin + gain;
			showCoin = gainCoin - gain;
			if (showCoin < 0) {
				showCoin = 0;
			}
		} else {
			showedCoin = endCoin;
			showCoin = 0;
			endAnimation = true;
		}
		coinNumText.text = showCoin.ToString ();
		coinNumText.Commit ();
		coinTotalText.text = showedCoin.ToString ();
		coinTotalText.Commit ();
		SoundManager.Instance.PlayCountUp ();
		if (endAnimation) {
			StopCoinAnimation ();
			Invoke ("StartVsAnimation", 0.2f);
		}
	}

	private void StartCoinAnimation () {
		animState = AnimState.Coin;
		animationTimer = 0;
		arrowAnimationTimer = 0;
		animationTime = normExpTime;
	}

	private void StopCoinAnimation () {
		coinArrow.SetActive (false);
		animState = AnimState.None;
	}

	private void VsAnimation (float deltaTime) {
		animationTimer += deltaTime;

		bool endAnimation = false;

		// Steps one ticket per 0.2 s instead of by time fraction, so the duration grows with
		// gainVs. If gainVs is 0, showedVs already equals endVs and the stage ends on its first
		// frame.
		if (animationTimer > animationTime) {
			showedVs += 1;
			animationTimer = 0;
			SoundManager.Instance.PlayCountUp ();
		}

		if (showedVs >= endVs) {
			endAnimation = true;
		}

		int showVs = gainVs - (showedVs - startVs);
		if (showVs < 0 || endAnimation) {
			showVs = 0;
		}

		vsNumText.text = showVs.ToString ();
		vsNumText.Commit ();
		vsTotalText.text = showedVs.ToString ();
		vsTotalText.Commit ();

		if (endAnimation) {
			StopVsAnimation ();
			Invoke ("StartSlateAnimation", 0.2f);
		}
	}

	private void StartVsAnimation () {
		animState = AnimState.Vs;
		arrowAnimationTimer = 0;
		animationTimer = 0;
		animationTime = 0.2f;
	}

	private void StopVsAnimation () {
		vsArrow.SetActive (false);
		animState = AnimState.None;
	}

	private void SlateAnimation (float deltaTime) {
		animationTimer += deltaTime;

		bool endAnimation = false;

		// Same stepping as VsAnimation, one slate per 0.1 s.
		if (animationTimer > animationTime) {
			showedSlate += 1;
			animationTimer = 0;
			SoundManager.Instance.PlayCountUp ();
		}

		if (showedSlate >= endSlate) {
			endAnimation = true;
		}

		int showSlate = gainSlate - (showedSlate - startSlate);
		if (showSlate < 0 || endAnimation) {
			showSlate = 0;
		}

		slateNumText.text = showSlate.ToString ();
		slateNumText.Commit ();
		slateTotalText.text = showedSlate.ToString ();
		slateTotalText.Commit ();

		if (endAnimation) {
			StopSlateAnimation ();
			Invoke ("StartExpAnimation", 0.2f);
		}
	}

	private void StartSlateAnimation () {
		animState = AnimState.Slate;
		arrowAnimationTimer = 0;
		animationTimer = 0;
		animationTime = 0.1f;
	}

	private void StopSlateAnimation () {
		slateArrow.SetActive (false);
		animState = AnimState.None;
	}

	private void ExpAnimation (float deltaTime) {
		// After the last level segment, waits for any rank-up animation to stop. It then shows the
		// bonus dialog, or starts the unit reveal 0.2 s later on a first clear and 0.8 s
		// otherwise.
		if (isEndExpAnimation) {
			if (rankUpAnim == null || !rankUpAnim.Playing) {
				StopExpAnimation ();
				isEndExpAnimation = false;
				if (result.bonuses != null) {
					ShowRankUpDialog ();
				} else {
					float showInterval = isFirstClear ? 0.2f : 0.8f;
					Invoke ("StartShowUnit", showInterval);
				}
			}
			return;
		}

		if (cancelExp) {
			// Pushing the timer past the end sends this frame into the completion branch. Only the
			// current level segment is skipped: a further level-up resets the timer in
			// SetExpAnimation and runs normally.
			expAnimationTimer = 9999.0f;
			cancelExp = false;
		}

		expAnimationTimer += deltaTime;

		if (expAnimationTimer < expAnimationTime) {
			float rate = expAnimationTimer / expAnimationTime;
			ExpNum = (int)Mathf.SmoothStep (startExp, endExp, rate);
			ExpTotal = (int)Mathf.SmoothStep (startTotalExp, endTotalExp, rate);
			ExpProgRate = Mathf.SmoothStep (startExpRate, endExpRate, rate);
			SoundManager.Instance.PlayCountUp ();
		} else {
			ExpNum = endExp;
			ExpTotal = endTotalExp;
			ExpProgRate = endExpRate;

			// Another level was gained: the next segment starts from the level's threshold
			// upExp[lvUpCnt], and StartRankUp pauses counting until its animation calls back.
			if (result.gainLv > lvUpCnt) {
				lvUpCnt++;
				SetExpAnimation (result.upExp [lvUpCnt]);
				StartRankUp ();
			} else {
				isEndExpAnimation = true;
			}
		}
	}

	/// <summary>
	/// Plays the in animation with RankUpAnimCallBack as its callback, which clears isStop, and
	/// queues the out animation. rankUpAnim exists here because Initialize creates it whenever
	/// gainLv &gt; 0, the only case that reaches this. Rank++ updates the label and starts the
	/// scale pulse.
	/// </summary>
	private void StartRankUp () {
		rankUpAnim.PlayToDisable ("rankup_in", RankUpAnimCallBack);
		rankUpAnim.PushAnim ("rankup_out");
		SoundManager.Instance.PlayLvUp ();

		Rank++;
		isStop = true;
		rankTextAnimationTimer = 0;
		isRankTextAnimation = true;
	}

	private void RankUpAnimCallBack () {
		isStop = false;
	}

	/// <summary>
	/// Sums bonus counts per type, ignoring other types, and adds a message line only for positive
	/// totals and for a set search deck. The dialog's button resumes updates and starts the unit
	/// reveal.
	/// </summary>
	private void ShowRankUpDialog () {
		isStop = true;
		int staminaBonus = 0;
		int costBonus = 0;
		foreach(ResultBonus bonus in result.bonuses){
			switch(bonus.bonusId){
				case RankUpBonusType.Stamina:
					staminaBonus += bonus.cnt;
					break;
				case RankUpBonusType.Cost:
					costBonus += bonus.cnt;
					break;
			}
		}
		string message = string.Empty;
		if(staminaBonus > 0){
			message += string.Format(StringUtility.RESULT_RANK_UP_STAMINA_MESSAGE, staminaBonus);
		}
		if(costBonus > 0){
			message += string.Format(StringUtility.RESULT_RANK_UP_COST_MESSAGE, costBonus);
		}
		if(!string.IsNullOrEmpty(getSearchDeck)){
			message += string.Format(StringUtility.RESULT_RANK_UP_SEARCH_DECK_MESSAGE, getSearchDeck);
		}

		DialogManager.Instance.ShowDialog(StringUtility.RESULT_RANK_UP_TITLE, message, StringUtility.NEXT, delegate(){
			isStop = false;
			StartShowUnit ();
		});
	}

	/// <summary>
	/// Leaves expAnimationTimer alone because SetExpAnimation, run from Initialize, already
	/// positioned it.
	/// </summary>
	private void StartExpAnimation () {
		animState = AnimState.Exp;
		arrowAnimationTimer = 0;
		isEndExpAnimation = false;
		animationTimer = 0;
	}

	private void StopExpAnimation () {
		expArrow.SetActive (false);
		animState = AnimState.None;
	}

	private void RankTextAnimation (float deltaTime) {
		if (!isRankTextAnimation) {
			return;
		}
		rankTextAnimationTimer += deltaTime;
		if (rankTextAnimationTimer < rankTextAnimationTime) {
			// sin(pi * t / T) rises and falls, so the scale goes 1 to 1.2 and back to 1 over 0.3
			// s, peaking at 0.15 s.
			float rate = Mathf.Sin (180 * rankTextAnimationTimer / rankTextAnimationTime * Mathf.PI / 180);
			float value = Mathf.Lerp (1, 1.2f, rate);
			rankText.Scale = rankTextDefaultScale * value;
		} else {
			rankText.Scale = rankTextDefaultScale;
			rankTextAnimationTimer = 0;
			isRankTextAnimation = false;
		}
	}

	private void ShowFirstDungeonClearDialog () {
        string title = StringUtility.RESULT_FIRST_DUNGEON_CLEAR_TITLE;
        string message = StringUtility.RESULT_FIRST_DUNGEON_CLEAR_MESSAGE;
        // The tutorial swaps in its own texts; either message is formatted with gainMstone, and
        // closing the dialog continues with ShowUnit.
        if (GameManager.Instance.IsPlayTutorial) {
            title = StringUtility.TUTORIAL_RESULT_ITEM_TITLE;
            message = StringUtility.TUTORIAL_RESULT_ITEM_MESSAGE;
        }
		DialogManager.Instance.ShowDialog(title, string.Format(message, result.gainMstone),
            StringUtility.NEXT, ShowUnit);
	}

	#endregion

	#region Show Unit

	/// <summary>
	/// On a first clear the sound and animation play first, and the animation's end opens the
	/// dialog, which calls ShowUnit.
	/// </summary>
	private void StartShowUnit () {
		unitShowCnt = 0;
		if (isFirstClear) {
			SoundManager.Instance.PlayOneShot (firstClearSE);
			firstClearAnim.PlayToDisable ("fclear", ShowFirstDungeonClearDialog);
		} else {
			ShowUnit ();
		}
	}

	/// <summary>
	/// Recurses through callbacks: each unit's Show callback advances the cursor and shows the
	/// next. After the last unit, the cursor resets and the open pass starts 0.1 s later. With no
	/// units it goes straight to OpenUnit, which enables the home button.
	/// </summary>
	private void ShowUnit () {
		if (unitShowCnt < unitArray.Count) {
			ResultUnitController ctrl = (ResultUnitController)unitArray [unitShowCnt];
			ctrl.Show (delegate () {
				unitShowCnt++;
				ShowUnit ();
			});
		} else {
			unitShowCnt = 0;
			Invoke ("OpenUnit", 0.1f);
		}
	}

	private void OpenUnit () {
		if (unitShowCnt < unitArray.Count) {
			ResultUnitController ctrl = (ResultUnitController)unitArray [unitShowCnt];
			if (ctrl.IsNew) {
				// A single effect object is created on the first new unit and reused, moved onto
				// each new unit's root position.
				if( getUnitEffect==null){
					GameObject effect = Instantiate(getUnitEffectPrefab) as GameObject;
					effect.transform.parent = getUnitEffectAnchor.transform;
					GameUtility.ChangeLayersRecursively(effect, "GUI");
					getUnitEffect = effect.GetComponent<EffectController>();
				}
				Vector3 pos = ctrl.gameObject.transform.parent.localPosition;
				getUnitEffect.gameObject.transform.localPosition = new Vector3(pos.x,pos.y,0);
				getUnitEffect.Play();
			}
			// The first callback advances the cursor and flags the next opening for Update; the
			// second marks a cut-in as open and starts it.
			ctrl.Open (delegate () {
				unitShowCnt++;
				nextOpen = true;
			}, delegate() {
				isCutInOpend = true;
				StartCoroutine(ShowUnitGetCutInView(ctrl, 0.3f));
			});
		} else {
			homeBtn.Disable = false;
		}
	}

	/// <summary>
	/// Waits the delay, then plays the cut-in for the unit's Uid. Finishing hides the view and
	/// clears isCutInOpend so Update can open the next unit. The cut-in view exists only when
	/// Initialize found a new unit.
	/// </summary>
	private IEnumerator ShowUnitGetCutInView(ResultUnitController ctrl, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		unitGetCutInView.Play(ctrl.Uid, false, delegate() {
			unitGetCutInView.gameObject.SetActive(false);
			isCutInOpend = false;
		});
	}

	#endregion

	#region IGameOverlayView implementation

	/// <summary>
	/// The callback and animated arguments are unused; a call while the slide is running returns
	/// without doing anything.
	/// </summary>
	public void Show (GameOverlayViewController.OverlayViewHandler callback, bool animated) {
		if (isShowAnimation) {
			return;
		}
		Initialize ();
		showAnimationLength = GameManager.Instance.GetScreen ().y;
		isShowAnimation = true;
	}

	/// <summary>
	/// Start values are end values minus gains. Coin 1200 with gain 200 shows a total of 1000 and a
	/// gain of 200 until counting runs.
	/// </summary>
	private void Initialize () {
		result = GamePlayManager.Instance.ResultData;

		endCoin = result.coin;
		gainCoin = result.gainCoin;
		startCoin = endCoin - gainCoin;

		coinNumText.text = gainCoin.ToString ();
		coinNumText.Commit ();
		coinTotalText.text = startCoin.ToString ();
		coinTotalText.Commit ();

		endVs = result.bTicket;
		gainVs = result.gainBTicket;
		startVs = endVs - gainVs;
		showedVs = startVs;

		vsNumText.text = gainVs.ToString ();
		vsNumText.Commit ();
		vsTotalText.text = startVs.ToString ();
		vsTotalText.Commit ();

		endSlate = result.slate;
		gainSlate = result.gainSlate;
		startSlate = endSlate - gainSlate;
		showedSlate = startSlate;
		slateNumText.text = gainSlate.ToString ();
		slateNumText.Commit ();
		slateTotalText.text = startSlate.ToString ();
		slateTotalText.Commit ();

		isFirstClear = result.gainMstone > 0;
		if (isFirstClear) {
			GameObject obj = Instantiate (firstClearPrefab) as GameObject;
			obj.transform.parent = rankUpRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.layer = gameObject.layer;
			firstClearAnim = obj.GetComponent<AnimationController> ();
		}

		lvUpCnt = 0;
		// The rank before this battle; lvUpCnt must be 0 first because SetExpAnimation indexes
		// upExp by it.
		Rank = result.lv - result.gainLv;

		int beforeExp = (result.exp - result.gainExp);
		// ExpNum must hold the gained experience before SetExpAnimation, which reads it as
		// startExp.
		ExpNum = result.gainExp;
		SetExpAnimation (beforeExp);

		// Crossing rank 30 or 60 unlocks a search deck; going from 28 to 31 sets "B". Crossing
		// both sets "B", since the first branch wins.
		if(Rank < 30 && result.lv > 29){
			getSearchDeck = "B";
		}else if(Rank < 60 && result.lv > 59){
			getSearchDeck = "C";
		}

		if (result.gainLv > 0) {
			GameObject obj = Instantiate (rankUpPrefab) as GameObject;
			obj.transform.parent = rankUpRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.layer = gameObject.layer;
			rankUpAnim = obj.GetComponent<AnimationController> ();
		}

		if (result.units != null) {
			int cnt = 0;
			bool isNewUnit = false;
			foreach (AddUnitModel m in result.units) {
				GameObject obj = Instantiate (unitPrefab) as GameObject;
				GameUtility.ChangeLayersRecursively (obj, "GUI");
				// Units go into unitRoots by position, so result.units must not outnumber
				// unitRoots.
				obj.transform.parent = unitRoots [cnt].transform;
				obj.transform.localPosition = Vector3.zero;
				ResultUnitController ctrl = obj.GetComponent<ResultUnitController> ();
				ctrl.Build (UnitModel.GetUnitModel (m), m.IsNew);
				unitArray.Add (ctrl);
				if(ctrl.IsNew){
					isNewUnit = true;
				}
				cnt++;
			}
			if(isNewUnit){
				CreateNewUnitInfo();
			}
		}
		unitShowCnt = 0;
	}
	
	private void CreateNewUnitInfo(){
		GameObject obj = Instantiate (unitGetCutInViewPrefab) as GameObject;
		obj.transform.parent = unitGetCutInViewAnchor.transform;
		obj.transform.localPosition = Vector3.zero;
		GameUtility.ChangeLayersRecursively (obj, "GUI");
		unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>();
	}

	/// <summary>
	/// Sets one level segment. With upExp [0,100,250], beforeExp 40, exp 130, gainExp 90 and gainLv
	/// 1, ExpNum goes 90 to 30, the total 60 to 0, and the rate 0.4 to 1. The next segment, with
	/// beforeExp 100, goes 30 to 0, the total 150 to 120, and the rate 0 to 0.2.
	/// </summary>
	private void SetExpAnimation (int beforeExp) {
		startExp = ExpNum;
		endExp = result.gainLv > lvUpCnt ? startExp - (result.upExp [lvUpCnt + 1] - beforeExp) : 0;

		startTotalExp = (result.upExp [lvUpCnt + 1] - beforeExp);
		endTotalExp = result.gainLv > lvUpCnt ? 0 : (result.upExp [lvUpCnt + 1] - result.exp);

		startExpRate = ((float)beforeExp - result.upExp [lvUpCnt]) / ((float)result.upExp [lvUpCnt + 1] - result.upExp [lvUpCnt]);
		endExpRate = result.gainLv > lvUpCnt ? 1.0f : ((float)result.exp - result.upExp [lvUpCnt]) / ((float)result.upExp [lvUpCnt + 1] - result.upExp [lvUpCnt]);

		ExpNum = startExp;
		ExpTotal = startTotalExp;
		ExpProgRate = startExpRate;
		// The timer starts at the bar's current fill, so the remaining run time matches the
		// remaining fill; in the example's first segment that is 0.4 of 1.0 s, leaving 0.6 s.
		expAnimationTimer = normExpTime * ExpProgRate;
		expAnimationTime = result.gainLv > lvUpCnt ? normExpTime : endExpRate * normExpTime;
	}

	/// <summary>
	/// Has no body: the view does not move or reset when hidden.
	/// </summary>
	public void Hide (GameOverlayViewController.OverlayViewHandler callback) {

	}


	#endregion

	/// <summary>
	/// Skips the current stage by indexing cancel handlers in AnimState order; during None or Unit
	/// it does nothing. The coin, ticket and slate cancels write final values and start the next
	/// stage at once, without the usual Invoke delay.
	/// </summary>
	private void ReceiveMessageFromUFrame () {
		CancelAction[] cancelArray = new CancelAction[] { null, CancelCoin, CancelVs, CancelSlate, CancelExp, null };
		CancelAction cancelMethod = cancelArray [(int)animState];
		if (cancelMethod != null) {
			cancelMethod ();
		}
	}

	private delegate void CancelAction ();

	private void CancelCoin () {
		coinNumText.text = "0";
		coinNumText.Commit ();
		coinTotalText.text = endCoin.ToString ();
		coinTotalText.Commit ();

		StopCoinAnimation ();
		StartVsAnimation ();
	}

	private void CancelVs () {
		vsNumText.text = "0";
		vsNumText.Commit ();
		vsTotalText.text = endVs.ToString ();
		vsTotalText.Commit ();

		StopVsAnimation ();
		StartSlateAnimation ();
	}

	private void CancelSlate () {
		slateNumText.text = "0";
		slateNumText.Commit ();
		slateTotalText.text = endSlate.ToString ();
		slateTotalText.Commit ();

		StopSlateAnimation ();
		StartExpAnimation ();
	}

	/// <summary>
	/// Only sets the flag; ExpAnimation applies it on its next frame, unless isStop holds updates.
	/// </summary>
	private void CancelExp () {
		if(!cancelExp){
			cancelExp = true;
		}
	}

	/// <summary>
	/// Drops the animation references before leaving; helper must have been supplied through Build.
	/// </summary>
	private void GoToHome () {
		rankUpAnim = null;
		firstClearAnim = null;
		helper.GoToMenu ();
	}
}
