/*
 * Shows the guild's list of recruits in a scroll view. The first Initialize builds the header once
 * and hides the empty-list label. An animated Initialize then fetches recruits from GuildManager,
 * builds one cell per member with the newest accessedAt first, and slides the cells in. The scroll
 * view is locked at the start of Initialize and Finish, and only the animation completion
 * callbacks unlock it and report back through FinishShowAnimation or FinishHideAnimation. A failed
 * request opens a retry dialog that runs the same request again with the retry flag set.
 */
using UnityEngine;

/// <summary>
/// GuildRecruitListViewController
/// </summary>
public class GuildRecruitListViewController : UIViewController, IContentsHeaderView
{
	const string TAG = "GuildRecruitListViewController";
	
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;

	public GameObject noticeLabelObj;
	UIShadowTextController noticeLabel;

	AlphaAnimationController alphaAnimation;
	
	public GameObject playerDetailPrefab;
	
	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;
	
	/// <summary>
	/// Set to the latest recruit response by RefreshList before the list is rebuilt.
	/// </summary>
	GuildGetRecruitsResultModel result;
	
	GameObject headerObject;
	
	/// <summary>
	/// Set at the top of Init so the header is only built the first time Initialize runs.
	/// </summary>
	bool isInitialized = false;
	
	protected override void Awake()
	{
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}
	
	void Init()
	{
		isInitialized = true;
		CreateHeader();
		
		noticeLabelObj.SetActive(false);
	}
	
	void CreateHeader()
	{
		// Guard so repeated calls never instantiate a second header under this view.
		if (null != headerObject)
		{
			return;
		}
		
		headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		// Passes this controller, which implements IContentsHeaderView, to the header; the search
		// view passes null here instead.
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		
		headerView.SetTilte("mbg_f_kpy");
		headerView.SetOffset(-50, 290);
	}
	
	void CreateList(GuildRequestMemberModel[] members)
	{
		// Prepares the scroll controller before this method adds any cells.
		mScrollController.Initialize();
		
		// Sorts newest first by accessedAt. Sorting happens in place, so the caller's array is
		// reordered.
		System.Array.Sort(members, (x, y) => (y.accessedAt.CompareTo(x.accessedAt)));
		MenuFactory factory = MenuFactory.Instance;
		
		// リストアイテムの作成.
		foreach(GuildRequestMemberModel member in members)
		{
			GameObject scrollItemObj = factory.CreateGuildMemberListItem();
			GuildMemberItemController resultItem = scrollItemObj.GetComponent<GuildMemberItemController>();
			resultItem.SetupRequestMember(member);
			
			UIScrollCellController cell = scrollItemObj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}
		
		// Hands the new cells to the slide animator so the Show and Hide calls that follow move
		// them.
		mSlideAnimController.SetCell(mScrollController.CellArray);
		
		// An empty result leaves no cells, so the notice label that Init and RefreshList hid is
		// shown with the empty-list text.
		if (0 == mScrollController.CellArray.Count)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.GUILD_MANAGE_INVITATION_LIST_EMPTY;
		}
	}
	
	/// <summary>
	/// Parents the cell under this view and sets this view as its target object before registering
	/// it with the scroll controller.
	/// </summary>
	void AddList(UIScrollCellController cell){
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		if (!isInitialized)
		{
			Init();
		}
		
		// Stays locked until one of the completion callbacks below calls OffLock.
		mScrollController.OnLock();
		// Only the animated path fetches data; the non-animated path just shows the existing cells
		// again from the current top index.
		if(animated){
			RefreshList(() => {
				mScrollController.OffLock();
				FinishShowAnimation();//アニメーションが完了したので呼ぶ
			});
		}else{
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, ()=>{
				mScrollController.OffLock();
				FinishShowAnimation();//アニメーションが完了したので呼ぶ
			});
		}
		
		// The header and fade start at once and run alongside the asynchronous request.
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
		
		// hidedCallBack unlocks the scroll view and reports the hide as finished.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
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
		// Only ignores the message during an animation; no other action follows.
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
		
		mScrollController.Top(true);
	}
	
	void RefreshList(System.Action whenEnd)
	{
		noticeLabelObj.SetActive(false);
		
		// Declared as null first so the lambda can call itself again from the retry dialog.
		System.Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			// The loading dialog is hidden again before the list is built or the retry dialog is
			// shown.
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			
			GuildManager.Instance.RequestGuildGetRecruits(
				(GuildGetRecruitsResultModel res) =>
				{
					DialogManager.Instance.Hide(
						() => {
							result = res;
							CreateList(res.users);
							
							// Puts the new cells into their hidden state without animation, so
							// that Show(0, true) slides them in from the first cell.
							mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
							
							mSlideAnimController.Show(0, true, () => {
								if (null != whenEnd)
								{
									whenEnd();
								}
							});
						}
					);
				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(
						() => {
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() => { attempt(true); },
								whenEnd
							);
						}
					);
				},
				retry
			);
		};
		
		// The first attempt is made with retry false.
		attempt(false);
	}
}
