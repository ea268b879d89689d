/*
 * Top screen of the unit menu. It builds a header, a set of sliding buttons, a notification badge
 * and a synthesis bonus banner that is refreshed every frame. Initialize shows the header and
 * buttons. During the tutorial it locks every button except the first and points a tutorial arrow
 * at it. RecievedMessage maps a button index to a handler, and each handler pushes the matching
 * list view onto the navigation stack. Finish hides the header and buttons and reports back
 * through FinishHideAnimation. The banner text comes from the user's bonuses, measured against the
 * server time.
 */
using System;
using System.Text;
using UnityEngine;

public class MenuUnitTopViewController : UIViewController
{
    // ===========================================================
    // Constants
    // ===========================================================
    private const string TAG = "MenuUnitTopViewController";

    // ===========================================================
    // Fields
    // ===========================================================
    /// <summary>
    /// ヘッダープレハブ
    /// </summary>
    public GameObject headerPrefab;

    /// <summary>
    /// ヘッダー
    /// </summary>
    private ContentsHeaderViewController headerView;

    /// <summary>
    /// スライドさせるボタン
    /// </summary>
    public GameObject[] slideObjs;

    /// <summary>
    /// ボタン
    /// </summary>
    public GameObject[] buttonObjs;
    /// <summary>
    /// Parallel to buttonObjs, index for index. Each button object must carry a tk2dUIButton,
    /// because Initialize sets Disable on every entry.
    /// </summary>
    private tk2dUIButton[] buttons;

    /// <summary>
    /// 通知プレハブ
    /// </summary>
    public GameObject notificationObj;

    /// <summary>
    /// 合成ボーナス背景オブジェクト
    /// </summary>
    public GameObject synBonusesBaseObj;
    private tk2dSlicedSprite synBonusesBase;

    /// <summary>
    /// 合成ボーナスラベルオブジェクト
    /// </summary>
    public GameObject synBonusesLabelObj;
    private UIShadowTextController synBonusesLabel;

    /// <summary>
    /// 合成ボーナス終了ラベルオブジェクト
    /// </summary>
    public GameObject synBonusesEndAtLabelObj;
    private UIShadowTextController synBonusesEndAtLabel;

    /// <summary>
    /// スライドアニメーション
    /// </summary>
    private UISlideAnimController mSlideAnimController;

    //===========================================================
    // Delegate
    //===========================================================
    private delegate void MenuUnitTopViewHandler();

    // ===========================================================
    // MonoBehaviour methods
    // ===========================================================
    protected override void Awake()
    {
        base.Awake();

        // コンポーネントの取得
        mSlideAnimController = GetComponent<UISlideAnimController>();

        // イベント登録
        {
            var notification = notificationObj.GetComponent<NotificationController>();
            // The badge gets its count by calling MenuManager's GetUnitNotificationCount, which is
            // passed in as a method group.
            notification.SetUpdater(MenuManager.Instance.GetUnitNotificationCount);
        }

        buttons = new tk2dUIButton[buttonObjs.Length];
        for (int i = 0; i < buttonObjs.Length; ++i)
        {
            buttons[i] = buttonObjs[i].GetComponent<tk2dUIButton>();
        }

        synBonusesBase = synBonusesBaseObj.GetComponent<tk2dSlicedSprite>();
        synBonusesLabel = synBonusesLabelObj.GetComponent<UIShadowTextController>();
        synBonusesEndAtLabel = synBonusesEndAtLabelObj.GetComponent<UIShadowTextController>();
    }

    protected override void Start()
    {
        // SetButtons registers slideObjs with the slide controller before the Hide call below uses
        // it.
        CreateHeader();
        SetButtons();

        // The banner starts hidden, and Update switches it on only while bonuses exist.
        synBonusesBaseObj.SetActive(false);
        synBonusesLabelObj.SetActive(false);

        // Hides the buttons without animation, so the Show in Initialize can slide them in.
        mSlideAnimController.Hide(0, false, null);

        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // Both labels come from GetComponent in Awake. The banner is left untouched if either is
        // missing.
        if (synBonusesLabel == null)
        {
            return;
        }

        if (synBonusesEndAtLabel == null)
        {
            return;
        }

        // Checked every frame, so the remaining-time text follows the server clock and the banner
        // disappears once no bonus remains.
        if (UserManager.Instance.HasSynBonuses())
        {
            synBonusesBaseObj.SetActive(true);
            synBonusesLabelObj.SetActive(true);
            synBonusesEndAtLabelObj.SetActive(true);

            synBonusesLabel.Text = MakeSynBonusesText();
            synBonusesEndAtLabel.Text = MakeSynBonusesEndAtText();
        }
        else
        {
            synBonusesBaseObj.SetActive(false);
            synBonusesLabelObj.SetActive(false);
            synBonusesEndAtLabelObj.SetActive(false);
        }
    }

    // ===========================================================
    // Methods
    // ===========================================================
    /// <summary>
    /// ヘッダーを生成する
    /// </summary>
    private void CreateHeader()
    {
        // The header is placed as a child at the local origin and then shifted by SetOffset.
        GameObject gobj = Instantiate(headerPrefab) as GameObject;
        gobj.transform.parent = gameObject.transform;
        gobj.transform.localPosition = Vector3.zero;

        headerView = gobj.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
        headerView.SetOffset(-50.0f, 290.0f);
        headerView.SetTilte("mm_f_ms");
    }

    /// <summary>
    /// ボタンをセットする
    /// </summary>
    private void SetButtons()
    {
        mSlideAnimController.SetCell(slideObjs);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        headerView.Show(animated);

        var gameMan = GameManager.Instance;

        // In the tutorial the tabs and the back action are locked, and DeckEdit400 is marked
        // finished if it is not already.
        if (gameMan.IsPlayTutorial)
        {
            gameMan.OnTabLockAll();
            gameMan.OnBackLock();

            if(!gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit400))
            {
                gameMan.FinishTutorial(GameUtility.TutorialState.DeckEdit400);
            }

            // 最初の１個以外のタブをロック
            for (int i = 0; i < buttonObjs.Length; ++i)
            {
                // Only index 0 stays enabled. With six buttons, indices 1 to 5 are disabled.
                buttons[i].Disable = (i != 0);
            }
        }
        else
        {
            // 全タブのロックを解除
            for (int i = 0; i < buttonObjs.Length; ++i)
            {
                buttons[i].Disable = false;
            }
        }

        // Runs after the buttons slide in. The arrow is placed under the first button only while
        // DeckEdit402 is unfinished, and FinishShowAnimation is called in every case.
        mSlideAnimController.Show(0, animated,
            () =>
            {
                if (gameMan.IsPlayTutorial &&
                    !gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit402))
                {
                    // The old arrow is destroyed first, so only one arrow is on screen.
                    gameMan.DestroyTutorialArrow();
                    gameMan.CreateTutorialArrow(GameUtility.Dir.Bottom, buttonObjs[0].transform, false);
                }
                FinishShowAnimation();
            });
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        // FinishHideAnimation runs as the completion callback once the buttons have slid out.
        mSlideAnimController.Hide(0, animated, FinishHideAnimation);
    }

    public void RecievedMessage(int index)
    {
        // Taps during a show or hide animation are ignored.
        if (IsAnimation())
        {
            return;
        }

        // The order must match the button indices: 0 deck, 1 composition, 2 evolution, 3 explore,
        // 4 box, 5 sell. Any index outside 0 to 5 throws on the lookup below.
        MenuUnitTopViewHandler[] handlers =
        {
            this.CreateUnitDeckView,
            this.CreateUnitCompositionView,
            this.CreateUnitEvolutionView,
            this.CreateUnitExporeView,
            this.CreateUnitBoxView,
            this.CreateUnitSellView,
        };

        if (GameManager.Instance.IsPlayTutorial)
        {
            // While the tutorial runs, only index 0 is accepted, and only until DeckEdit402 is
            // finished. After that, every tap is ignored until the tutorial ends.
            if (GameManager.Instance.IsFinishTutorial(GameUtility.TutorialState.DeckEdit402) ||
                index != 0)
            {                
                return;
            }
        }

        var handler = handlers[index];
        if(handler != null)
        {
            handler();
        }
    }

    private void CreateUnitDeckView()
    {
        // The user's active deck becomes the selected deck before the deck list opens.
        MenuManager.Instance.selectedDeckIndex = UserManager.Instance.User.Deck.ActiveDeckIndex;
        var obj = MenuFactory.Instance.GetUnitView("UnitDeckListView");
        var view = obj.GetComponent<UnitDeckListViewController>();
        // Each view is fetched from the factory and deactivated. It is then pushed with animation
        // at the origin and no completion callback.
        obj.SetActive(false);

        navigation.PushViewController(view, Vector3.zero, true, null);
    }

    private void CreateUnitCompositionView()
    {
        var obj = MenuFactory.Instance.GetUnitView("UnitCompositionListView");
        var view = obj.GetComponent<UnitCompositionListViewController>();
        obj.SetActive(false);

        navigation.PushViewController(view, Vector3.zero, true, null);
    }

    private void CreateUnitEvolutionView()
    {
        var obj = MenuFactory.Instance.GetUnitView("UnitEvolutionListView");
        var view = obj.GetComponent<UnitEvolutionListViewController>();
        obj.SetActive(false);

        navigation.PushViewController(view, Vector3.zero, true, null);
    }

    private void CreateUnitExporeView()
    {
        var obj = MenuFactory.Instance.GetUnitView("UnitExploreView");
        // The explore view is looked up by its base UIViewController type.
        var view = obj.GetComponent<UIViewController>();
        obj.SetActive(false);

        navigation.PushViewController(view, Vector3.zero, true, null);
    }

    private void CreateUnitBoxView()
    {
        var obj = MenuFactory.Instance.GetUnitView("UnitBoxListView");
        var view = obj.GetComponent<UnitBoxListViewController>();
        obj.SetActive(false);
        
        navigation.PushViewController(view, Vector3.zero, true, null);
    }

    private void CreateUnitSellView()
    {
        var obj = MenuFactory.Instance.GetUnitView("UnitSellListView");
        var view = obj.GetComponent<UnitSellListViewController>();
        obj.SetActive(false);

        navigation.PushViewController(view, Vector3.zero, true, null);
    }

    /// <summary>
    /// 合成ボーナスのテキストを作成する
    /// </summary>
    /// <returns></returns>
    private string MakeSynBonusesText()
    {
        // Without any bonus data the banner text is empty.
        UserModel model = UserManager.Instance.User;
        if (model.SynBonuses == null)
        {
            return string.Empty;
        }

        DateTime now = WWWManager.Instance.Now;

        StringBuilder builder = new StringBuilder();

        // Skill-up presence is checked against the server time. Big and super success use the
        // HasSynBonus overload that takes no time.
        bool hasSkillUp = model.HasSynBonus(GameUtility.SynBonusType.SkillUp, now);
        bool hasBigSuccess = model.HasSynBonus(GameUtility.SynBonusType.BigSuccess);
        bool hasSuperSuccess = model.HasSynBonus(GameUtility.SynBonusType.SuperSuccess);

        if (hasSkillUp)
        {
            builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_SKILL_UP);
            // args is stored in hundredths, so 150 is shown as 1.5 followed by the multiplier
            // sign.
            float skillVal = model.GetSynBonus(GameUtility.SynBonusType.SkillUp, now).args / 100.0f;
            builder.Append(skillVal);
            builder.Append(StringUtility.MULTIPLE);
            // The separator is added only when a success bonus text follows.
            if (hasBigSuccess || hasSuperSuccess)
            {
                builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_SEPARATOR);
            }
        }

        var bigSB = model.GetSynBonus(GameUtility.SynBonusType.BigSuccess, now);
        var superSB = model.GetSynBonus(GameUtility.SynBonusType.SuperSuccess, now);
        if (hasBigSuccess && hasSuperSuccess)
        {
            // When both success bonuses have the same value, one combined label is shown. For
            // example, both at 200 give the combined label and 2. Different values give two
            // labelled parts with a separator between them.
            if (bigSB.args == superSB.args)
            {
                builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_BIG_SUPER_BONUS);
                float bigSuperVal = bigSB.args / 100.0f;
                builder.Append(bigSuperVal);
                builder.Append(StringUtility.MULTIPLE);
            }
            else
            {
                builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_BIG_BONUS);
                float bigSuperVal = bigSB.args / 100.0f;
                builder.Append(bigSuperVal);
                builder.Append(StringUtility.MULTIPLE);
                builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_SEPARATOR);
                builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_SUPER_BONUS);
                bigSuperVal = superSB.args / 100.0f;
                builder.Append(bigSuperVal);
                builder.Append(StringUtility.MULTIPLE);
            }
        }
        else if (hasBigSuccess)
        {
            builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_BIG_BONUS);
            float bigVal = model.GetSynBonus(GameUtility.SynBonusType.BigSuccess, now).args / 100.0f;
            builder.Append(bigVal);
            builder.Append(StringUtility.MULTIPLE);
        }
        else if (hasSuperSuccess)
        {
            builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_SUPER_BONUS);
            float superVal = model.GetSynBonus(GameUtility.SynBonusType.SuperSuccess, now).args / 100.0f;
            builder.Append(superVal);
            builder.Append(StringUtility.MULTIPLE);
        }

        // The suffix is always appended, even when no bonus part was written.
        builder.Append(StringUtility.UNIT_COMPOSITION_BONUS_SURFIX);

        return builder.ToString();
    }

    /// <summary>
    /// 合成ボーナスが終了するまでのテキストを作成する
    /// </summary>
    /// <returns></returns>
    private string MakeSynBonusesEndAtText()
    {
        UserModel model = UserManager.Instance.User;
        if (model.SynBonuses == null)
        {
            return string.Empty;
        }

        DateTime now = WWWManager.Instance.Now;

        StringBuilder builder = new StringBuilder();
        // Only one end time is shown, chosen in the order skill up, big success, super success.
        // The fallback is 0 followed by the seconds unit.
        builder.Append(StringUtility.TIME_REMAIN);

        if (model.HasSynBonus(GameUtility.SynBonusType.SkillUp, now))
        {
            DateTime endAt = model.GetSynBonus(GameUtility.SynBonusType.SkillUp, now).EndAt;
            builder.Append(GameUtility.GetTimeDiffSec(endAt, now));
        }
        else if (model.HasSynBonus(GameUtility.SynBonusType.BigSuccess))
        {
            DateTime endAt = model.GetSynBonus(GameUtility.SynBonusType.BigSuccess, now).EndAt;
            builder.Append(GameUtility.GetTimeDiffSec(endAt, now));
        }
        else if (model.HasSynBonus(GameUtility.SynBonusType.SuperSuccess))
        {
            DateTime endAt = model.GetSynBonus(GameUtility.SynBonusType.SuperSuccess, now).EndAt;
            builder.Append(GameUtility.GetTimeDiffSec(endAt, now));
        }
        else
        {
            builder.Append(0);
            builder.Append(StringUtility.TIME_SEC);
        }

        return builder.ToString();
    }

    /// <summary>
    /// 指定された時間を文字列に加える
    /// </summary>
    /// <param name="sb"></param>
    /// <param name="span"></param>
    private void AddTime(StringBuilder sb, TimeSpan span)
    {
        // Only the single largest fitting unit is written. For example, 90 seconds fails the first
        // test, has TotalMinutes 1.5, and gives "1" plus the minute unit. 30 hours gives "1" plus
        // the day unit.
        if (span.TotalSeconds <= 60)
        {
            sb.Append(span.Seconds);
            sb.Append(StringUtility.TIME_SEC);
        }
        else if (span.TotalMinutes <= 60)
        {
            sb.Append(span.Minutes);
            sb.Append(StringUtility.TIME_MINUTE);
        }
        else if (span.TotalHours <= 24)
        {
            sb.Append(span.Hours);
            sb.Append(StringUtility.TIME_HOUR);
        }
        else
        {
            sb.Append(span.Days);
            sb.Append(StringUtility.TIME_DAY);
        }
    }

}
