/*
 * Shows the in-app purchase list. On entry it first settles any incomplete store purchase, then
 * fetches the product list from the server and builds one scroll cell for each product the
 * PurchaseManager can resolve. The cells then slide in. Tapping a cell settles pending purchases
 * again and refuses expired bonus offers. It then buys the item, shows the currency gained, checks
 * mail and fetches the list again. Each network step is nested callbacks that hide the loading
 * dialog first and then continue, offer a retry, or leave the view. An empty list always ends in a
 * dialog that pops the view.
 */
using System;
using UnityEngine;

/// <summary>
/// 購入アプリ一覧.
/// </summary>
public class ShopListViewController : UIViewController {
    private const string TAG = "ShopListViewController";

    /// <summary>
    /// ヘッダープレハブ
    /// </summary>
    public GameObject headerPrefab;

    /// <summary>
    /// ヘッダー.
    /// </summary>
    private ContentsHeaderViewController headerView;

    /// <summary>
    /// リスト.
    /// </summary>
    public GameObject listViewObj;

    /// <summary>
    /// リスト.
    /// </summary>
    private SimpleListViewController listView = null;

    /// <summary>
    /// 背景アルファ.
    /// </summary>
    public GameObject alphaAnimationObj;

    /// <summary>
    /// 背景アルファ.
    /// </summary>
    private AlphaAnimationController alphaAnimation;

    /// <summary>
    /// スクロールコントローラー.
    /// </summary>
    private UIScrollViewController mScrollController;

    /// <summary>
    /// インと選択モード用アニメーション.
    /// </summary>
    private UISlideAnimController mSlideAnimController;

    /// <summary>
    /// ユニット詳細ビューデリゲート.
    /// </summary>
    private UnitDetailViewDelegate unitDetailView;


    /// <summary>
    /// 未完了購入アクション.
    /// </summary>
    private Action whenIncompletePurchaseFound = null;

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();

        listView = listViewObj.GetComponent<SimpleListViewController>();

        alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();

        // The unit detail delegate lives under this view. Its isOpen flag blocks taps and
        // incomplete-purchase resumption, and it also handles the back key.
        unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // ヘッダーを作成.
        CreateHeader();

        // リスト作成.
        listView.SetupSimple();

        // The background starts fully transparent, so StartAppear in Initialize fades it in.
        alphaAnimation.SetAlpha(0f);
    }

    /// <summary>
    /// Creates the header.
    /// </summary>
    private void CreateHeader()
    {
        // The header is created at runtime under this view, then placed with SetOffset and given
        // its title key.
        GameObject panel = Instantiate(headerPrefab) as GameObject;
        panel.transform.parent = gameObject.transform;
        panel.transform.localPosition = Vector3.zero;

        headerView = panel.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
        headerView.SetOffset(-50f, 290f);
        headerView.SetTilte("msh_f_knu");
    }

    /// <summary>
    /// リストを作成します.
    /// </summary>
    /// <param name="result">Result.</param>
    private void CreateList(PurchaseGetListResultModel result)
    {
        // The scroll controller is initialised on each list build, before cells are added.
        mScrollController.Initialize();

        // メニューの作成空間を取得.
        MenuFactory factory = MenuFactory.Instance;

        PurchaseManager purchaseMan = PurchaseManager.Instance;
        foreach(PurchaseModel info in result.purchases)
        {
            // Server entries whose key the PurchaseManager cannot resolve to a product are
            // skipped, so there can be fewer cells than server entries. Each cell gets both the
            // local product model and the server entry.
            PurchaseModel purchaseModel = purchaseMan.GetProduct(info.key);
            if (purchaseModel == null)
                continue;

            GameObject createObj = factory.CreateShopListItem();

            ShopListItemController vc = createObj.GetComponent<ShopListItemController>();
            // OpenUnitDetail is handed to every cell as the callback that opens a unit's detail by
            // master id.
            vc.Setup(purchaseModel, info, mScrollController.ListCamera,
                this.OpenUnitDetail);

            UIScrollCellController scrollCell = createObj.GetComponent<UIScrollCellController>();
            AddList(scrollCell);
        }

        // スクロールとリストのアニメーションをリンク
        mSlideAnimController.SetCell(this.mScrollController.CellArray);
        // The cells are linked to the slide animator and hidden at once without animation, so the
        // Show(0, true, ...) in RefreshList slides them in from index 0.
        mSlideAnimController.Hide(0, false, null);
    }

    /// <summary>
    /// リストにセルを追加する.
    /// </summary>
    /// <param name="cell">Cell.</param>
    private void AddList(UIScrollCellController cell)
    {
        // セルの初期化.
        cell.gameObject.transform.parent = gameObject.transform;
        cell.targetObject = gameObject;
        // The scroll controller's CellArray count is what later decides whether the list counts as
        // empty.
        mScrollController.AddCell(cell);
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="arg">Argument.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize (arg, animated);

        // ヘッダー表示.
        headerView.Show(animated);

        // 背景アニメーション開始.
        alphaAnimation.StartAppear(null);

        // スクロールロック.
        mScrollController.OnLock();

        // Order of steps: settle incomplete purchases, then fetch and build the list, then unlock
        // and finish the show animation. Either failure finishes the show animation and pops one
        // view.
        CheckIncompletePurchase(() =>
            {
                RefreshList(() =>
                    {
                        showedCallback();

                        // An empty product list is reported in a dialog, and the view pops once
                        // the user confirms.
                        if (mScrollController.CellArray.Count == 0)
                        {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES,
                                () => {
                                    this.navigation.PopViewController(true, 1);
                                }, true);
                        }
                    }, () =>
                    {
                        FinishShowAnimation();

                        this.navigation.PopViewController(true, 1);
                    }, false);
            }, () =>
            {
                FinishShowAnimation();

                this.navigation.PopViewController(true, 1);
            });
    }

    /// <summary>
    /// 未完了購入があるか調べる.
    /// </summary>
    /// <param name="whenEnd">終了時</param>
    /// <param name="whenFailed">失敗時</param>
    private void CheckIncompletePurchase(Action whenEnd, Action whenFailed)
    {
        PurchaseManager purchaseMan = PurchaseManager.Instance;

        DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false);
        // Kept in a field so the third callback of InitializeInventoryIfNeeded can resume a
        // purchase reported later. It does nothing while an animation, another dialog or the unit
        // detail is showing. Finish clears it.
        whenIncompletePurchaseFound =
            () =>
            {
                if (IsAnimation())
                    return;

                if (DialogManager.Instance.IsShowDialog)
                    return;

                if (this.unitDetailView.isOpen)
                    return;

                this.ResumeIncompletePurchase(whenEnd, whenFailed);
            };
        purchaseMan.InitializeInventoryIfNeeded(() =>
            {
                // A reported incomplete purchase is settled before whenEnd. Otherwise the loading
                // dialog is hidden first and whenEnd runs in the Hide callback.
                if (purchaseMan.HasIncompletePurchase)
                {
                    ResumeIncompletePurchase(whenEnd, whenFailed);
                }
                else
                {
                    DialogManager.Instance.Hide(() =>
                    {
                        if (null != whenEnd)
                            whenEnd();
                    });
                }
            },
            (errorCode) =>
            {
                // An inventory error goes straight to whenFailed; the error code is not inspected
                // here.
                if (null != whenFailed)
                    whenFailed();
            },
            () =>
            {
                if (null != whenIncompletePurchaseFound)
                    whenIncompletePurchaseFound();
            });
    }

    /// <summary>
    /// 未承認の購入を検証
    /// </summary>
    /// <param name="whenEnd">終了時</param>
    /// <param name="whenFailed">失敗時</param>
    private void ResumeIncompletePurchase(Action whenEnd, Action whenFailed)
    {
        PurchaseManager purchaseMan = PurchaseManager.Instance;
        // The balance before settling is captured once, so each completion dialog can show the
        // amount gained.
        int current_mstone = UserManager.Instance.User.Mstone;

        // Declared before assignment so the retry dialog inside the lambda can call attempt again.
        Action attempt = null;
        attempt = () =>
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false);
            purchaseMan.CheckIncompletePurchase((list) =>
                {
                    DialogManager.Instance.Hide(() =>
                        {
                            // A null or empty result means nothing was pending, which is treated
                            // as success.
                            if (null == list ||
                                0 == list.Count)
                            {
                                if (null != whenEnd)
                                    whenEnd();
                            }
                            else
                            {
                                // show_dialog takes results from the front of the list one at a
                                // time and shows each gain against the previous balance. Starting
                                // at 100 with results 150 and 230, it shows 50, then 80, then runs
                                // whenEnd. The list is emptied along the way.
                                Action show_dialog = null;
                                show_dialog = () =>
                                {
                                    PurchaseMstoneResultModel model = list[0];
                                    list.RemoveAt(0);
                                    MenuManager.Instance.ShowPuchaseDoneDialog(model.mstone - current_mstone, model.HasBonus, () =>
                                        {
                                            if (0 < list.Count)
                                            {
                                                current_mstone = model.mstone;
                                                show_dialog();
                                            }
                                            else if (null != whenEnd)
                                                whenEnd();
                                        });
                                };
                                show_dialog();
                            }
                        });
                }, (errorCode) =>
                {
                    DialogManager.Instance.Hide(() =>
                        {
                            // Communication state is cleared before each error branch.
                            WWWManager.Instance.Clear();
                            // PurchaseAlreadyDone continues to whenEnd like a success. An invalid
                            // receipt ends at a fatal dialog and a return to title. Any other code
                            // offers a retry that reruns attempt, or runs whenFailed if declined.
                            if (errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone)
                            {
                                if (null != whenEnd)
                                    whenEnd();
                            }
                            else if (errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt)
                            {
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES,
                                    () =>
                                    {
                                        SceneManager.Instance.GoToTitle(null);
                                    }, true);
                            }
                            else
                            {
                                // リトライ表示.
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                                    StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                    {
                                        // リトライ.
                                        attempt();
                                    }, () =>
                                    {
                                        if (null != whenFailed)
                                            whenFailed();
                                    }, true);
                            }
                        });
                }, (errorStr) =>
                {
                    DialogManager.Instance.Hide(() =>
                        {
                            // The string error path shows the formatted explanation and then
                            // fails; it offers no retry.
                            WWWManager.Instance.Clear();

                            // 詳細なエラーログを画面に表示
                            string str = string.Format(StringUtility.DIALOG_PURCHASE_ERROR_EXPLAIN, errorStr);
                            DialogManager.Instance.ShowSimpleDialog(str, StringUtility.YES, () =>
                                {
                                    if (null != whenFailed)
                                        whenFailed();
                                }, true);
                        });
                });
        };
        attempt();
    }

    /// <summary>
    /// Finish the specified animated.
    /// </summary>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        // Clearing the stored closure stops a late incomplete-purchase notification from
        // restarting a purchase flow once this view starts closing.
        whenIncompletePurchaseFound = null;

        // Scrolling is stopped and locked during the slide-out from the top visible index;
        // hidedCallBack unlocks it when the slide-out finishes.
        mScrollController.Stop();
        mScrollController.OnLock();

        // ヘッダー非表示.
        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        // 背景アニメーションスタート.
        alphaAnimation.StartDisappear(null);

        // ユニット詳細閉じる
        this.unitDetailView.Close();

        // 閉じるモーション
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(),
            animated, hidedCallBack);
    }

    /// <summary>
    /// Showeds the callback.
    /// </summary>
    private void showedCallback()
    {
        // ロック解除.
        mScrollController.OffLock();

        // 完了.
        FinishShowAnimation();
    }

    /// <summary>
    /// Hideeds the call back.
    /// </summary>
    private void hidedCallBack()
    {
        // ロック解除.
        mScrollController.OffLock();

        // 完了.
        FinishHideAnimation();
    }

    /// <summary>
    /// 一覧更新
    /// </summary>
    /// <param name="whenEnd">終了時</param>
    /// <param name="whenFailed">失敗時</param>
    /// <param name="ignoreCache">キャッシュを無視</param>
    private void RefreshList(Action whenEnd, Action whenFailed, bool ignoreCache)
    {
        // retry is false on the first request and true after the user picks retry; ignoreCache is
        // passed through unchanged.
        Action<bool> attempt = null;
        attempt = (retry) =>
        {
            PurchaseManager.Instance.RequestPurchaseGetList(MenuManager.Instance.AgeType, (res) =>
                {
                    // On success the loading dialog is hidden, the cells are rebuilt, and they
                    // slide in before whenEnd runs.
                    DialogManager.Instance.Hide(() =>
                        {
                            CreateList(res);
                            mSlideAnimController.Show(0, true,
                                () =>
                                {
                                    if (null != whenEnd)
                                        whenEnd();
                                });
                        });
                }, (errorCode) =>
                {
                    // Declining the retry dialog runs whenFailed directly.
                    DialogManager.Instance.Hide(() =>
                        {
                            // リトライ表示.
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                                StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                {
                                    // リトライ.
                                    attempt(true);
                                }, whenFailed, true);
                        });
                }, () =>
                {
                    // The loading dialog is shown from the request's third callback, not before
                    // the call.
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_GET_LIST, false);
                }, ignoreCache, retry);
        };

        // Any dialog still open, such as the incomplete-purchase loading dialog, is hidden before
        // the first request.
        DialogManager.Instance.Hide(() =>
            {
                attempt(false);
            });
    }

    /// <summary>
    /// On tap
    /// </summary>
    public void RecievedCellMessage(GameObject obj)
    {
        // Taps are ignored during view animations and while the unit detail is open.
        if (IsAnimation())
            return;

        if (this.unitDetailView.isOpen)
            return;

        ShopListItemController ctrl = obj.GetComponent<ShopListItemController>();

        PurchaseManager purchaseMan = PurchaseManager.Instance;
        // Stops before any network work if purchases cannot be made.
        if (!purchaseMan.CanMakePurchases())
        {
            // エラー表示
            DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_CANT_MAKE_PURCHASE, StringUtility.YES, null, true);
            return;
        }

        // Set only after pending purchases are settled, so the gain shown excludes resumed
        // purchases. For example, a balance of 150 after settling and a result of 250 shows 100.
        int current_mstone = 0;

        Action<bool> attempt = null;
        attempt = (isRetry) =>
        {
            if (ctrl.purchaseModel.HasBonus)
            {
                // A bonus offer whose end time is at or before the server's current time is
                // refused, comparing DateTime ticks. The list is then hidden and fetched again,
                // ignoring the cache.
                if (ctrl.purchaseModel.bonus.EndAt.Ticks <= WWWManager.Instance.Now.Ticks)
                {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_LIST_EXPIRED, StringUtility.YES,
                        () =>
                        {
                            this.mScrollController.OnLock();
                            this.mSlideAnimController.Hide(0, true, () =>
                                {
                                    this.RefreshList(() =>
                                        {
                                            // An empty refetched list pops the view after a
                                            // dialog; otherwise scrolling is unlocked again.
                                            if (mScrollController.CellArray.Count == 0)
                                            {
                                                DialogManager.Instance.ShowSimpleDialog(
                                                    StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES,
                                                    () =>
                                                    {
                                                        this.navigation.PopViewController(true, 1);
                                                    }, true);
                                            }
                                            else
                                                this.mScrollController.OffLock();
                                        }, () =>
                                        {
                                            this.navigation.PopViewController(true, 1);
                                        }, true);
                                });
                        }, true);
                    return;
                }
            }

            // 購入前処理表示を表示
            DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_PROCESSING, false);
            // The loading dialog stays up until one of the callbacks hides it.
            purchaseMan.PurchaseMstone(ctrl.purchaseModel.key, (res) =>
                {
                    DialogManager.Instance.Hide(() =>
                        {
                            // After the user confirms, the list is locked and hidden, mail is
                            // checked, and the list is fetched again ignoring the cache. An empty
                            // result pops the view; otherwise scrolling is unlocked.
                            MenuManager.Instance.ShowPuchaseDoneDialog(res.mstone - current_mstone, res.HasBonus, () =>
                                {
                                    this.mScrollController.OnLock();
                                    this.mSlideAnimController.Hide(0, true, () =>
                                        {
                                            MenuManager.Instance.CheckMail(() =>
                                                {
                                                    this.RefreshList(() =>
                                                        {
                                                            if (mScrollController.CellArray.Count == 0)
                                                            {
                                                                DialogManager.Instance.ShowSimpleDialog(
                                                                    StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES,
                                                                    () =>
                                                                    {
                                                                        this.navigation.PopViewController(true, 1);
                                                                    }, true);
                                                            }
                                                            else
                                                                this.mScrollController.OffLock();
                                                        }, () =>
                                                        {
                                                            this.navigation.PopViewController(true, 1);
                                                        }, true);
                                                }, true, res.HasBonus, 0f);
                                        });
                                });
                        });
                }, (errorCode) =>
                {
                    DialogManager.Instance.Hide(() =>
                    {
                        // リトライ表示.
                        if (errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone ||
                            errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES,
                                () =>
                                {
                                    SceneManager.Instance.GoToTitle(null);
                                }, true);
                        }
                        else
                        {
                            // Other codes offer a retry that reruns attempt with isRetry true;
                            // this call passes no action for declining.
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                                StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                {
                                    attempt(true);
                                }, true);
                        }
                    });
                }, (errorStr) =>
                    {
                        // A string error shows the formatted explanation only; the purchase is not
                        // retried.
                        DialogManager.Instance.Hide(() =>
                        {
                            WWWManager.Instance.Clear();

                            // 詳細なエラーログを画面に表示
                            string str = string.Format(StringUtility.DIALOG_PURCHASE_ERROR_EXPLAIN, errorStr);
                            DialogManager.Instance.ShowSimpleDialog(str, StringUtility.YES, null, true);
                        });
                    },
                    (errorStr) =>
                    {
                        // The last callback shows the canceled message formatted with its string.
                        DialogManager.Instance.Hide(() =>
                        {
                            WWWManager.Instance.Clear();

                            string str = string.Format(StringUtility.DIALOG_PURCHASE_CANCELED, errorStr);
                            DialogManager.Instance.ShowSimpleDialog(str, StringUtility.YES, null, true);
                        });
                    }, isRetry);
        };

        // Every purchase first settles pending ones. If that fails, only a purchase-failed dialog
        // is shown and attempt never runs.
        this.CheckIncompletePurchase(() =>
            {
                current_mstone = UserManager.Instance.User.Mstone;
                attempt(false);
            }, () =>
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_FAILED, StringUtility.YES, null, true);
            });
    }

    /// <summary>
    /// バック通知.
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        // The result comes entirely from the unit detail view; goToTop is not used.
        return this.unitDetailView.BackMessage();
    }

    /// <summary>
    /// 詳細を開く.
    /// </summary>
    /// <param name="mid">Mid.</param>
    private void OpenUnitDetail(int mid)
    {
        // Looks up the unit's master data by id and opens it in the detail view with no extra
        // argument.
        UnitMasterModel unit = MasterManager.Instance.GetUnit(mid);
        this.unitDetailView.OpenMaster(unit, null);
    }
}
