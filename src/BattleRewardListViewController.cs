/*
 * Shows the battle reward list in one of two forms: rank-range rewards when isClass is false, and
 * battle-point rewards when it is true. The header's change button toggles between them.
 * Initialize and ChangeList lock scrolling and hide the cells before RefreshList fetches the
 * matching data. RefreshList then rebuilds the cells with CreateList or CreateClassList and slides
 * them in. A single unit detail view is shared by all rows. While it is open, the change and top
 * actions are ignored, and BackMessage is routed to it. A BattleRewardNotFound error shows an
 * empty list instead of a retry dialog.
 */
using UnityEngine;
using System;

public class BattleRewardListViewController : UIViewController, IContentsHeaderView {
	private const string TAG = "BattleRewardListViewController";

	#region delegate

	#endregion

	#region prefab variables

	public GameObject headerPrefab = null;

	#endregion

	#region instance variables

	private ContentsHeaderViewController headerView;
	public GameObject noticeLabelObj = null;
	private UIShadowTextController noticeLabel;
	private AlphaAnimationController alphaAnimation = null;
	private UIScrollViewController mScrollController = null;
	private UISlideAnimController mSlideAnimController = null;
	/// <summary>
	/// Created once in Awake under this transform and closed in Finish. Every row opens it through
	/// OpenUnitDetail.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView = null;
	/// <summary>
	/// ChangeList toggles this flag before SetChangeButton and RefreshList read it.
	/// </summary>
	private bool isClass = false;

	#endregion

	#region event handler

	#endregion

	#region public method

	#endregion

	#region private method

	#endregion

	#region Life cycle

	protected override void Awake ()
	{
		base.Awake ();
		
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();

		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();

		alphaAnimation = GetComponent<AlphaAnimationController>();

		// 1つしかいらないので作ってしまう
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
	}

	// Use this for initialization
	protected override void Start ()
	{
		CreateHeader();

		noticeLabelObj.SetActive(false);

		alphaAnimation.SetAlpha(0.0f);
		
		base.Start ();
	}
	
	#endregion

	#region override method
	
	void CreateHeader ()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		headerView = obj.GetComponent<ContentsHeaderViewController>();
		// Unlike the ranking view, the header is built with the Slide change type.
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Slide);
		headerView.SetOffset(-50.0f, 290f);

		// The title is set at creation and then refreshed after each successful response.
		UpdateHeaderTitle();
		SetChangeButton();
	}

	void CreateList (BattleRewardResultModel result)
	{
		MenuFactory factory = MenuFactory.Instance;

		mScrollController.Initialize();

		for (int i = 0; i < result.rewards.Length; ++i)
		{
			BattleRewardData data = result.rewards[i];

			GameObject obj = factory.CreateRewardListItem();
			RewardListItemController controller = obj.GetComponent<RewardListItemController>();

			// Worked labels: minLv 101 with maxLv 0 uses RANK2 with an empty upper bound. minLv
			// and maxLv both 1 use the single-rank format. Values 2 to 10 use RANK2 with both
			// bounds.
			if (data.maxLv == 0)
			{
				controller.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK2, data.minLv, string.Empty), data, mScrollController.ListCamera, OpenUnitDetail);
			}
			else if (data.minLv == data.maxLv)
			{
				controller.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK, data.minLv), data, mScrollController.ListCamera, OpenUnitDetail);
			}
			else
			{
				controller.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK2, data.minLv, data.maxLv), data, mScrollController.ListCamera, OpenUnitDetail);
			}

			UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}

		mSlideAnimController.SetCell(mScrollController.CellArray);
		// New cells start hidden. RefreshList then shows them animated from index 0.
		mSlideAnimController.Hide(0, false, null);

		noticeLabelObj.SetActive(false);
		if (mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
		}
	}

	void CreateClassList (ClassRewardResultModel result)
	{
		MenuFactory factory = MenuFactory.Instance;
		
		mScrollController.Initialize();
		
		for (int i = 0; i < result.rewards.Length; ++i)
		{
			ClassRewardData data = result.rewards[i];
			
			GameObject obj = factory.CreateRewardListItem();
			RewardListItemController controller = obj.GetComponent<RewardListItemController>();

			// Each class reward is labelled by its battle point value, bPoint.
			controller.SetupClass(string.Format(StringUtility.REWARD_CONDITION_TITLE_BP, data.bPoint), data, mScrollController.ListCamera, OpenUnitDetail);
			
			UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}
		
		mSlideAnimController.SetCell(mScrollController.CellArray);
		mSlideAnimController.Hide(0, false, null);

		noticeLabelObj.SetActive(false);
		if (mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
		}
	}
	
	void AddList (UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	/// <summary>
	/// The animated path fetches rewards. On failure, it shows the empty notice and still finishes
	/// the show animation. The header is shown immediately without waiting for the request. The
	/// non-animated path shows the existing cells from the current top index.
	/// </summary>
	protected override void Initialize (int arg, bool animated)
	{
		base.Initialize(arg, animated);

		mScrollController.OnLock();

		if (animated)
		{
			RefreshList(
				delegate {
					FinishShowAnimation();
				},
				delegate {
					noticeLabelObj.SetActive(true);
					noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
					FinishShowAnimation();
				});

			// 報酬自体はここで取り直す
		}
		else
		{
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, delegate() {
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		}

		headerView.Show(animated);
		alphaAnimation.StartAppear(null);
	}

	protected override void Finish (bool animated)
	{
		base.Finish(animated);

		// スクロールできないようにする
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if (headerView != null)
		{
			headerView.Hide(animated);
		}
		
		alphaAnimation.StartDisappear(null);
		
		// Closes the detail view so it does not stay open after this screen leaves.
		unitDetailView.Close();
		
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	private void showedCallback()
	{
		// スクロールできるようにする
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	
	private void hidedCallBack()
	{
		// スクロールできるようにする
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	public void RecievedCellMessage (GameObject obj)
	{
		if (IsAnimation())
		{
			return ;
		}
	}
	
	public void RecievedCellLongMessage (GameObject obj)
	{
		if (IsAnimation())
		{
			return ;
		}
	}

	public void ChangeMessage ()
	{
		if (IsAnimation())
		{
			return ;
		}

		// Ignored while the detail view is open, so the list cannot change underneath it.
		if (unitDetailView.isOpen)
		{
			return ;
		}

		MenuManager.Instance.PlaySeDecide();

		ChangeList();
	}

	// 一番上に
	public void TopMessage ()
	{
		if (IsAnimation())
		{
			return ;
		}

		if (unitDetailView.isOpen)
		{
			return ;
		}
		
		mScrollController.Top(true);
	}
	
	public override bool BackMessage (bool goToTop = false)
	{
		// Back handling is delegated entirely to the detail view, and its result is returned.
		return unitDetailView.BackMessage();
	}

	private void SetChangeButton ()
	{
		string[] adr = {
			"mbh_b_class",
			"mbh_b_jyuni"
		};

		// Worked values: isClass false selects index 0 and true selects index 1.
		headerView.SetChangeButtonSprite(adr[isClass ? 1 : 0]);
	}

	/// <summary>
	/// The flag is toggled first so the later sprite update and request use the new list. The
	/// header, scrolling and notice are cleared before the cells slide out from index 0, and
	/// loading continues in ChangeListHideCallBack.
	/// </summary>
	private void ChangeList ()
	{
		isClass = !isClass;
		
		// ちょっと早めに、ボタンを消しておく
		mScrollController.Stop();

		if (headerView != null)
		{
			headerView.Hide(true);
		}

		noticeLabelObj.SetActive(false);
		mScrollController.OnLock();
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
		
		mSlideAnimController.Hide(0, true, ChangeListHideCallBack);
	}
	
	private void ChangeListHideCallBack ()
	{
		// The sprite is updated while the header is hidden, so the new sprite appears when it is
		// shown again.
		SetChangeButton();

		RefreshList(
			// OK 
			delegate {
				headerView.Show(true);
			},

			// NG
			delegate {
				headerView.Show(true);
				// 空を表示する
				noticeLabelObj.SetActive(true);
				noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
			});
	}
	
	private void ChangeListShowCallBack ()
	{
		// スクロールできるようにする
		mScrollController.OffLock();
	}

	/// <summary>
	/// The branch is chosen once from isClass at call time. A retry calls the same closure, so it
	/// repeats the same kind of request with retry set to true.
	/// </summary>
	private void RefreshList (Action whenEnd, Action whenFailed)
	{
		Action<bool> attempt = null;

		if (isClass)
		{
			attempt = delegate(bool retry) {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				
				MenuManager.Instance.RequestClassGetReward(delegate(ClassRewardResultModel res) {
					
					// ここでもう一度タイトルを書き直す
					UpdateHeaderTitle();
					DialogManager.Instance.Hide(delegate() {
						// リスト更新
						CreateClassList(res);
						// The old cells are hidden at once from the current top index. The new
						// cells then slide in from index 0.
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
						mSlideAnimController.Show(0, true, delegate() {
							if (whenEnd != null)
								whenEnd();
							
							mScrollController.OffLock();
						});
					});
				}, delegate(WWW_ERROR_CODE errorCode) {
					DialogManager.Instance.Hide(delegate() {
						
						// A missing reward clears WWWManager and goes straight to whenFailed
						// without a retry dialog. Any other error offers a retry, and declining it
						// runs whenFailed.
						if (errorCode == WWW_ERROR_CODE.BattleRewardNotFound) {
							// データはWWWから読み出しているのでこちらを消す
							WWWManager.Instance.Clear();
							// 報酬が存在しない
							if (whenFailed != null)
								whenFailed();
						}
						else {
							// リトライ付きのダイアログに
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								delegate { // retry
									attempt(true);
								},
								whenFailed,
								true
							);
						}
					});
				}, retry);
			};
		}
		else
		{
			attempt = delegate(bool retry) {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				
				MenuManager.Instance.RequestBattleGetReward(delegate(BattleRewardResultModel res) {

					// ここでもう一度タイトルを書き直す
					UpdateHeaderTitle();
					DialogManager.Instance.Hide(delegate() {
						// リスト更新
						CreateList(res);
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
						mSlideAnimController.Show(0, true, delegate() {
							if (whenEnd != null)
								whenEnd();
														
							mScrollController.OffLock();
						});
					});
				}, delegate(WWW_ERROR_CODE errorCode) {
					DialogManager.Instance.Hide(delegate() {

						if (errorCode == WWW_ERROR_CODE.BattleRewardNotFound) {
							// データはWWWから読み出しているのでこちらを消す
							WWWManager.Instance.Clear();
							// 報酬が存在しない
							if (whenFailed != null)
								whenFailed();
						}
						else {
							// リトライ付きのダイアログに
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								delegate { // retry
									attempt(true);
								},
								whenFailed,
								true
							);
						}
					});
				}, retry);
			};
		}
		attempt(false);
	}
	
	// ユニット詳細画面表示
	private void OpenUnitDetail (int mid)
	{
		UnitMasterModel model = MasterManager.Instance.GetUnit(mid);
		unitDetailView.OpenMaster(model, null);
	}

	/// <summary>
	/// The title depends only on IsBattlePeriod.
	/// </summary>
	void UpdateHeaderTitle ()
	{
		// タイトルを更新
		if (UserManager.Instance.IsBattlePeriod())
		{
			// 戦績公開中
			headerView.SetTilte("mbh_f_hol");
		}
		else
		{
			// 戦績集計中
			headerView.SetTilte("mbh_f_hol2");
		}
	}

	#endregion
}
