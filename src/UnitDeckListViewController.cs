/*
 * Shows the unit decks on a set of tabs: one tab per deck, with each slot's unit stats, the leader
 * skill text of slot 0, the deck cost, guild buff values and a unit animation per slot. Awake
 * caches components once, and Init runs on the first Initialize to build the header, the slide
 * cells and the asset helper. Initialize then selects the tab last stored in MenuManager. Once the
 * slide-in finishes, unit asset bundles for every deck load, and each loaded bundle rebuilds the
 * animations of the active tab. Cell, tab and edit-button messages set
 * MenuManager.SelectedDeckSlot and push the deck edit view, while the current tab is kept in
 * MenuManager.selectedDeckIndex so it can be reopened.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// ユニットデッキリストビューのコントローラです。
/// デッキ機能の起点のゾーンもこの機能をつかっているので
/// 変更の際に確認すること。
/// </summary>
public class UnitDeckListViewController : UIViewController, IContentsHeaderView
{
    private const string TAG = "UnitDeckListViewController";

    /// <summary>
    /// コンテンツヘッダ生成用のプレハブプロパティです。
    /// </summary>
    public GameObject headerPrefab;

    /// <summary>
    /// コンテンツヘッダのビュープロパティです。
    /// </summary>
    private ContentsHeaderViewController headerView;

    /// <summary>
    /// デッキコストのUIオブジェクト
    /// </summary>
    public GameObject totalCostObj;

    /// <summary>
    /// デッキコスト表示用のコントローラです。
    /// </summary>
    private UIShadowTextController totalCost;

    /// <summary>
    /// タブUIオブジェクトの配列
    /// </summary>
    public GameObject[] tabsObj;

    /// <summary>
    /// タブ表示用のスプライトの配列です。
    /// </summary>
    private tk2dSprite[] tabsSprite;

    /// <summary>
    /// ユニットリスト背景のスライスビューUIオブジェクトプロパティです。
    /// </summary>
    public GameObject frameObj;

    /// <summary>
    /// ユニットリスト背景スライスビューのコントローラです。
    /// </summary>
    private tk2dSlicedSprite frame;

    /// <summary>
    /// ユニット各プロパティ表示のためのUIオブジェクトの配列です。
    /// </summary>
    public GameObject[] unitPropertiesObj;

    /// <summary>
    /// ユニット各プロパティ表示のためのオブジェクトの配列です。
    /// </summary>
    private UnitPropertyController[] unitProperties;

    /// <summary>
    /// ユニット画像のUIオブジェクトの配列です。
    /// </summary>
    public GameObject[] unitBattleIconsObj;

    /// <summary>
    /// デッキ画像のUIオブジェクトの配列です。
    /// </summary>
    private GameObject[] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX];

    /// <summary>
    /// 現在のデッキ画像パラメータを保持する配列です
    /// </summary>
    private int[] currentUnitAnims = new int[DeckModel.DECK_SLOT_NUM_MAX];

    /// <summary>
    /// デッキ作成ビューのプレハブプロパティです。
    /// </summary>
    public GameObject UnitDeckEditPrefab;

    /// <summary>
    /// スライドアニメーション用のUIオブジェクトの配列です。
    /// </summary>
    public GameObject[] animationObjects;

    /// <summary>
    /// リーダースキルの説明文のUIオブジェクトです。
    /// </summary>
    public GameObject leaderSkillExplainObj;

    /// <summary>
    /// リーダースキルの説明文表示のコントローラです。
    /// </summary>
    private UIShadowTextController leaderSkillExplain;

    /// <summary>
    /// ギルドHPのUIオブジェクトです。
    /// </summary>
    public GameObject guildBuffHpLabelObj;

    /// <summary>
    /// ギルドHP表示のコントローラです。
    /// </summary>
    private UIShadowTextController guildBuffHpLabel;

    /// <summary>
    /// ギルド攻撃力のUIオブジェクトです。
    /// </summary>
    public GameObject guildBuffAtkLabelObj;

    /// <summary>
    /// ギルド攻撃力のコントローラです。
    /// </summary>
    private UIShadowTextController guildBuffAtkLabel;

    /// <summary>
    /// ギルドクリティカルのUIオブジェクトです。
    /// </summary>
    public GameObject guildBuffCritLabelObj;

    /// <summary>
    /// ギルドクリティカルのコントローラです。
    /// </summary>
    private UIShadowTextController guildBuffCritLabel;

    /// <summary>
    /// デッキ編集ボタン用OBJのプロパティです。
    /// </summary>
    public GameObject[] deckEditButtonObjs;

    /// <summary>
    /// スライド表示のコントローラです。
    /// </summary>
    private UISlideAnimController mSlideAnimController;

    /// <summary>
    /// ユニット詳細情報のビューのコントローラです。
    /// </summary>
    private UnitDetailViewDelegate unitDetailView;

    /// <summary>
    /// アクティブなタブのインデックスです。
    /// </summary>
    private int activeTabIndex;

    /// <summary>
    /// ユニットの生成ファクトリのインスタンスです。
    /// </summary>
    private UnitFactory unitFactory;

    /// <summary>
    /// スライスビューの挙動用アンカーのコントローラです。
    /// </summary>
    private UISlicedSpriteAnchor slicedSprite;

    /// <summary>
    /// アルファアニメーションのコントローラです。
    /// </summary>
    private AlphaAnimationController alphaAnimation;

    /// <summary>
    /// 初期化済みのフラグです。
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// アセットロードのヘルパーです。
    /// </summary>
    private AssetBundleHelper assetHelper;

    /// <summary>
    /// ロード状態の定数です。
    /// </summary>
    private enum LoadStatus : int
    {
        /// <summary>
        /// ロード中のステータスです。
        /// </summary>
        Loading = 0,

        /// <summary>
        /// ロード済みのステータスです。
        /// </summary>
        Loaded = 1
    }

    /// <summary>
    /// 指に追従するチュートリアル矢印のアンカープロパティです。
    /// </summary>
    public GameObject arrorAnchor;

    /// <summary>
    /// フレーム背景のスプライト名配列です。
    /// </summary>
    private static readonly string[] FrameSpriteNames =
    {
        // タブ1
        "mme_frame_a2",
        // タブ2
        "mme_frame_b2",
        // タブ3
        "mme_frame_c2",
        // タブ4
        "mme_frame_d2",
        // タブ5
        "mme_frame_e2"
    };
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        // The base call runs first, before any serialized objects are resolved into the
        // controllers used by the rest of the view.
        base.Awake();

        totalCost = totalCostObj.GetComponent<UIShadowTextController>();

        frame = frameObj.GetComponent<tk2dSlicedSprite>();

        mSlideAnimController = GetComponent<UISlideAnimController>();
        unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
        // The property controllers are parallel to unitPropertiesObj, so index i in both arrays is
        // the same deck slot; RefreshDeck relies on this.
        unitProperties = new UnitPropertyController[
            unitPropertiesObj.Length
        ];
        // tabsSprite is parallel to tabsObj; SetActiceTab indexes both with the same tab index.
        tabsSprite = new tk2dSprite[tabsObj.Length];
        for (int i = 0; i < tabsObj.Length; i++) {
            tabsSprite[i] = tabsObj[i].GetComponent<tk2dSprite>();
        }
        for (int i = 0; i < unitPropertiesObj.Length; i++) {
            unitProperties[i] = unitPropertiesObj[i].GetComponent<
                UnitPropertyController
            >();
        }
        // -1 marks a slot as having no animation shown, the same value DestroyUnitAnim writes
        // back, so the first CreateUnitAnim for a slot does not match its unit id and the
        // animation gets built.
        for (int i = 0; i < currentUnitAnims.Length; i++) {
            currentUnitAnims[i] = -1;
        }
        // Keeping the factory here also serves as the check in OnDestroy: when it is null there,
        // no animation teardown is tried.
        unitFactory = UnitFactory.Instance;
        slicedSprite = GetComponent<UISlicedSpriteAnchor>();
        leaderSkillExplain = leaderSkillExplainObj.GetComponent<
            UIShadowTextController
        >();
        guildBuffHpLabel = guildBuffHpLabelObj.GetComponent<
            UIShadowTextController
        >();
        guildBuffAtkLabel = guildBuffAtkLabelObj.GetComponent<
            UIShadowTextController
        >();
        guildBuffCritLabel = guildBuffCritLabelObj.GetComponent<
            UIShadowTextController
        >();
        alphaAnimation = GetComponent<AlphaAnimationController>();
    }

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    private void Init()
    {
        // The flag is set first, so Initialize calls Init once per instance even though Initialize
        // runs each time the view is shown.
        isInitialized = true;
        CreateHeader();
        mSlideAnimController.SetCell(animationObjects);
        // The slide cells start hidden; Initialize later slides them in with Show(0, ...), whose
        // callback starts the rest of the setup.
        mSlideAnimController.Hide(0);
        // The leader skill text stays hidden until LeaderSkillMessage finishes opening the sliced
        // panel.
        leaderSkillExplainObj.SetActive(false);
        assetHelper = AssetBundleHelper.Create(gameObject);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        // シングルトンに依存しているため例外を起こすことがあるので、
        // シングルトンが存在しない場合には抜ける
        if (unitFactory == null) {
            return;
        }

        // Every slot is torn down, so animations created by the factory are handed back through
        // DestroyUnitAnim rather than left behind.
        for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++) {
            DestroyUnitAnim(i);
        }
    }

    /// <summary>
    /// ヘッダ用のビューのコントローラを作成します。
    /// </summary>
    private void CreateHeader()
    {
        // The header is parented under this view at local origin; SetOffset then shifts it to its
        // place on screen.
        GameObject obj = Instantiate(headerPrefab) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        headerView = obj.GetComponent<ContentsHeaderViewController>();
        // Passing this as the header's owner lets the header call back into this class through
        // IContentsHeaderView, such as ChangeMessage and TopMessage.
        headerView.Build(this, ContentsHeaderViewController.ChangeType.Pop);
        headerView.SetOffset(-50, 290);
        headerView.SetTilte("mme_f_mhs");
        headerView.SetChangeButtonSprite("mme_b_hensyu");
    }

    /// <summary>
    /// このビューが読み込まれた後の初期化処理を行います。
    /// </summary>
    /// <param name="arg">Argument.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        // Init must run before headerView.Show below, because the header is only created inside
        // Init.
        if (!isInitialized) {
            Init();
        }

        // The stored deck index is written by CreateUnitDeckEditView, so coming back from the edit
        // view reopens the same tab.
        headerView.Show(animated);

        // 前回の編集対象デッキを読み込む
        SetActiceTab(MenuManager.Instance.selectedDeckIndex);

        GameManager gameMan = GameManager.Instance;
        // During the tutorial all tabs and the back action are locked, and reaching this view
        // completes one step: DeckEdit402 when the state is DeckEdit401, or DeckEdit405 when it is
        // DeckEdit404_2.
        if (gameMan.IsPlayTutorial) {
            gameMan.OnTabLockAll();
            gameMan.OnBackLock();
            if (gameMan.IsTutorialState(
                    GameUtility.TutorialState.DeckEdit401)) {
                gameMan.FinishTutorial(
                    GameUtility.TutorialState.DeckEdit402);
            } else if (gameMan.IsTutorialState(
                    GameUtility.TutorialState.DeckEdit404_2)) {
                gameMan.FinishTutorial(
                    GameUtility.TutorialState.DeckEdit405);
            }
        }

        // Everything inside this callback runs only after the slide-in animation completes.
        mSlideAnimController.Show(0, animated, delegate() {
                FinishShowAnimation();

                // アニメーション表示前に編集開始するとデッキへのドロップが
                // できないのでアニメーションの後に読み込みを開始する
                StartUnitAnimLoading();

                // If DeckEdit403 is not finished, a dialog is shown and then an arrow at
                // arrorAnchor; otherwise, if DeckEdit408 is not finished, its dialog finishes that
                // step and unlocks the Home tab.
                if (gameMan.IsPlayTutorial) {
                    if (!(gameMan.IsFinishTutorial(
                              GameUtility.TutorialState.DeckEdit403))) {
                        DialogManager.Instance.ShowTutorialDialog(
                            StringUtility.TUTORIAL_DECK_EDIT403,
                            GameUtility.TutorialPosition.Middle,
                            delegate() {
                                gameMan.CreateTutorialArrow(
                                    GameUtility.Dir.Bottom,
                                    arrorAnchor.transform,
                                    20.0f);
                            });
                    } else if (!(gameMan.IsFinishTutorial(
                                     GameUtility.TutorialState.DeckEdit408))) {
                        DialogManager.Instance.ShowTutorialDialog(
                            StringUtility.TUTORIAL_DECK_EDIT408,
                            GameUtility.TutorialPosition.Middle,
                            delegate() {
                                gameMan.FinishTutorial(
                                    GameUtility.TutorialState.DeckEdit408);
                                gameMan.OffTabLock(
                                    GameUtility.TabType.Home);
                            });
                    }
                }
            });

        // Each guild buff shows "-" when it is 0; HP and attack show the raw integer, and crit is
        // divided by 100 and formatted with "#0.#", so 1250 shows as "12.5%" and 300 as "3%".
        GuildManager gm = GuildManager.Instance;

        int buff = gm.GetBuff(GameUtility.NurtureType.HP);
        if (buff == 0) {
            guildBuffHpLabel.Text = "-";
        } else {
            guildBuffHpLabel.Text = buff.ToString();
        }

        buff = gm.GetBuff(GameUtility.NurtureType.Atk);
        if (buff == 0) {
            guildBuffAtkLabel.Text = "-";
        } else {
            guildBuffAtkLabel.Text = buff.ToString();
        }

        buff = gm.GetBuff(GameUtility.NurtureType.Crit);
        if (buff == 0) {
            guildBuffCritLabel.Text = "-";
        } else {
            guildBuffCritLabel.Text = (buff / 100.0f).ToString("#0.#") + "%";
        }

        // The alpha fade-in starts together with the slide-in; Finish runs the matching
        // StartDisappear.
        alphaAnimation.StartAppear();
    }

    /// <summary>
    /// Starts the unit anim loading.
    /// </summary>
    private void StartUnitAnimLoading()
    {
        // Unit model ids are collected from every deck, not only the active one, so switching tabs
        // later finds the assets already cached.
        UserManager user_man = UserManager.Instance;
        DeckModel deck_model = user_man.User.Deck;
        int[,] decks = deck_model.Decks;
        // 全デッキのユニットのモデルのidの配列を取得する
        System.Collections.Generic.List<int> unitIdModelsAllDeck =
            new System.Collections.Generic.List<int>();
        // The scan covers DECK_NUM_MAX decks of DECK_SLOT_NUM_MAX slots each and skips INVALID_UID
        // entries; a unit placed in several decks adds its id once per placement.
        for (int k = 0; k < DeckModel.DECK_NUM_MAX; k++) {
            for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++) {
                int uid = decks[k, i];
                if (uid == GameUtility.INVALID_UID) {
                    continue;
                }
                UnitModel unitModel = user_man.User.GetUnit(uid);
                unitIdModelsAllDeck.Add(unitModel.Id);
            }
        }
        // OnCreateUnitAnim is passed as the callback, and each call rebuilds the active tab's
        // animations, so slots fill in as their bundles become available.
        assetHelper.LoadUnitAssetBundle(
            unitIdModelsAllDeck,
            OnCreateUnitAnim);
    }

    /// <summary>
    /// このビューから離れる際の終了処理を行います。
    /// </summary>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        // headerView is only set once Init has run, hence the null check.
        if (headerView != null) {
            headerView.Hide(animated);
        }
        // Any open unit detail popup is closed before the view leaves.
        unitDetailView.Close();

        alphaAnimation.StartDisappear();
        
        // FinishHideAnimation is called only once the slide-out completes.
        mSlideAnimController.Hide(
            0,
            animated,
            FinishHideAnimation);
    }

    /// <summary>
    /// ユニットのセルから送られたメッセージを受け取ります。
    /// </summary>
    /// <param name="obj">Object.</param>
    public void RecievedCellMessage(GameObject obj)
    {
        // Touches are ignored while a transition animation runs and for the whole tutorial.
        if (IsAnimation()) {
            return;
        }

        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        UnitCellController unit_cell =
            obj.GetComponent<UnitCellController>();

        // メニューマネージャ間でスロットの情報をやり取りするため
        // あえて編集前に値を削除する
        // ここから編集フローが始まる場合は、-1しかありえないため
        // このようにしている
        MenuManager.Instance.SelectedDeckSlot = -1;

        if (unit_cell != null) {
            // デッキに組み込まれているユニットの場合は
            // 編集を開始する際に
            // MenuManagerに編集開始スロットを通知する
            int uid = unit_cell.unitModel.Uid;
            int[] activeDeck = UserManager.Instance.User.Deck.ActiveDeck;
            // The whole deck is scanned without stopping early, so if the same uid sat in more
            // than one slot the last matching index would be the one kept.
            for (int i = 0; i < activeDeck.Length; i++) {
                if (activeDeck[i] == uid) {
                    // 編集を開始するスロットは
                    // 新しいデッキの場合は登録処理を行う必要がないので
                    // マイナスのまま登録する
                    // 登録処理が必要かのスイッチになっている
                    MenuManager.Instance.SelectedDeckSlot = i;
                }
            }
        }

        // ユニット編集状態へ遷移する
        EditMessage();
    }

    /// <summary>
    /// ユニットセルからメッセージを受けとります。
    /// </summary>
    /// <param name="obj">Object.</param>
    public void RecievedCellLongMessage(GameObject obj)
    {
        // A long press opens the unit detail popup instead of starting an edit, and is blocked in
        // the tutorial and during animations in the same way.
        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        if (IsAnimation()) {
            return;
        }

        UnitCellController unit_cell =
            obj.GetComponent<UnitCellController>();

        if (unit_cell != null) {
            // The close callback reloads the favorite flag from MenuManager, so a favorite change
            // made in the detail popup shows on the cell.
            unitDetailView.Open(
                unit_cell.unitModel,
                delegate()
                {
                    // 詳細の閉じる処理の終了後に
                    // コールバックで呼ばれる
                    unit_cell.Favorite =
                        MenuManager.Instance.FavoriteUnitContains(
                            unit_cell.unitModel.Uid
                        );
                }
            );
        }
    }

    /// <summary>
    /// タブビューからの選択メッセージを受けとります。
    /// </summary>
    /// <param name="index">Index.</param>
    public void TabMessage(int index)
    {
        // Tab switching is disabled in the tutorial; selecting the tab that is already active does
        // nothing.
        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        if (index != activeTabIndex) {
            // 異なるインデックスを設定しているときだけ切り替え処理を行う
            SetActiceTab(index);
        }
    }

    /// <summary>
    /// デッキ情報を更新します。
    /// </summary>
    private void RefreshDeck()
    {
        // Refreshes the slot widgets of the deck at activeTabIndex, so SetActiceTab updates
        // activeTabIndex before calling this.
        UserManager user_man = UserManager.Instance;

        UserModel user_model = user_man.User;
        DeckModel deck_model = user_model.Deck;

        int[,] decks = deck_model.Decks;
        // An empty slot shows its edit button and hides its stats; a filled slot does the reverse
        // and sets up its stats from the unit model.
        for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++) {
            int uid = decks[activeTabIndex, i];
            if (uid == GameUtility.INVALID_UID) {
                // uid が無効な場合は空の値とする
                deckEditButtonObjs[i].SetActive(true);
                unitPropertiesObj[i].SetActive(false);
                if (i == 0) {
                    // An empty slot 0 also resets the leader skill text, so text left from the
                    // previous tab does not stay.
                    leaderSkillExplain.Text = StringUtility.NONE;
                }
            } else {
                // uid が有効ならデッキ編集ボタンを無効にし、
                // ユニットの情報を表示する
                deckEditButtonObjs[i].SetActive(false);
                unitPropertiesObj[i].SetActive(true);

                UnitModel unit_model = user_model.GetUnit(uid);

                GuildManager gm = GuildManager.Instance;
                // Guild HP and attack buffs are passed to the stats only when the user has joined
                // a guild; otherwise the plain Setup is used.
                if (gm.HasJoined) {
                    unitProperties[i].SetupWithBuff(
                        unit_model,
                        gm.GetBuff(GameUtility.NurtureType.HP),
                        gm.GetBuff(GameUtility.NurtureType.Atk));
                } else {
                    unitProperties[i].Setup(unit_model);
                }

                // Only slot 0 sets the leader skill text. If slot 0 is empty, the text shows none.
                if (i == 0) {
                    if (unit_model.HasLSkill()) {
                        leaderSkillExplain.Text = unit_model.LSkillComment;
                    } else {
                        leaderSkillExplain.Text = StringUtility.NONE;
                    }
                }
            }
        }

        // The cost is read for the tab's deck and shown against the user's maximum by
        // UpdateDeckCost.
        UpdateDeckCost(user_model.GetCost(activeTabIndex));
    }

    /// <summary>
    /// Builds a tab sprite name from the tab index and the active flag: the index is turned into a
    /// letter from 'a', so index 1 when active gives "mme_frame_b1_b" and index 0 when inactive
    /// gives "mme_frame_a1_a".
    /// </summary>
    private string GetSpriteName(int index, bool active)
    {
        StringBuilder buf = new StringBuilder();

        buf.Append("mme_frame_");
        // The letter is formed from the byte value 'a' + index and decoded as ASCII.
        byte[] c = { (byte)('a' + index) };
        buf.Append(Encoding.ASCII.GetString(c));
        buf.Append("1_");

        if (active)
        {
            buf.Append("b");
        }
        else
        {
            buf.Append("a");
        }

        return buf.ToString();
    }

    /// <summary>
    /// タブの表示状態を切り替えます。
    /// </summary>
    /// <param name="index">Index.</param>
    private void SetActiceTab(int index)
    {
        // 古いのを消して
        Transform currentTrans = tabsObj[activeTabIndex].transform;
        // The old tab is moved back to z 0.1 and the new one to -0.1, so the selected tab draws in
        // front of its neighbors.
        Vector3 currentPos = currentTrans.localPosition;
        currentPos.z = 0.1f;
        currentTrans.localPosition = currentPos;
        // The old tab is reset before the new one is set; on the first call both indexes can be
        // the same, and the second step then leaves that tab shown as active.
        tabsSprite[activeTabIndex].spriteId =
            tabsSprite[activeTabIndex].GetSpriteIdByName(
                GetSpriteName(activeTabIndex, false));


        // 新しいのを表示
        Transform newTrans = tabsObj[index].transform;
        Vector3 newPos = newTrans.localPosition;
        newPos.z = -0.1f;
        newTrans.localPosition = newPos;
        tabsSprite[index].spriteId =
            tabsSprite[index].GetSpriteIdByName(
                GetSpriteName(index, true));

        // FrameSpriteNames has five entries, so index must be 0 to 4 for the frame lookup.
        frame.spriteId =
            frame.GetSpriteIdByName(FrameSpriteNames[index]);

        activeTabIndex = index;

        DeckModel deck = UserManager.Instance.User.Deck;
        // DeckModel.ActiveDeckIndex changes only when the selected deck passes IsValidDeck;
        // otherwise the previous active deck is kept while the tab still shows the selected deck.
        if (deck.IsValidDeck(activeTabIndex)) {
            deck.ActiveDeckIndex = activeTabIndex;
        }

        // activeTabIndex must be updated before these two calls, since both read the deck at that
        // index.
        RefreshDeck();
        CreateUnitAnim();
    }

    private void SetActiveDeck(int index)
    {
        DeckModel user_deck = UserManager.Instance.User.Deck;
        // Sets the active deck index directly, without the IsValidDeck check used in SetActiceTab.
        user_deck.ActiveDeckIndex = index;
    }

    /// <summary>
    /// デッキコスト情報を更新します。
    /// </summary>
    /// <param name="cost">Cost.</param>
    private void UpdateDeckCost(int cost)
    {
        int costMax = UserManager.Instance.User.CostMax;
        // Shown as "cost/max", for example a cost of 35 and a CostMax of 50 shows "35/50".
        totalCost.Text = string.Format(
            "{0}/{1}",
            cost,
            costMax
        );
    }

    /// <summary>
    /// ユニット編集にメッセージを送信します。
    /// </summary>
    private void EditMessage()
    {
        // All edit entry points meet here; the animation check is repeated because ChangeMessage
        // reaches it without its own checks.
        if (IsAnimation()) {
            return;
        }

        GameManager gameMan = GameManager.Instance;
        // In the tutorial, editing is refused once DeckEdit403 has been finished.
        if (gameMan.IsPlayTutorial &&
            gameMan.IsFinishTutorial(
                GameUtility.TutorialState.DeckEdit403)) {
            return;
        }

        MenuManager.Instance.PlaySeDecide();

        CreateUnitDeckEditView();
    }

    /// <summary>
    /// ユニット編集ビューを作ります。
    /// </summary>
    private void CreateUnitDeckEditView()
    {
        // The current tab is stored so the edit view knows which deck is edited and Initialize
        // restores this tab on return.
        MenuManager.Instance.selectedDeckIndex = activeTabIndex;

        GameObject obj = Instantiate(UnitDeckEditPrefab) as GameObject;
        UnitDeckEditViewController controller =
            obj.GetComponent<UnitDeckEditViewController>();
        // The edit view is pushed onto the navigation stack; MenuManager.SelectedDeckSlot, set
        // just before, tells it which slot to start from.
        navigation.PushViewController(controller);
    }

    /// <summary>
    /// 戻るボタン、モバイル端末の戻るボタンが押された際に
    /// 呼ばれるメソッドです。
    /// 各ビューで必要な場合にはこのメソッドをオーバーライドして
    /// 処理を行ってください。
    /// このメソッドが呼ばれると、ビューの一つ前の状態に遷移
    /// します。
    /// もしくは、アプリケーションが終了します。
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        // Back is handled by the unit detail delegate, and its result is returned as this view's
        // answer.
        bool backOnce = unitDetailView.BackMessage();
        return backOnce;
    }

    /// <summary>
    /// Raises the create animation event.
    /// </summary>
    /// <param name="id">Identifier.</param>
    private void OnCreateUnitAnim(int id)
    {
        // Runs once per loaded unit bundle; the id is not used, because the whole active tab is
        // rebuilt each time.
        lock (this) {
            CreateUnitAnim();
        }
    }

    /// <summary>
    /// ユニットの立ち絵のアニメーションを作成します。
    /// </summary>
    private void CreateUnitAnim()
    {
        // 立ち絵のアニメーションがあるユニットとない
        // ユニットが混在したデッキの編集を行った際に、
        // 立ち絵のアニメションがないユニットが編集対象として
        // あらわれると参照が元のユニットを指したままになり、
        // 立ち絵のアニメーションがあるユニットが
        // 途中で別のユニットになったりする

        UserManager user_man = UserManager.Instance;

        // Empty slots have their animation destroyed, so switching to a deck with fewer units does
        // not leave old animations behind.
        DeckModel deck_model = user_man.User.Deck;

        for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++) {
            int uid = deck_model.Decks[activeTabIndex, i];
            if (uid == GameUtility.INVALID_UID) {
                DestroyUnitAnim(i);
                continue;
            }

            // こちらは一時的なデータなので直接指定します。
            UnitModel unitModel = user_man.User.GetUnit(uid);
            CreateUnitAnim(unitModel, i);
        }
    }

    private void CreateUnitAnim(UnitModel model, int slot)
    {
        // Nothing is rebuilt when the slot already shows this unit id, so repeated calls from load
        // callbacks cost little.
        int unitId = model.Id;
        if (currentUnitAnims[slot] == unitId) {
            return;
        }

        // The old animation is removed before the cache check, so a slot whose new unit is not
        // loaded yet stays empty instead of showing the previous unit.
        DestroyUnitAnim(slot);

        // If the unit's assets are not cached yet, the slot is left at -1 and a later
        // OnCreateUnitAnim call builds it.
        if (!UnitFactory.Instance.CachedKey(unitId)) {
            return;
        }

        unitAnims[slot] = unitFactory.CreateUnitAnim(
            unitId,
            true,
            unitBattleIconsObj[slot],
            GameUtility.MENU_UNIT_ANIM_SCALE
        );

        AnimationController ac =
            unitAnims[slot].GetComponent<AnimationController>();
        // Any nonzero model direction flips the animation horizontally.
        ac.Flip = (model.Dir != 0) ? true : false;

        // The id is recorded only after a successful build, which is what the check at the top of
        // this method compares against.
        currentUnitAnims[slot] = unitId;
    }

    private void DestroyUnitAnim(int slot)
    {
        // The animation is handed back to the factory, and the slot is always reset to -1, whether
        // or not it held an animation.
        if (unitAnims[slot] != null) {
            unitFactory.DestroyUnitAnim(unitAnims[slot]);
            unitAnims[slot] = null;
        }
        currentUnitAnims[slot] = -1;
    }

    /// <summary>
    /// リーダースキルの説明を表示します。
    /// </summary>
    /// <param name="obj">Object.</param>
    private void LeaderSkillMessage(GameObject obj)
    {
        // 動作中のスライドを切らない
        if (slicedSprite.IsChanging) {
            // Taps are ignored while the sliced panel is moving, so an open or close is not cut
            // off halfway.
            return;
        }

        if (slicedSprite.IsOpen) {
            MenuManager.Instance.PlaySeCancel();
            // 閉じている際にスライドが終わったフラグで文言を
            // 消去する

            leaderSkillExplainObj.SetActive(false);
            slicedSprite.Close();
        } else {
            MenuManager.Instance.PlaySeDecide();
            slicedSprite.Open(
                delegate() {
                    // 開いている際にスライドが終わったフラグで文言表示

                    leaderSkillExplainObj.SetActive(true);
                });
        }
    }

    /// <summary>
    /// Changes the message.
    /// </summary>
    public void ChangeMessage()
    {
        // Behaves like a fresh edit: no starting slot, then the usual checks in EditMessage.
        MenuManager.Instance.SelectedDeckSlot = -1;
        EditMessage();
    }

    /// <summary>
    /// 現在このClassでは該当機能実装のため機能なし
    /// </summary>
    public void TopMessage() { }

    /// <summary>
    /// デッキ編集ボタンからのメッセージを受信
    /// </summary>
    private void DeckEditMessage(int index)
    {
        // Called with a deck slot index; that slot becomes the starting slot for the edit view.
        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        if (IsAnimation()) {
            return;
        }

        MenuManager.Instance.SelectedDeckSlot = index;
        EditMessage();
    }
}
