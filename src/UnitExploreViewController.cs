/*
 * Runs a tabbed exploration screen. Each tab is bound to the ExploreStateModel in
 * MenuManager.Instance.Explore at the active tab index. SetActiveTab swaps the tab and frame
 * sprites, then RefreshTab redraws three buttons from the tab's unlock state, chosen unit, hour
 * and exploring flag. While no animation runs, Update redraws the third button every frame so
 * countdowns stay current. The first button opens a unit picker, the second a time dialog, and the
 * third sends a start or acquire request whose callbacks chain dialogs, new-unit cut-ins,
 * tutorials and a unit-box check. Init runs once on the first Initialize, and Finish writes the
 * active tab back to MenuManager so the next Initialize restores it.
 */
using System;
using System.Text;
using UnityEngine;

/*==========================================================================

    モンスター探検　ビューコントローラクラス
    UnitExploreViewController.cs

==========================================================================*/
public class UnitExploreViewController : UIViewController
{
    /// <summary>
    /// Passed as the tag to GameUtility.Assert in ShowNewUnit.
    /// </summary>
    private const string TAG = "UnitExploreViewController";

    // ヘッダー
    public GameObject headerPrefab;
    /// <summary>
    /// Built once by CreateHeader during Init and shown on every Initialize; Finish checks it for
    /// null before hiding it.
    /// </summary>
    private ContentsHeaderViewController    headerView;
    
    // ユニット演出
    public GameObject unitGetCutInViewPrefab;
    /// <summary>
    /// Reassigned by every CreateNewUnitInfo call, so it always points at the most recently created
    /// cut-in; ShowNewUnit depends on this when it calls SetUp right after creating a view.
    /// </summary>
    private UnitGetCutinViewController unitGetCutInView;

    private enum LoadStatus
    {
        Loading,
        Loaded,
    }

    // フレーム画像名
    private static readonly string[]    FrameSpriteNames = new string[] {
        "mmt_base01", "mmt_base02", "mmt_base03",
    };
    
    // タブ
    public GameObject[] tabsObj;
    /// <summary>
    /// Parallel to tabsObj: Awake fills it with the same length, so both arrays share tab indices.
    /// </summary>
    private tk2dSprite[] tabsSprite;
    
    // フレーム
    public GameObject frameObj;
    /// <summary>
    /// Its sprite is switched per tab in SetActiveTab using FrameSpriteNames.
    /// </summary>
    private tk2dSlicedSprite frame;
    
    // スライドアニメ対象
    public GameObject[] animationObjects;

    // ユニットルート
    public GameObject unitRootObj;
    
    // ユニット画像
    public GameObject unitObj;
    private UnitCellController unit;
    
    // 名前
    public GameObject nameLabelObj;
    private UIShadowTextController nameLabel;

    // レアリティ
    public GameObject rarityStarObj;
    private RarityStarController rarityStar;

    // 説明文
    public GameObject explainLabelObj;
    private UIShadowTextController explainLabel;
    
    // ロック文字
    public GameObject lockedLabelObj;
    private tk2dTextMesh lockedLabel;
    
    // ボタン１
    public GameObject button1Obj;
    /// <summary>
    /// Its Disable flag is also read by UnitChangeMessage, so locked or exploring tabs ignore taps
    /// on the unit image.
    /// </summary>
    private tk2dUIButton button1;

    // ボタン１ラベル
    public GameObject button1LabelObj;
    private tk2dTextMesh button1Label;
    
    // ボタン２
    public GameObject button2Obj;
    private tk2dUIButton button2;

    // ボタン２ラベル
    public GameObject button2LabelObj;
    private tk2dTextMesh button2Label;
    
    // ボタン３
    public GameObject button3Obj;
    /// <summary>
    /// Its Disable flag acts as state as well as appearance: UpdateButton3Text reads it back to
    /// decide whether to redraw the ready or not-ready look.
    /// </summary>
    private PumpButtonController button3;
    
    // ボタン３　黒線
    public GameObject button3LineObj;
    
    // ボタン３　ラベル
    public GameObject button3LabelObj;
    private UIShadowTextController button3Label;
    
    // ボタン３　大きな装飾文字
    public GameObject button3FgLSpriteObj;
    private tk2dSprite button3FgLSprite;

    // ボタン３　小さな装飾文字
    public GameObject button3FgSSpriteObj;
    private tk2dSprite button3FgSSprite;

    // スライドアニメ
    private UISlideAnimController   mSlideAnimController;

    /// <summary>
    /// Opens the long-press unit detail panel and answers the back key through BackMessage.
    /// </summary>
    private UnitDetailViewDelegate  unitDetailView;
    /// <summary>
    /// Makes Init run only on the first Initialize.
    /// </summary>
    private bool    isInitialized = false;
    private UnitFactory unitFactory;

    private UISlicedSpriteAnchor    slicedSprite;

    /// <summary>
    /// Created in Init; ShowNewUnit uses it to load a unit's asset bundle before showing that
    /// unit's cut-in.
    /// </summary>
    private AssetBundleHelper   assetHelper;

    /// <summary>
    /// Indexes tabsObj, tabsSprite, FrameSpriteNames, MenuManager.Explore and EXPLORE_UNLOCK_RANK,
    /// so every one of them needs an entry per tab. It starts at 0, so the first SetActiveTab
    /// resets tab 0 before activating the requested tab.
    /// </summary>
    private int activeTabIndex;
    
    /// <summary>
    /// Caches components from the inspector-assigned objects. Every later method uses these cached
    /// references, so each public object must be assigned and carry the expected component.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        frame = frameObj.GetComponent<tk2dSlicedSprite>();
        mSlideAnimController = GetComponent<UISlideAnimController>();

        unitDetailView = new UnitDetailViewDelegate(gameObject.transform);

        // タブの初期化
        tabsSprite = new tk2dSprite[tabsObj.Length];
        for (int i = 0; i < tabsObj.Length; i++) {
            tabsSprite[i] = tabsObj[i].GetComponent<tk2dSprite>();
        }

        unit = unitObj.GetComponent<UnitCellController>();

        nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();

        rarityStar = rarityStarObj.GetComponent<RarityStarController>();

        explainLabel = explainLabelObj.GetComponent<UIShadowTextController>();
        
        lockedLabel = lockedLabelObj.GetComponent<tk2dTextMesh>();
        
        button1 = button1Obj.GetComponent<tk2dUIButton>();
        button1Label = button1LabelObj.GetComponent<tk2dTextMesh>();
        button2 = button2Obj.GetComponent<tk2dUIButton>();
        button2Label = button2LabelObj.GetComponent<tk2dTextMesh>();
        button3 = button3Obj.GetComponent<PumpButtonController>();
        button3Label = button3LabelObj.GetComponent<UIShadowTextController>();
        button3FgLSprite = button3FgLSpriteObj.GetComponent<tk2dSprite>();
        button3FgSSprite = button3FgSSpriteObj.GetComponent<tk2dSprite>();
    }

    /// <summary>
    /// The header must exist before Initialize calls headerView.Show. The slide controller is given
    /// its cells and hidden at once, without animation or callback, so the Show in Initialize
    /// always starts from the hidden state.
    /// </summary>
    private void Init()
    {
        isInitialized = true;
        
        // ヘッダーの生成
        CreateHeader();
        
        // AssetBundleHelper生成
        assetHelper = AssetBundleHelper.Create(gameObject);
        
        // newユニットの生成
        CreateNewUnitInfo();

        mSlideAnimController.SetCell(animationObjects);
        mSlideAnimController.Hide(0, false, null);
    }
    
    private void OnDestroy()
    {
    }

    /// <summary>
    /// Parents the header to this view at the local origin, builds it with no change type, offsets
    /// it, and sets its title sprite.
    /// </summary>
    private void CreateHeader()
    {
        GameObject header_obj = Instantiate( headerPrefab ) as GameObject;
        header_obj.transform.parent = gameObject.transform;
        header_obj.transform.localPosition = Vector3.zero;
        headerView = header_obj.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
        headerView.SetOffset(-50.0f, 290.0f );
        headerView.SetTilte("mmt_f_mts");
    }

    /// <summary>
    /// Order matters here. Init has to run first, because SetActiveTab and the header rely on what
    /// it creates. SetActiveTab restores the tab saved in selectedExpoloreIndex and runs RefreshTab
    /// before the slide-in starts. FinishShowAnimation runs when the slide finishes.
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        
        if(isInitialized == false) {
            Init();
            isInitialized = true;
        }
        
        CheckUnitBoxLimit();
        
        headerView.Show(animated);

        SetActiveTab(MenuManager.Instance.selectedExpoloreIndex);

        MenuManager menu = MenuManager.Instance;
        mSlideAnimController.Show(0, animated, delegate() {
            FinishShowAnimation();
        });
    }
    
    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        
        if(headerView != null) {
            headerView.Hide(animated);
        }

        // Saves the current tab so the next Initialize reopens the same tab.
        MenuManager.Instance.selectedExpoloreIndex = activeTabIndex;
        
        mSlideAnimController.Hide(0, animated, FinishHideAnimation);
    }
    
    /// <summary>
    /// Runs every frame except during animation, reading the active tab's state fresh each time. A
    /// finished exploration shows the receive look, a running one recomputes its countdown, and an
    /// idle one redraws the ready or not-ready look so a changed GetExploreText appears without a
    /// full RefreshTab.
    /// </summary>
    private void Update()
    {
        if(IsAnimation()== true) {
            return;
        }
        
        MenuManager menu = MenuManager.Instance;
        ExploreStateModel explore = menu.Explore[activeTabIndex];
        
        if(explore.IsExploring == true) {
            if(explore.HasFinished == true) {
                Button3Receive(explore);
            } else {
                Button3Exploring(explore);
            }
        } else {
            UpdateButton3Text(explore);
        }
    }
    
    /// <summary>
    /// ユニットのタップメッセージ(UnitCellController)
    /// </summary>
    public void RecievedCellLongMessage(GameObject obj)
    {
        if(IsAnimation() == true) {
            return;
        }

        // Only objects carrying a UnitCellController open the detail panel. When the panel closes,
        // the callback re-reads the favorite flag from MenuManager so the cell matches the current
        // state.
        UnitCellController unit_cell = obj.GetComponent<UnitCellController>();
        if(unit_cell != null) {
            unitDetailView.Open(unit_cell.unitModel, delegate() {
                unit_cell.Favorite = MenuManager.Instance.FavoriteUnitContains( unit_cell.unitModel.Uid );
            });
        }
    }

    /// <summary>
    /// タブタップメッセージ
    /// </summary>
    public void TabMessage(int index)
    {
        if(IsAnimation() == true) {
            return;
        }
        // Tapping the tab that is already active does nothing, which avoids a redundant redraw.
        if(index == activeTabIndex) {
            return;
        }
        SetActiveTab(index);
    }

    /// <summary>
    /// Redraws all three buttons for the active tab in one of three cases. A locked tab shows the
    /// unlock message and disables every button. An exploring tab shows its unit and hour with
    /// buttons 1 and 2 disabled. An idle tab enables unit selection; time selection needs a unit,
    /// and starting needs a nonzero hour. For example, an idle tab with a unit and hour 0 ends in
    /// Button3NotReady.
    /// </summary>
    private void RefreshTab()
    {
        MenuManager menu = MenuManager.Instance;
        UserManager username = UserManager.Instance;
        // tabのアクティブ化をする
        ExploreStateModel explore = menu.Explore[activeTabIndex];
        
        // 解放条件を満たしていない
        if(username.IsExploreUnlocked(activeTabIndex) == false) {
            lockedLabelObj.SetActive(true);
            // The message is formatted with the unlock rank of this tab.
            lockedLabel.text = string.Format(StringUtility.EXPLORE_LOCKED, GameUtility.EXPLORE_UNLOCK_RANK[activeTabIndex]);
            lockedLabel.Commit();
            
            Button1NotReady();
            Button2NotReady();
            Button3NotReady();
        } else if(explore.IsExploring == true) {
            lockedLabelObj.SetActive(false);
            
            UnitModel unit = username.User.GetUnit(explore.muid);
            
            Button1Enable(unit, false);
            Button2Enable(explore, false);
            if(explore.HasFinished == true) {
                Button3Receive(explore);
            } else {
                Button3Exploring(explore);
            }
        } else {
            lockedLabelObj.SetActive(false);
            button1.Disable = false;
            
            UnitModel unit = username.User.GetUnit(explore.muid);
            
            // With no unit for the stored muid, only the unit button stays usable; time and start
            // stay disabled.
            if(unit == null) {
                Button1Enable(unit, true);
                Button2NotReady();
                Button3NotReady();
            } else {
                Button1Enable(unit, true);
                Button2Enable(explore, true);
                // An hour of 0 means no time has been chosen, which is the same test Button2Enable
                // uses to show the select-time prompt.
                if(explore.hour == 0) {
                    Button3NotReady();
                } else {
                    Button3Ready();
                }
            }
        }
    }

    /// <summary>
    /// Hides the unit display, disables the button and shows the select prompt; used for locked
    /// tabs.
    /// </summary>
    private void Button1NotReady()
    {
        unitRootObj.SetActive(false);
        button1.Disable = true;
        button1Label.text = StringUtility.EXPLORE_SELECT_MONSTER;
        button1Label.Commit();
    }
    
    /// <summary>
    /// bEnable is false while exploring, so the unit cannot be swapped mid-run. A null model hides
    /// the unit root and shows the select prompt. Otherwise it fills the cell, name, rarity stars
    /// and flavor text, and the button reads as reselect. Commit rebuilds the tk2d text mesh after
    /// each text change.
    /// </summary>
    private void Button1Enable(UnitModel unitModel, bool bEnable)
    {
        unitRootObj.SetActive(true );
        button1.Disable = !bEnable;
        if(unitModel == null) {
            unitRootObj.SetActive(false );
            button1Label.text = StringUtility.EXPLORE_SELECT_MONSTER;
            button1Label.Commit();
        } else {
            unitRootObj.SetActive(true);
            unit.Setup(unitModel);

            nameLabel.Text = unitModel.Name;
            
            rarityStar.SetRarity(unitModel.Rarity);
            
            // Flavor text is indexed by rarity minus one: rarity 3 reads EXPLORE_FLAVOR[2].
            explainLabel.Text = StringUtility.EXPLORE_FLAVOR[unitModel.Rarity - 1];
            
            button1Label.text = StringUtility.EXPLORE_RESELECT_MONSTER;
            button1Label.Commit();
        }
    }

    private void Button2NotReady()
    {
        button2.Disable = true;
        button2Label.text = StringUtility.EXPLORE_SELECT_TIME;
        button2Label.Commit();
    }
    
    /// <summary>
    /// With hour 0 the label prompts for a time; otherwise it shows the hour followed by
    /// EXPLORE_TIME_UNIT, so hour 3 reads "3" plus that suffix.
    /// </summary>
    private void Button2Enable(ExploreStateModel explore, bool bEnable)
    {
        button2.Disable = !bEnable;
        if(explore.hour == 0) {
            button2Label.text = StringUtility.EXPLORE_SELECT_TIME;
            button2Label.Commit();
        } else {
            button2Label.text = explore.hour.ToString() + StringUtility.EXPLORE_TIME_UNIT;
            button2Label.Commit();
        }
    }

    /// <summary>
    /// Disabled look. A non-empty GetExploreText shows the small sprite, the line and that text
    /// with the large sprite hidden; an empty one shows only the large sprite.
    /// </summary>
    private void Button3NotReady()
    {
        string text = MenuManager.Instance.GetExploreText();
        if(string.IsNullOrEmpty(text) == false) {
            // テキストで埋める
            button3FgSSpriteObj.SetActive(true);
            button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo05");
            button3LineObj.SetActive(true);
            button3Label.Text = text;
            
            button3FgLSpriteObj.SetActive(false);
        } else {
            // 引数無しの文字
            button3FgSSpriteObj.SetActive(false);
            button3LineObj.SetActive(false);

            button3FgLSpriteObj.SetActive(true);
            button3FgLSprite.spriteId = button3FgLSprite.GetSpriteIdByName("mmt_rogo03");
        }
        button3.Disable = true;
    }
    
    /// <summary>
    /// Enabled counterpart of Button3NotReady, with the same text or large-sprite split but
    /// different sprite names.
    /// </summary>
    private void Button3Ready()
    {
        string text = MenuManager.Instance.GetExploreText();
        if(string.IsNullOrEmpty(text) == false) {
            // テキストで埋める
            button3FgSSpriteObj.SetActive(true);
            button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo04");
            button3LineObj.SetActive(true);
            button3Label.Text = text;
            
            button3FgLSpriteObj.SetActive(false);
        } else {
            // 引数無しの文字
            button3FgSSpriteObj.SetActive(false);
            button3LineObj.SetActive(false);

            button3FgLSpriteObj.SetActive(true);
            button3FgLSprite.spriteId = button3FgLSprite.GetSpriteIdByName("mmt_rogo02");
        }
        button3.Disable = false;
    }
    
    /// <summary>
    /// Disabled while exploring. Update calls it every frame, so the remaining time is recomputed
    /// continuously.
    /// </summary>
    private void Button3Exploring(ExploreStateModel explore)
    {
        button3FgSSpriteObj.SetActive(true);
        button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo01");
        
        button3.Disable = true;
        button3LineObj.SetActive(true);
        TimeSpan time_left = explore.GetTimeLeft();
        // TimeSpan.Hours and Minutes are components rather than totals: 1 hour 5 minutes left
        // gives 1 and 5, and Hours stays within 0–23.
        button3Label.Text = string.Format(StringUtility.EXPLORE_EXPLORING, time_left.Hours, time_left.Minutes);
        button3FgLSpriteObj.SetActive(false);
    }
    
    /// <summary>
    /// Enabled so the reward can be collected. With a bonus, it shows the bonus time left beside
    /// the small sprite; otherwise only the large sprite.
    /// </summary>
    private void Button3Receive(ExploreStateModel explore)
    {
        if(explore.HasBonus == true) {
            button3LineObj.SetActive(true);
            TimeSpan time_left = explore.GetBonusTimeLeft();
            button3Label.Text = string.Format(StringUtility.EXPLORE_EXP_BONUS, time_left.Hours, time_left.Minutes);
            button3FgSSpriteObj.SetActive(true);
            button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo06");
            
            button3FgLSpriteObj.SetActive(false);
        } else {
            button3LineObj.SetActive(false);
            button3FgSSpriteObj.SetActive(false);

            button3FgLSpriteObj.SetActive(true);
            button3FgLSprite.spriteId = button3FgLSprite.GetSpriteIdByName("mmt_rogo07");
        }
        button3.Disable = false;
    }

    /// <summary>
    /// For idle tabs only. It reuses the button's current Disable flag instead of re-checking unit
    /// and hour, so it keeps whichever state RefreshTab or the time dialog last chose.
    /// </summary>
    private void UpdateButton3Text(ExploreStateModel explore)
    {
        if(explore.IsExploring == true) {
            return;
        }
        
        if(button3.Disable == true) {
            Button3NotReady();
        } else {
            Button3Ready();
        }
    }
    
    /// <summary>
    /// Builds the tab sprite name from a 1-based number and a suffix: index 0 active gives
    /// "mmt_b01a", and index 1 inactive gives "mmt_b02b".
    /// </summary>
    private string GetSpriteName(int index, bool active)
    {
        StringBuilder buf = new StringBuilder();
        
        buf.Append("mmt_b0");
        buf.Append(index + 1);
        if(active == true) {
            buf.Append("a");
        } else {
            buf.Append("b");
        }
        return buf.ToString();
    }

    /// <summary>
    /// The previous tab must be reset before activeTabIndex is overwritten. The active tab gets z
    /// -0.1 and the previous one 0.1, so they sit at different depths. If index equals the current
    /// tab, that tab is reset and then activated again, ending active.
    /// </summary>
    private void SetActiveTab(int index)
    {
        Transform t = tabsObj[activeTabIndex].transform;
        Vector3 pos = t.localPosition;
        pos.z = 0.1f;
        t.localPosition = pos;
        tabsSprite[activeTabIndex].spriteId = tabsSprite[activeTabIndex].GetSpriteIdByName(GetSpriteName(activeTabIndex, false));

        t = tabsObj[index].transform;
        pos = t.localPosition;
        pos.z = -0.1f;
        t.localPosition = pos;
        tabsSprite[index].spriteId = tabsSprite[index].GetSpriteIdByName(GetSpriteName(index, true));
        
        // The frame sprite comes from FrameSpriteNames by tab index, so that array needs an entry
        // per tab.
        frame.spriteId = frame.GetSpriteIdByName(FrameSpriteNames[index]);
        
        activeTabIndex = index;
        // The tab is stored in MenuManager right away, not only in Finish.
        MenuManager.Instance.selectedExpoloreIndex = index;

        RefreshTab();
    }

    /// <summary>
    /// The callback reads activeTabIndex when the picker ends, not when the picker is created. A
    /// null result, from the remove entry, becomes muid 0. The state is saved only when muid
    /// actually changes.
    /// </summary>
    private void CreateUnitSelectView()
    {
        GameObject obj = MenuFactory.Instance.CreateUnitSelectView();
        obj.SetActive(false);
        
        UnitSelectListViewController list_view = obj.GetComponent<UnitSelectListViewController>();
        list_view.WhenEnd = (UnitModel res) => {
            ExploreStateModel explore = MenuManager.Instance.Explore[activeTabIndex];
            int muid = 0;
            if(res != null) {
                muid = res.Uid;
            }
            if(explore.muid != muid) {
                explore.muid = muid;
                
                // 未所持のためexplore.hourも初期化する
                if(muid == 0) {
                    // Clearing the unit also clears the hour, so a time must be chosen again after
                    // a new unit is picked.
                    explore.hour = 0;
                }
                
                SaveManager.Instance.SaveExplore(explore);
            }
        };
        navigation.PushViewController(list_view, Vector3.zero, true);
    }

    /// <summary>
    /// Back handling goes entirely to the detail panel, and its result is returned as-is.
    /// </summary>
    public override bool BackMessage(bool goToTop=false)
    {
        return (unitDetailView.BackMessage());
    }
    
    /// <summary>
    /// ボタンタップメッセージ
    /// </summary>
    private void ButtonMessage(int index)
    {
        if(IsAnimation() == true) {
            return;
        }
        
        // Index 0 opens the unit picker, 1 opens the time dialog, and any other value starts or
        // collects an exploration.
        if(index == 0) {
            CreateUnitSelectView();
        } else if(index == 1) {
            DialogManager.Instance.ShowTimeSelectDialog(delegate(int time) {
                // 制限外タイムのミスを埋める
                ExploreStateModel explore = MenuManager.Instance.Explore[activeTabIndex];
                // Only a changed time updates the state. Buttons 2 and 3 are redrawn as enabled
                // and ready, then the state is saved.
                if(explore.hour != time) {
                    explore.hour = time;
                    Button2Enable(explore, true);
                    Button3Ready();
                    SaveManager.Instance.SaveExplore(MenuManager.Instance.Explore[activeTabIndex]);
                }
            }, true );
        } else {
            ExploreStateModel explore = MenuManager.Instance.Explore[activeTabIndex];
            if(explore.IsExploring == false) {
                // MEMO : 無名関数内部でにreattemptのため代入
                Action<bool> attempt = null;
                // attempt is declared null first so the delegate can call itself from the retry
                // dialog. The first call passes false, and retries pass true to RequestExploreGo.
                attempt = delegate(bool retry) {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
                    MenuManager.Instance.RequestExploreGo(explore, delegate(ExploreGoResultModel res) {
                        // 送信に成功したので時間を保存
                        SaveManager.Instance.SaveExplore(explore);
                        DialogManager.Instance.Hide(delegate() {
                            DialogManager.Instance.ShowSimpleDialog(
                                StringUtility.EXPLORE_START, StringUtility.YES, delegate() {
                                RefreshTab();
                            }, true);
                        });
                    }, delegate(WWW_ERROR_CODE errorCode) {
                        DialogManager.Instance.Hide(delegate() {
                            // ExploreFailed clears WWWManager and returns to the title after the
                            // fatal-error dialog. Any other error offers a retry that re-runs
                            // attempt(true).
                            if(errorCode == WWW_ERROR_CODE.ExploreFailed) {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate() {
                                    SceneManager.Instance.GoToTitle(null);
                                }, true );
                            } else {
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                    attempt(true);
                                }, null, true);
                            }
                        });
                    }, retry);
                };
                attempt(false);
            } else {
                // MEMO : 無名関数内部でにreattemptのため代入
                Action<bool> attempt = null;
                attempt = delegate(bool retry) {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
                    // On success the state is saved and the tab is redrawn behind the loading
                    // dialog. A callback chain then runs one step at a time: result dialog,
                    // new-unit cut-ins, battle-ticket tutorial, evolution tutorial for res.muid,
                    // and finally the unit-box check.
                    MenuManager.Instance.RequestExploreAcquire(explore, delegate(ExploreAcquireResultModel res, int expDiff, int levelDiff) {
                        SaveManager.Instance.SaveExplore(explore);
                        RefreshTab();
                        DialogManager.Instance.Hide(delegate() {
                            // 成果報酬ダイアログ表示
                            DialogManager.Instance.ShowUnitExploreDialog(res, expDiff, levelDiff, delegate() {
                                // newユニット演出
                                ShowNewUnit(res.explore, delegate(){
                                    MenuManager.Instance.CheckBattleTicketTutorial(delegate() {
                                        CheckEvolutionTutorial(res.muid, delegate() {
                                            // 上限超え
                                            CheckUnitBoxLimit();
                                        });
                                    });
                                });
                            }, true);
                        });
                    }, delegate(WWW_ERROR_CODE errorCode) {
                        DialogManager.Instance.Hide(delegate() {
                            // These four codes are treated as fatal and go back to the title.
                            // ExploreAlreadyDone also goes to the title but with its own message,
                            // and every other code offers a retry.
                            if(errorCode == WWW_ERROR_CODE.FailedUnitLv ||
                               errorCode == WWW_ERROR_CODE.ExploreDataNotFound ||
                               errorCode == WWW_ERROR_CODE.ExploreNowProcessing ||
                               errorCode == WWW_ERROR_CODE.ExploreAcquireFailed) {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate() {
                                    SceneManager.Instance.GoToTitle(null);
                                }, true );
                            } else if(errorCode == WWW_ERROR_CODE.ExploreAlreadyDone) {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_EXPLORE_ALREADY_DONE, StringUtility.YES, delegate() {
                                    SceneManager.Instance.GoToTitle(null);
                                }, true );
                            } else {
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                    attempt(true);
                                }, null, true);
                            }
                        });
                    }, retry);
                };
                attempt(false);
            }
        }
    }
    
    /// <summary>
    /// Ignored during animation or while button 1 is disabled, which covers locked and exploring
    /// tabs. Invoke looks the method up by its name string, so renaming CreateUnitSelectView breaks
    /// this call.
    /// </summary>
    private void UnitChangeMessage(GameObject obj)
    {
        if(IsAnimation() == true) {
            return;
        }
        if(button1.Disable == true) {
            return;
        }
        MenuManager.Instance.PlaySeDecide();
        Invoke("CreateUnitSelectView", 0.0f);
    }

    /// <summary>
    /// Shows cut-ins for new units one at a time, advancing cnt when each overlay ends. A null or
    /// empty array calls whenEnd at once. For example, rewards of one existing unit and then two
    /// new units produce two overlays in order, followed by whenEnd.
    /// </summary>
    private void ShowNewUnit(ExploreRewardModel[] rewards, Action whenEnd)
    {
        if(rewards == null || rewards.Length == 0) {
            if(whenEnd != null) {
                whenEnd();
            }
            return;
        }
        
        int cnt = 0;
        Action attempt = null;
        attempt = delegate() {
            if(cnt == rewards.Length) {
                if(whenEnd != null) {
                    whenEnd();
                }
                return;
            }
            ExploreRewardModel reward = rewards[cnt];
            if(reward != null && reward.unit.IsNew == true) {
                OverlayManager.Instance.ShowOverlay(delegate(Action<GameObject> start) {
                    this.assetHelper.LoadUnitAssetBundle(reward.unit.mid, delegate(int mid) {
                        GameUtility.Assert(mid == reward.unit.mid, TAG, "incorrect");
                        // The new view replaces unitGetCutInView, so the SetUp on the next line
                        // targets this view.
                        GameObject view = CreateNewUnitInfo();
                        unitGetCutInView.SetUp( reward.unit.muid, false, false );
                        start(view);
                    });
                }, delegate() {
                    cnt++;
                    attempt();
                });
            } else {
                cnt++;
                attempt();
            }
        };
        attempt();
    }

    /// <summary>
    /// 進化チュートリアルのチェック
    /// </summary>
    private void CheckEvolutionTutorial(int uid, Action whenEnd)
    {
        if(MenuManager.Instance.IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Evolution) == false) {
            UnitModel unit = UserManager.Instance.User.GetUnit(uid);
            if(unit.IsMaxLv == true) {
                EvolutionTutorial1(whenEnd);
                return;
            }
        }
        
        if(whenEnd != null) {
            whenEnd();
        }
    }

    /// <summary>
    /// ユニット所持数の上限を超えてないかをチェックする
    /// </summary>
    private void CheckUnitBoxLimit()
    {
        int unit_count = UserManager.Instance.User.UnitCount;
        int max = UserManager.Instance.User.MonMax;
        if(unit_count > max) {
            DialogManager.Instance.ShowUnitBoxLimitDialog(unit_count - max, UnitBoxLimitType.Search, true );
        }
    }

    /// <summary>
    /// Instantiates the cut-in prefab under this view at the local origin, stores its controller in
    /// unitGetCutInView and returns the object.
    /// </summary>
    private GameObject CreateNewUnitInfo()
    {
        GameObject obj = Instantiate(unitGetCutInViewPrefab) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>();
        
        return (obj);
    }

    /// <summary>
    /// 探検進化チュートリアル
    /// </summary>
    private void EvolutionTutorial1(Action whenEnd)
    {
        DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_EVOLUTION_01, GameUtility.TutorialPosition.Middle, delegate() {
            GameManager.Instance.CreateTabArrow(GameUtility.TabType.Monster);
            DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_EVOLUTION_02, GameUtility.TutorialPosition.LowerMiddle, delegate() {
                GameManager.Instance.DestroyTutorialArrow();
                
                MenuManager.Instance.SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Evolution);
                
                if(whenEnd != null) {
                    whenEnd();
                }
            }, false);
        }, false);
    }
}
