/*
 * Runs the top list of the etc menu. Awake builds menuInfo, a list of MenuItemDescription entries
 * that pair a title getter with an action. Start creates the header and one scroll cell per entry,
 * then hides them. Initialize and Finish play the header, slide and fade animations, with the
 * scroll controller locked until the slide callback. The actions open web views or dialogs, or
 * push a sub view onto navigation. The server requests among them build a self-referencing attempt
 * delegate so that the retry dialog can run the same request again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuEtcTopViewController : UIViewController, IContentsHeaderView
{
    private const string TAG = "EtcShopTopViewController";

    public GameObject headerPrefab;

    private ContentsHeaderViewController headerView;
    private UISlideAnimController mSlideAnimController;
    private UIScrollViewController mScrollController;
    private AlphaAnimationController alphaAnimation;
    /// <summary>
    /// Filled once in Awake; CreateItems adds one cell per entry in list order.
    /// </summary>
    private List<MenuItemDescription> menuInfo = new List<MenuItemDescription>();

    public MenuEtcTopViewController()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        mSlideAnimController = GetComponent<UISlideAnimController>();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        alphaAnimation = GetComponent<AlphaAnimationController>();

        // Titles are lambdas, so the string arrays are read when the title delegate is called, not
        // here.
        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[0], () => {
            DialogManager.Instance.ShowWebView(GameUtility.URL_NEWS);

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[1], () => {
            CreateEtcUpdateView();

        }));

        // The count getter passed below is a method group bound to the MenuManager instance
        // current at Awake.
        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[2], () => {
            CreateEtcMailBoxView();

        }, MenuManager.Instance.GetUnreadMailCount));

        // This entry uses title index 13 but sits between indices 2 and 3, so list position and
        // title index differ from here on.
        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[13], () => {
            CreateEtcSlateListView();

        }, MenuManager.Instance.GetReceivableSlateRewardCount));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[3], () => {
            CreateEtcUnitAlbumView();

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[4], () => {
            CreateEtcOptionView();

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[5], () => {
            DialogManager.Instance.ShowWebView(GameUtility.URL_HELP);

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[6], () => {
            CreateEtcUserInfoView();

        }));

        // The lambda passed as the fourth argument yields true only while HasReviewed is false.
        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLE_REVIEW, () => {
            OpenReviewUrl();

        }, null, () => !MenuManager.Instance.HasReviewed));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[7], () => {
            CreateEtcSupportView();

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[8], () => {
            DialogManager.Instance.ShowWebView(GameUtility.URL_RULES);

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[9], () => {
            DialogManager.Instance.ShowWebView(GameUtility.URL_SHIKIN);

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[10], () => {
            DialogManager.Instance.ShowWebView(GameUtility.URL_PRIVACY_POLICY);

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[11], () => {
            DialogManager.Instance.ShowWebView(WWWManager.Instance.URL_CREDIT);

        }));

        menuInfo.Add(new MenuItemDescription(() => StringUtility.ETC_TOP_TITLES[12], () => {
            GoToTitle();

        }));
    }

    protected override void Start()
    {
        CreateHeader();
        CreateItems();

        // The content exists but starts slid away and fully transparent until Initialize shows it.
        mSlideAnimController.Hide();
        alphaAnimation.SetAlpha(0.0f);

        base.Start();
    }

    private void CreateHeader()
    {
        GameObject header = Instantiate(headerPrefab) as GameObject;
        // The header is parented to this view and placed at its local origin.
        header.transform.parent = gameObject.transform;
        header.transform.localPosition = Vector3.zero;
        headerView = header.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
        headerView.SetTilte("me_f_snt");
        headerView.SetOffset(-50.0f, 290.0f);
    }

    private void CreateItems()
    {
        // The scroll controller is initialized before any cell is added, and SetCell receives
        // CellArray only after the loop has added every cell.
        mScrollController.Initialize();

        foreach (MenuItemDescription desc in menuInfo)
        {
            GameObject item = MenuFactory.Instance.CreateEtcMenuItem();
            MenuItemController itemCtrl = item.GetComponent<MenuItemController>();
            itemCtrl.Setup(desc);
            item.transform.parent = gameObject.transform;

            UIScrollCellController cellCtrl = item.GetComponent<UIScrollCellController>();
            // Each cell gets this view's GameObject as its targetObject.
            cellCtrl.targetObject = gameObject;
            mScrollController.AddCell(cellCtrl);
        }
            
        mSlideAnimController.SetCell(mScrollController.CellArray);
    }
        
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        // A positive arg only resets the fade to 0 and returns. It skips the header, the cell
        // updates and the slide-in, and does not call FinishShowAnimation here.
        if (0 < arg)
        {
            alphaAnimation.SetAlpha(0.0f);
            return;
        }
        
        // The scroll controller stays in OnLock until the slide-in callback calls OffLock.
        mScrollController.OnLock();
        headerView.Show(animated);

        foreach (GameObject gameObj in mScrollController.CellArray)
        {
            MenuItemController itemCtrl = gameObj.GetComponent<MenuItemController>();
            // Calls each cell controller's Update directly, before the cells are shown.
            itemCtrl.Update();
        }

        // null matches the Action overload rather than the float one, so the fade uses the default
        // 0.1 s.
        alphaAnimation.StartAppear(null);

        mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, delegate()
        {
            mScrollController.OffLock();
            FinishShowAnimation();
        });
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        // headerView is set only by CreateHeader in Start, so Finish can run before it exists.
        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        mScrollController.Stop();
        mScrollController.OnLock();
        // The default 0.1 s fade runs alongside the slide, and only the slide's callback,
        // hidedCallBack, completes the hide.
        alphaAnimation.StartDisappear(null);

        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
    }

    /// <summary>
    /// Runs after the slide-out: it releases the scroll lock taken in Finish and then calls
    /// FinishHideAnimation.
    /// </summary>
    private void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    public void RecievedMessage(GameObject obj)
    {
        // Messages are ignored while IsAnimation() is true.
        if (IsAnimation())
        {
            return;
        }

        MenuItemController ctrl = obj.GetComponent<MenuItemController>();
        ctrl.OnTouch();
    }

    private void CreateEtcUpdateView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcCommonListView");
        EtcCommonListViewController ctl = obj.GetComponent<EtcCommonListViewController>();

        // Builds one entry per site URL. ETC_CONQUEST_INFOS needs at least as many entries, or
        // reading a title throws.
        MenuItemDescription[] items = new MenuItemDescription[GameUtility.URL_CONQUEST_SITES.Length];
        for (int i = 0; i < items.Length; i++)
        {
            // All iterations share the loop variable, so each delegate captures this copy instead.
            // With three sites, the delegates read 0, 1 and 2; capturing i, they would all read 3
            // and index past the end.
            int index = i;

            items[i] = new MenuItemDescription(() => 
                StringUtility.ETC_CONQUEST_INFOS[index], delegate() 
                {
                    DialogManager.Instance.ShowWebView(GameUtility.URL_CONQUEST_SITES[index]);
                }
            );
        }

        ctl.Setup(items, "mea_f_upk");

        // As with the other pushes here, the view object is deactivated before it goes onto
        // navigation.
        obj.SetActive(false);

        navigation.PushViewController(ctl, Vector3.zero);
    }

    private void CreateEtcHelpView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcHelpView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero);
    }

    private void CreateEtcUserInfoView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcCommonListView");
        EtcCommonListViewController ctl = obj.GetComponent<EtcCommonListViewController>();

        // Four entries: the user ID dialog, a web page, the transfer submenu and the name change.
        ctl.Setup(new[] 
        {
            new MenuItemDescription(() => StringUtility.ETC_USER_INFO_TITLES[0], delegate() 
            {
                DialogManager.Instance.ShowUserIdDialog(WWWManager.Instance.Uid, true);
            }),

            new MenuItemDescription(() => StringUtility.ETC_USER_INFO_TITLES[1], delegate() 
            {
                DialogManager.Instance.ShowWebView(WWWManager.Instance.URL_STONE_HIS);

            }),

            new MenuItemDescription(() => StringUtility.ETC_USER_INFO_TITLES[2], CreateEtcMdDeviceView),

            new MenuItemDescription(() => StringUtility.ETC_USER_INFO_TITLES[3], TryChangeName),

        }, "meu_f_usj");

        obj.SetActive(false);

        navigation.PushViewController(ctl, Vector3.zero);
    }

    private void RequestGetMdCode()
    {
        // Declared null first so that the delegate body can refer to itself for retries.
        System.Action<bool> attempt = null;
        attempt = delegate(bool retry)
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
            
            // On success the loading dialog is hidden before the result dialog opens. Choosing YES
            // there runs a manual mail check, and the dialog is hidden when the check ends.
            MenuManager.Instance.RequestGetMdCode(GameUtility.ExportTransferBackup(), /* whenSucceeded */ delegate() {
                DialogManager.Instance.Hide(
                () =>
                {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_TRANS_CODE_ISSUED, StringUtility.YES, delegate()
                    {
                        MenuManager.Instance.CheckMail(delegate()
                        {
                            DialogManager.Instance.Hide();

                        }, /* isManualCheck */ true);

                    }, /* withCancel */ false);
                });

            }, /* whenFailed */ delegate(WWW_ERROR_CODE errorCode)
            {
                DialogManager.Instance.Hide(
                () =>
                {
                    // An already-issued code is not retried: WWWManager state is cleared and a
                    // notice is shown. Any other error offers a retry that calls attempt(true),
                    // with no cancel action.
                    if (errorCode == WWW_ERROR_CODE.MdCodeAlreadyIssued)
                    {
                        WWWManager.Instance.Clear();
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_TRANS_CODE_ALREADY_ISSUED, StringUtility.YES);
                    }
                    else
                    {
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE,
                            StringUtility.COMMUNICATION_RETRY,
                            errorCode,
                            () => attempt(true),
                            /* cancelAction */ null);
                    }
                });

            }, /* isRetry */ retry);
        };

        attempt(false);
    }

    private void CreateEtcMdDeviceView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcCommonListView");
        EtcCommonListViewController ctl = obj.GetComponent<EtcCommonListViewController>();

        ctl.Setup(new []
        {
            new MenuItemDescription(() => StringUtility.ETC_TRANSFER_GUIDE, delegate()
            {
                DialogManager.Instance.ShowWebView(WWWManager.Instance.URL_MOVE_DEVICE_GUIDE);

            }),

            new MenuItemDescription(()=> StringUtility.ETC_TRANSFER_CODE_ISSUE, delegate()
            {
                string title = StringUtility.ETC_TRANSFER_CODE_ISSUE_TITLE;
                string explain = StringUtility.ETC_TRANSFER_CODE_ISSUE_EXPLAIN;
                string yes = StringUtility.ETC_TRANSFER_CODE_ISSUE_YES;
                string no = StringUtility.BACK;

                // RequestGetMdCode runs only on the yes choice.
                DialogManager.Instance.ShowYesNoDialog(title, explain, yes, no, RequestGetMdCode);

            })
        }, "med_f_dht");

        obj.SetActive(false);

        navigation.PushViewController(ctl, Vector3.zero);
    }

    public void CreateEtcMailBoxView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcMailBoxView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero);
    }

    /// <summary>
    /// Same as the overload above, but passes false and whenEnd to the push. MenuEtcViewController
    /// calls it with FinishShowAnimation to open the mailbox directly.
    /// </summary>
    public void CreateEtcMailBoxView(UINavigationController.NavigationHandler whenEnd)
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcMailBoxView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero, false, whenEnd);
    }

    private void CreateEtcUnitAlbumView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcUnitAlbumView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero);
    }

    private void CreateEtcSlateListView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcSlateListView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero);
    }

    /// <summary>
    /// Callback variant, used the same way by MenuEtcViewController for the slate list.
    /// </summary>
    public void CreateEtcSlateListView(UINavigationController.NavigationHandler whenEnd)
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcSlateListView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero, false, whenEnd);
    }

    private void CreateEtcOptionView()
    {
        DialogManager.Instance.ShowOptionDialog();
    }

    private void OpenReviewUrl()
    {
        // The callback records the review tutorial flag and opens the review site URL. It runs
        // only when RequestClaimReview calls whenEnd.
        RequestClaimReview(delegate {
            
            MenuManager.Instance.SetExtTutorialCrear(GameUtility.ExtTutorialFlag.UserReview);
            Application.OpenURL(GameUtility.URL_REVIEW_SITE);
        });
    }

    private void RequestClaimReview(System.Action whenEnd)
    {
        // If already reviewed, whenEnd runs at once, with no dialog and no gift request.
        if (MenuManager.Instance.HasReviewed)
        {
            if (whenEnd != null)
            {
                whenEnd();
            }

            return;
        }

        // Only the yes button continues to the gift request. On no, whenEnd is never called and
        // the URL is not opened.
        DialogManager.Instance.ShowYesNoDialog(StringUtility.ETC_TOP_TITLE_REVIEW, StringUtility.ETC_TOP_TITLE_REVIEW_EXPLAIN, StringUtility.REVIEW, StringUtility.NO, () => {
            RequestReceiveGift(whenEnd);
        });
    }

    private void RequestReceiveGift(System.Action whenEnd)
    {
        System.Action<bool> attempt = null;
        attempt = delegate(bool retry)
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
            
            MenuManager.Instance.RequestReceiveGift(/* whenSucceeded */ delegate(ReceiveGiftResultModel res)
            {
                // Hide receives whenEnd, so the caller's step runs after the loading dialog
                // closes.
                DialogManager.Instance.Hide(whenEnd);

            }, /* whenFailed */ delegate(WWW_ERROR_CODE errorCode)
            {
                DialogManager.Instance.Hide(
                () =>
                {
                    // A bonus that was already received counts as success: state is cleared and
                    // whenEnd still runs. Other errors offer a retry through attempt(true).
                    if (errorCode == WWW_ERROR_CODE.ReviewBonusAlreadyReceived)
                    {
                        WWWManager.Instance.Clear();
                        if (whenEnd != null) whenEnd();
                    }
                    else
                    {
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE,
                            StringUtility.COMMUNICATION_RETRY,
                            errorCode,
                            () => attempt(true),
                            /* cancelAction */ null);
                    }
                });

            }, /* isRetry */ retry);
        };

        attempt(false);
    }

    private void CreateEtcSupportView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcSupportView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero);
    }

    private void GoToTitle()
    {
        SceneManager.Instance.GoToTitle();
    }

    private void CreateDebugView()
    {
        GameObject obj = MenuFactory.Instance.GetEtcView("EtcSupportView");
        UIViewController ctl = obj.GetComponent<UIViewController>();
        obj.SetActive(false);
        navigation.PushViewController(ctl, Vector3.zero);
    }

    public void ChangeMessage()
    {
        if (IsAnimation())
        {
            return;
        }
    }

    public void TopMessage()
    {
        if (IsAnimation())
        {
            return;
        }

        // Scrolls the list to the top unless an animation is running.
        mScrollController.Top();
    }

    public void TryChangeName()
    {
        DialogManager.Instance.ShowUserNameDialog(StringUtility.USER_NAME_CHANGE_TITLE, StringUtility.USER_NAME_CHANGE_EXPLAIN, StringUtility.CHANGE, StringUtility.BACK, delegate(string user_name) 
        {
            // A name flagged by IsNgWord shows a notice whose button reopens TryChangeName, so the
            // dialog comes back until a name passes or the notice is cancelled.
            if (GameUtility.IsNgWord(user_name))
            {
                DialogManager.Instance.ShowSimpleDialog(
                    StringUtility.USER_NAME_INVALID, 
                    StringUtility.YES,
                    TryChangeName,
                    /* withCancel */ true);
                return;
            }

            // Uses the same self-referencing retry pattern as RequestGetMdCode. No request is sent
            // for a rejected name.
            System.Action<bool> attempt = null;
            attempt = delegate(bool retry)
            {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

                MenuManager.Instance.RequestChangeName(user_name, /* whenSucceeded */ delegate
                {
                    DialogManager.Instance.Hide(
                    () =>
                    {
                        DialogManager.Instance.ShowOkDialog(StringUtility.DIALOG_NAME_CHANGED_TITLE, StringUtility.DIALOG_NAME_CHANGED_DONE);
                    });

                }, /* whenFailed */ delegate(WWW_ERROR_CODE errorCode)
                {
                    DialogManager.Instance.Hide(
                    () =>
                    {
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE,
                            StringUtility.COMMUNICATION_RETRY,
                            errorCode,
                            () => attempt(true),
                            /* cancelAction */ null);
                    });

                }, /* isRetry */ retry);
            };

            attempt(false);
        });
    }
}
