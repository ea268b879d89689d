/*
 * Holds global game settings: screen scaling, tutorial progress with its arrow markers, cached
 * menu UI lookups and a timed BP fever state. Instance finds the root object "/ManagerCollection",
 * else instantiates the Resources prefab of that name, else creates an empty object, and then
 * reuses or adds the GameManager component on it. GetScreen computes a scaled screen size once and
 * caches it in static fields, and ScreenAspect and GetScreenPixels build on that cached value.
 * Tutorial state only moves forward through FinishTutorial, which also destroys every arrow made
 * by CreateTutorialArrow. Menu methods forward to UI controllers found by tag and cached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Game manager.
/// </summary>
[ExecuteInEditMode]
public class GameManager : MonoBehaviour
{

    private const string TAG = "GameManager";

    // ----------------------------
    // Static Valiable
    // ----------------------------
    public static readonly float DefaultScreenX = 640.0f;
    public static readonly float DefaultScreenY = 960.0f;
    /// <summary>
    /// 640 / 960 ≈ 0.6667; GetScreenPixels compares the cached screen aspect against this to decide
    /// which axis to widen.
    /// </summary>
    public static readonly float DefaultAspect = DefaultScreenX / DefaultScreenY;
    //毎フレーム呼び出す変数なんで起動時のみ処理して一度判定したら使いまわす
    private static bool isFirst = true;
    /// <summary>
    /// Static, so every GameManager shares it; it stays Vector2.zero until the first GetScreen call
    /// fills it.
    /// </summary>
    private static Vector2 screenSize = Vector2.zero;

    public Vector2 screenResolution = new Vector2(640f, 960f);
    /// <summary>
    /// The minimum width and height that GetScreen scales the real screen up to.
    /// </summary>
    public Vector2 targetResolution = new Vector2(640f, 960f);

    // 左利きかどうか
    public bool isLeftHand = false;

    // ダンジョン選択で次のページへ行くか
    public bool ShowAllDungeon = false;

    // クリティカルが起こるか
    public bool isCriticalOKSkill = false;
    public bool isCriticalOKBuff = false;
    public bool isCriticalOKAddAttack = false;

    public bool isDefOKBuff = false;
    public bool isDefOKAddAttack = false;
    public bool isDefOKDmgHp = false;
    public bool isDefOKDmgMaxHp = false;

    /// <summary>
    /// Public fields are serialized by Unity, so values set in the inspector on the scene or prefab
    /// object override these initializers.
    /// </summary>
    public int ComboEffectStartNum = 6;
    public float strongPercent = 0.25f;
    public float attrRateWeek = 1.5f;
    public float attrRateStrong = 0.8f;

    public float subAttrLv1RateWeek = 1.1f;
    public float subAttrLv2RateWeek = 1.2f;
    public float subAttrLv3RateWeek = 1.3f;
    public float subAttrLv4RateWeek = 1.4f;
    public float subAttrLv1RateStrong = 0.9f;
    public float subAttrLv2RateStrong = 0.8f;
    public float subAttrLv3RateStrong = 0.7f;
    public float subAttrLv4RateStrong = 0.6f;

    public float comboRate01 = 1.0f;
    public float comboRate02 = 1.2f;
    public float comboRate03 = 1.4f;
    public float comboRate04 = 1.6f;
    public float comboRate05 = 1.7f;
    public float comboRate06 = 1.8f;
    public float comboRate07 = 1.9f;
    public float comboRate08 = 2.0f;


    // クリティカルが起こるか
    public bool isCriticalOKNormal = true;
    public bool isCriticalOKCounter = true;
    public bool isCriticalOKCombo = true;

    public bool isCriticalOKDmgVal = true;
    public bool isCriticalOKDmgHp = true;
    public bool isCriticalOKDmgMaxHp = true;

    public float CriticalRate = 1.5f;
    public int CriticalHp100to70Rate = 5;
    public int CriticalHp70to30Rate = 10;
    public int CriticalHp30to10Rate = 20;
    public int CriticalHp10to0Rate = 30;
    public int CriticalMaxRate = 80;


    // ガードが起こるか
    public bool isDefOKNormal = true;
    public bool isDefOKCounter = true;
    public bool isDefOKCombo = true;
    public bool isDefOKSkill = true;
    
    public bool isDefOKDmgVal = true;

    // ----------------------------
    // Static Properties
    // ----------------------------
	private static GameManager instance = null;
	/// <summary>
	/// Lookup runs only while the cached reference is null, so after the first successful access
	/// the search and creation steps are skipped.
	/// </summary>
	public static GameManager Instance
    {
        get
        {
			if(instance == null) {
                // The leading slash makes Find match only a root-level object with this name.
                GameObject GO = GameObject.Find("/ManagerCollection");
                if (GO == null)
                {
                    var prefab = Resources.Load("ManagerCollection");
                    if (prefab)
                    {
                        // The "as" cast gives null if the loaded asset is not a GameObject, which
                        // then falls through to creating an empty object.
                        GO = Instantiate(prefab) as GameObject;
                    }
                    if (GO == null)
                    {
                        GO = new GameObject("ManagerCollection");
                    }
                }
                if(GO) {
                    // Reusing an existing component avoids adding a second GameManager to the same
                    // object.
                    if (GO.GetComponent<GameManager>()) {
                        instance = GO.GetComponent<GameManager>();
                    } else {
                        instance = GO.AddComponent<GameManager>();
                    }
                }
			}
			return instance;
        }
   }

    public void OnApplicationQuit()
    {
        // Clearing the static reference makes a later Instance access search again instead of
        // returning this component.
        instance = null;
    }

    public Vector2 GetScreen()
    {
        // Nothing in this class sets isFirst back to true, so the size from the first call is
        // reused even if the resolution or targetResolution changes later.
        if (isFirst)
        {
            System.Func<Vector2, float> weight = x =>
            {
                if (x.x < targetResolution.x)
                {
                    return targetResolution.x / x.x;
                }
                else
                {
                    return 1;
                }
            };

            Vector2 screen = new Vector2(Screen.width, Screen.height);
		    float weightA = weight(screen);
            // Same rule as the weight lambda, applied to height: scale up only when the screen is
            // shorter than the target.
            float weightB = (screen.y >= targetResolution.y) ? 1 : targetResolution.y / screen.y;
		    // Taking the larger factor makes both axes reach the target while keeping the aspect.
		    // Example with target 640x960: a 320x480 screen gives 2 and 2, so 640x960; a 480x960
		    // screen gives 1.333 and 1, so 640x1280; a 1080x1920 screen gives 1 and 1 and stays
		    // unchanged.
		    var weightR = Mathf.Max(weightA, weightB);
		    screenSize = screen * weightR;
            isFirst = false;
        }
        return screenSize;
    }

    // 端縁ギリギリに置くピクセル数が欲しい時用。
    // 返された値でOrthographicSizeを設定した場合、Screen.pixelsの左下(0,0)が中心から端まで
    // baseWHPixelsピクセルとなる。→例えば全体を見渡すならXを320、下から下から160に。
    // Unity-2dToolKitのやり方はUI用のOrthographicSizeなどもっとスマートにやる方法は
    // ありそうだけど、縦横比によって縮尺を変えるならこれしか無さそう。
    public Vector2 GetScreenPixels()
    {
        // Only one axis is replaced. A screen wider than the default sets x = 640 * aspect /
        // 0.6667; with an aspect of 0.75 that gives x = 720 and leaves y as GetScreen returned it.
        // An equal aspect returns GetScreen's result unchanged.
        var ret = GetScreen();
        var screenAspect = ScreenAspect;
        if (DefaultAspect < ScreenAspect)
        {
            ret.x = DefaultScreenX * screenAspect / DefaultAspect;
        }
        else if (ScreenAspect < DefaultAspect)
        {
            // Here the screen is taller than the default, and y is scaled by the aspect ratio.
            // Example: an aspect of 0.5 gives y = 960 * 0.6667 / 0.5 = 1280.
            ret.y = DefaultScreenY * DefaultAspect / screenAspect;
        }
        return ret;
    }
	
    public float ScreenAspect
    {
        get
        {
            // Both axes were scaled by the same factor, so this ratio equals Screen.width /
            // Screen.height as it was at the first GetScreen call.
            var screen = GetScreen();
            return screen.x / screen.y;
        }
    }

    bool hasBattleBonus = false;
    public bool HasBattleBonus
    {
        get
        {
            return hasBattleBonus;
        }
        set
        {
            hasBattleBonus = value;
        }
    }
    
    public void Dispose()
    {
        // Clearing the cached reference makes the next MenuTab access search by tag again.
        menuTab = null;
    }

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    // Update is called once per frame
    void Update()
    {
	}

	void Initialize()
    {
    }

    /// <summary>
    /// -1 is the value UnLockLayer restores; any other value is whatever a caller stored through
    /// LockLayer.
    /// </summary>
    int lockLayer = -1;
    public int LockLayer
    {
        get
        {
            return lockLayer;
        }
        set
        {
            lockLayer = value;
        }
    }
    public void UnLockLayer()
    {
        lockLayer = -1;
    }

    // -------------------------
    // InfoBar
    // -------------------------
    UIInfoBarController infoBar = null;
    UIInfoBarController InfoBar
    {
        get
        {
            // Unity's == null is also true for a destroyed component, so a reference lost in a
            // scene change is looked up again.
            if (infoBar == null)
            {
                var GO = GameObject.FindGameObjectWithTag("MenuInfoBar");
                if (GO != null)
                {
                    infoBar = GO.GetComponent<UIInfoBarController>();
                }
            }
            return infoBar; 
        }
    }
    
    /// <summary>
    /// Needs an active object tagged MenuInfoBar with a UIInfoBarController; otherwise InfoBar
    /// returns null and this call throws.
    /// </summary>
    public void UpdateInfoBar() { InfoBar.OnUpdate(); }
    
    // -------------------------
    // Tutorial
    // -------------------------

    // @see Doc/TutorialOrder.xlsx
    GameUtility.TutorialState tutorialState;

    // チュートリアル中はバックキー無効(してたけど解除)しつつ、画面タップでダンジョン選択画面に移動する。
    // その時、タップ時のエフェクトを出すが、ActionListTabの表示を抑制する。判定はこれ。  
    public bool playTutorial = true;
    public bool IsPlayTutorial
    {
        get
        {
            // True only when the playTutorial flag is set and the state is neither Finish nor
            // SkipTutorial.
            return playTutorial && IsTutorial();
        }
    }

    #region Return True IS ON TUTORIAL
    public bool IsTutorial()
    {
        return (tutorialState != GameUtility.TutorialState.Finish)
            && (tutorialState != GameUtility.TutorialState.SkipTutorial);
    }

    public GameUtility.TutorialState GetTutorialState()
    {
        return tutorialState;
    }
    #endregion

    #region 指定したチュートリアルステートが終了したかどうかを判定(スキップ時は常にtrue)
    public bool IsFinishTutorial(GameUtility.TutorialState state)
    {
        if (!IsTutorial()) { return true; }
        // Relies on TutorialState values rising in tutorial order: a step counts as finished once
        // the current state is at or past it. After Finish or SkipTutorial every step counts as
        // finished.
        return state <= tutorialState;
    }
    #endregion

    #region 指定したチュートリアルステートが現在のステートかどうか
    public bool IsTutorialState(GameUtility.TutorialState state)
    {
        return state == tutorialState;
    }
    #endregion

    #region 指定したチュートリアルステートを終了して、状態を更新
    public void FinishTutorial(GameUtility.TutorialState state)
    {
        // Once finished or skipped, no call can move the state again; only ResetTutorial can.
        if (!IsTutorial())
        {
            return;
        }
        // Finish is always accepted while the tutorial runs; any other state must be later than
        // the current one, so equal or earlier states are ignored.
        if(state == GameUtility.TutorialState.Finish)
        {
        }
        else if (state <= tutorialState)
        {
            return;
        }

        tutorialState = state;

        // Arrows are cleared only when the state actually changes; every rejected call returns
        // before this.
        DestroyTutorialArrow();
    }

    /// <summary>
    /// 指定したチュートリアルステートが現在のステートなら、状態を更新
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="prevState">Previous state.</param>
    public void FinishTutorialIf(GameUtility.TutorialState state, GameUtility.TutorialState prevState)
    {
        // Advances only from the exact predecessor, so a call made in any other state changes
        // nothing.
        if (prevState == tutorialState)
        {
            FinishTutorial(state);
        }
    }
    #endregion

    #region チュートリアル矢印生成系
    /// <summary>
    /// Indexed by (int)dir, so the entry order must match GameUtility.Dir's numeric values. Each
    /// entry sits 40 units from the parent along one axis, with z = -1.
    /// </summary>
    readonly static Vector3[] TutorialArrowOffset = new Vector3[]
    {
        new Vector3(0, 40f, -1f),
        new Vector3(0, -40f, -1f),
        new Vector3(-40f, 0, -1f),
        new Vector3(40f, 0, -1f),
    };

    /// <summary>
    /// Every arrow made through CreateTutorialArrow is recorded here so DestroyTutorialArrow can
    /// remove them all at once.
    /// </summary>
    List<GameObject> tutorialArrows = new List<GameObject>();
    public GameObject CreateTutorialArrow(
        GameUtility.Dir dir,
        Transform parent,
        string layerName,
        Vector3 offset,
        bool doubleTap = false
    ) {
        // All other overloads end in this one; the prefab is loaded from Resources on every call.
        GameObject arrow = Instantiate(
            Resources.Load("Prefabs/Tutorial/TutorialArrow")) as GameObject;

        TutorialArrowController taController = arrow.GetComponent<TutorialArrowController>();
		taController.Setup(dir, doubleTap);

        // Without a parent, the arrow keeps the prefab's own position and layer, and layerName and
        // offset are not used.
        if (parent != null)
        {
            // Setting parent keeps the world position, so localPosition is set right after to
            // place the arrow relative to the parent.
            arrow.transform.parent = parent;
            arrow.transform.localPosition = offset;
            GameUtility.ChangeLayersRecursively(arrow, layerName);
        }

        tutorialArrows.Add(arrow);

        return arrow;
    }
    public GameObject CreateTutorialArrow(
        GameUtility.Dir dir,
        Transform parent,
        string layerName,
        float distance,
        bool doubleTap = false
    ){
        // Builds the offset from the direction vector times distance, then forces z to -1 to match
        // the fixed offset table.
        Vector3 offset = GameUtility.DIR_VECTOR3[(int)dir] * distance;
        offset.z = -1f;
        return CreateTutorialArrow(dir, parent, layerName, offset, doubleTap);
    }
    public GameObject CreateTutorialArrow(
        GameUtility.Dir dir,
        Transform parent,
        string layerName,
        bool doubleTap = false
    ) {
        Vector3 offset = TutorialArrowOffset[(int)dir];
        return CreateTutorialArrow(dir, parent, layerName, offset, doubleTap);
    }
    public GameObject CreateTutorialArrow(
        GameUtility.Dir dir,
        Transform parent,
        Vector3 offset,
        bool doubleTap = false
    ) {
        // The layer name only matters when parent is set, since the core overload changes layers
        // only then.
        string layerName = "Default";
        if (parent != null)
        {
            layerName = LayerMask.LayerToName(parent.gameObject.layer);
        }
        return CreateTutorialArrow(dir, parent, layerName, offset, doubleTap);
    }
    public GameObject CreateTutorialArrow(
        GameUtility.Dir dir,
        Transform parent,
        float distance,
        bool doubleTap = false
    ){
        // Same offset rule as the distance overload that takes a layer name, but the layer comes
        // from the parent.
        Vector3 offset = GameUtility.DIR_VECTOR3[(int)dir] * distance;
        offset.z = -1f;
        return CreateTutorialArrow(dir, parent, offset, doubleTap);
    }
    public GameObject CreateTutorialArrow(
        GameUtility.Dir dir,
        Transform parent,
        bool doubleTap = false
    ) {
        Vector3 offset = TutorialArrowOffset[(int)dir];
        return CreateTutorialArrow(dir, parent, offset, doubleTap);
    }

    public void DestroyTutorialArrow()
    {
        foreach (GameObject arrow in tutorialArrows)
        {
            // Destroy is deferred to the end of the frame, but the list is cleared at once, so
            // HasTutorialArrow is false right after this call.
            Destroy(arrow);
        }
        tutorialArrows.Clear();
    }

    public bool HasTutorialArrow()
    {
        return tutorialArrows.Count != 0;
    }
    #endregion

    #region チュートリアルを最初の状態に戻す
    public void ResetTutorial()
    {
        // Sets Begin directly, without FinishTutorial's forward-only check, so it also restarts a
        // finished or skipped tutorial.
        tutorialState = GameUtility.TutorialState.Begin;
        DestroyTutorialArrow();
    }
    #endregion
    
    // -------------------------
    // MenuTab
    // -------------------------
	UITabController menuTab = null;
	UITabController MenuTab
	{
		get
		{
			if(menuTab==null){
				var GO = GameObject.FindGameObjectWithTag("MenuTab");
				if(GO!=null){
					menuTab = GO.GetComponent<UITabController>();
				}
			}
			return menuTab;
		}
	}
	
    UITabBackButtonController menuBackBtn = null;
    UITabBackButtonController MenuBackBtn
    {
        get
        {
            // Searches again when the cached button is inactive. FindGameObjectWithTag finds only
            // active objects, so if none is found the old inactive reference is kept.
            if ((menuBackBtn == null) || (!menuBackBtn.gameObject.activeSelf))
            {
                var GO = GameObject.FindGameObjectWithTag("MenuBackBtn");
                if (GO != null)
                {
                    menuBackBtn = GO.GetComponent<UITabBackButtonController>();
                }
            }
            return menuBackBtn;
        }
    }

    public void OnTabLock(GameUtility.TabType tab) { MenuTab.OnLockTab(tab); }
    public void OffTabLock(GameUtility.TabType tab) { MenuTab.OffLockTab(tab); }
    public void OnTabLockExcept(GameUtility.TabType tab) { MenuTab.OnLockTabExcept(tab); }
    public void OnTabLockAll() { MenuTab.OnLockTabAll(); }
    public void OffTabLockAll() { MenuTab.OffLockTabAll(); }

    public void GoToTab(GameUtility.TabType tab) { MenuTab.GoToTab(tab, 0); }

    public void CreateTabArrow(GameUtility.TabType tab) { MenuTab.CreateTutorialArrow(tab); }

    /// <summary>
    /// Both lock methods need a button found by MenuBackBtn; with none found the property returns
    /// null.
    /// </summary>
    public void OnBackLock() { MenuBackBtn.Disable = true; }
    public void OffBackLock() { MenuBackBtn.Disable = false; }

    // -------------------------
    // MenuStatus
    // -------------------------
    UserStatusController userStatus = null;
    UserStatusController UserStatus
    {
        get
        {
            if (userStatus == null)
            {
                var GO = GameObject.FindGameObjectWithTag("MenuStatus");
                if (GO != null)
                {
                    userStatus = GO.GetComponent<UserStatusController>();
                }
            }
            return userStatus;
        }
    }

    public void CreateVsTicketArrow()
    {
        UserStatus.CreateVsTicketArrow();
    }
    public void CreateMailArrow()
    {
        UserStatus.CreateMailArrow();
    }

    int lastSelectedDungId;
    public int LastSelectedDungId
    {
        get
        {
            return lastSelectedDungId;
        }
        set
        {
            lastSelectedDungId = value;
        }
    }

    #region BP/Fp
    /// <summary>
    /// Tick 0 is earlier than any current time, so fever starts off.
    /// </summary>
    private System.DateTime bpFeverEndTime = new System.DateTime(0);
    public bool IsBpFever
    {
        get
        {
            // The end time is exclusive: at exactly bpFeverEndTime fever is already over.
            return WWWManager.Instance.Now.Ticks < bpFeverEndTime.Ticks;
        }
    }

    public void SetBpFeverTime(System.DateTime time){
        // Saves only when the value changes, so repeating the same end time writes nothing.
        if (bpFeverEndTime != time)
        {
            // データアップデート
            bpFeverEndTime = time;
            // セーブ
            SaveManager.Instance.SaveBpFeverEndTime(time);
        }
    }

    public System.TimeSpan GetBpFeverTimeLeft()
    {
        if (!IsBpFever)
        {
            // Returning zero outside fever keeps the result from going negative; for example, an
            // end of 10:05 with now at 10:00 gives five minutes, and now at 10:06 gives zero.
            return new System.TimeSpan(0);
        }
        
        return bpFeverEndTime.Subtract(WWWManager.Instance.Now);
    }

    public void FinishBpFever()
    {
        // Goes through SetBpFeverTime, so the tick-0 end time is saved too unless it is already
        // stored.
        SetBpFeverTime(new System.DateTime(0));
    }
    #endregion
}
