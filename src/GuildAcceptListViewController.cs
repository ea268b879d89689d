/*
 * Shows the pending join requests for the player's guild as a scrolling list and lets the player
 * accept one. On the first Initialize the view copies GuildManager's request users into a local
 * list and builds the header and list cells. After an accept, entries are removed from that local
 * list and the cells are rebuilt through UpdateList and RefreshList. The scroll view is locked
 * while a slide animation runs and unlocked in its completion callback; tap handlers return early
 * during any animation. An accept passes through a confirm dialog, a loading dialog and a server
 * request that can be retried.
 */
using UnityEngine;
using System.Collections.Generic;

#region GuildAcceptListView
/** @class GuildAcceptListViewController
 *
 */
public class GuildAcceptListViewController : UIViewController, IContentsHeaderView
{
	private new const string TAG = "GuildAcceptListViewController";
	
	/** 
	  * @name headerPrefab
	  * ヘッダービューPrefab(SetInspectorParameter).	
	  */
	#region HEADER_PREFAB
	public GameObject headerPrefab;
	#endregion
	private ContentsHeaderViewController headerView;
	
	/** 
	  * @name listViewObj 
	  * シンプルリストビューObject/Component(SetInspectorParameter).
	  */
	public GameObject listViewObj;
	private SimpleListViewController listView;

	public GameObject playerDetailPrefab;	
	
	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;

	/**
	  * エラーメッセージラベルObject/Component(SetInspectorParameter).	
	  */
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	
	/// <summary>
	/// Local copy of the requests. CreateList builds cells from it, and accept handling removes
	/// entries from it without asking the server again.
	/// </summary>
	private List<GuildRequestMemberModel> guildRequestMembers = new List<GuildRequestMemberModel>();
	
	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;
	
	/**
	  * 初期化.
	  */
	protected override void Awake()
	{
		base.Awake();

		mScrollController = GetComponentInChildren<UIScrollViewController>();		
		mSlideAnimController = GetComponent<UISlideAnimController>();

		listView = listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
	}
	
	bool submitButtonEnable;
	
	/// <summary>
	/// Makes Init run only on the first Initialize of this instance; later Initialize calls reuse
	/// the local list.
	/// </summary>
	bool isInitialized;
	void Init()
	{
		GuildGetRequestsResultModel requests = GuildManager.Instance.Requests;
		// Cleared first, so the copy never holds duplicates.
		guildRequestMembers.Clear();
		foreach (GuildRequestMemberModel m in requests.users) {
			guildRequestMembers.Add(m);
		}

		CreateHeader();
				
		// The text is set once here; CreateList decides on each rebuild whether it is visible.
		noticeLabel.Text = StringUtility.GUILD_ACCEPT_LIST_EMPTY;
		noticeLabelObj.SetActive(false); 
		
		CreateList();
		
		// Cells start hidden so that Initialize can slide them in.
		mSlideAnimController.Hide();
		listView.SetupSimple();
	}
	
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView
		= obj.GetComponent<ContentsHeaderViewController>();
		
		// Passes this view as the header's owner; the view implements IContentsHeaderView for it.
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_ssn");
		headerView.SetOffset(-50.0f, 290.0f);
	}
	
	void CreateList()
	{
		// The empty notice is visible only when no request is left, for example after the last one
		// is accepted.
		noticeLabelObj.SetActive(guildRequestMembers.Count == 0);
		
		// Runs before any cell is added, on every rebuild.
		mScrollController.Initialize();
		
		MenuFactory factory = MenuFactory.Instance;
		foreach (GuildRequestMemberModel m in guildRequestMembers) {
			GameObject obj = factory.CreateGuildMemberListItem();
			GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>();
			ctrl.SetupRequestMember(m);
			
			UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}
		
		// The slide animator gets the scroll controller's cell array only after every cell is
		// added, so it animates the current set.
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}
	
	void AddList(UIScrollCellController cell)
	{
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
			isInitialized = true;
		}

		// Locked before any showing starts. The animated path is unlocked at the end of
		// RefreshList and the non-animated path in showedCallback.
		mScrollController.OnLock();
		// The animated path rebuilds the cells and slides them in from index 0, then finishes the
		// show and hides the guild notification. The non-animated path shows the existing cells
		// from the current top index.
		if (animated) {
			RefreshList(delegate() {
				FinishShowAnimation();
				GuildManager.Instance.HideNotification();
			});
		} else {
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
		}
		headerView.Show(animated);
		alphaAnimation.StartAppear(null);
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		// Scrolling is stopped and locked before the hide slide; hidedCallBack unlocks it and
		// reports the end of the hide animation.
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if(headerView != null) {
			headerView.Hide(animated);
		}
		
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}
	
	void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	
	void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	public void RecievedCellMessage(GameObject obj)
	{
		if(IsAnimation()) return;

		MenuManager.Instance.PlaySeDecide();

		// When the member count equals the guild's maxMCnt, a limit dialog is shown and no request
		// is sent.
		if (GuildManager.Instance.Members.Count == GuildManager.Instance.Guild.maxMCnt) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ACCEPT_LIMIT_OVER, StringUtility.YES, null, true);
			return;
		}
		
		GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>();
		GuildRequestMemberModel m = ctrl.RequestModel;

		
		DialogManager.Instance.ShowGuildAcceptDialog(m, delegate() {
			
			// Declared as null first so that the retry callback inside the delegate can call
			// attempt again. The first call passes false and each retry passes true.
			System.Action<bool> attempt = null;
			attempt = delegate(bool retry) {
							
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				GuildManager.Instance.RequestGuildAccept(m, delegate() {
										DialogManager.Instance.Hide(delegate() {
											// On success the request is dropped locally after the
											// loading dialog hides, and closing the success dialog
											// runs UpdateList.
											guildRequestMembers.Remove(m);
											DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ACCEPT_SUCCESS, StringUtility.YES, UpdateList, true);
										});
									}, delegate(WWW_ERROR_CODE errorCode) {
										DialogManager.Instance.Hide(delegate() {
											// GuildAcceptFailed is handled as final: WWWManager is
											// cleared, the entry is dropped and the list is
											// refreshed. Any other error opens the retry dialog,
											// which calls attempt(true).
											if (errorCode == WWW_ERROR_CODE.GuildAcceptFailed) {
												WWWManager.Instance.Clear();
												guildRequestMembers.Remove(m);
												DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ACCEPT_FAILED, StringUtility.YES, UpdateList, true);
											} else {
												DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
																			attempt(true);
																		});
											}
										});
									}, retry);
			};
			attempt(false);			
		}, true);
	}

	public void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation()) return;
	}

	public void ChangeMessage()
	{
	}
	
	/// <summary>
	/// Scrolls the list back to its top unless an animation is running.
	/// </summary>
	public void TopMessage()
	{
		if(IsAnimation()) return;
		mScrollController.Top();
	}
	
	void ChangeListShowCallBack()
	{
		mScrollController.OffLock();
	}
	
	/// <summary>
	/// Slides the current cells out with animation, then rebuilds through RefreshList. The lock
	/// placed right after the hide starts blocks input until RefreshList's show callback unlocks
	/// it.
	/// </summary>
	void UpdateList()
	{	
		mScrollController.Stop();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate() {
			RefreshList(null);
		});
		
		mScrollController.OnLock();
	}
	
	/// <summary>
	/// Rebuilds the cells, snaps them hidden without animation, then slides them in from index 0.
	/// whenEnd runs before the scroll view is unlocked, and null is allowed.
	/// </summary>
	void RefreshList(System.Action whenEnd)
	{
		CreateList();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, delegate() {
			if(whenEnd != null) whenEnd();
			mScrollController.OffLock();
		});	
	}
}
#endregion
