/*
 * Shows a page of guild member candidates fetched from the server and lets the user invite one.
 * RefreshList sends the search, FillMembers shuffles the result into membersPool, RefreshMember
 * moves up to 25 of them into members, and CreateList turns members into scroll cells and hands
 * them to the slide animation. Tapping a cell opens a recruit dialog. A successful invite removes
 * that member from members and rebuilds the list through UpdateList. The scroll view is locked
 * while loading and animating and is unlocked in the completion callbacks, so any new path that
 * calls OnLock needs a matching OffLock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildSearchMemberResultListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildSearchMemberResultListViewController";

	/// <summary>
	/// Page size for RefreshMember: a pool of 60 members yields pages of 25, 25 and 10.
	/// </summary>
	private const int MEMBER_LIMIT_PER_VIEW = 25;

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject refreshButtonObj;

	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	private AlphaAnimationController alphaAnimation;

	/// <summary>
	/// members is the page currently shown as cells. membersPool holds shuffled results that have
	/// not been shown yet. Entries leave the pool once they are paged in, so an empty pool means a
	/// new server request is needed.
	/// </summary>
	List<GuildSimpleMemberListModel> members = new List<GuildSimpleMemberListModel>();
	List<GuildSimpleMemberListModel> membersPool = new List<GuildSimpleMemberListModel>();

	/// <summary>
	/// noticeLabelObj must already be assigned when Awake runs, because its component is read here.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		this.mScrollController = this.GetComponentInChildren<UIScrollViewController>();
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
		this.noticeLabel = this.noticeLabelObj.GetComponent<UIShadowTextController>();
		this.alphaAnimation = this.GetComponent<AlphaAnimationController>();
	}

	/// <summary>
	/// The view starts fully transparent and stays hidden until Initialize calls StartAppear. The
	/// empty-list notice stays off until CreateList decides it is needed.
	/// </summary>
	protected override void Start()
	{
		CreateHeader();
		
		this.alphaAnimation.SetAlpha(0.0f);
		this.noticeLabelObj.SetActive(false);

		base.Start();
	}

	/// <summary>
	/// Passes this view to Build as the header's IContentsHeaderView and places the header at local
	/// origin with a fixed title key and offset.
	/// </summary>
	private void CreateHeader()
	{
		GameObject headerObj = Instantiate(this.headerPrefab) as GameObject;
		headerObj.transform.parent = this.gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;

		this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetTilte("mbg_f_mky");
		this.headerView.SetOffset(-50.0f, +290.0f);
	}

	/// <summary>
	/// Rebuilds all cells from members after every change to members, reinitializing the scroll
	/// controller first. The sort is done in place, so members and the cell array share the same
	/// order. The slide controller is then given the new cell array so that later Show and Hide
	/// calls animate these cells.
	/// </summary>
	private void CreateList()
	{
		this.mScrollController.Initialize();

		MenuFactory factory = MenuFactory.Instance;
		// Newest accessedAt first.
		this.members.Sort((x, y) => y.accessedAt.CompareTo(x.accessedAt));
		foreach ( GuildSimpleMemberListModel model in members)
		{
			GameObject itemObj = factory.CreateGuildMemberListItem();
			GuildMemberItemController ctrl = itemObj.GetComponent<GuildMemberItemController>();
			ctrl.SetupSimple(model);
			UIScrollCellController cell = itemObj.GetComponent<UIScrollCellController>();
			this.AddList(cell);
		}
		this.mSlideAnimController.SetCell(this.mScrollController.CellArray);

		noticeLabelObj.SetActive(false);
		// The notice appears only for an empty page, for example when the server returned no users
		// or the last member on the page was invited.
		if ( this.mScrollController.CellArray.Count == 0 ) {
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.GUILD_INVITE_LIST_EMPTY;
		}
	}

	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = this.gameObject.transform;
		cell.targetObject = this.gameObject;
		this.mScrollController.AddCell(cell);
	}

	/// <summary>
	/// In the animated case the list is fetched from the server before it is shown. In the
	/// non-animated case the existing cells are simply slid in again. Both paths unlock scrolling
	/// and call FinishShowAnimation. If loading fails, the view also pops itself off the navigation
	/// stack.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// 表示されるまでスクロールさせない
		this.mScrollController.OnLock();

		if (animated)
		{
			this.RefreshList(
			whenEnd: () =>
			{
				this.mScrollController.OffLock();
				this.FinishShowAnimation();
			},
			whenFailed: () =>
			{
				this.mScrollController.OffLock();
				this.FinishShowAnimation();
				this.navigation.PopViewController(true, 3);
			});
		}
		else
		{
			this.mSlideAnimController.Show(this.mScrollController.GetShowTopIndex(), animated, () =>
			{
				this.mScrollController.OffLock();
				this.FinishShowAnimation();
			});
		}
		this.headerView.Show(animated);
		this.alphaAnimation.StartAppear();
	}

	/// <summary>
	/// Stops and locks scrolling so no input reaches the cells while they slide out. hidedCallBack
	/// releases the lock and reports that hiding has ended.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		this.mScrollController.Stop();
		this.mScrollController.OnLock();

		if (this.headerView != null) {
			this.headerView.Hide(animated);
		}

		this.alphaAnimation.StartDisappear();

		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, this.hidedCallBack);
	}

	void hidedCallBack()
	{
		this.mScrollController.OffLock();

		this.FinishHideAnimation();
	}

	/// <summary>
	/// Taps are ignored during animations. After the recruit dialog is confirmed, an invite is sent
	/// for the member's id. The attempt closure calls itself with retry set to true from the retry
	/// dialog, so each failure can be retried again.
	/// </summary>
	public void RecievedCellMessage(GameObject obj)
	{
		if (this.IsAnimation())
		{
			return;
		}

		MenuManager.Instance.PlaySeDecide();
		GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>();
		DialogManager.Instance.ShowGuildRecruitDialog(
		ctrl.SimpleModel,
		() =>
		{
			Action<bool> attempt = null;
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
				GuildManager.Instance.RequestGuildInviteMember(
					ctrl.SimpleModel.id,
					() => {
						DialogManager.Instance.Hide(() => {
							string message = StringUtility.GUILD_INVITE_SUCCESS;
							DialogManager.Instance.ShowSimpleDialog(
								message,
								StringUtility.YES,
								() => {
									// Only the current page shrinks (for example, 25 cells become
									// 24). The pool is not touched, and once the page reaches zero
									// CreateList shows the empty notice.
									this.members.Remove(ctrl.SimpleModel);
									this.UpdateList();
								}
							);
						});
					},
					( WWW_ERROR_CODE errorCode ) => {
						DialogManager.Instance.Hide(() => {
							// These three known errors clear WWWManager's error state and show a
							// plain message with no retry. Any other code goes to the retry
							// dialog.
							if ( errorCode == WWW_ERROR_CODE.GuildUserAlreadyRequested ) {
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_USER_ALREADY_REQUESTED
								);
							} else if ( errorCode == WWW_ERROR_CODE.GuildAlreadyJoined ) {
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_ERROR_ALREADY_JOINED
								);
							} else if( errorCode == WWW_ERROR_CODE.GuildMemberFull ) {
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_MEMBER_FULL
								);
							} else {
								string message = StringUtility.COMMUNICATION_RETRY;
								DialogManager.Instance.ShowRetryDialog(
									StringUtility.ERROR_COMMUNICATION_TITLE,
									message,
									errorCode,
									() => { attempt(true); }
								);
							}
						});
					},
					retry
				);
			};
			attempt(false);
			
		});
	}

	public void RecievedCellLongMessage(GameObject obj)
	{
		if (this.IsAnimation())
		{
			return;
		}
	}

	public void ChangeMessage()
	{
		
	}

	public void TopMessage()
	{
		if (this.IsAnimation())
		{
			return;
		}

		this.mScrollController.Top(true);
	}

	/// <summary>
	/// On success, the results fill the pool, the first page is taken, the cells are built, and
	/// then they are animated in from index 0. whenEnd may be null. Both known errors and a
	/// cancelled retry dialog end in whenFailed.
	/// </summary>
	private void RefreshList( Action whenEnd, Action whenFailed )
	{
		noticeLabelObj.SetActive(false);

		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			GuildManager.Instance.RequestGuildSearchMember(
				2, 0,
				(GuildSearchMemberResultModel res)=>{
					
					DialogManager.Instance.Hide(() =>{
						FillMembers( res.users );
						RefreshMember();
						CreateList();
						
						// Puts the new cells into their hidden state instantly, so the following
						// Show animates them in from the top rather than from wherever they
						// currently sit.
						this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), false, null);
						this.mSlideAnimController.Show(0, true, () => {
							if( whenEnd != null ) {
								whenEnd();
							}
						});						
					});	
				},
				(WWW_ERROR_CODE errorCode)=>{
					DialogManager.Instance.Hide(() =>{
						if( errorCode == WWW_ERROR_CODE.GuildUserAlreadyRecruited ) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_ALREADY_RECRUITED,
								StringUtility.YES,
								whenFailed
							);
						} else if( errorCode == WWW_ERROR_CODE.GuildMemberFull ) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_MEMBER_FULL,
								StringUtility.YES,
								whenFailed
							);
						} else {
							string message = StringUtility.COMMUNICATION_RETRY;
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								message,
								errorCode,
								 () => { attempt(true); },
								whenFailed
							);
						}
					});
				},
				retry
			);
		};
		attempt(false);
	}

	/// <summary>
	/// First the current cells slide out. Only then are the new cells built, reset to hidden, and
	/// slid in. Scrolling stays locked until that final Show completes.
	/// </summary>
	void UpdateList()
	{
		this.mScrollController.Stop();
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), true, () => {
			this.CreateList();
			this.mSlideAnimController.Hide(0, false, null);
			this.mSlideAnimController.Show(0, true, () => {
				this.mScrollController.OffLock();
			});
		});
		this.mScrollController.OnLock();
	}

	/// <summary>
	/// When the pool is empty, the list is fetched from the server again. Otherwise the next page
	/// of up to 25 comes straight from the pool without any network call.
	/// </summary>
	private void RefreshMessage(int index)
	{
		if ( this.membersPool.Count == 0 ) {
			this.mScrollController.OnLock();
			this.RefreshList(
			whenEnd: () => {
				this.mScrollController.OffLock();
			},
			whenFailed: () => {
				this.mScrollController.OffLock();
				this.navigation.PopViewController(true, 3);
			});
		} else {
			this.RefreshMember();
			this.UpdateList();
		}
	}

	/// <summary>
	/// The received array is shuffled in place before being copied, and the copy replaces anything
	/// left in the pool. The pool order is therefore random, while each page is re-sorted by
	/// accessedAt in CreateList.
	/// </summary>
	void FillMembers(GuildSimpleMemberListModel[] memberList)
	{
		MenuUtility.Shuffle<GuildSimpleMemberListModel>(memberList);
		this.membersPool.Clear();
		foreach( GuildSimpleMemberListModel member in memberList )
		{
			membersPool.Add(member);
		}
	}

	/// <summary>
	/// Takes members from the front of the pool: a pool of 30 leaves members at 25 and the pool at
	/// 5, and the next call gives 5 and 0.
	/// </summary>
	void RefreshMember()
	{
		members.Clear();
		for( int i = 0; i < MEMBER_LIMIT_PER_VIEW; ++i )
		{
			if ( membersPool.Count == 0 ) {
				break;
			}
			members.Add(membersPool[0]);
			membersPool.RemoveAt(0);
		}
	}
}
