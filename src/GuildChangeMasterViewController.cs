/*
 * Lists the guild's members other than the current user and lets the user choose one to become the
 * new master. Initialize builds the header and list once, locks scrolling and fetches every
 * member, retrying on error. On success, RefreshList rebuilds the cells through CreateList, slides
 * them in and then unlocks. A tap on a cell asks for confirmation and sends the change request.
 * Success replaces the navigation root with a new guild top view, and a change-failed error
 * rebuilds the list. A long press pushes a player detail view, and Finish locks the list and
 * slides it out before completing the hide.
 */
using System;
using UnityEngine;


/**
 * 拠点制圧演習拠点長変更View.
 */
public class GuildChangeMasterViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildChangeMasterViewController";

	/** ヘッダー. */
	[SerializeField]
	public GameObject headerPrefab = null;
	private ContentsHeaderViewController headerView = null;

	/** キャラクター詳細 */
	[SerializeField]
	public GameObject playerDetailPrefab = null;

	/** リスト表示部. */
	[SerializeField]
	public GameObject listViewObj = null;
	private SimpleListViewController listView = null;
	private AlphaAnimationController alphaAnimation = null;

	/** リスト0件時の表示部. */
	[SerializeField]
	public GameObject noticeLabelObj = null;
	private UIShadowTextController noticeLabel = null;

	/** Scroll controller. */
	UIScrollViewController mScrollController = null;

	UISlideAnimController mSlideAnimController = null;

    /// <summary>
    /// Guards Init so that a repeated Initialize call does not instantiate a second header or set
    /// up the list view again.
    /// </summary>
    private bool isInitialized = false;

	// [UIViewController] awake.
	protected override void Awake()
	{
		base.Awake();

		// GetComponentInChildren also searches this object itself, so the scroll controller may
		// sit here or on any child.
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();

		// Awake needs listViewObj and noticeLabelObj assigned in the inspector; GetComponent would
		// otherwise be called on null.
		listView = listViewObj.GetComponent<SimpleListViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}

    private void Init()
    {
        isInitialized = true;
        CreateHeader();
		listView.SetupSimple();
        noticeLabelObj.SetActive(false);
    }

    /** コンテンツヘッダー作成. */
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		// Parenting the header under this view makes it move with the view and be destroyed along
		// with it.
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		// Passes this view as the header's IContentsHeaderView, whereas the grow views pass null.
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gmh");
        headerView.SetOffset(-50.0f, 290.0f);
	}

	/** Scroll order. */
	private void CreateList()
	{
		// Resets the scroll controller before any cell is added, so each rebuild starts from its
		// initialized state.
		mScrollController.Initialize();
		MenuFactory mf = MenuFactory.Instance;

		GuildMemberListModel members = GuildManager.Instance.Members;
		foreach (GuildMemberModel model in members.MemberArray)
		{
            // Skips the user's own entry because a member cannot hand the master role to itself; a
            // guild with only the user leaves the list empty.
            if (model.uid == WWWManager.Instance.Uid)
            {
                continue;
            }

			GameObject listItem = mf.CreateGuildMemberListItem();
			GuildMemberItemController item = listItem.GetComponent<GuildMemberItemController>();
			item.Setup(model);
			UIScrollCellController cell = listItem.GetComponent<UIScrollCellController>();
			AddList(cell);
		}

		// The slide animator is given the cell array only after every cell is added, so later Show
		// and Hide calls cover the whole list.
		mSlideAnimController.SetCell(mScrollController.CellArray);

		// リスト0件処理.
		noticeLabelObj.SetActive(false);
		// Shows the notice label with the empty-list text when no other member remains.
		if (mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
            noticeLabel.Text = StringUtility.GUILD_MEMBER_LIST_EMPTY;
		}
	}

	private void AddList(UIScrollCellController cell)
	{
		// Points the cell at this view's GameObject, which holds the RecievedCellMessage and
		// RecievedCellLongMessage handlers.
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

        headerView.Show(animated);
 		
 		// アルファアニメーション.
		alphaAnimation.StartAppear(null);
		
		// 操作ロック.
		mScrollController.OnLock();

        // Declared as null first so the lambda can call itself from the retry dialog; the bool is
        // passed through to the request as the retry flag.
        Action<bool> attempt = null;
        attempt = (bool retry) =>
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
            GuildManager.Instance.RequestGuildGetMembersAll((GuildGetMembersResultModel res) =>
            {
                DialogManager.Instance.Hide(() =>
                {
					// showedCallback runs only after the rebuilt list has slid in, so scrolling
					// stays locked and the show animation stays unfinished until then.
					RefreshList(showedCallback);
				});
            },
            (WWW_ERROR_CODE errorCode) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                    {
                        attempt(true);
                    },
                    () =>
                    {
                        // When the user gives up, the show is still completed and the lock
                        // released before the view is popped.
                        showedCallback();
                        navigation.PopViewController(true, 1 /* guild */);
                    },
                    true /* block */);
                });
            }, retry);
        };

        attempt(false);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// Scroll Release
		mScrollController.Stop();
		
		// 操作ロック.
		mScrollController.OnLock();
		
 		if (headerView != null)
 		{
 			headerView.Hide(animated);
 		}
		
		// アルファアニメーション.
		alphaAnimation.StartDisappear(null);

		// Starts the slide-out from the topmost visible cell; hidedCallBack unlocks and completes
		// the hide afterwards.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(),
		                          animated,
		                          hidedCallBack);
	}

	private void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}

	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	/** リストのShortメッセージ通知. */
	public void RecievedCellMessage(GameObject obj)
	{
		// アニメーション中は操作させない.
		if (IsAnimation())
		{
			return;
		}
		
		// SEダミー.
		MenuManager.Instance.PlaySeDecide();

		// メンバー情報取得.
		GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>();

        // Inserts the selected member's name into the confirmation text.
        string name = string.Format(StringUtility.GUILD_MASTER_CHANGE_EXPLAIN, ctrl.Model.name);

        // ダイアログ.
        DialogManager.Instance.ShowGuildMemberDialog(
            ctrl.Model,
            StringUtility.GUILD_MASTER_CHANGE_TITLE,
            name,
            StringUtility.YES,
            StringUtility.NO,
            () =>
            {
                Action<bool> attempt = null;
                attempt = (bool retry) =>
                {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
                    GuildManager.Instance.RequestGuildChangeMaster(ctrl.Model.uid, () =>
                    {
                        DialogManager.Instance.Hide(() =>
                        {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MASTER_CHANGE_SUCCESS, StringUtility.YES);

							// After a successful change the root is replaced by a new guild top
							// view, which drops this view from the stack.
							GameObject gv = MenuFactory.Instance.CreateGuildTopView();
							navigation.ChangeRootViewController(gv.GetComponent<UIViewController>(), Vector3.zero);
                        });
                    },
                    (WWW_ERROR_CODE errorCode) =>
                    {
                        DialogManager.Instance.Hide(() =>
                        {
                            // A change-failed error clears WWWManager, shows a failure message and
                            // then rebuilds the list. Any other error offers a retry dialog that
                            // repeats the same request.
                            if (errorCode == WWW_ERROR_CODE.GuildChangeMasterFailed)
                            {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MASTER_CHANGE_FAILURE, StringUtility.YES,
                                                                        () =>
                                {
                                    UpdateList();
                                }
                                );
                            }
                            else
                            {
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                {
                                    attempt(true);
                                });
                            }
                        });
                    }, retry);
                };

                attempt(false);
            });
	}

	/** リストのLongメッセージ通知. */
	public void RecievedCellLongMessage(GameObject obj)
	{	
		// アニメーション中は操作させない.
		if (IsAnimation())
		{
			return;
		}

		GuildMemberItemController ctrl = obj.GetComponent<GuildMemberItemController>();
		
		// A long press pushes the selected member's detail view, again only when no animation is
		// playing.
		GameObject detailPrefab = MenuFactory.Instance.CreatePlayerDetailView(ctrl.Model);
		UIViewController controller = detailPrefab.GetComponent<UIViewController>();
		navigation.PushViewController(controller, Vector3.zero);
	}

	public void ChangeMessage()
	{
	}

	/// <summary>
	/// Scrolls the list back to the top, ignored while an animation plays.
	/// </summary>
	public void TopMessage()
	{
		if (IsAnimation())
		{
			return;
		}

		mScrollController.Top();
	}

	private void ChangeListShowCallBack()
	{
		mScrollController.OffLock();
	}

	/** リストの更新. */
	private void UpdateList()
	{
		mScrollController.Stop();

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true,
		()=>{
			RefreshList(null);
		});

		// 操作ロック.
		mScrollController.OnLock();
	}

	/// <summary>
	/// Rebuilds the cells, snaps them hidden without animation and slides them in from index 0.
	/// whenEnd runs before the scroll lock is released.
	/// </summary>
	private void RefreshList(Action whenEnd)
	{
        // リストの再作成.
        CreateList();

        // 表示更新.
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
        mSlideAnimController.Show(0, true, () =>
        {
			if (whenEnd != null)
			{
				whenEnd();
			}
			mScrollController.OffLock();
        });
	}
}
