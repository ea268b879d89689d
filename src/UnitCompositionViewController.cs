/*
 * Drives the unit composition screen. The base unit is read from the id stored in MenuManager, and
 * every other owned unit becomes a selectable cell in a scroll list, up to 10 at a time. Each
 * selection or deselection updates the material exp total, the cost, the preview level and gauge,
 * and whether the compose button is enabled. Composing sends the request with retry handling,
 * loads the base unit's asset bundle, then shows the result overlay, whose callback removes the
 * consumed cells and resets the selection state. Setup runs lazily the first time the screen is
 * initialized, and the show and hide callbacks release the scroll lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitCompositionViewController : UIViewController {
	private const string TAG = "UnitCompositionViewController";
	/// <summary>
	/// Sentinel meaning MenuManager has no base unit selected; CreateBase checks for it.
	/// </summary>
	private const int INVALID_SLOT = -1;
	private const int LEADER_SLOT = 0;
	private const float SpriteAppearProductionTime = 0.1f;
	private const float SpriteDisappearProductionTime = 0.1f;
	//--------------------------------
	// UI
	//--------------------------------
	//アルファアニメ
	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;
	//ベースユニット
	public GameObject baseUnitPropertyObj;
	private UnitPropertyController baseUnitProperty;
	//プレビユニット
	public GameObject unitAnimRoot;
	//レベルラベル
	public GameObject levelLabelObj;
	private UIShadowTextController levelLabel;
	//経験値ゲージ
	public GameObject previewExpGaugeObj;
	private MenuGaugeController previewExpGauge;
	//合成ボタン
	public GameObject buttonObj;
	private tk2dUIButton button;
	//金額不足の表示
	public GameObject lackOfMoneyObj;
	//金額不足の表示
	public GameObject lackOfMoneyLabelObj;
	private UIShadowTextController lackOfMoneyLabel;
	//経験値取得量
	public GameObject materialExpLabelObj;
	private UIShadowTextController materialExpLabel;
	//選択数
	public GameObject selectNumLabelObj;
	private UIShadowTextController selectedNumLabel;
	//コスト
	public GameObject costNumLabelObj;
	private UIShadowTextController costNumLabel;
	//ソートボタン
	public GameObject sortButtonObj;
	private tk2dSprite sortButton;
	//-----------------------
	// Prefabs
	//-----------------------
	public GameObject resultPrefab;

	//コンポジットできる対象がいない状態のメッセージへの対応用
	public string failureTitle = string.Empty;
	public string failureExplain = string.Empty;

	//--------------------------------
	private int baseUid;
	private UnitModel baseUnitModel;
	/// <summary>
	/// Clone of the base that collects the selected materials' exp, so the preview level can be
	/// shown without changing the real base model.
	/// </summary>
	private UnitModel previewUnitModel;
	/// <summary>
	/// Selected cells in the order they were picked. This order is used for the confirm dialog and
	/// for the request's materialUids.
	/// </summary>
	private List<CommonUnitCellController> selectedUnits = new List<CommonUnitCellController>();
	private UnitDetailViewDelegate unitDetailView;
	//合成ベースキャラクターのアニメオブジェクト
	private GameObject unitAnim;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	private int selectedCount;
	/// <summary>
	/// Backing field for MaterialExp; write through the property so the label stays in step.
	/// </summary>
	private int materialExp;
	private MenuFactory menuFactory;
	private UnitFactory unitFactory;
	//---------------------------------
	private bool isInitialized = false;
	//---------------------------------
	//AssetBundle
	private AssetBundleHelper assetHelper;

	/// <summary>
	/// Caches components from the serialized objects, so every public GameObject field must be
	/// assigned or GetComponent throws here.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		baseUnitProperty = baseUnitPropertyObj.GetComponent<UnitPropertyController>();
		levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
		previewExpGauge = previewExpGaugeObj.GetComponent<MenuGaugeController>();
		materialExpLabel = materialExpLabelObj.GetComponent<UIShadowTextController>();
		selectedNumLabel = selectNumLabelObj.GetComponent<UIShadowTextController>();
		costNumLabel = costNumLabelObj.GetComponent<UIShadowTextController>();
		button = buttonObj.GetComponent<tk2dUIButton>();
		lackOfMoneyLabel = lackOfMoneyLabelObj.GetComponent<UIShadowTextController>();
		sortButton = sortButtonObj.GetComponent<tk2dSprite>();
		unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
		menuFactory = MenuFactory.Instance;
		unitFactory = UnitFactory.Instance;
	}

	// Use this for initialization
	protected override void Start() {
		base.Start();
	}

	/// <summary>
	/// Runs once, from the first Initialize. CreateBase must come before CreateUnits because
	/// CreateUnits reads baseUid to leave the base out. assetHelper is created here because
	/// showedCallback needs it.
	/// </summary>
	private void Init() {
		isInitialized = true;
		CreateBase();

		CreateUnits();

		LackOfMoney = false;
		mSlideAnimController.Hide(false, null);

		// The alpha fade is applied to the base unit animation only once it exists, since that
		// animation is created after its asset bundle loads.
		alphaAnimation.OnUpdate = (float val) => {
			if(unitAnim != null) {
				unitAnim.GetComponent<AnimationController>().SetAlpha(val);
			}
		};
		previewExpGaugeObj.SetActive(false);

		button.Disable = true;

		assetHelper = AssetBundleHelper.Create(gameObject);
	}

	/// <summary>
	/// Releases the list cells and the base animation created while the screen was in use.
	/// </summary>
	void OnDestroy() {
		mSlideAnimController.SetAlpha(1.0f);
		DestroyUnits();
		unitFactory.DestroyUnitAnim(unitAnim);
		unitAnim = null;
	}

	//--------------------
	// Base
	//--------------------
	private void UpdateBaseUnitInfo() {
		baseUnitProperty.UpdateParam(baseUnitModel);
	}

	/// <summary>
	/// If no base was chosen (INVALID_SLOT, -1), it logs an error and falls back to uid 0 rather
	/// than stopping.
	/// </summary>
	private void CreateBase() {
		baseUid = MenuManager.Instance.compositionSelectedUserUnitId;
		if(baseUid == INVALID_SLOT) {
			Debug.LogError("UserUnitId is not selected");
			baseUid = 0;
		}
		baseUnitModel = UserManager.Instance.User.GetUnit(baseUid);
		baseUnitProperty.Setup(baseUnitModel);
		UpdateBaseUnitInfo();

		// Cloning keeps exp added by OnSelected away from baseUnitModel.
		previewUnitModel = UnitModel.Clone(baseUnitModel);
	}

	//キャラクター作成
	private void CreateUnits() {
		//ソート情報
		mScrollController.Initialize();

		//キャラを作成する
		Hashtable unitTable = UserManager.Instance.User.UnitTable;
		// Hashtable order is unspecified, so the Sort call after the loop sets the order the user
		// sees.
		foreach(DictionaryEntry ob in unitTable) {
			int key = (int)ob.Key;
			UnitModel unitModel = (UnitModel)ob.Value;
			if(unitModel.Uid == baseUid) {
				continue; //対象キャラはベースなので選択候補から抜く
			}
			GameObject cellObj = CreateUnit(key, unitModel);
			UIScrollCellController scrollCell = cellObj.GetComponent<UIScrollCellController>();
			scrollCell.targetObject = this.gameObject;
			mScrollController.AddCell(scrollCell);
		}
		//ソート
		Sort();
	}

	//キャラクター作成
	private GameObject CreateUnit(int uid, UnitModel model) {
		GameObject clone = menuFactory.CreateCommonUnitCell();
		CommonUnitCellController ctrl = clone.GetComponent<CommonUnitCellController>();
		if(ctrl != null) {
			ctrl.Setup(model);
			//コンポジット済みもしくはブックマーク済みのものはエラーの為、はじめからロックかけておく
			if(ctrl.DeckedMark || ctrl.Favorite) {
				ctrl.Disabled = true;
			}
		} else {
			Debug.LogError("CommonUnitCellController not found");
		}
		//親そ設定
		clone.transform.parent = this.gameObject.transform;

		return clone;
	}

	private void DestroyUnits() {
		foreach(GameObject cellObj in mScrollController.CellArray) {
			DestroyUnit(cellObj);
		}
	}

	private void DestroyUnit(GameObject obj) {
		menuFactory.DestroyCommonUnitCell(obj);
	}

	/// <summary>
	/// 画面初期化
	/// </summary>
	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		//初期化
		if(!isInitialized) {
			Init();
		}
		baseUnitProperty.UpdateParam(baseUnitModel);
		mScrollController.OnLock();

		DeckedBlinker.Disabled = true;

		alphaAnimation.StartAppear(null);
		UpdateBaseUnitInfo();
		//画面の表示
		mSlideAnimController.Show(animated, showedCallback);
	}

	/// <summary>
	/// 画面前処理
	/// </summary>
	protected override void Finish(bool animated) {
		base.Finish(animated);
		//詳細パネルを閉じる
		unitDetailView.Close();
		//スクロールの停止
		mScrollController.Stop();
		mScrollController.OnLock();
		//UIを隠す
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(animated, hidedCallBack);
	}


	//画面表示終了
	private void showedCallback() {
		mScrollController.OffLock();
		FinishShowAnimation();

		DeckedBlinker.Disabled = false;

		assetHelper.LoadUnitAssetBundle(baseUnitModel.Id, OnCreateUnitAnim);
	}

	//画面が隠れた時
	private void hidedCallBack() {
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	//--------------------------------
	// ButtonController
	//-------------------------------
	//一番上に
	public void TopMessage() {
		if(IsAnimation()) {
			return;
		}
		if(unitDetailView.isOpen) {
			return;
		}

		this.mScrollController.Top();
	}

	//選択
	public void RecievedCellMessage(GameObject obj) {
		if(IsAnimation()) {
			return;
		}
		if(unitDetailView.isOpen) {
			return;
		}

		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if(ctrl != null) {

			//ブックマーク済み
			bool isFavorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
			//選択解除かどうか
			bool isCancel = ctrl.Checked;

			if(ctrl.DeckedMark || isFavorite || ( ! isCancel && 10 <= selectedCount)) {
				UnitShaker shaker = obj.GetComponent<UnitShaker>();
				if(shaker != null) {
					shaker.Shake();
				}
				//選択できない
				return;
			}

			OnSelected(ctrl, ! isCancel);
		}
	}

	/// <summary>
	/// Applies one selection change to every derived value. The Disabled formula here is the same
	/// one used in OnModified and the detail callback.
	/// </summary>
	private void OnSelected(CommonUnitCellController ctrl, bool selected) {
		ctrl.Checked = selected;
		ctrl.Disabled = selected || ctrl.Favorite || ctrl.DeckedMark || !GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);

		int sign = selected ? 1 : -1;

		selectedCount += sign;
		SetSelectedNum(selectedCount);

		// The sign makes a deselect subtract the same amount the select added, as long as
		// GetMaterialExp returns the same value for the same base id.
		int addMaterialExp = sign * ctrl.unitModel.GetMaterialExp(baseUnitModel.Id);
		MaterialExp += addMaterialExp;

		// Cost is recalculated from the base level and the current count rather than accumulated.
		int cost = CompositeCalculator.CalcCost(baseUnitModel.Lv, selectedCount);
		SetCost(cost);

		previewUnitModel.AddExp(addMaterialExp);

		// For a max-level base, the level label and gauge are left alone and the gauge stays
		// hidden.
		if(! baseUnitModel.IsMaxLv) {
			// If the preview passes the base level, the gauge is shown full and the label turns
			// red (253,45,11). Otherwise the gauge shows the remainder ratio and the label keeps
			// the default cream color (253,245,211), which Refresh restores.
			if(baseUnitModel.Lv < previewUnitModel.Lv) {
				//ゲージ等は全て限界値をおしているのでそのように表示する
				previewExpGauge.SetValue(1.0f);
				levelLabel.Text = previewUnitModel.GetLevelString();
				levelLabel.color = new Color(253 / 255.0f, 45 / 255.0f, 11 / 255.0f, 1.0f);
			} else {
				previewExpGauge.SetValue(previewUnitModel.GetExpRemainderRatio());
				levelLabel.Text = previewUnitModel.GetLevelString();
				levelLabel.color = new Color(253 / 255.0f, 245 / 255.0f, 211 / 255.0f, 1.0f);
			}
		}

		if(selected) {
			selectedUnits.Add(ctrl);

			MenuManager.Instance.PlaySeDecide();
		} else {
			selectedUnits.Remove(ctrl);

			MenuManager.Instance.PlaySeCancel();
		}

		long userCoin = UserManager.Instance.User.Coin;
		// There are three states: nothing selected, not affordable, and affordable. For example,
		// with 500 coins and a cost of 800, the button is disabled and the lack-of-money notice is
		// shown.
		if(selectedCount == 0) {
			ButtonEnable = false;
			LackOfMoney = false;
			previewExpGaugeObj.SetActive(false);
		} else if(userCoin < cost) {
			ButtonEnable = false;
			LackOfMoney = true;
			if(!baseUnitModel.IsMaxLv) {
				previewExpGaugeObj.SetActive(true);
			}
		} else {
			ButtonEnable = true;
			LackOfMoney = false;
			if(!baseUnitModel.IsMaxLv) {
				previewExpGaugeObj.SetActive(true);
			}
		}
	}

	//詳細
	public void RecievedCellLongMessage(GameObject obj) {
		if(IsAnimation()) {
			return;
		}

		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if(ctrl != null) {
			unitDetailView.Open(ctrl.unitModel, () => {
				bool isFavorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
				if(isFavorite && ctrl.Checked) {
					OnSelected(ctrl, false);
				}
				ctrl.Favorite = isFavorite;
				ctrl.Disabled = ctrl.Checked || ctrl.Favorite || ctrl.DeckedMark || !GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);
				GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.unitModel);

				if(MenuManager.Instance.IsFavSort) {
					Sort();
				}
			});
		} else {
			UnitCellController baseCtrl = obj.GetComponent<UnitCellController>();
			if(baseCtrl != null) {
				unitDetailView.Open(baseCtrl.unitModel, null);
			}
		}
	}

	/// <summary>
	/// Returns the models in selection order, for the confirm dialog.
	/// </summary>
	private UnitModel[] SelectedUnitModels() {
		UnitModel[] models = new UnitModel[selectedUnits.Count];
		int index = 0;
		foreach(CommonUnitCellController cellCtrl in selectedUnits) {
			models[index++] = cellCtrl.unitModel;
		}

		return models;
	}

	/// <summary>
	/// After confirmation, builds the request from selectedUnits. CompositeFailed clears WWWManager
	/// and sends the user back to the title screen; any other error offers a retry that calls
	/// attempt(true). On success the loading dialog stays open until LoadedAssetBundle hides it.
	/// </summary>
	public void ComposeMessage() {
		if(IsAnimation()) {
			return;
		}
		if(unitDetailView.isOpen) {
			return;
		}

		if(!ButtonEnable) {
			return;
		}

		DialogManager.Instance.ShowUnitCompositionDialog(SelectedUnitModels(), () => {
			CompositeRequestParams requestParams = new CompositeRequestParams();
			requestParams.baseUid = baseUid;
			requestParams.materialUids = new int[selectedUnits.Count];
			for(int i = 0; i < selectedUnits.Count; ++i) {
				requestParams.materialUids[i] = selectedUnits[i].unitModel.Uid;
			}
			MenuManager.Instance.CompositeRequest = requestParams;
			MenuManager.Instance.CompositePrevUnitModel = baseUnitModel;
			// Declared as null first so the lambda can refer to itself for retries.
			System.Action<bool> attempt = null;
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				//合成実行
				MenuManager.Instance.RequestComposite(requestParams,
				(CompositeResultModel res) => {
					LoadUnitAssetBundle();
				},
				(WWW_ERROR_CODE errorCode) => {
					//通信終了
					DialogManager.Instance.Hide(() => {
						if(errorCode == WWW_ERROR_CODE.CompositeFailed) {
							// サーバーとのデータの不整合で失敗した場合、Titleから再取得
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.ERROR_FATAL_ERROR,
								StringUtility.YES,
								() => { SceneManager.Instance.GoToTitle(null); },
								true
							);
						} else {
							//リトライダイアログ
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
							() => {
								attempt(true);
							},
							// ダイアログを自動で閉じる処理をしない場合は全ての処理が終了したら必ず呼ぶこと
							null, true);
						}
					});
				}, retry);
			};

			attempt(false);
		}, true);
	}

	/// <summary>
	/// Loads the base unit's bundle after a successful composite; a failed load retries through
	/// this same method.
	/// </summary>
	private void LoadUnitAssetBundle() {
		List<int> ids = new List<int>();
		ids.Add(baseUnitModel.Id);
		assetHelper.LoadUnitAssetBundleComplite(ids, (WWW_ERROR_CODE errorCode) => {
			LoadedAssetBundle(errorCode);
		});
	}

	/// <summary>
	/// Hides the loading dialog, then shows the result, or a retry dialog if the load failed.
	/// </summary>
	private void LoadedAssetBundle(WWW_ERROR_CODE errorCode) {
		DialogManager.Instance.Hide(() => {
			if(errorCode == WWW_ERROR_CODE.Normal) {
				CreateResultView();
			} else {
				// リトライダイアログ
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
				() => {
					LoadUnitAssetBundle();
				},
				false);
			}
		});
	}

	/// <summary>
	/// Runs after the result overlay. The consumed material cells are removed from CellArray before
	/// they are destroyed, so later Sort or DestroyUnits calls do not touch destroyed objects. All
	/// selection totals are reset, and the preview is cloned again from the base.
	/// </summary>
	private void Refresh() {
		//削除してたモンスター
		foreach(CommonUnitCellController ctrl in selectedUnits) {
			mScrollController.CellArray.Remove(ctrl.gameObject);
			DestroyUnit(ctrl.gameObject);
		}
		selectedUnits.Clear();
		//再ソート
		mScrollController.Sort(Sorter);

		//各情報を初期化
		selectedCount = 0;
		ButtonEnable = false;

		previewExpGaugeObj.SetActive(false);
		levelLabel.color = new Color(253 / 255.0f, 245 / 255.0f, 211 / 255.0f, 1.0f);

		MaterialExp = 0;
		SetCost(0);
		SetSelectedNum(0);

		//ベースの情報更新
		UpdateBaseUnitInfo();
		previewUnitModel = UnitModel.Clone(baseUnitModel);

		// A max-level base whose evolution tutorial has not been cleared starts that tutorial.
		if(!MenuManager.Instance.IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Evolution) && baseUnitModel.IsMaxLv) {
			//進化チュートリアルへ
			EvolutionTutorial1();
		}
	}

	//カテゴリ変更
	private void ChangeList() {
		mScrollController.Stop();
	}

	private void ChangeListHideCallBack() {
	}

	private void ChangeListShowCallBack() {
		mScrollController.OffLock();
	}

	//なにかする前の処理
	public override bool BackMessage(bool goToTop = false) {
		return unitDetailView.BackMessage();
	}

	//--------------------------------
	// ソートダイアログ関連
	//--------------------------------
	public void SortMessage() {
		if(IsAnimation()) {
			return;
		}
		if(unitDetailView.isOpen) {
			return;
		}

		DialogManager.Instance.ShowSortDialog(Sort, true);
	}

	/// <summary>
	/// Updates the sort button sprite, reorders the cells, refreshes each cell's favorite flag,
	/// label and Disabled state, then jumps to the top.
	/// </summary>
	private void Sort() {
		sortButton.spriteId = sortButton.GetSpriteIdByName(GameUtility.GetSortSpriteName(sortType));
		//ソートしてからスクロール
		mScrollController.Sort(Sorter);

		foreach(GameObject cell in mScrollController.CellArray) {
			OnModified(cell);
		}

		mScrollController.Top(false);
	}

	//--------------------------------
	// 選択数
	//--------------------------------
	private void SetSelectedNum(int num) {
		// The 10 matches the selection limit enforced in RecievedCellMessage.
		selectedNumLabel.Text = string.Format("{0}/10", num);
	}

	//--------------------------------
	// 経験値
	//--------------------------------
	private int MaterialExp {
		get {
			return materialExp;
		}

		set {
			materialExp = value;
			materialExpLabel.Text = value.ToString();
		}
	}

	private void SetCost(int cost) {
		costNumLabel.Text = cost.ToString();
	}

	//--------------------------------
	// Sort
	//--------------------------------
	//ソート種類
	private GameUtility.SortType sortType {
		get {
			return MenuManager.Instance.SortType;
		}
		set {
			MenuManager.Instance.SortType = value;
		}
	}

	//ソートオブジェクト
	private IComparer Sorter {
		get {
			return MenuManager.Instance.GetCommonUnitCellSorter();
		}
	}

	private void OnModified(GameObject obj) {
		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		ctrl.Favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
		GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.unitModel);
		ctrl.Disabled = ctrl.Checked || ctrl.Favorite || ctrl.DeckedMark || !GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);
	}

	/// <summary>
	/// Inverse view of the button's Disable flag; ComposeMessage checks it before composing.
	/// </summary>
	public bool ButtonEnable {
		get {
			return !button.Disable;
		}

		set {
			button.Disable = !value;
		}
	}

	public bool LackOfMoney {
		set {
			lackOfMoneyObj.SetActive(value);
		}
	}

	/// <summary>
	/// The id argument is ignored; the base id is used instead. Any existing animation is destroyed
	/// first so showing the screen again does not stack copies. The animation is flipped when Dir
	/// is not 0.
	/// </summary>
	private void OnCreateUnitAnim(int id) {
		if(unitAnim != null) {
			unitFactory.DestroyUnitAnim(unitAnim);
		}
		unitAnim = unitFactory.CreateUnitAnim(baseUnitModel.Id, true, unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		if(unitAnim != null) {
			AnimationController anim = unitAnim.GetComponent<AnimationController>();
			anim.Flip = (baseUnitModel.Dir != 0);
		}
	}

	/// <summary>
	/// The overlay's callback refreshes the list. The complete action replays the slide hide and
	/// show from the current top index, keeping scrolling locked until the show finishes.
	/// </summary>
	public void CreateResultView() {
		// リザルト表示
		System.Action callback = () => {
			//成功したら
			Refresh();
		};

		System.Action complete = () => {
			mScrollController.Stop();
			//ちょっとアニメ
			mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, () => {
				mSlideAnimController.Show(mScrollController.GetShowTopIndex(), true, () => {
					mScrollController.OffLock();
				});
			});
			mScrollController.OnLock();
		};

		OverlayManager.Instance.ShowCompositionResult(callback, complete);
	}

	// 合成ベースボタンに対するチュートリアルその1
	private void EvolutionTutorial1() {
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_EVOLUTION_01, GameUtility.TutorialPosition.Middle, () => {
			
			GameManager.Instance.CreateTabArrow(GameUtility.TabType.Monster);

			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_EVOLUTION_02, GameUtility.TutorialPosition.LowerMiddle, () => {

				GameManager.Instance.DestroyTutorialArrow();
				MenuManager.Instance.SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Evolution);

			}, false);

		}, false);
	}
}
