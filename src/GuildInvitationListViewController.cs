/*
 * Shows the guild invitations the player has received and lets them accept one. Initialize builds
 * the header once and locks scrolling. When animated it fetches the invitations from the server;
 * otherwise it only slides in the cells already present. Either path ends in showedCallback, which
 * unlocks scrolling and reports that the show animation is finished. Accepting an invitation
 * replaces the navigation root with the guild top view. A "guild not found" reply slides the list
 * out and fetches it again without the rejected guild, and Finish runs the same steps in reverse,
 * ending in hidedCallback.
 */
using UnityEngine;
using System;

public class GuildInvitationListViewController
	: UIViewController, IContentsHeaderView
{
#region TAG

	private const string TAG = "GuildInvitationListViewController";

#endregion

#region SERIALIZE

	/// <summary>
	/// Instantiated at most once, by CreateHeader, because headerObject guards against a second
	/// copy.
	/// </summary>
	public GameObject headerPrefab;

    /// <summary>
    /// Shown when the fetched list is empty or the user gives up on a failed fetch; it is hidden in
    /// Start and at the start of every RefreshList.
    /// </summary>
    public GameObject noticeLabelObj;

#endregion

#region MEMBER

	/// <summary>
	/// Stays null until CreateHeader runs, which is why Finish checks it before hiding.
	/// </summary>
	private ContentsHeaderViewController headerView;

    private UIShadowTextController noticeLabel;

    /// <summary>
    /// Set to alpha 0 in Start, faded in by Initialize and faded out by Finish.
    /// </summary>
    private AlphaAnimationController alphaAnimation;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	/// <summary>
	/// Once set, it makes CreateHeader return early, so repeated Initialize calls reuse one header.
	/// </summary>
	private GameObject	headerObject;

#endregion



#region MONOBEHAVIOUR_METHODS
	
	protected override void Awake(){
		base.Awake();
		
		// コンポーネントへの参照を取得する
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
        alphaAnimation = GetComponent<AlphaAnimationController>();
        noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController> () as UIShadowTextController;
	}
	
	protected override void Start()
	{
        // Keeps the view fully transparent until Initialize starts the appear animation.
        alphaAnimation.SetAlpha(0);

        noticeLabelObj.SetActive(false);

		base.Start();
	}

#endregion

#region PREFAB_COMPONENT

	/// <summary>
	/// Returns at once if a header already exists. Otherwise it instantiates the prefab as a child
	/// of this view and registers this view with it.
	/// </summary>
	private void CreateHeader()
	{
		if (headerObject != null) 
			return;

		headerObject = Instantiate(headerPrefab) as GameObject;
		
		// ペアレントオブジェクトへの追加
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(-50, 290);
        headerView.SetTilte("mbg_f_kyr");
	}
	
	/// <summary>
	/// Rebuilds the scroll list from guilds and skips the entry whose gid equals ignoreGid. For
	/// example, gids 3, 5 and 7 with ignoreGid 5 yield two cells, for 3 and 7. The one-argument
	/// RefreshList passes 0, so only a guild with gid 0 would be skipped.
	/// </summary>
	private void CreateList(GuildListModel[] guilds, long ignoreGid)
	{
		mScrollController.Initialize();
		
		MenuFactory factory = MenuFactory.Instance;
		foreach (var guild in guilds)
		{
			if(guild.gid != ignoreGid){
				// 生成
				GameObject item = factory.CreateGuildListItem();
				GuildListItemController itemCtrl = item.GetComponent<GuildListItemController>();
				itemCtrl.Setup (guild);

								
				UIScrollCellController cellCtrl = item.GetComponent<UIScrollCellController>() as UIScrollCellController;
				
				// リストに追加
				AddList(cellCtrl);
			}
		}
		
		// リストのスライドイン・スライドアウトアニメーションの設定
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}
	
	/// <summary>
	/// Parents the cell under this view and points its targetObject at this view's GameObject,
	/// where the cell-message handlers below are defined.
	/// </summary>
	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = this.gameObject;
		
		// リストにセル追加
		mScrollController.AddCell (cell);
	}

#endregion

#region MENU

	/// <summary>
	/// Every path below reaches showedCallback only after the list animation, so the scroll lock
	/// taken here stays on until that animation ends.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		CreateHeader();
		
		// ロックをかける
		mScrollController.OnLock();
		
		// The animated path goes to the server; the non-animated path reuses whatever cells
		// CreateList built earlier and sends no request.
		if (animated) {
			RefreshList(delegate{
				showedCallback();
			});
		}
		else {
			// リストのスライドインアニメーション
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, delegate(){ 
				showedCallback();
			});
		}

		// The header and the fade start at once and run alongside the list fetch and slide.
		headerView.Show(animated);
        alphaAnimation.StartAppear (null);
	}

	/// <summary>
	/// This is the only place on the show path that releases the lock taken in Initialize, and it
	/// signals the base class that showing is complete.
	/// </summary>
	private void showedCallback()
	{
		// ロックを解除する
		mScrollController.OffLock ();

		FinishShowAnimation();
	}

	/// <summary>
	/// Stops any scrolling motion and locks input before sliding out; hidedCallback releases the
	/// lock when the slide ends.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish (animated);

		// スクロールストップ
		mScrollController.Stop();
		
		// ロックをかける
		mScrollController.OnLock();
		
		if (headerView != null) {
			headerView.Hide(animated);
		}

        alphaAnimation.StartDisappear (null);
		
		// リストのスライドアウトアニメーション
		mSlideAnimController.Hide (mScrollController.GetShowTopIndex(), animated, hidedCallback);
	}
	
	private void hidedCallback()
	{
		// ロックを解除する
		mScrollController.OffLock ();
		
		FinishHideAnimation ();
	}
	
#endregion

#region MENU_SELECTOR

    /// <summary>
    /// Runs when an invitation cell is tapped. It plays the decide sound, asks for confirmation,
    /// then sends the accept request with the gid from the tapped cell's model.
    /// </summary>
    public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation())
			return;
		
		MenuManager.Instance.PlaySeDecide();

        GuildListItemController ctrl = obj.GetComponent<GuildListItemController>() as GuildListItemController;

        DialogManager.Instance.ShowMenuDialog(StringUtility.GUILD_JOIN_TITLE, StringUtility.GUILD_JOIN_EXPLAIN, StringUtility.YES, StringUtility.NO,
		                                      new Action(() => {
                                                // The delegate is declared as null first so the
                                                // lambda can call itself again from the retry
                                                // dialog; the flag is passed on to the request as
                                                // its retry argument.
                                                System.Action<bool> attempt = null;
                                                attempt = (bool retry) => {
                                                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
                                                    GuildManager.Instance.RequestGuildAcceptInvitation(ctrl.Model.gid, delegate(){
                                                        DialogManager.Instance.Hide(delegate(){
                                                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_JOIN_SUCCESS, StringUtility.YES,
                                                                                                      delegate(){
                                                                        GameObject obj2 = MenuFactory.Instance.CreateGuildTopView();
                                                                        UIViewController viewCtrl = obj2.GetComponent<UIViewController>();
                                                                        // Replaces the navigation root with the guild top
                                                                        // view, so the invitation list is no longer on the
                                                                        // stack.
                                                                        navigation.ChangeRootViewController(viewCtrl, Vector3.zero, true);
                                                    }, true);
                                                });
                                                    }, delegate(WWW_ERROR_CODE errorCode) {
                                                        DialogManager.Instance.Hide(delegate(){
                                                            // For GuildNotFound, the pending request state is
                                                            // cleared, the list slides out, and it is fetched
                                                            // again without this gid. Scrolling stays locked
                                                            // until that refetch completes.
                                                            if(errorCode == WWW_ERROR_CODE.GuildNotFound)
                                                            {
                                                                WWWManager.Instance.Clear ();
                                                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, delegate() {
                                                                    mScrollController.OnLock();
                                                                    mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate(){
                                                                            RefreshList(ctrl.Model.gid, delegate(){
                                                                                mScrollController.OffLock();
                                                                            });
                                                                        });
                                                                }, true);
                                                            }
                                                            else if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
                                                            {
                                                                // When the player is already in a guild, the request
                                                                // state is cleared and one view is popped after the
                                                                // message.
                                                                WWWManager.Instance.Clear();
                                                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, delegate() {
                                                                    navigation.PopViewController(true, 1);
                                                                }, true);
                                                            }
                                                            else
                                                            {
                                                                // Any other error offers a retry that reruns the
                                                                // same request with retry set to true. Cancel has no
                                                                // callback.
                                                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                                                    attempt(true);
                                                                }, null, true);
                                                            }
                                                        });
                                                    }, retry);
                                                };
                                                attempt(false);
                                        	}), true);
	}
	
	/// <summary>
	/// A long press does nothing here apart from the animation guard.
	/// </summary>
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation())
			return;
	}
	
	public void ChangeMessage()
	{
		if (IsAnimation())
			return;
	}
	
	/// <summary>
	/// Scrolls the list back to the top with animation, unless a show or hide animation is running.
	/// </summary>
	public void TopMessage()
	{
		if (IsAnimation())
			return;
		
		mScrollController.Top (true);
	}

    /// <summary>
    /// Fetches the invitations and rebuilds the list from the response. It snaps the new cells to
    /// their hidden position, slides them in, shows the empty notice when no cell remains, and then
    /// calls whenEnd, which may be null.
    /// </summary>
    private void RefreshList(long ignoreGid, Action whenEnd){
        noticeLabelObj.SetActive(false);

        System.Action<bool> attempt = null;
        attempt = (bool retry) => {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
            GuildManager.Instance.RequestGuildGetInvitations((GuildGetInvitationsResultModel res) => {
                // The invitation notification is cleared only after a successful fetch.
                GuildManager.Instance.HideNotification ();
                DialogManager.Instance.Hide(delegate(){
                    CreateList(res.guilds, ignoreGid);
                    // Placing the freshly built cells in the hidden position without animation
                    // lets the following Show slide them in.
                    mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
                    mSlideAnimController.Show(mScrollController.GetShowTopIndex(), true, delegate(){
                        // The count is checked only after the slide-in finishes, so the empty
                        // notice appears after the animation.
                        if(mScrollController.CellArray.Count == 0)
                        {
                            noticeLabelObj.SetActive(true);
                            noticeLabel.Text = StringUtility.GUILD_INVITATION_LIST_EMPTY;
                        }
                        
                        if(whenEnd != null) whenEnd ();
                    });
                });
            }, delegate(WWW_ERROR_CODE errorCode) {
                DialogManager.Instance.Hide(delegate(){
                    string cancelText = StringUtility.COMMUNICATION_RETRY;
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, cancelText, errorCode, delegate() {
                        attempt(true);
                    }, delegate(){
                        // When the retry is cancelled, the empty notice is shown and whenEnd still
                        // runs, so callers that unlock scrolling in whenEnd are not left locked.
                        noticeLabelObj.SetActive(true);
                        noticeLabel.Text = StringUtility.GUILD_INVITATION_LIST_EMPTY;
                        
                        if(whenEnd != null) whenEnd();
                    }, true);
                });
            }, null, true, retry);
        };
        attempt (false);
    }

    /// <summary>
    /// Passes gid 0 as the guild to skip.
    /// </summary>
    private void RefreshList(Action whenEnd){
        RefreshList (0, whenEnd);
    }

#endregion

}
