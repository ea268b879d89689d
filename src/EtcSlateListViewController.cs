/*
 * Shows the slate reward list: one scroll cell per reward in the master list, disabled when the
 * user's slate count and receive history do not allow the reward. The items are rebuilt and the
 * owned count refreshed on every Initialize, with scrolling locked until the slide-in ends.
 * Tapping a cell runs local checks on box space, box expansion or stamina drug capacity for that
 * reward type. It then requests the reward, shows the reward dialog and any new unit's cut-in, and
 * marks the cell received. A unit detail view can be opened from a cell and takes over back
 * handling.
 */
using UnityEngine;
using System;

public class EtcSlateListViewController : UIViewController , IContentsHeaderView
{
	private const string TAG = "EtcSlateListViewController";
	
	private ContentsHeaderViewController headerView;
	
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;

	public GameObject textBoxTitleObj;
	private UIShadowTextController textBoxTitle;
	public GameObject textBoxNumberObj;
	private UIShadowTextController textBoxNumber;

	public GameObject unitGetCutInViewPrefab;
	private UnitGetCutinViewController unitGetCutInView;
	
	//スライドアニメ
	private UISlideAnimController mSlideAnimController;
	
	//リスト表示窓
	private UIScrollViewController mScrollController;

	private AlphaAnimationController alphaAnimation;		//フェードアニメ
	
	/// <summary>
	/// Opened from a cell through OpenUnitDetail. While it is open, cell taps and the top action
	/// are ignored.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;
	
	private AssetBundleHelper assetHelper;

	private bool isInitialized;

	
	protected override void Awake()
	{
		base.Awake();
		
		mSlideAnimController = GetComponent<UISlideAnimController>();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();

		textBoxTitle = textBoxTitleObj.GetComponent<UIShadowTextController>();
		textBoxNumber = textBoxNumberObj.GetComponent<UIShadowTextController>();

		alphaAnimation = GetComponent<AlphaAnimationController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
	}
	
	private void Init()
	{
		CreateHeader();
		noticeLabelObj.SetActive(false);

		textBoxTitle.Text = StringUtility.OWNED_SLATE_TITLE;

		assetHelper = AssetBundleHelper.Create(gameObject);
	}
	
	/// <summary>
	/// Unlike the header and labels, the item list is rebuilt on every call, so it reflects the
	/// current slate count and history.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		//最初の１回だけ処理を実行する
		if(!isInitialized)
		{
			Init();
			isInitialized = true;
		}
		// The owned slate count is set on each Initialize.
		textBoxNumber.Text = UserManager.Instance.User.Slate.ToString();
		// The header and slide always animate here, whatever the animated argument is.
		headerView.Show(true);
		mScrollController.OnLock();
		alphaAnimation.StartAppear();
		
		CreateItems();
        mSlideAnimController.Show(0, true, showedCallback);
	}
	
	//完了してmScrollControllerのロック解除
	void showedCallback()
	{
		// Refreshes the receivable reward count and runs the tutorial check only after the
		// slide-in, then unlocks scrolling.
		MenuManager.Instance.RenewalReceivableSlateRewardCount();
		MenuManager.Instance.CheckSlateListTutorial();
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if(headerView != null) headerView.Hide(animated);
		alphaAnimation.StartDisappear();
		// Closes any open unit detail so it does not stay over the list while the list slides out.
		unitDetailView.Close();
		mScrollController.OnLock();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}
	
	//完了してmScrollControllerのロック解除
	void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}
	
	private void CreateHeader()
	{
		// Uses the factory's header rather than a prefab field.
		GameObject clone = MenuFactory.Instance.CreateHeaderView();
		
		clone.transform.parent = gameObject.transform;
		clone.transform.localPosition = Vector3.zero;
		
		headerView = clone.GetComponent<ContentsHeaderViewController>();
		
		headerView.Build(this);
		headerView.SetTilte("mes_f_skk");
		
		headerView.SetOffset(-50, 290);
	}



	private void CreateItems()
	{
		//ユーザの所持報酬券・入手履歴を取得
		int reCnt = UserManager.Instance.User.Slate;
		int[] reHis = UserManager.Instance.User.SlateReHis;

		mScrollController.Initialize();

		foreach (SlateRewardMasterModel model in MasterManager.Instance.SlateRewardList)
		{
			GameObject clone  = MenuFactory.Instance.CreateSlateListItem();
			
			SlateListItemController cell = clone.GetComponent<SlateListItemController>();

			//モデルと入手可能不可能の判定を渡し、セットアップ
			cell.Setup(model, reCnt, reHis, OpenUnitDetail, RecievedCellMessage);
			
			clone.transform.parent = gameObject.transform;
			
			UIScrollCellController cellController = clone.GetComponent<UIScrollCellController>();
			cellController.targetObject = gameObject;
			
			//入手可能か不可能を１ビットで渡す
			cellController.Disabled = !GameUtility.SlateReceivable(model, reCnt, reHis);
			
			mScrollController.AddCell(cellController);
		}
		
		
		mSlideAnimController.SetCell(mScrollController.CellArray);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex());

		noticeLabelObj.SetActive(false);
		if(mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.SLATE_LIST_EMPTY;
		}
	}
	
	private void RecievedCellMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}
		if(unitDetailView.isOpen)
		{
			return;
		}
		
		SlateListItemController ctrl = obj.GetComponent<SlateListItemController>();
		SlateRewardMasterModel model = ctrl.slateRewardMasterModel;

		// Unit rewards need one free slot: with MonMax 100 and 100 units held, max is 99, so the
		// box-limit dialog appears with 1 and no request is sent.
		if (GameUtility.IsLoginBonusTypeUnit(model.reType)) {
			int cur = UserManager.Instance.User.UnitCount;
			int max = UserManager.Instance.User.MonMax - 1;	//モンスターを受け取れるかで警告を出す（ボックスモンスター用）
			if (max < cur) {
				DialogManager.Instance.ShowUnitBoxLimitDialog(cur - max, UnitBoxLimitType.Slate);
				return;
			}
		} else if (model.reType == 901) {
			// reType 901 is refused once GetMonMax has reached EXT_MONSTER_BOX_LIMIT.
			if (GameUtility.EXT_MONSTER_BOX_LIMIT <= UserManager.Instance.GetMonMax()) {
				DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MONSTER_BOX_LIMIT, StringUtility.YES);
				return;
			}
		} else if (model.reType == 900) {
			// reType 900 is refused when the drugs held plus reCnt would exceed STA_DRUG_NUM_MAX:
			// with a maximum of 10, 8 held and reCnt 3, the total of 11 is over.
			if (GameUtility.STA_DRUG_NUM_MAX < UserManager.Instance.User.StaDrug + model.reCnt) {
				DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
				return;
			}
		}

		int reid = model.id;
		Action<bool> attempt = null;
		// Self-referencing delegate so the retry dialog can send the same request again with retry
		// set to true.
		attempt = delegate(bool retry) {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			MenuManager.Instance.RequestReceiveSlateReward(reid, delegate(ReceiveSlateRewardResultModel res) {
				// The receivable count is refreshed as soon as the request succeeds, before any
				// dialog is shown.
				MenuManager.Instance.RenewalReceivableSlateRewardCount();
				
				//今報酬を受け取ったモンスターを表示
				DialogManager.Instance.Hide(delegate() {
					DialogManager.Instance.ShowLoginBonusRewardDialog(model.reType, model.reCnt, StringUtility.SLATE_REWARD_ACHIEVED_TITLE, StringUtility.SLATE_REWARD_ACHIEVED_EXPLAIN, StringUtility.YES, delegate(){
                        ShowNewUnit(res.unit, delegate(){
                            // The cell is marked received only after the reward dialog and any
                            // new-unit cut-in have finished.
                            ctrl.Receive();
                            MenuManager.Instance.CheckBattleTicketTutorial();
                        });
                    });
				});
			}, delegate(WWW_ERROR_CODE errorCode) {
				DialogManager.Instance.Hide(delegate() {
					if (errorCode == WWW_ERROR_CODE.SlateRewardAlreadyReceived) {
						//既に受け取り済み
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.SLATE_ALREADY_RECEIVED, StringUtility.YES, delegate() {
							// The server says the reward was already taken, so the cell is marked
							// received to match.
							ctrl.Receive();
						});
					} else if (errorCode == WWW_ERROR_CODE.SlateLackError) {
						//報酬券不足
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_SLATE, StringUtility.YES);
					} else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver) {
						//スタミナドリンク制限
                        WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.OK);
					} else {
						// Any error not handled above offers a retry of the same reward request.
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
							attempt(true);
						});
					}
				});
			}, retry);
		};
		attempt(false);
	}

	public void ChangeMessage()
	{
	}
	
	public void TopMessage()
	{
		if(IsAnimation())
		{
			return;
		}
		if(unitDetailView.isOpen)
		{
			return;
		}
		mScrollController.Top();
	}
	//アニメーション中以外はすべてのバックボタンを効かせない場合はこの部分は不要
	public override bool BackMessage(bool goToTop = false)
	{
		// Back handling is passed to the unit detail view, and goToTop is not used.
		return unitDetailView.BackMessage();
	}
	
	private void OpenUnitDetail(int mid)
	{
		UnitMasterModel model = MasterManager.Instance.GetUnit(mid);
		// Opens the master data for the unit with no further callback.
		unitDetailView.OpenMaster(model, null);
	}
	
	
	private GameObject CreateNewUnitInfo()
	{
		GameObject clone = Instantiate(unitGetCutInViewPrefab) as GameObject;
		unitGetCutInView = clone.GetComponent<UnitGetCutinViewController>();
		return clone;
	}
	private void ShowNewUnit(AddUnitModel unit, Action whenEnd)
	{
		
		// whenEnd is passed as the overlay's close callback. If the unit is null or not new, no
		// overlay is shown and whenEnd runs at once.
		if (unit != null && unit.IsNew) {
			OverlayManager.Instance.ShowOverlay(delegate(Action<GameObject> start) {
				assetHelper.LoadUnitAssetBundle(unit.mid, delegate(int mid) {
					GameUtility.Assert(mid == unit.mid, TAG, "incorrect");
					GameObject prefab = CreateNewUnitInfo();
					unitGetCutInView.SetUp(unit.muid, false, false);
					start(prefab);
				});
			}, whenEnd);
		} else if (whenEnd != null) {
			whenEnd();
		}
	}
}
