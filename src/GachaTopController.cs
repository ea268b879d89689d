/*
 * Drives the gacha top menu. It builds the gacha cells from master data, swaps the first three
 * button sprites when bonus flags change, and rebuilds the whole list when event gacha
 * availability flips. Awake caches components, Start creates the header and records the initial
 * flags, and Initialize runs SetupGacha before the slide and alpha animations. A tapped cell goes
 * through GachaRun to the stone or point request, and then through LoadUnitAssetBundle and
 * LoadedAssetBundle to the cut-in. mScrollController and scrollTextObj are assigned in SetupGacha,
 * so Initialize must run before Finish, ChangeList or Update can reach them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GachaTopController : UIViewController
{
	static private readonly string TAG = "GachaTopController";
	/// <summary>
	/// Duration handed to the alpha animation each time the cells appear, both on first show and
	/// after a list rebuild.
	/// </summary>
	private const float SpriteAppearProductionTime = 0.2f;
	/// <summary>
	/// TryStoneGacha compares a model id against this and the next constant to replace the master
	/// cost with a cost from UserManager; the next constant also picks the confirm dialog's name.
	/// </summary>
	private const int RareGachaModelId = 22131024;
	private const int Rare11GachaModelId = 32131024;

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	public GameObject eventGachaRoot;
	public GameObject alphaAnimationRoot;
	private AlphaAnimationController alphaAnimation;

	public GameObject[] normalPrefabs;
	/// <summary>
	/// Filled in Awake in the same order as normalPrefabs; indexes 0, 1 and 2 are the sprites
	/// switched by UpdateGpGachaSprite, UpdateRareGachaSprite and UpdateRare11GachaSprite.
	/// </summary>
	private tk2dSprite[] normalSprites;
	public GameObject[] slideObjs;

	public GameObject[] windowObjs;
	public GameObject[] windowFgObjs;
	public GameObject[] scrollViewObjs;

	public GameObject tutorialArrowRoot;

	public GameObject notificationObj;
	private NotificationController notification;

	// Member
	private GameUtility.GachaType mGachaType;
	private List<GachaMasterModel> gachaList;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	private GachaCellController eventGacha;

	private GameObject scrollTextObj;
	private ScrollTextController scrollText;
	private UIScrollCellController scrollCell;

	private UserManager userMan;
	/// <summary>
	/// Cached copies of the UserManager flags; Update compares them with live values every frame
	/// and reacts only when one differs.
	/// </summary>
	private bool hasEvent;
	private bool hasGpGachaBonus;
	private bool hasRareGachaBonus;
	private bool hasRare11GachaBonus;

	/// <summary>
	/// The collection of the first normal sprite as loaded; the non-bonus branches switch back to
	/// it after a bonus has swapped in another collection.
	/// </summary>
	private tk2dSpriteCollectionData originalSpriteCollection;

	/// <summary>
	/// Set in Start once the GachaRun tutorial step is done, and cleared in showedCallback after it
	/// has produced one tutorial arrow.
	/// </summary>
	private bool needCreateTutorialArrow = false;

	private AssetBundleHelper assetHelper;

	#region UIViewController

	protected override void Awake()
	{
		base.Awake();
		// normalPrefabs must hold at least one element, because index 0 supplies the original
		// collection, and at least three for the sprite updaters.
		normalSprites = new tk2dSprite[normalPrefabs.Length];
		for (int i = 0; i < normalSprites.Length; ++i) {
			normalSprites[i] = normalPrefabs[i].GetComponent<tk2dSprite>();
		}
		this.originalSpriteCollection = this.normalSprites[0].Collection;
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
		this.alphaAnimation = this.alphaAnimationRoot.GetComponent<AlphaAnimationController>();
		this.notification = this.notificationObj.GetComponent<NotificationController>();
		this.userMan = UserManager.Instance;
	}

	protected override void Start()
	{
		base.Start();
		this.CreateHeader();
		this.mSlideAnimController.SetCell(this.slideObjs);
		// Starts hidden; Initialize later slides the cells in from this state.
		this.mSlideAnimController.Hide (0, false, null);
		this.assetHelper = AssetBundleHelper.Create(base.gameObject);

		this.alphaAnimation.SetAlpha(0);

		this.notification.SetUpdater(MenuManager.Instance.GetPointGachaCount);

		// Taking the initial values here means Update reacts only to changes made after the screen
		// opened.
		this.hasEvent = this.HasEvent();
		this.hasGpGachaBonus = this.HasGpGachaBonus();
		this.hasRareGachaBonus = this.HasRareGachaBonus();
		this.hasRare11GachaBonus = this.HasRare11GachaBonus();

		if (GameManager.Instance.IsPlayTutorial) {
			// ガチャまわすチュートリアルまできたとき
			if (GameManager.Instance.IsFinishTutorial(GameUtility.TutorialState.GachaRun)) {
				this.needCreateTutorialArrow = true;
			}
		}
	}
	protected override void Update()
	{
		base.Update ();
		// While an animation or a dialog is running the checks are skipped, not dropped: the
		// cached flags stay stale and are compared again on the first free frame.
		if (this.IsAnimation()) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
	    if (this.userMan == null) {
			return;
		}
		// ガチャ数が変わるとき
		if (this.hasGpGachaBonus != this.HasGpGachaBonus()) {
			hasGpGachaBonus = !hasGpGachaBonus;
			this.UpdateGpGachaSprite();
		}
		if (this.hasRareGachaBonus != this.HasRareGachaBonus()) {
			hasRareGachaBonus = !hasRareGachaBonus;
			this.UpdateRareGachaSprite();
		}
		if (this.hasRare11GachaBonus != this.HasRare11GachaBonus()) {
			hasRare11GachaBonus = !hasRare11GachaBonus;
			this.UpdateRare11GachaSprite();
		}
		// The cache is written before ChangeList so that the SetupGacha call it triggers picks the
		// layout for the new event state.
		bool hasEvent = this.userMan.HasEventGacha();
		// 現時点のイベントガチャの状態と違うとき
		if (hasEvent != this.hasEvent) {
			this.hasEvent = hasEvent;
			this.ChangeList();
		}
	}

	private void CreateHeader ()
	{
		GameObject headerObj = GameObject.Instantiate(this.headerPrefab) as GameObject;
		// Root
		headerObj.transform.parent = this.gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;

		// Show
		this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetOffset(-50, 290);
		this.headerView.SetTilte ("ms_f_gac");
	}

	private void SetupGacha()
	{
		// Index 1 of the scroll view, window and foreground arrays is the event layout and index 0
		// the normal one; exactly one of each pair is left active.
		if (this.hasEvent) {
			this.mScrollController = this.scrollViewObjs[1].GetComponent<UIScrollViewController> ();
		} else {
			this.mScrollController = this.scrollViewObjs[0].GetComponent<UIScrollViewController> ();
		}
		this.scrollViewObjs[0].SetActive (!this.hasEvent);
		this.scrollViewObjs[1].SetActive (this.hasEvent);

		this.windowObjs[0].SetActive (!this.hasEvent);
		this.windowObjs[1].SetActive (this.hasEvent);
		this.windowFgObjs[0].SetActive (!this.hasEvent);
		this.windowFgObjs[1].SetActive (this.hasEvent);

		// The list must have at least as many entries as normalPrefabs, and at least four when an
		// event is present, because index 3 feeds the event cell.
		this.gachaList = MasterManager.Instance.GetGachaList(this.mGachaType);
		for(int i = 0; i < this.normalPrefabs.Length; i++) {
			GachaMasterModel model = this.gachaList[i];
			GachaCellController view = this.normalPrefabs[i].GetComponent<GachaCellController>();
			view.Build(model);
		}

		// Event Gacha
		if (this.eventGacha != null) {
			MenuFactory.Instance.DestroyEventGacha(this.eventGacha.gameObject);
			this.eventGacha = null;
		}
		if (this.hasEvent) {
			GameObject eventGachaObj = MenuFactory.Instance.CreateEventGacha();
			eventGachaObj.transform.parent = this.eventGachaRoot.transform;
			eventGachaObj.transform.localPosition = Vector3.zero;
			this.eventGacha = eventGachaObj.GetComponent<GachaCellController>();
			GachaMasterModel model = this.gachaList[3];
			this.eventGacha.Build(model);

			UITouchCellController touch = eventGachaObj.GetComponent<UITouchCellController> ();
			// Cell touch messages are routed to this controller, where RecievedCellMessage handles
			// them; the layer copy makes the cell share the root's layer.
			touch.targetObject = this.gameObject;
			eventGachaObj.layer = this.eventGachaRoot.layer;
		}

		// Reapplies the sprites from the cached bonus flags after the cells are rebuilt.
		this.UpdateGpGachaSprite();
		this.UpdateRareGachaSprite();
		this.UpdateRare11GachaSprite();

		// Puts every slide object back at x = 0 before the scroll view is initialised and the
		// slide animation restarts.
		this.ResetSlidePos();
		this.mScrollController.Initialize ();
		// スクロールテキスト設定
		this.scrollTextObj = MenuFactory.Instance.CreateScrollText();
		this.scrollText = scrollTextObj.GetComponent<ScrollTextController>();
		this.scrollCell = this.scrollTextObj.GetComponent<UIScrollCellController>();
		this.scrollText.Setup(MenuManager.Instance.GetGachaText());
		// ずれを修正
		Vector2 dimensions = this.scrollText.Label.GetMeshDimensionsForString(this.scrollText.Label.text);
		this.mScrollController.cellSize = new Vector2(this.mScrollController.cellSize.x, Mathf.Abs(dimensions.y));

		Vector3 pos = this.scrollText.Label.transform.localPosition;
		// 少し右にずれてるので修正
		pos.x = this.mScrollController.cellSize.x / -2;
		pos.y = this.mScrollController.cellSize.y / 2;
		this.scrollText.Label.transform.localPosition = pos;
		this.mScrollController.AddCell (this.scrollCell);
	}

	protected override void Initialize(int arg, bool animated)
	{
		// SetupGacha must come before the scroll lock below, because it assigns mScrollController.
		base.Initialize(arg, animated);

		this.SetupGacha();

		this.headerView.Show(animated);

		// Scrolling stays locked during the slide-in; showedCallback unlocks it when the animation
		// ends.
		this.mScrollController.OnLock ();
		// An instant hide first makes the slide-in start from the hidden position every time.
		this.mSlideAnimController.Hide(0, false, null);
		this.mSlideAnimController.Show (0, animated, this.showedCallback);

		this.alphaAnimation.StartAppear(SpriteAppearProductionTime);

		GameManager gameMan = GameManager.Instance;
		// During the tutorial this advances the tutorial state, removes any existing arrow, and
		// locks the tab and back navigation.
		if (gameMan.IsPlayTutorial) {
			gameMan.FinishTutorialIf(GameUtility.TutorialState.Gacha602, GameUtility.TutorialState.Gacha601);
			gameMan.DestroyTutorialArrow ();
			gameMan.OnTabLockAll();
			gameMan.OnBackLock();
		}
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		// Scrolling is stopped and locked before the slide-out; hidedCallBack unlocks it and
		// completes the hide.
		this.mScrollController.Stop ();
		this.mScrollController.OnLock ();
		if (this.headerView != null) this.headerView.Hide(animated);

		this.alphaAnimation.StartDisappear();
		this.mSlideAnimController.Hide(0, animated, this.hidedCallBack);
	}

	private void showedCallback()
	{
		this.mScrollController.OffLock();
		this.FinishShowAnimation();

		GameManager gameMan = GameManager.Instance;
		if (gameMan.IsPlayTutorial) {
			// PBガチャ後とかはタッチさせようと。
			if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.Gacha615) || this.needCreateTutorialArrow) {
				this.needCreateTutorialArrow = false;
				gameMan.CreateTutorialArrow(GameUtility.Dir.Left, this.tutorialArrowRoot.transform, 100);
			}
			// すでにトップ指南を終了しているとき
			else if (!gameMan.IsFinishTutorial (GameUtility.TutorialState.Finish)) {
				DialogManager.Instance.ShowTutorialDialog (StringUtility.TUTORIAL_GACHA616,
				                                           GameUtility.TutorialPosition.Middle,
						() => {
							MenuManager.Instance.TutorialNameInput (() => {
								GameManager.Instance.GoToTab (GameUtility.TabType.Home);
							});
					});
			}
		}
	}

	private void hidedCallBack()
	{
		this.mScrollController.OffLock();
		this.FinishHideAnimation();
	}

	public void RecievedCellMessage ( GameObject obj )
	{
		// Taps are ignored while the screen animates, so a cell cannot start a gacha mid-slide.
		if (this.IsAnimation()) {
			return;
		}
		GachaCellController cell = obj.GetComponent<GachaCellController>();
		// The selected id is stored on MenuManager before the run so it is available to code that
		// handles the result.
		MenuManager.Instance.gachaSelectedId = cell.Id;
		GachaRun(cell.Id);
	}

	public void RecievedCellLongMessage ( GameObject obj )
	{
		if (this.IsAnimation()) {
			return;
		}
	}

	#endregion

	#region gacha top

	// スクロールオブジェクトを作り直す
	private void ChangeList() {
		// Rebuilds the list in three steps: hide everything, let ChangeListHideCallBack run
		// SetupGacha when the hide finishes, then slide back in. Scrolling stays locked until that
		// final show completes.
		this.mScrollController.Stop();
		if (this.headerView != null) this.headerView.Hide(true);
		// The old scroll text is only deactivated; SetupGacha creates a fresh one.
		this.scrollTextObj.SetActive (false);
		this.mSlideAnimController.Hide (0, true, this.ChangeListHideCallBack);

		this.alphaAnimation.StartDisappear();
		this.mScrollController.OnLock();
	}

	private void ChangeListHideCallBack()
	{
		// The header is shown again and the slide animation restarts from the hidden position,
		// mirroring Initialize without its tutorial handling.
		this.SetupGacha ();

		this.headerView.Show (true);
		this.mSlideAnimController.Hide (0, false, null);
		this.mSlideAnimController.Show (0, true, () => {
			this.mScrollController.OffLock ();
		});

		this.alphaAnimation.StartAppear(SpriteAppearProductionTime);
	}

	private void ResetSlidePos()
	{
		foreach (GameObject slideObj in this.slideObjs) {
			Vector3 pos = slideObj.transform.localPosition;
			pos.x = 0;
			slideObj.transform.localPosition = pos;
		}
	}
	#endregion

	#region gacha

	/// <summary>
	/// Plays the gacha cut-in. Its callback reads IsPlayTutorial again when the cut-in ends, while
	/// the arrow removal below uses the value read before the call.
	/// </summary>
	private void CreateGachaMachineView()
	{
		GameManager gameMan = GameManager.Instance;
		bool isPlayTutorial = gameMan.IsPlayTutorial;
		OverlayManager.Instance.ShowGachaCutin(
				() => {
					// PB以外のチュートリアルモードは、ユニットをガチャして終了います
					if (gameMan.IsPlayTutorial) {
						// チュートリアル中に入手したのでトップへ誘導させます
						gameMan.FinishTutorial(GameUtility.TutorialState.Gacha615);
						DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GACHA616,
																  GameUtility.TutorialPosition.Middle,
																  () => {
								MenuManager.Instance.TutorialNameInput(()=> {
									GameManager.Instance.GoToTab(GameUtility.TabType.Home);
								});
						});
					}
					else {
						// Treats the box as over capacity once units exceed MonMax - 1: with
						// MonMax 100 and 101 units, monsterMax is 99 and the dialog reports 2.
						int monsterCount = UserManager.Instance.User.UnitCount;
						int monsterMax   = UserManager.Instance.User.MonMax - 1;
						if (monsterMax < monsterCount) {
							DialogManager.Instance.ShowUnitBoxLimitDialog(monsterCount - monsterMax, UnitBoxLimitType.Gacha);
						}
					}
				});
		if (isPlayTutorial) {
			gameMan.DestroyTutorialArrow();
		}
	}

	private void GachaRun(GameUtility.GachaId id)
	{
		// 上限なら引かずにダイアログを表示
		if (IsMonsterBoxFull()) {
			DialogManager.Instance.ShowUnitBoxLimitDialog(UserManager.Instance.User.UnitCount - (UserManager.Instance.GetMonMax() - 1), UnitBoxLimitType.Gacha);
			return;
		}
		GachaMasterModel model = MasterManager.Instance.GetGacha((int)id);
		switch (id) {
		case GameUtility.GachaId.NormalAndroid:
			// The point gacha cannot be started during the tutorial; outside it,
			// CheckGpGachaTutorial runs before TryPointGacha.
			if (GameManager.Instance.IsPlayTutorial) {
				return;
			}
			// GPガチャチュートリアルがまだであれば、金策チュートリアル
			MenuManager.Instance.CheckGpGachaTutorial(()=>{
				this.TryPointGacha(model);
			});
			break;
		case GameUtility.GachaId.RareAndroid:
			// チュートリアル時の話
			if (GameManager.Instance.IsPlayTutorial &&
				GameManager.Instance.IsFinishTutorial(GameUtility.TutorialState.GachaRun)) {
				// 強引にレアガチャした状態にもっていく。
				GachaRunResultModel resultModel = new GachaRunResultModel();
				UserModel userModel = UserManager.Instance.User;
				MenuManager.Instance.gachaSelectedId = GameUtility.GachaId.RareAndroid;
				UnitModel unitModel = userModel.GetUnit(4);
				resultModel.units = new AddUnitModel[1];
				AddUnitModel addUnitModel = new AddUnitModel();
				addUnitModel.muid = unitModel.Uid;
				addUnitModel.monLv = unitModel.Lv;
				addUnitModel.monSlv = unitModel.SLv;
				addUnitModel.bAttrExp = new int[5];
				addUnitModel.aAttrExp = new int[5];
				addUnitModel.sub1Attr = unitModel.Sub1AttrValue;
				addUnitModel.sub2Attr = unitModel.Sub2AttrValue;
				addUnitModel.mid = unitModel.Id;
				resultModel.units[0] = addUnitModel;
				MenuManager.Instance.GachaResult = resultModel;
				this.LoadUnitAssetBundle();
				break;
			}
			this.TryStoneGacha(model);
			break;
		case GameUtility.GachaId.Rare11Android:
			// レア11ガチャを回せ無いように
			if (GameManager.Instance.IsPlayTutorial) {
				return;
			}
			this.TryStoneGacha(model);
			break;
		case  GameUtility.GachaId.SpecialAndroid:
			if (GameManager.Instance.IsPlayTutorial) {
				return;
			}
			this.TryStoneGacha(model);
			break;
		default:
			break;
		}
	}
	
	// モンスター上限確認
	private bool IsMonsterBoxFull()
	{
		return UserManager.Instance.GetMonMax() <= UserManager.Instance.User.UnitCount;
	}

	private void TryStoneGacha(GachaMasterModel model)
	{
		// ガチャの料金計算
		int price = model.cost;
		// 夜魔の箱
		if (model.id == RareGachaModelId) {
			price = UserManager.Instance.GetRareGachaCost();
		// 夜魔のレア11
		} else if (model.id == Rare11GachaModelId) {
			price = UserManager.Instance.GetRare11GachaCost();
		}

		// When the price cannot be paid, the user is offered a jump to the Shop tab and no request
		// is made.
		if (!UserManager.Instance.StoneConsumable(price)) {
			DialogManager.Instance.ShowYesNoDialog(StringUtility.DIALOG_LACK_OF_MSTONE_TITLE,
			                                       StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN,
			                                       StringUtility.DIALOG_LACK_OF_MSTONE_YES,
			                                       StringUtility.NO, () => {
						GameManager.Instance.GoToTab(GameUtility.TabType.Shop);
				}, null);
			return;
		}

		// Declared as null first so the lambda can call itself from the retry dialog; the retry
		// flag is forwarded to RequestGachaRun.
		Action<bool> attempt = null;
		attempt = (bool retry) => {
			GachaRunRequestParams requestModel = new GachaRunRequestParams();
			requestModel.osType = 2;
			requestModel.gachaType = model.id;
			// The request carries the stone and point totals as they stand when it is sent, so a
			// retry uses fresh values.
			requestModel.mstone = UserManager.Instance.User.Mstone;
			requestModel.point = UserManager.Instance.User.Point;
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);

			MenuManager.Instance.RequestGachaRun(requestModel, (GachaRunResultModel res) =>
			{
				this.LoadUnitAssetBundle();
			}, (WWW_ERROR_CODE errorCode) =>
			{
				DialogManager.Instance.Hide(()=>
				{
					// Fatal codes clear WWWManager and return to the title. GachaNotAvailable and
					// GachaNotFound clear it and show a message, with the tutorial routed Home.
					// Any other code offers a retry that calls attempt(true) without clearing.
					if (this.IsFatalError(errorCode))
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR,
						                                        StringUtility.YES,()=>
						{
							SceneManager.Instance.GoToTitle(null);
						});
					}
					// イベント終了しているか、別キャラのイベントガチャが利用できないとき
					else if (WWW_ERROR_CODE.GachaNotAvailable == errorCode) {
						WWWManager.Instance.Clear();
						// チュートリアル中であれば
						if (GameManager.Instance.IsPlayTutorial) {
							// ガチャが利用できなくて、進行不能なので、マイトップへ行かせる
							DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GACHA_NOT_AVAILABLE,
							                                       GameUtility.TutorialPosition.Middle,
							                                       () => {
										MenuManager.Instance.TutorialNameInput(()=> {
											GameManager.Instance.GoToTab(GameUtility.TabType.Home);
										});
								});
						} else {
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES);
						}
					} else if (WWW_ERROR_CODE.GachaNotFound == errorCode) {
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_FOUND, StringUtility.YES);
					}
					else 
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
						                                       StringUtility.COMMUNICATION_RETRY,
						                                       errorCode,()=>
						{
								// 再試行処理
							attempt.Invoke(true);
						}, null);
					}
				});
			}, retry);
		};

		// During the tutorial the confirm dialog is skipped and the request goes out at once.
		if (GameManager.Instance.IsPlayTutorial)
		{
			attempt.Invoke(false);
		}
		else
		{
			// The rare 11 model gets its own name; every other stone gacha, including the special
			// one, is shown with the rare name.
			string gachaName;
			if (model.id == Rare11GachaModelId) {
				gachaName = StringUtility.GACHA_RARE11_NAME;
			} else {
				gachaName = StringUtility.GACHA_RARE_NAME;
			}
			DialogManager.Instance.ShowMenuDialog(gachaName,
												  string.Format(StringUtility.GACHA_STONE_CONFIRM,
												                price, gachaName),
			                                      StringUtility.DIALOG_GACHA_YES, StringUtility.BACK,
			                                      ()=>{
													attempt.Invoke(false);
												  });
		}
	}

	private bool HasEvent()
	{
		return UserManager.Instance.HasEventGacha();
	}

	private bool HasGpGachaBonus()
	{
		return UserManager.Instance.HasGpGachaBonus();
	}

	private bool HasRareGachaBonus()
	{
		return UserManager.Instance.HasRareGachaBonus();
	}

	private bool HasRare11GachaBonus()
	{
		return UserManager.Instance.HasRare11GachaBonus();
	}
	
	private void UpdateGpGachaSprite()
	{
		// ボーナスあり
		if (this.hasGpGachaBonus) {
			// With a bonus, the button switches to the UpdateGachaData collection; without one it
			// returns to the collection saved in Awake. The two rare updaters below do the same
			// for indexes 1 and 2.
			this.normalSprites[0].SwitchCollectionAndSprite(CommonFactory.Instance.UpdateGachaData, "mg_bn01u");
		}
		// ボーナスなし
		else {
			this.normalSprites[0].SwitchCollectionAndSprite(this.originalSpriteCollection, "mg_bn01d");
		}
	}
	
	private void UpdateRareGachaSprite()
	{
		// ボーナスあり
		if (this.hasRareGachaBonus) {
			this.normalSprites[1].SwitchCollectionAndSprite(CommonFactory.Instance.UpdateGachaData, "mg_br01u");
		}
		// ボーナスなし
		else {
			this.normalSprites[1].SwitchCollectionAndSprite(this.originalSpriteCollection, "mg_br01d");
		}
	}
	
	private void UpdateRare11GachaSprite()
	{
		// ボーナスあり
		if (this.hasRare11GachaBonus) {
			this.normalSprites[2].SwitchCollectionAndSprite(CommonFactory.Instance.UpdateGachaData, "mg_bs01u");
		}
		// ボーナスなし
		else {
			this.normalSprites[2].SwitchCollectionAndSprite(this.originalSpriteCollection, "mg_bs01d");
		}
	}
	
	private bool IsFatalError(WWW_ERROR_CODE errorCode) {
		// These three codes end the session with a return to the title instead of offering a
		// retry.
		return errorCode == WWW_ERROR_CODE.GachaInconsistence ||
		       errorCode == WWW_ERROR_CODE.GachaStoneFailed ||
		       errorCode == WWW_ERROR_CODE.GachaPointFailed;
	}
	
	private void TryPointGacha(GachaMasterModel model) {
		// The current points and unit price are passed to the dialog, whose callback supplies the
		// number of pulls sent as gCnt.
		int gpCount = UserManager.Instance.User.Point;
		int price = UserManager.Instance.GetGpGachaCost();

		DialogManager.Instance.ShowGachaDialog(gpCount, price, (int gacha_count) => {
			Action<bool> attempt = null;
			attempt = (bool retry) => {
				GachaRunRequestParams req = new GachaRunRequestParams();
				req.osType = 2;
				req.gachaType = model.id;
				req.gCnt = gacha_count;
				req.mstone = UserManager.Instance.User.Mstone;
				req.point = UserManager.Instance.User.Point;
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				
				MenuManager.Instance.RequestGachaRun(req, (GachaRunResultModel res) => {
					this.LoadUnitAssetBundle();
				}, (WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(()=> {
						if (this.IsFatalError(errorCode)) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, ()=> {
								SceneManager.Instance.GoToTitle(null);
							});
						}
						// イベント終了しているか、別キャラのイベントガチャが利用できないとき
						else if (WWW_ERROR_CODE.GachaNotAvailable == errorCode) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES);
						} else if (WWW_ERROR_CODE.GachaNotFound == errorCode) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_FOUND, StringUtility.YES);
						}
						else {
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, ()=> {
								// 再試行処理
								attempt(true);
							}, null);
						}
					});
				}, retry);
			};
			attempt(false);
		});
	}

	// 担当ユニット１体分のアセットロード処理
	private void LoadUnitAssetBundle() {
		// Collects the master id of every unit in the stored result, keeping duplicates, and loads
		// their assets before the cut-in.
		GachaRunResultModel resultModel = MenuManager.Instance.GachaResult;
		var unitIdList = new List<int>();
		foreach(AddUnitModel model in resultModel.units){
			unitIdList.Add(model.mid);
		}
		this.assetHelper.LoadUnitAssetBundleComplite(unitIdList, (WWW_ERROR_CODE errorCode)=> {
			this.LoadedAssetBundle(errorCode);
		});
	}
	
	private void LoadedAssetBundle(WWW_ERROR_CODE errorCode) {
		// The dialog is hidden first. A Normal code goes on to the cut-in; any other code offers a
		// retry that reloads the same result's assets.
		DialogManager.Instance.Hide(()=> {
			// アセットバンドル取得成功
			if (WWW_ERROR_CODE.Normal == errorCode) {
				// ロード終了
				this.CreateGachaMachineView();
			} else {
				DialogManager.Instance.ShowRetryDialog(
						StringUtility.ERROR_COMMUNICATION_TITLE,
						StringUtility.COMMUNICATION_RETRY,
						errorCode,
						()=>{
						  	this.LoadUnitAssetBundle();
				  		},
						false);
			}
		});
	}
	#endregion
}
