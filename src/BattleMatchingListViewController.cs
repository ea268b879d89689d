/*
 * Lists battle opponents in pages of up to ten and lets the player pick one to fight. RefreshList
 * fetches users from the server, and FillUsers puts them into usersPool. RefreshMember then moves
 * the next page into users, and CreateList sorts that page by point and builds the scroll cells.
 * The change action shows the next page from the pool without a request and fetches again only
 * when the pool is empty. Scrolling is locked with OnLock while loading or animating, and each
 * path releases it with OffLock in its completion callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleMatchingListViewController : UIViewController, IContentsHeaderView
{
    private const string TAG = "BattleMatchingListViewController";
    /// <summary>
    /// Page size for RefreshMember: a pool of 25 users is shown as pages of 10, 10 and 5, and the
    /// next change after that triggers a new fetch.
    /// </summary>
    private const int USER_LIMIT_PER_VIEW = 10;

    public GameObject headerPrefab;
    ContentsHeaderViewController headerView;

    public GameObject playerDetailPrefab;

    public GameObject listViewObj;
    SimpleListViewController listView;
    public GameObject alphaAnimationObj;
    AlphaAnimationController alphaAnimation;

    UIScrollViewController mScrollController;
    UISlideAnimController mSlideAnimController;

    /// <summary>
    /// The page currently on screen; CreateList builds cells from this list and sorts it in place.
    /// </summary>
    private List<BattleUserModel> users = new List<BattleUserModel>();
    /// <summary>
    /// Fetched users not yet shown, consumed from the front by RefreshMember.
    /// </summary>
    private List<BattleUserModel> usersPool = new List<BattleUserModel>();

    /// <summary>
    /// Components are looked up before Init because Init uses listView, and CreateHeader passes
    /// this controller to the header.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();
        listView = listViewObj.GetComponent<SimpleListViewController>();
        alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();

        Init();
    }

    private void Init()
    {
        CreateHeader();
        listView.SetupSimple();
    }

    private void CreateHeader()
    {
        GameObject header = GameObject.Instantiate(headerPrefab) as GameObject;
        header.transform.parent = gameObject.transform;
        header.transform.localPosition = Vector3.zero;

        headerView = header.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this, ContentsHeaderViewController.ChangeType.Static);
        headerView.SetOffset(-50, 290);
        headerView.SetTilte("mbb_f_rbt");
        headerView.SetChangeButtonSprite("mbg_b_koushin");
    }

    private void CreateList()
    {
        // 初期化
        mScrollController.Initialize();

        MenuFactory mf = MenuFactory.Instance;

        // Descending by point: with x.point 120 and y.point 300 the result is 180, so y is placed
        // before x.
        users.Sort(delegate(BattleUserModel x, BattleUserModel y) {
            return y.point - x.point;
        });

        foreach (BattleUserModel model in users)
        {
            GameObject item = mf.CreateBattleMatchingListItem();
            BattleMatchingListItemController ctrl = item.GetComponent<BattleMatchingListItemController>();
            ctrl.Setup(model);
            UIScrollCellController itemCell = item.GetComponent<UIScrollCellController>();

            AddList(itemCell);
        }
        // Runs after the loop so the slide controller receives the full, freshly built cell array.
        mSlideAnimController.SetCell(mScrollController.CellArray);
    }

    private void AddList(UIScrollCellController cell)
    {
        // Parents the cell under this view and points its targetObject at this gameObject before
        // registering it with the scroll controller.
        cell.gameObject.transform.parent = gameObject.transform;
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        // Locked until showedCallback runs, whether the load succeeds or fails.
        mScrollController.OnLock();

        // An animated entry fetches a fresh list. On failure showedCallback still runs first, so
        // the scroll is unlocked and the show animation finishes before the view is popped. An
        // out-of-period error shows a dialog first and pops after it is confirmed.
        if (animated)
        {
            RefreshList(showedCallback, delegate(WWW_ERROR_CODE errorCode) {
                showedCallback();
                if (errorCode == WWW_ERROR_CODE.BattleOutOfPeriod)
                {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.BATTLE_TERM_EMPTY, StringUtility.YES, delegate() {
                        navigation.PopViewController(true);
                    }, true);
                }
                else
                {
                    navigation.PopViewController(true);
                }
            });
        }
        else
        {
            // A non-animated entry re-shows the existing cells, starting from the current top
            // index.
            mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, delegate() {
                showedCallback();
            });
        }

        headerView.Show(animated);
        alphaAnimation.StartAppear(null);
    }

    protected override void Finish(bool animated)
    {
        // Scrolling is stopped and locked for the exit. hidedCallback unlocks it and reports
        // FinishHideAnimation once the slide-out ends.
        base.Finish(animated);
        mScrollController.Stop();
        mScrollController.OnLock();

        if (headerView != null)
        {
            headerView.Hide(animated);
        }
        alphaAnimation.StartDisappear(null);
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallback);
    }

    private void showedCallback()
    {
        mScrollController.OffLock();
        FinishShowAnimation();
    }

    private void hidedCallback()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    /// <summary>
    /// Taps are ignored while a view animation runs.
    /// </summary>
    public void RecievedCellMessage(GameObject obj)
    {
        if (IsAnimation())
        {
            return;
        }
        MenuManager.Instance.PlaySeDecide();

        BattleMatchingListItemController ctrl = obj.GetComponent<BattleMatchingListItemController>();

        // show_dialog is declared as null first so the delegate can call itself. After a bet count
        // is chosen in the ticket dialog, it is stored in VsTicketBet and the user dialog reopens,
        // so the bet can be changed any number of times before confirming.
        Action show_dialog = null;
        show_dialog = delegate() {
            DialogManager.Instance.ShowBattleUserDialog(ctrl.Model, delegate() {
                // Confirming starts a battle with the id, name and level taken from the tapped
                // cell's controller.
                GoToBattle(ctrl.Id, ctrl.Model.name, ctrl.Model.lv);
            }, delegate() {
                DialogManager.Instance.ShowTicketSelectDialog(delegate(int bet_count) {
                    MenuManager.Instance.VsTicketBet = bet_count;
                    show_dialog();
                }, true);
            }, true);
        };
        show_dialog();
    }

    private void GoToBattle(int id, string name, int lv)
    {
        // The battle is set up on GamePlayManager before the scene switches to the game.
        GamePlayManager.Instance.BreakBattle(id, name, lv);
        SceneManager.Instance.GoToGame();
    }

    /// <summary>
    /// A long press does nothing beyond the animation check.
    /// </summary>
    public void RecievedCellLongMessage(GameObject obj)
    {
        if (IsAnimation())
        {
            return;
        }
    }

    public void ChangeMessage()
    {
        if (IsAnimation())
        {
            return;
        }
        MenuManager.Instance.PlaySeDecide();

        // If the pool is empty, the list is fetched again under a scroll lock. Otherwise the next
        // page is taken from the pool and shown without a request.
        if (usersPool.Count == 0)
        {
            mScrollController.OnLock();
            RefreshList(delegate() {
                mScrollController.OffLock();
            }, delegate(WWW_ERROR_CODE errorCode) {
                if (errorCode == WWW_ERROR_CODE.BattleOutOfPeriod)
                {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.BATTLE_TERM_EMPTY, StringUtility.YES, delegate() {
                        navigation.PopViewController(true);
                    }, true);
                }
                else
                {
                    navigation.PopViewController(true);
                }
            });
        }
        else
        {
            // RefreshMember must come before UpdateList, because CreateList inside UpdateList
            // reads users.
            RefreshMember();
            UpdateList();
        }
    }

    public void TopMessage()
    {
        if (IsAnimation())
        {
            return;
        }
        // Scrolls back to the top, animated.
        mScrollController.Top(true);
    }

    /// <summary>
    /// Loads users with a loading dialog. attempt is a self-referencing delegate, called with retry
    /// false first and with true from the retry dialog. On success it fills the pool, takes the
    /// first page, rebuilds the cells, hides them instantly and slides them in from index 0, then
    /// calls whenEnd. An out-of-period error clears WWWManager and reports to whenFailed with no
    /// retry offer. Any other error offers a retry, and cancelling reports to whenFailed.
    /// </summary>
    void RefreshList(Action whenEnd, Action<WWW_ERROR_CODE> whenFailed)
    {
        Action<bool> attempt = null;
        attempt = delegate(bool retry) {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
            MenuManager.Instance.RequestBattleGetUsers(delegate(BattleGetUsersResultModel res) {
                DialogManager.Instance.Hide(delegate() {
                    FillUsers(res.users);
                    RefreshMember();
                    CreateList();

                    // Hides the new cells without animation at the current top index, so the
                    // slide-in from index 0 starts from a hidden state.
                    mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false);
                    mSlideAnimController.Show(0, true, delegate() {
                        if (whenEnd != null)
                        {
                            whenEnd();
                        }
                    });
                });
            }, delegate(WWW_ERROR_CODE errorCode) {
                DialogManager.Instance.Hide(delegate() {
                    if (errorCode == WWW_ERROR_CODE.BattleOutOfPeriod)
                    {
				        WWWManager.Instance.Clear();
						if (whenFailed != null) {
							whenFailed(errorCode);
						}
                    }
	                else
                    {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
							attempt(true);
						}, delegate() {
							if (whenFailed != null)
							{
								whenFailed(errorCode);
							}
						}, true);
					}
                });
            }, retry);
        };
        attempt(false);
    }

    /// <summary>
    /// Swaps the shown page with an animation: the current cells slide out, the list is rebuilt
    /// from users, and the new cells are hidden instantly and then slid in from index 0. OnLock is
    /// called after the hide starts, and the OffLock in the final Show callback releases it.
    /// </summary>
    void UpdateList()
    {
        mScrollController.Stop();

        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate() {
            CreateList();
            mSlideAnimController.Hide(0, false);
            mSlideAnimController.Show(0, true, delegate() {
                mScrollController.OffLock();
            });
        });

        mScrollController.OnLock();
    }

    /// <summary>
    /// Replaces any previous pool with the array, in the order MenuUtility.Shuffle leaves it.
    /// </summary>
    void FillUsers(BattleUserModel[] userList)
    {
        MenuUtility.Shuffle<BattleUserModel>(userList);

        usersPool.Clear();
        foreach (BattleUserModel model in userList)
        {
            usersPool.Add(model);
        }
    }

    /// <summary>
    /// Moves up to USER_LIMIT_PER_VIEW users from the front of the pool into users. A pool of 13
    /// gives a page of 10 and leaves 3, and the next call gives 3 and empties it. With an empty
    /// pool, users ends up empty.
    /// </summary>
    void RefreshMember()
    {
        users.Clear();
        for (int i = 0; i < USER_LIMIT_PER_VIEW; ++i)
        {
            if (usersPool.Count == 0)
            {
                break;
            }
            users.Add(usersPool[0]);
            usersPool.RemoveAt(0);
        }
    }
}
