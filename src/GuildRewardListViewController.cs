/*
 * Shows the guild's reward tiers in a scroll view. An animated Initialize requests rewards from
 * MenuManager, builds one reward item per BattleRewardData with a rank label, and slides the items
 * in. A GuildRewardNotFound error is treated as an empty list: the error is cleared, the
 * empty-list label is shown and the show animation is finished. Reward items can open a unit
 * detail overlay; the back message is passed to that overlay, the top message is ignored while it
 * is open, and Finish closes it. The header title depends on whether a battle period is active.
 */
using UnityEngine;

/// <summary>
/// GuildRewardListViewController
/// </summary>
public class GuildRewardListViewController : UIViewController, IContentsHeaderView
{
	const string TAG = "GuildRewardListViewController";
	
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	
	public GameObject noticeLabelObj;
	UIShadowTextController noticeLabel;
	
	AlphaAnimationController alphaAnimation;
	
	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;
	
	GameObject headerObject;
	
	/// <summary>
	/// Created in Awake over this view's transform and used by items through OpenUnitDetail.
	/// </summary>
	UnitDetailViewDelegate unitDetailView;
	
	void OnDestroy()
	{
	}
	
	protected override void Awake()
	{
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Start hides the notice label and sets alpha to 0, so that StartAppear fades the view in
		// from transparent.
		noticeLabelObj.SetActive(false);
		alphaAnimation.SetAlpha(0.0f);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		// Runs on every Initialize, but the headerObject guard builds the header only once.
		CreateHeader();
		
		mScrollController.OnLock();
		
		if (animated)
		{
			// The first callback runs after the slide-in succeeds; the second runs when no rewards
			// are found or the retry dialog is cancelled, and shows the empty-list text.
			RefreshList(
				() =>
				{
					FinishShowAnimation();
				},
				() =>
				{
					noticeLabelObj.SetActive(true);
					noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
					FinishShowAnimation();
				}
			);
		}
		else
		{
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
				mScrollController.OffLock();
				FinishShowAnimation();//アニメーションが完了したので呼ぶ
			});
		}
		
		headerView.Show(animated);
		alphaAnimation.StartAppear(null);
	}
	
	protected override void Finish(bool animated){
		base.Finish(animated);
		
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if (null != headerView)
		{
			headerView.Hide(animated);
		}
		
		alphaAnimation.StartDisappear(null);
		
		// Closes any open unit detail overlay as the view leaves.
		unitDetailView.Close();
		
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}
	
	void CreateHeader()
	{
		if (null != headerObject)
		{
			return;
		}
		
		headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		
		// Picks the header title from the battle period state.
		UpdateHeaderTitle();
		
		headerView.SetOffset(-50, 290);
	}
	
	void CreateList(BattleRewardResultModel result)
	{
		MenuFactory factory = MenuFactory.Instance;
		
		mScrollController.Initialize();
		
		// 条件毎にリストアイテムの作成.
		for(int i=0;i<result.rewards.Length;i++)
		{
			BattleRewardData data = result.rewards[i];
			
			GameObject scrollItemObj = factory.CreateRewardListItem();
			RewardListItemController resultItem = scrollItemObj.GetComponent<RewardListItemController>();
			
			// A maxLv of 0 marks the open-ended last tier: minLv 10 with maxLv 0 formats RANK2
			// with 10 and an empty string, minLv 3 with maxLv 3 uses the single-rank text, and
			// minLv 1 with maxLv 5 formats RANK2 with both values.
			if (0 == data.maxLv)
			{
				// ランク指定の最終要素は "以下" 表記
				resultItem.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK2, data.minLv, string.Empty), data, mScrollController.ListCamera, OpenUnitDetail);
			}
			else if (data.minLv == data.maxLv)
			{
				// ランク指定は範囲指定にしない
				resultItem.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK, data.minLv), data, mScrollController.ListCamera, OpenUnitDetail);
			}
			else
			{
				// ランク指定は範囲指定
				resultItem.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK2, data.minLv, data.maxLv), data, mScrollController.ListCamera, OpenUnitDetail);
			}
			
			UIScrollCellController cell = scrollItemObj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}
		
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// Puts the cells in their hidden state without animation so the Show(0, true) in
		// RefreshList slides them in.
		mSlideAnimController.Hide(0, false, null);
		// The empty-list text is set here for a response that has no rewards.
		if (0 == mScrollController.CellArray.Count)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
		}
	}
	
	void AddList(UIScrollCellController cell){
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}
	
	void showedCallback(){
		mScrollController.OffLock();
		FinishShowAnimation();//アニメーションが完了したので呼ぶ
	}
	void hidedCallBack(){
		mScrollController.OffLock();
		FinishHideAnimation();//アニメーションが完了したので呼ぶ
	}
	
	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation()){
			return;
		}
	}
	
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation()){
			return;
		}
	}
	
	public void ChangeMessage()
	{
	}
	
	public void TopMessage()
	{
		if (IsAnimation())
		{
			return;
		}
		
		// While the unit detail overlay is open, the header's top message does nothing.
		if (unitDetailView.isOpen)
		{
			return;
		}
		
		mScrollController.Top(true);
	}
	
	public override bool BackMessage(bool goToTop = false)
	{
		// The back message is handled only by the unit detail overlay, and its result is returned;
		// the base handler is not called.
		return unitDetailView.BackMessage();
	}
	
	void RefreshList(System.Action whenEnd, System.Action whenFailed)
	{
		noticeLabelObj.SetActive(false);
		
		System.Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			
			MenuManager.Instance.RequestGuildGetReward(
				(BattleRewardResultModel res) =>
				{
					DialogManager.Instance.Hide(
						() => {
							CreateList(res);
							
							// whenEnd runs before the scroll view is unlocked.
							mSlideAnimController.Show(0, true, () => {
								if (null != whenEnd)
								{
									whenEnd();
								}
								mScrollController.OffLock();
							});
						}
					);
				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(
						() => {
							// Not found is treated as empty, not as a failure: it is cleared and
							// whenFailed shows the empty-list text without a retry prompt.
							if (WWW_ERROR_CODE.GuildRewardNotFound == errorCode)
							{
								WWWManager.Instance.Clear();
								
								if (null != whenFailed)
								{
									whenFailed();
								}
							}
							else
							{
								DialogManager.Instance.ShowRetryDialog(
									StringUtility.ERROR_COMMUNICATION_TITLE,
									StringUtility.COMMUNICATION_RETRY,
									errorCode,
									() => { attempt(true); },
									whenFailed
								);
							}
						}
					);
				},
				retry
			);
		};
		
		attempt(false);
	}
	
	void OpenUnitDetail(int mid)
	{
		// Looks up the unit master by mid and opens it in the overlay with no callback.
		UnitMasterModel unit = MasterManager.Instance.GetUnit(mid);
		unitDetailView.OpenMaster(unit, null);
	}
	void UpdateHeaderTitle(){
		if (UserManager.Instance.IsBattlePeriod()) {
			headerView.SetTilte("mbh_f_hol");
			return;
		}
		headerView.SetTilte("mbh_f_hol2");
	}
}
