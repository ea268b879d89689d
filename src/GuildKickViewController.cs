/*
 * Lists the members of the player's guild other than the player and lets them be dismissed. The
 * first Initialize builds the header and list through Init. Every Initialize then locks scrolling,
 * requests all members from the server, and rebuilds the cells from GuildManager's cached Members
 * before showedCallback unlocks. Tapping a member asks for confirmation and sends a dismiss
 * request. On success, or on GuildMasterKickFailed, UpdateList slides the cells out and rebuilds
 * them. A long press pushes a player detail view.
 */
using System;
using UnityEngine;

public class GuildKickViewController
	: UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildKickViewController";

#region SERIALIZE

	public GameObject headerPrefab;
	
	public GameObject listViewObj;

    public GameObject playerDetailPrefab;
	
	public GameObject noticeLabelObj;

#endregion

#region MEMBER
	
	private ContentsHeaderViewController headerView;
	private SimpleListViewController listView;

    private AlphaAnimationController alphaAnimation;
	
	private UIShadowTextController noticeLabel;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	/// <summary>
	/// Makes Init run on the first Initialize only, so the header is created a single time.
	/// </summary>
	private bool	isInitialized = false;

#endregion

#region MONOBEHAVIOUR_METHODS
	
	protected override void Awake(){
		base.Awake();
		
		// コンポーネントへの参照を取得する
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>() as UIShadowTextController;
        alphaAnimation = GetComponent<AlphaAnimationController> ();
	}
	
	/// <summary>
	/// Builds the header and an initial list, then snaps every cell to its hidden position so the
	/// next Show animates them in. The notice text is set here and the notice hidden, whatever
	/// count CreateList found.
	/// </summary>
	private void Init()
	{
		CreateHeader();
		CreateList();

		mSlideAnimController.Hide(0, false, null);

		listView.SetupSimple();
		noticeLabel.Text = StringUtility.GUILD_MEMBER_LIST_EMPTY;

        noticeLabelObj.SetActive (false);
	}

#endregion

#region PREFAB_COMPONENT

	private void CreateHeader()
	{
		GameObject headerObject = Instantiate(headerPrefab) as GameObject;
		
		// ペアレントオブジェクトへの追加
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_mjm");
		headerView.SetOffset(-50, 290);
	}
	
	/// <summary>
	/// Rebuilds the cells from GuildManager.Instance.Members rather than from a request response.
	/// </summary>
	private void CreateList()
	{
		mScrollController.Initialize();

		// リストに表示するアイテムを生成
		MenuFactory factory = MenuFactory.Instance;

		GuildMemberListModel model = GuildManager.Instance.Members;
		foreach (GuildMemberModel user in model.MemberArray)
		{
			// The player's own entry is skipped by comparing uids with WWWManager's Uid.
			if(user.uid == WWWManager.Instance.Uid)
				continue;

			// 生成
			GameObject item = factory.CreateGuildMemberListItem();
			GuildMemberItemController itemCtrl = item.GetComponent<GuildMemberItemController>();
			itemCtrl.Setup (user);
						
			UIScrollCellController cellCtrl = item.GetComponent<UIScrollCellController>() as UIScrollCellController;
			
			// リストに追加
			AddList(cellCtrl);
		}
		
		// リストのスライドイン・スライドアウトアニメーションの設定
		mSlideAnimController.SetCell(mScrollController.CellArray);

        // The notice shows exactly when no cell was added. For example, a guild whose only member
        // is the player yields zero cells and a visible notice.
        noticeLabelObj.SetActive (mScrollController.CellArray.Count == 0);
	}
	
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
	/// Scrolling is locked before the request and released by showedCallback, both after a
	/// successful rebuild and when the retry dialog is cancelled.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		if(!isInitialized)
		{
			Init ();
			isInitialized = true;
		}

        headerView.Show(animated);
        alphaAnimation.StartAppear (null);

		mScrollController.OnLock ();

        System.Action<bool> attempt = null;
        attempt = (bool retry) => {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
            // On success the list is rebuilt through RefreshList, which reads GuildManager's
            // Members and does not read res.
            GuildManager.Instance.RequestGuildGetMembersAll(new Action<GuildGetMembersResultModel>((GuildGetMembersResultModel res) => {
                            DialogManager.Instance.Hide(delegate(){
                    RefreshList (delegate(){
                        showedCallback();
                    });
                });
                        }), delegate(WWW_ERROR_CODE errorCode){
                            DialogManager.Instance.Hide(delegate(){
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                    attempt(true);
                                }, delegate() {
                                    // On cancel, showedCallback runs first so the lock and show
                                    // state are settled, and then this view is popped.
                                    showedCallback();
                                    navigation.PopViewController(true, 1);
                                }, true);
                            });
                        }, retry);
        };
        attempt (false);
	}

	/// <summary>
	/// Stops scrolling and locks input, hides the header if it exists, fades out, and slides the
	/// cells out; hidedCallBack unlocks when the slide ends.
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
		mSlideAnimController.Hide (mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	private void showedCallback()
	{
		// ロックを解除する
		mScrollController.OffLock ();

		FinishShowAnimation();
	}
	
	private void hidedCallBack()
	{
		// ロックを解除する
		mScrollController.OffLock ();
		
		FinishHideAnimation ();
	}
	
#endregion

#region MENU_SELECTOR

	/// <summary>
	/// Runs on a tap. It shows the member dialog for the tapped model and, on confirmation, sends a
	/// dismiss request for that member's uid.
	/// </summary>
	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation())
			return;

        MenuManager.Instance.PlaySeDecide();

        GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>() as GuildMemberItemController;
		
		DialogManager.Instance.ShowGuildMemberDialog(ctrl.Model, StringUtility.GUILD_KICK_TITLE, StringUtility.GUILD_KICK_EXPLAIN, StringUtility.YES, StringUtility.NO,
		                                             new Action(() => {
                                                        // A self-referencing delegate, so the retry dialog
                                                        // can rerun the same request with retry set to true.
                                                        System.Action<bool> attempt = null;
                                                        attempt = (bool retry) => {
                                                            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
                                                            GuildManager.Instance.RequestGuildDismissMember(ctrl.Model.uid, delegate(){
                                                                                    DialogManager.Instance.Hide(delegate(){
                                                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_KICK_SUCCESS, StringUtility.YES, delegate(){
                                                                        // リストのスライドインアニメーション
                                                                        UpdateList();
                                                                }, true);
                                                            });
                                                                                }, delegate(WWW_ERROR_CODE errorCode) {
                                                                                    DialogManager.Instance.Hide(delegate(){
                                                                                        // GuildMasterKickFailed clears the request state and
                                                                                        // shows a failure message, then rebuilds the list
                                                                                        // just as a success does.
                                                                                        if(errorCode == WWW_ERROR_CODE.GuildMasterKickFailed)
                                                                                        {
                                                                                            WWWManager.Instance.Clear ();

                                                                                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_KICK_FAILURE, StringUtility.YES, delegate() {
                                                                                                // リストのスライドインアニメーション
                                                                                                UpdateList();
                                                                                            }, true);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Other errors offer a retry. Cancel has no
                                                                                            // callback, so the list is left as it was.
                                                                                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                                                                                 attempt(true);
                                                                                            }, null, true);
                                                                                        }
                                                                                    });
                                                                                }, retry);
                                                        };
                                                        attempt (false);
		                                            }), true);
	}
	
	/// <summary>
	/// Pushes the tapped member's detail view, so going back returns to this list.
	/// </summary>
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation())
			return;

        GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>() as GuildMemberItemController;
        GameObject playerDetailObj = MenuFactory.Instance.CreatePlayerDetailView(ctrl.Model);
        UIViewController playerDetailController = playerDetailObj.GetComponent<UIViewController>();
        navigation.PushViewController(playerDetailController, Vector3.zero, true);
	}
	
	/// <summary>
	/// Has no body; it does not check for animation.
	/// </summary>
	public void ChangeMessage()
	{
	}
	
	public void TopMessage()
	{
		if (IsAnimation())
			return;
		
		mScrollController.Top (true);
	}

    /// <summary>
    /// Stops scrolling, slides the cells out, and rebuilds them once the slide ends. The lock taken
    /// here is released by RefreshList's completion.
    /// </summary>
    private void UpdateList(){
        mScrollController.Stop();
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate(){
            RefreshList(null);
        });
        mScrollController.OnLock();
    }

    /// <summary>
    /// Rebuilds the cells and slides them in from index 0. whenEnd runs before scrolling is
    /// unlocked.
    /// </summary>
    private void RefreshList(Action whenEnd){
        CreateList ();
        mSlideAnimController.Hide (mScrollController.GetShowTopIndex(), false, null);
        mSlideAnimController.Show (0, true, delegate(){
            if(whenEnd != null) whenEnd();
            mScrollController.OffLock();
        });
    }

#endregion

}
