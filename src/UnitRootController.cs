/*
 * Keeps the battle board's grid of unit cells and drives everything that happens to the units on
 * it. Each area start picks a layout by game phase (resume, battle, first, last or middle area),
 * creates the units and records them in unitObjects, where a Large unit fills a 2x2 block whose
 * anchor cell holds index 0. Attacks run as chained callbacks keyed by a per-call ushort key:
 * optional combo steps, then leader skills, then one OnAttack per distinct attacker. A counting
 * semaphore waits for every attacker's finish callback before the caller's handler runs.
 * Knock-back, turn buffs and per-frame icon timers use the same grid and key scheme.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitRootController : GameMainSubController {
  #region 本クラス
  /// <summary>
  /// One board cell: the unit covering it and that cell's place in the unit's footprint. Index is 0
  /// for the anchor cell and for every Normal unit; for a Large unit anchored at (col, row), 1 is
  /// (col, row+1), 2 is (col+1, row) and 3 is (col+1, row+1).
  /// </summary>
  struct UnitContainer {
    public UnitController unit;
    public int index;

    public UnitContainer(UnitController unit, int index) {
      this.unit = unit;
      this.index = index;
    }
    
    public UnitContainer(GameObject unit, int index) {
      this.unit = unit.GetComponent<UnitController>();
      this.index = index;
    }

    /// <summary>
    /// Same value as default(UnitContainer); a cell counts as empty purely because unit is null, so
    /// the index left in it does not matter.
    /// </summary>
    public static UnitContainer Empty { get {
        UnitContainer u;
        u.unit = null;
        u.index = 0;
        return u;
      } }
    public bool IsEmpty { get { return unit == null; } }
  }

  /// <summary>
  /// Progress of one multi-attacker combo. Attackers is consumed by Pop as each step plays, while
  /// AttackerList is an unconsumed snapshot used to update every other attacker's combo display.
  /// </summary>
  private class ComboAction {
    private int maxCount;
    private int count;
    private int index;
    private Stack<AttackUnit> attackers;
    private List<AttackUnit> attackerList;
    private UnitController defender;

    private ComboAction() { }
    public ComboAction(int maxCount, Stack<AttackUnit> attackers, UnitController defender) {
      this.maxCount = maxCount;
      this.count = 0;
      this.index = 0;
      this.attackers = attackers;
      this.defender = defender;
      // Stack.ToArray returns items in pop order, so this list starts with the attacker that will
      // be popped first.
      this.attackerList = new List<AttackUnit>(attackers.ToArray());
    }

    public int MaxCount { get { return this.maxCount; } }
    public int Count { get { return this.count; } set { this.count = value; } }
    public int Index { get { return this.index; } set { this.index = value; } }
    public Stack<AttackUnit> Attackers { get { return this.attackers; } }
    public List<AttackUnit> AttackerList { get { return this.attackerList; } }
    public UnitController Defender { get { return this.defender; } }
  }
  #endregion

  #region メンバ
  /// <summary>
  /// Idle-animation clock: after 1.6 s has accumulated, every anchored unit plays
  /// OnIntervalAnimation once and the clock restarts from 0.
  /// </summary>
  private float intervalAnimationTimer = 0;
  private readonly float intervalAnimationTime = 1.6f;

  /// <summary>
  /// Target-icon pulse: a 0.2 s swell of TargetIconScale from 1.0 up to 1.2 and back, followed by a
  /// 0.5 s rest measured by the same timer.
  /// </summary>
  private float targetIconAnimationTimer = 0;
  private readonly float targetIconAnimationTime = 0.2f;
  private float targetIconInterval = 0.5f;
  private bool isTargetIconAnimation = true;
  private float targetIconScale = 1.0f;

  private ushort unique = 0;

  public float TargetIconScale { get { return this.targetIconScale; } }
  /// <summary>
  /// Each read returns the current value and then increments it, so consecutive reads give 0, 1, 2,
  /// ...; as a ushort it returns to 0 after 65535 in C#'s default unchecked context. The key
  /// indexes attackActionTable, comboActionTable, countingSemaphore and attackKnockBackCallBack.
  /// </summary>
  public ushort UniqueKey { get { return this.unique++; } }

  #region unitObjects
  /// <summary>
  /// Indexed [col, row]. Every cell of a Large unit's block refers to the same UnitController, so
  /// loops that must visit each unit once skip cells whose index is not 0.
  /// </summary>
  private UnitContainer[,] unitObjects = new UnitContainer[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
  private bool isIntervalAnimation = true;

  /// <summary>
  /// Anchor units present when SetAreaUnit last ran; UnitPlaying checks only this list, so units
  /// added later through SetUnit are not in it.
  /// </summary>
  private List<UnitController> areaUnitList = new List<UnitController>();
  #endregion

  #region カウンティングセマフォ
  /// <summary>
  /// Indexed directly by hKey, so it has an entry for every ushort key, 0 through 65535.
  /// </summary>
  private ushort[] countingSemaphore = new ushort[ushort.MaxValue + 1];
  #endregion

  #region 攻撃終了コールバックテーブル
  /// <summary>
  /// Maps an attack key to its StAttackAction. AttackAction adds the entry and AttackFinished
  /// removes it after calling the stored handler.
  /// </summary>
  private Hashtable attackActionTable = new Hashtable();

  private struct StAttackAction {
    public Stack<AttackUnit> attackers;
    public UnitController defender;
    public UnitRootAttackHandler m;
  }
  #endregion

  #region コンボ
  /// <summary>
  /// Maps an attack key to its ComboAction; an entry is written only when more than one attacker
  /// takes part.
  /// </summary>
  private Hashtable comboActionTable = new Hashtable();
  #endregion

  #region ユニット配置
  /// <summary>
  /// Maps a 1-based position number to (col, row), row-major: 1..4 are col 0, 5..8 are col 1, and
  /// so on; for example, 6 gives (1, 1). Entry 0 is a placeholder.
  /// </summary>
  private readonly GameUtility.Number2[] numberFromIndex = new GameUtility.Number2[] {
    GameUtility.Number2.zero, 
    new GameUtility.Number2(0, 0), new GameUtility.Number2(0, 1), new GameUtility.Number2(0, 2), new GameUtility.Number2(0, 3), 
    new GameUtility.Number2(1, 0), new GameUtility.Number2(1, 1), new GameUtility.Number2(1, 2), new GameUtility.Number2(1, 3), 
    new GameUtility.Number2(2, 0), new GameUtility.Number2(2, 1), new GameUtility.Number2(2, 2), new GameUtility.Number2(2, 3), 
    new GameUtility.Number2(3, 0), new GameUtility.Number2(3, 1), new GameUtility.Number2(3, 2), new GameUtility.Number2(3, 3), 
  };
  /// <summary>
  /// The move icon is started this many seconds before the next pulse begins, inside the 0.5 s rest
  /// (0.5 - 0.3 = 0.2 s after a pulse ends).
  /// </summary>
  private readonly float moveIconTime = 0.3f;
  private bool isWaitPlayTargetMoveIcon = false;
  private float waitPlayTargetMoveIconTimer = 0;
  #endregion

  #region 固有スキル
  /// <summary>
  /// Living defenders of the single pending large attack. It shares one slot with
  /// finishLargeAttack, so a second LargeAttackAction call replaces both before the first one
  /// finishes.
  /// </summary>
  private List<UnitController> largeAttackerToDefenders = new List<UnitController>();
  private UnitRootAttackHandler finishLargeAttack;
  #endregion

  #region アクションコールバックテーブル
  /// <summary>
  /// Maps a knock-back key to the handler FinishKnockBack must call exactly once.
  /// </summary>
  private Hashtable attackKnockBackCallBack = new Hashtable();
  #endregion

  public delegate void UnitRootAttackHandler(bool isActionPlay);
  public delegate void UnitRootHandler();
  #endregion

  #region Unity
  private static string TAG = "UnitRootController";

  protected override void Awake() {
    base.Awake();
  }

  protected override void Start() {
    base.Start();
  }

  /// <summary>
  /// Both timers advance by the frame's deltaTime, so their timing follows game time rather than
  /// frame count.
  /// </summary>
  private void Update() {
    var dt = Time.deltaTime;
    UnitIntervalAnimation(dt);
    TargetIconAnimation(dt);
  }
  #endregion

  #region private methods
  private int GetIndexFromNumber(int col, int row) {
    // Inverse of numberFromIndex: gives col * 4 + row + 1, so (1, 1) gives 6.
    int[,] indexArr = new int[,] {{1, 2, 3, 4}, {5, 6, 7, 8}, {9, 10, 11, 12}, {13, 14, 15, 16}};
    return indexArr[col, row];
  }

  /// <summary>
  /// The timer resets to 0 rather than subtracting 1.6, so any overshoot in the frame that crossed
  /// the limit is dropped.
  /// </summary>
  private void UnitIntervalAnimation(float deltaTime) {
    if (!this.isIntervalAnimation) return;

    this.intervalAnimationTimer += deltaTime;

    if (this.intervalAnimationTimer > this.intervalAnimationTime) {
      for (int col = 0; col < GameUtility.FIELD_COL; ++col)
      for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
        var container = this.unitObjects[col, row];
        if (container.IsEmpty) continue;
        if (container.index != 0) continue;

        container.unit.OnIntervalAnimation();
      }
      this.intervalAnimationTimer = 0;
    }
  }

  /// <summary>
  /// The timer runs in both phases. In the pulse phase it measures the swell; in the rest phase it
  /// counts from 0 until it passes targetIconInterval.
  /// </summary>
  private void TargetIconAnimation(float deltaTime) {
    this.targetIconAnimationTimer += deltaTime;
    if (this.isTargetIconAnimation) {
      if (this.targetIconAnimationTimer < this.targetIconAnimationTime) {
        // Half a sine wave over the pulse: timer 0.05 gives sin(45°) ≈ 0.71 and scale ≈ 1.14;
        // timer 0.1 gives sin(90°) = 1 and the peak of 1.2.
        var amp = Mathf.Sin(180f * this.targetIconAnimationTimer / this.targetIconAnimationTime * Mathf.Deg2Rad);
        this.targetIconScale = Mathf.Lerp(1.0f, 1.2f, amp);
      }
      else {
        this.targetIconScale = 1.0f;
        this.targetIconAnimationTimer = 0;
        this.isTargetIconAnimation = false;

        // The move icon is scheduled 0.2 s into the rest. With a pulse ending at t = 0.2, the icon
        // plays at about t = 0.4 and the next pulse begins once the rest passes 0.5, at about t =
        // 0.7.
        this.waitPlayTargetMoveIconTimer = this.targetIconInterval - this.moveIconTime;
        this.isWaitPlayTargetMoveIcon = true;
      }
    }
    else {
      if (this.targetIconAnimationTimer > this.targetIconInterval) {
        this.targetIconAnimationTimer = 0;
        this.isTargetIconAnimation = true;
      }
    }
    if (this.isWaitPlayTargetMoveIcon) {
      this.waitPlayTargetMoveIconTimer -= deltaTime;
      if (this.waitPlayTargetMoveIconTimer < 0) {
        this.gameMain.PlayTargetMoveIcon();
        this.waitPlayTargetMoveIconTimer = 0;
        this.isWaitPlayTargetMoveIcon = false;
      }
    }
  }

  /// <summary>
  /// Restarts the cycle in the rest phase with its timer already at 0.2, so the next pulse begins
  /// about 0.3 s later. Any move icon still waiting is cancelled.
  /// </summary>
  public void StartTargetIconAnimation() {
    this.waitPlayTargetMoveIconTimer = 0;
    this.isWaitPlayTargetMoveIcon = false;
    this.isTargetIconAnimation = false;
    this.targetIconAnimationTimer = this.targetIconInterval - moveIconTime;
  }

  //-- ユニット作成 --
  #region GetUnits
  #region GetMiddleUnits
  private GameUnitModel[,] GetMiddleUnits(bool withPlayer) {
    // Middle-area layout. Enemies are spread first at most one per 2x2 quadrant, then any
    // leftovers go to random free cells. A cell is free only if both the live board and the models
    // being built are empty there.
    GameUnitModel[,] models = new GameUnitModel[GameUtility.FIELD_ROW, GameUtility.FIELD_ROW];

    //プレイヤー回復後再度中間StartAreaの処理でプレイヤーユニットを再配置する。
    if (withPlayer) {
      // withPlayer comes from SetAreaUnit's isContinue, so after a continue the players are put
      // back at their home cells first and enemies are placed around them.
      SetPlayerUnits(ref models);
    }

    //エネミーモデルリストの取得
    List<GameUnitModel> modelList = new List<GameUnitModel>(GamePlayManager.Instance.Enemy.Units(GamePlayManager.Instance.AreaIndex));
    //チュートリアルのとき
    if (GameManager.Instance.IsPlayTutorial) {
      // This tutorial step places only the two listed enemy ids at fixed cells and returns without
      // any random placement.
      if (GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.AreaMove1) {
        foreach (var u in modelList) {
          //チュートリアルエネミー待ち
          if (u.Id == 3000087) {
            models[1, 0] = u;
          }
          //チュートリアルエネミー真ん中
          if (u.Id == 3000089) {
            models[1, 1] = u;
          }
        }
        return models;
      }
    }

    //確実に配置するモデルの除外
    List<GameUnitModel> notDeadList = new List<GameUnitModel>();
    // Dead models are dropped here, so only living enemies compete for cells below.
    foreach (var u in modelList) {
      if (u.Dead) continue;
      notDeadList.Add(u);
    }

    // The four 2x2 quadrants by coordinate: cols 0-1 with rows 0-1, cols 0-1 with rows 2-3, cols
    // 2-3 with rows 0-1, and cols 2-3 with rows 2-3.
    GameUtility.Number2[] centerIndex = 
      new GameUtility.Number2[] {new GameUtility.Number2(0, 0), new GameUtility.Number2(0, 1), new GameUtility.Number2(1, 0), new GameUtility.Number2(1, 1)};
    GameUtility.Number2[] topLeftIndex = 
      new GameUtility.Number2[] {new GameUtility.Number2(0, 2), new GameUtility.Number2(0, 3), new GameUtility.Number2(1, 2), new GameUtility.Number2(1, 3)};
    GameUtility.Number2[] bottomLeftIndex =       
      new GameUtility.Number2[] {new GameUtility.Number2(2, 0), new GameUtility.Number2(2, 1), new GameUtility.Number2(3, 0), new GameUtility.Number2(3, 1)};
    GameUtility.Number2[] bottomRightIndex =       
      new GameUtility.Number2[] {new GameUtility.Number2(2, 2), new GameUtility.Number2(2, 3), new GameUtility.Number2(3, 2), new GameUtility.Number2(3, 3)};

    var indexList = new List<GameUtility.Number2[]>();
    indexList.Add(centerIndex);
    indexList.Add(topLeftIndex);
    indexList.Add(bottomLeftIndex);
    indexList.Add(bottomRightIndex);

    //確実に生存しているキャラが競合しないように
    int notDeadIdx = notDeadList.Count;
    // One pass per living enemy, and each pass permanently removes the quadrant it drew. If all
    // four cells of the drawn quadrant are taken, no enemy is placed in that pass and the enemy
    // waits for the next pass or the fallback loop.
    for (int allotCnt = 0; allotCnt < notDeadIdx; ++allotCnt) {

      var indexArr = indexList[Random.Range(0, indexList.Count)];
      indexList.Remove(indexArr);

      var idxList = new List<int>();
      idxList.Add(0);
      idxList.Add(1);
      idxList.Add(2);
      idxList.Add(3);

      // Draws the quadrant's four cells in random order and places the front enemy in the first
      // free one it finds.
      while (idxList.Count > 0) {
        var rand = Random.Range(0, idxList.Count);
        var idx = idxList[rand];
        idxList.RemoveAt(rand);
        GameUtility.Number2 n0 = indexArr[idx];

        if (this.GetUnit(n0.col, n0.row) != null || models[n0.col, n0.row] != null) {
          continue;
        }
        models[n0.col, n0.row] = notDeadList[0];
        notDeadList.RemoveAt(0);
        break;
      }
    }

    //確実に生存しているキャラを上記概念から外れて存在させる
    while (notDeadList.Count > 0) {
      // Handles enemies the quadrant passes did not place, drawing from all 16 numbered cells
      // through numberFromIndex.
      var aliveModel = notDeadList[0];
      // Keeps redrawing cells 1..16 across the whole board until a free one turns up. This never ends
      // if no cell is free.
      while (true) {
        int idx = Random.Range(1, GameUtility.FIELD_COL * GameUtility.FIELD_ROW + 1);
        GameUtility.Number2 n0 = this.numberFromIndex[idx];
        if (this.GetUnit(n0.col, n0.row) != null || models[n0.col, n0.row] != null) {
          continue;
        }
        models[n0.col, n0.row] = aliveModel;
        notDeadList.RemoveAt(0);
        break;
      }
    }

    return models;
  }
  #endregion
  #region GetUnits
  /// <summary>
  /// First- and last-area layout. Enemies with a nonzero Pos are fixed through numberFromIndex; Pos
  /// 0 enemies are placed at random near the top-left corner.
  /// </summary>
  private GameUnitModel[,] GetUnits(bool isFirstArea, bool isContinue) {
    GameUnitModel[,] models = new GameUnitModel[GameUtility.FIELD_ROW, GameUtility.FIELD_ROW];

    //プレイヤー再配置指定の場合
    if (isFirstArea || isContinue) {
      SetPlayerUnits(ref models);
    }
    else {
      // Instead of adding players to models, the units already on the board are moved back to
      // their home cells in unitObjects. SetAreaUnit's later scan then includes them in
      // areaUnitList.
      SetLastPlayerUnits();
    }

    //予約リストの作成
    List<GameUnitModel> largeModels = new List<GameUnitModel>();
    //エネミーユニット作成
    foreach (var model in GamePlayManager.Instance.Enemy.Units(GamePlayManager.Instance.AreaIndex)) {
      if (model.Dead) continue;
      // Pos 0 marks a model with no fixed cell; Pos 1..16 selects a cell through numberFromIndex.
      if (model.Pos == 0) {
        largeModels.Add(model);
      }
      else {
        GameUtility.Number2 n = this.numberFromIndex[model.Pos];
        models[n.col, n.row] = model;
      }
    }

    //ランダム配置部分
    for (int i = 0; i < largeModels.Count; ) {
      var model = largeModels[i];
      // The for loop increments i only after a successful placement, so a `continue` on a taken
      // cell makes the next iteration retry the same model with a new draw.
      switch (model.Size) {
        case GameUtility.Size.Normal:
        {
          // The four candidate cells are (0,0), (0,1), (1,0) and (2,0); each draw picks one with
          // equal chance.
          int[,] idxArr = new int[,] {{0, 0}, {0, 1}, {1, 0}, {2, 0}};
          int r = Random.Range(0, 4);
          int col = idxArr[r, 0];
          int row = idxArr[r, 1];
          if (models[col, row] != null) continue;
          models[col, row] = model;
        }
          break;
        default:
        {
          // The anchor is (0,0) or (1,0), and the whole block from (col, row) to (col+1, row+1)
          // must be empty. Only the anchor is written to models; SetUnitObject fills the other
          // three cells when the unit is created.
          int col = Random.Range(0, 2);
          int row = 0;
          if (models[col, row] != null || models[col, row + 1] != null || 
              models[col + 1, row] != null || models[col + 1, row + 1] != null) continue;
          models[col, row] = model;
        }
          break;
      }
      ++i;
    }

    return models;
  }
  #endregion
  #region SetPlayerUnits
  /// <summary>
  /// Each living player from Units(0) goes to the home cell that GetIndexsFromUnitIndex gives for
  /// its Index.
  /// </summary>
  private void SetPlayerUnits(ref GameUnitModel[,] models) {
    //プレイヤーユニット配置
    foreach (var model in GamePlayManager.Instance.Player.Units(0)) {
      if (model.Dead) continue;
      GameUtility.Number2 index = this.GetIndexsFromUnitIndex(model.Index);
      models[index.col, index.row] = model;
    }
  }
  #endregion
  /// <summary>
  /// Collects every non-empty container, replaces the grid with a fresh empty one, then puts each
  /// collected container at the home cell for its unit's Index. A Large unit's four containers
  /// would all land on the same cell.
  /// </summary>
  private void SetLastPlayerUnits() {
    List<UnitContainer> playerUnitList = new List<UnitContainer>();
    for (int col = 0; col < GameUtility.FIELD_COL; ++col) {
      for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
        UnitContainer container = this.GetContainer(col, row);
        if (container.IsEmpty) continue;
        playerUnitList.Add(container);
      }
    }
    this.unitObjects = new UnitContainer[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
    foreach (var container in playerUnitList) {
      GameUtility.Number2 n = this.GetIndexsFromUnitIndex(container.unit.Index);
      this.unitObjects[n.col, n.row] = container;
    }
  }
  #region GetIndexFromutIndex
  /// <summary>
  /// Player slot Index 0..3 maps to (1,3), (2,3), (3,3), (3,2), or in the tutorial to (0,3)..(3,3).
  /// For example, Index 3 gives (3,2) normally and (3,3) in the tutorial. An Index outside 0..3
  /// throws IndexOutOfRangeException.
  /// </summary>
  private GameUtility.Number2 GetIndexsFromUnitIndex(int index) {
    int[,] indexArr = new int[,] {{1, 3}, {2, 3}, {3, 3}, {3, 2}};
    if (GameManager.Instance.IsPlayTutorial) {
      indexArr = new int[,] {{0, 3}, {1, 3}, {2, 3}, {3, 3}};
    }
    return new GameUtility.Number2(indexArr[index, 0], indexArr[index, 1]);
  }
  #endregion
  #region GetBattleUnits
  /// <summary>
  /// Battle layout: players at their home cells, then each living enemy from Units(0) at a fixed
  /// cell chosen by its Index.
  /// </summary>
  private GameUnitModel[,] GetBattleUnits() {
    GameUnitModel[,] models = new GameUnitModel[GameUtility.FIELD_ROW, GameUtility.FIELD_ROW];
    //プレイヤーユニット配置
    SetPlayerUnits(ref models);
    foreach (var model in GamePlayManager.Instance.Enemy.Units(0)) {
      if (model.Dead) continue;
      // Enemy Index 0..3 maps to (0,0), (2,0), (1,0), (0,1).
      int[,] indexArr = new int[,] {{0, 0}, {2, 0}, {1, 0}, {0, 1}};
      int col = indexArr[model.Index, 0];
      int row = indexArr[model.Index, 1];
      models[col, row] = model;
    }
    return models;
  }
  #endregion
  #region GetResumeUnits
  /// <summary>
  /// Resume layout: every living player and every living enemy of the current area is placed at the
  /// resumeCol/resumeRow saved on its model.
  /// </summary>
  private GameUnitModel[,] GetResumeUnits() {
    GameUnitModel[,] models = new GameUnitModel[GameUtility.FIELD_ROW, GameUtility.FIELD_ROW];

    //プレイヤーモデルの取得
    foreach (var model in GamePlayManager.Instance.Player.Units(0)) {
      if (model.Dead) {
        continue;
      }
      models[model.resumeCol, model.resumeRow] = model;
    }

    //エネミーモデルの取得
    List<GameUnitModel> modelList = new List<GameUnitModel>(GamePlayManager.Instance.Enemy.Units(GamePlayManager.Instance.AreaIndex));
    foreach (var u in modelList) {
      if (u.Dead) {
        continue;
      }
      models[u.resumeCol, u.resumeRow] = u;
    }

    return models;
  }
  #endregion
  #endregion

  //復帰時はキャラ位置の固定化
  //最終面エリア開始時はプレイヤーキャラの位置固定化
  //戦闘開始時はプレイヤーキャラの位置固定化
  //チュートリアルのとき
  public void SetAreaUnit(bool isContinue) {
    // The layout is chosen in this order of precedence: resume, then battle, then first area, then
    // last area, and otherwise a middle area. isContinue only affects the three area cases.
    GameUnitModel[,] models = null;
    areaUnitList.Clear();

    //復帰時
    if (GamePlayManager.Instance.IsResume) {
      models = GetResumeUnits();
    }
    else {
      if (GamePlayManager.Instance.IsBattle) {
        models = GetBattleUnits();
      }
      else {
        if (GamePlayManager.Instance.IsFirstArea) {
          models = GetUnits(true, isContinue);
        }
        else {
          if (GamePlayManager.Instance.IsLastArea) {
            models = GetUnits(false, isContinue);
          }
          else {
            models = GetMiddleUnits(isContinue);
          }
        }
      }
    }

    // Column-major scan. A Large anchor at (col, row) always comes before its other three cells,
    // so those cells are already filled by SetUnitObject when the scan reaches them.
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      GameUnitModel model = models[col, row];
      if (model != null) {
        Vector2 pos = this.FiledDefaultPos[col, row];
        GameObject u = GameFactory.Instance.CreateUnit(model);
        UnitController control = u.GetComponent<UnitController>();
        // Area setup places a new unit through Initialize, whereas SetUnit only assigns
        // DefaultPosition.
        control.Initialize(new Vector3(pos.x, pos.y, 0));

        SetUnitObject(control, col, row);
      }

      //攻撃可能表示用リスト生成
      UnitContainer container = this.GetContainer(col, row);
      // The check uses the live grid rather than models, so units that were already on the board
      // are listed too; the index 0 test lists each Large unit once.
      if (!container.IsEmpty && container.index == 0) {
        this.areaUnitList.Add(container.unit);
      }
    }
  }

  /// <summary>
  /// Assumes a Large unit's anchor is at most FIELD_COL - 2 and FIELD_ROW - 2; a block that would
  /// cross the edge throws IndexOutOfRangeException.
  /// </summary>
  private void SetUnitObject(UnitController unit, int col, int row) {
    this.unitObjects[col, row] = new UnitContainer(unit, 0);
    if (unit.Size == GameUtility.Size.Large) {
      this.unitObjects[col, row + 1] = new UnitContainer(unit, 1);
      this.unitObjects[col + 1, row] = new UnitContainer(unit, 2);
      this.unitObjects[col + 1, row + 1] = new UnitContainer(unit, 3);

    }
  }

  //フィールドにモデルから生成したユニットを配置する
  public void SetUnit(int col, int row, GameUnitModel model) {
    Vector2 pos = this.FiledDefaultPos[col, row];
    GameObject u = GameFactory.Instance.CreateUnit(model);
    UnitController control = u.GetComponent<UnitController>();
    // Only DefaultPosition is assigned, Initialize is not called, and the unit is not added to
    // areaUnitList, so UnitPlaying does not track it.
    control.DefaultPosition = new Vector3(pos.x, pos.y, 0);
    SetUnitObject(control, col, row);
  }

  //指定したUIDのユニットを除去する
  public void RemoveUnit(int uiid) {
    // Matches only anchor cells, so the Uid test runs once per unit. The scan does not stop at a
    // match and clears every anchor with that Uid.
    for (int col = 0; col < GameUtility.FIELD_COL; col++)
    for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
      UnitContainer container = this.unitObjects[col, row];
      if (container.IsEmpty) continue;
      if (container.index != 0) continue;
      if (container.unit.Uid == uiid) {
        // A Large unit's three extra cells are cleared before its object is destroyed, so no cell
        // is left referring to the destroyed unit.
        if (container.unit.Size == GameUtility.Size.Large) {
          this.unitObjects[col, row + 1] = UnitContainer.Empty;
          this.unitObjects[col + 1, row] = UnitContainer.Empty;
          this.unitObjects[col + 1, row + 1] = UnitContainer.Empty;
        }
        GameFactory.Instance.DestroyUnit(this.unitObjects[col, row].unit.gameObject);
        this.unitObjects[col, row] = UnitContainer.Empty;
      }
    }
  }

  //配置されているユニットを全て削除する
  public void RemoveALLUnit() {
    for (int col = 0; col < GameUtility.FIELD_COL; col++)
    for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
      UnitContainer container = this.unitObjects[col, row];
      if (container.IsEmpty) continue;
      if (container.index != 0) continue;
      // Clearing the three extra cells here also means the later iterations see them as empty and
      // skip them.
      if (container.unit.Size == GameUtility.Size.Large) {
        this.unitObjects[col, row + 1] = UnitContainer.Empty;
        this.unitObjects[col + 1, row] = UnitContainer.Empty;
        this.unitObjects[col + 1, row + 1] = UnitContainer.Empty;
      }
      GameFactory.Instance.DestroyUnit(this.unitObjects[col, row].unit.gameObject);
      this.unitObjects[col, row] = UnitContainer.Empty;
    }
  }

  /// <summary>
  /// 指定した座標のユニットを入れ替える
  /// </summary>
  public void ChangeUnits(int col1, int row1, int col2, int row2) {
    // c1 and c2 are struct copies taken before any cell changes, so both units are still known
    // after their cells are cleared. A position counts only if it holds an anchor; a non-anchor
    // cell is neither cleared nor moved.
    var c1 = this.unitObjects[col1, row1];
    var c2 = this.unitObjects[col2, row2];
    if (!c1.IsEmpty && (c1.index == 0)) {
      if (c1.unit.Size == GameUtility.Size.Normal) {
        this.unitObjects[col1, row1] = UnitContainer.Empty;
      }
      else {
        this.unitObjects[col1, row1] = UnitContainer.Empty;
        this.unitObjects[col1 + 1, row1] = UnitContainer.Empty;
        this.unitObjects[col1, row1 + 1] = UnitContainer.Empty;
        this.unitObjects[col1 + 1, row1 + 1] = UnitContainer.Empty;
      }
    }
    if (!c2.IsEmpty && (c2.index == 0)) {
      if (c2.unit.Size == GameUtility.Size.Normal) {
        this.unitObjects[col2, row2] = UnitContainer.Empty;
      }
      else {
        this.unitObjects[col2, row2] = UnitContainer.Empty;
        this.unitObjects[col2 + 1, row2] = UnitContainer.Empty;
        this.unitObjects[col2, row2 + 1] = UnitContainer.Empty;
        this.unitObjects[col2 + 1, row2 + 1] = UnitContainer.Empty;
      }
    }

    // Both footprints are cleared before either unit is placed, so clearing a Large block cannot
    // erase a unit that was just placed into an overlapping cell.
    this.ChangeUnitsSet(c1, col2, row2);
    this.ChangeUnitsSet(c2, col1, row1);
  }

  /// <summary>
  /// ユニットの入れ替え
  /// </summary>
  private void ChangeUnitsSet(UnitContainer container, int col, int row) {
    // Updates the unit's DefaultPosition to the new cell's field position and rewrites its full
    // footprint there.
    if (container.IsEmpty || container.index != 0) {
      return;
    }

    Vector2 fp = this.FiledDefaultPos[col, row];
    container.unit.DefaultPosition = new Vector3(fp.x, fp.y, 0f);
    this.SetUnitObject(container.unit, col, row);
  }

  /// <summary>
  /// 指定した座標のユニットを置き換える
  /// </summary>
  public void ReplaceUnit(int fromCol, int fromRow, int toCol, int toRow) {
    var c1 = this.unitObjects[fromCol, fromRow];
    var c2 = this.unitObjects[toCol, toRow];
    // Unlike ChangeUnits, the old cells are not cleared and DefaultPosition is not changed. Only
    // the grid entries are rewritten, using the footprint of each unit at the other position.
    this.ReplaceUnitSet(c1, toCol, toRow);
    this.ReplaceUnitSet(c2, fromCol, fromRow);
  }

  /// <summary>ユニットの置き換え</summary>
  private void ReplaceUnitSet(UnitContainer container, int col, int row) {
    // An empty source clears only the single target cell, not a 2x2 block.
    if (container.IsEmpty) {
      this.unitObjects[col, row] = UnitContainer.Empty;
      return;
    }
    this.SetUnitObject(container.unit, col, row);
  }

  /// <summary>
  /// Uses GetUnit per cell rather than per anchor, so a Large unit receives SetAttackArrow once for
  /// each of the four cells it covers.
  /// </summary>
  public void ShowAttackArrow() {
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      GameObject u = this.GetUnit(col, row);
      if (u == null) continue;
      UnitController uc = u.GetComponent<UnitController>();
      uc.SetAttackArrow();
    }
  }

  /// <summary>
  /// No bounds check, unlike GetUnit(col, row); callers must pass cells that are on the board.
  /// </summary>
  private UnitContainer GetContainer(int col, int row) {
    UnitContainer container = this.unitObjects[col, row];
    return container;
  }
  public GameObject GetUnit(int col, int row) {
    // Off-board coordinates return null instead of throwing, which lets neighbour searches probe
    // past the edge.
    if (col < 0 || col >= GameUtility.FIELD_COL || row < 0 || row >= GameUtility.FIELD_ROW) {
      return null;
    }
    UnitContainer container = this.unitObjects[col, row];
    if (container.IsEmpty) {
      return null;
    }
    return container.unit.gameObject;
  }

  /// <summary>
  /// Returns the first match in column-major order. For a Large unit that is its anchor cell, since
  /// the anchor has the smallest col and row in its block.
  /// </summary>
  public GameObject GetUnit(int uid) {
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      GameObject u = this.GetUnit(col, row);
      if (u == null) continue;
      UnitController uc = u.GetComponent<UnitController>();
      if (uc.Uid == uid) {
        return u;
      }
    }
    return null;
  }

  //-- 汎用取得メソッド --
  /// <summary>
  /// プレイヤーキャラクタをすべて配列で取得する
  /// </summary>
  public List<UnitController> GetPlayerUnits() {
    List<UnitController> result = new List<UnitController>();
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      UnitContainer container = this.GetContainer(col, row);
      if (container.IsEmpty) continue;
      // The Dead flag is not checked, so dead units still on the board are included; GetEnemyUnits
      // below works the same way for enemies.
      if (container.unit.Stand == GameUtility.UnitStand.Player && container.index == 0) {
        result.Add(container.unit);
      }
    }
    return result;
  }

  /// <summary>
  /// エネミーキャラクタをすべて配列で取得する
  /// </summary>
  public List<UnitController> GetEnemyUnits() {
    List<UnitController> result = new List<UnitController>();
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      UnitContainer container = this.GetContainer(col, row);
      if (container.IsEmpty) continue;
      if (container.unit.Stand == GameUtility.UnitStand.Enemy && container.index == 0) {
        result.Add(container.unit);
      }
    }
    return result;
  }

  /// <summary>
  /// Returns the footprint index (0..3); an empty cell returns 0 as well.
  /// </summary>
  public int GetUnitIndex(int col, int row) {
    UnitContainer container = this.unitObjects[col, row];
    return container.index;
  }

  //-- 汎用取得メソッド終わり --
  public void ShowComboText(Stack<AttackUnit> attackers) {
	// Runs for every queued attacker before the delayed attack starts; PlayAttackAction then waits
	// UnitAtkTextController.visibleAnimationTime.
	foreach (var atkUnit in attackers) {
      atkUnit.attacker.ShowAtkText();
	}
  }

  /// <summary>
  /// The handler m always receives false, including after the attack has played.
  /// </summary>
  public void LargeAttackAction(UnitController attacker, List<UnitController> defenders, GameUtility.MoveDir dir, UnitRootAttackHandler m) {
    if (attacker.Dead) {
      m(false);
      return;
    }
    // Status bit 512 disqualifies the attacker here; AttackAction and GetAttackUnits apply the
    // same bit test.
    if ((attacker.Status & 512) > 0) {
      m(false);
      return;
    }

    // Dead defenders are filtered out; if none remain, m(false) is called at once and no attack
    // plays.
    this.largeAttackerToDefenders.Clear();
    foreach (var u in defenders) {
      if (u.Dead) continue;
      this.largeAttackerToDefenders.Add(u);
    }

    if (this.largeAttackerToDefenders.Count < 1) {
      m(false);
      return;
    }

    // The handler is held in one shared field, and OnAttack gets key 0 because this path does not
    // use the key tables.
    this.finishLargeAttack = m;
    attacker.OnAttack(this.largeAttackerToDefenders, dir, GameUtility.AttackType.Normal, 
      new UnitController.UnitHandler(this.FinishLargeAttackAction), 0);
  }

  /// <summary>
  /// Resets the combo of each defender kept for this attack, then reports false through the stored
  /// handler.
  /// </summary>
  private void FinishLargeAttackAction(UnitController attacker, ushort hKey) {
    foreach (var u in this.largeAttackerToDefenders) {
      u.ResetCombo();
    }
    if (this.finishLargeAttack != null) {
      this.finishLargeAttack(false);
    }
  }

  /// <summary>
  /// 攻撃アクションを開始する際にメソッドを呼び出す。
  /// </summary>
  /// <param name="attackers">Attackers.</param>
  /// <param name="defender">Defender.</param>
  /// <param name="m">M.</param>
  public void AttackAction(List<AttackUnit> attackers, UnitController defender, bool counter, UnitRootAttackHandler m) {
    // Dead attackers and those with status bit 512 are skipped. If none remain or the defender is
    // dead, m(false) is called and nothing is recorded.
    var atkList = new Stack<AttackUnit>();
    foreach (var atkUnit in attackers) {
      UnitController atkUnitControl = atkUnit.attacker;
      if (atkUnitControl.Dead) continue;
      if ((atkUnitControl.Status & 512) > 0) continue;
      // Pushing reverses the list, so for attackers [A, B, C] this stack pops C first; the copy
      // made at the PlayAttackAction call pops A first.
      atkList.Push(atkUnit);
    }
    if (atkList.Count < 1 || defender.Dead) {
      m(false);
      return;
    }

    var attackAct = new StAttackAction();
    attackAct.attackers = atkList;
    attackAct.defender = defender;
    attackAct.m = m;

    // A fresh key ties together every table entry and callback that belongs to this one attack.
    var hKey = this.UniqueKey;
    this.attackActionTable[hKey] = attackAct;

    // The copy re-stacks ToArray's pop order [C, B, A], leaving A on top, so combo steps consume
    // attackers in the original list order. The stack stored in attackAct is never popped.
    this.PlayAttackAction(new Stack<AttackUnit>(atkList.ToArray()), defender, counter, hKey);
  }

  private void PlayAttackAction(Stack<AttackUnit> attackers, UnitController defender, bool counter, ushort hKey) {
    this.ShowComboText(attackers);
    StartCoroutine(this.PlayAttackActionAfterDelay(attackers, defender, counter, hKey, 
      UnitAtkTextController.visibleAnimationTime));
  }

  /// <summary>
  /// Runs as a coroutine after the combo text has been shown for delayTime seconds.
  /// </summary>
  private IEnumerator PlayAttackActionAfterDelay(Stack<AttackUnit> attackers, UnitController defender, 
    bool counter, ushort hKey, float delayTime) {
    yield return new WaitForSeconds(delayTime);

    // MaxCount is the sum of AtkCnt: attackers with AtkCnt 2 and 1 give 3, and the combo steps
    // then report Count 2 and then 3.
    int receiveComboNum = 0;
    foreach (var atkUnit in attackers) {
      receiveComboNum += atkUnit.attacker.AtkCnt;
    }
    // The counter flag is used only when a single attacker remains; a multi-attacker sequence
    // always ends with AttackType.Combo.
    if (attackers.Count > 1) {
      ComboAction comboAction = new ComboAction(receiveComboNum, attackers, defender);
      this.comboActionTable[hKey] = comboAction;
      defender.ReceiveMaxCombo = receiveComboNum;
      this.StartComboAction(hKey);
    }
    else {
      StartLeaderSkillAtkAction(counter ? GameUtility.AttackType.Counter : GameUtility.AttackType.Normal, hKey);
    }
  }

  /// <summary>
  /// Plays one combo step per call. ComboActionCallBack calls this again when the attacker's
  /// OnCombo finishes, until the stack is empty.
  /// </summary>
  private void StartComboAction(ushort hKey) {
    var comboAction = (ComboAction)this.comboActionTable[hKey];
    if (comboAction.Attackers.Count > 0) {
      AttackUnit atkUnit = comboAction.Attackers.Pop();
      // Index is passed before it is incremented, so the first step plays combo sound 0, then 1,
      // and so on.
      SoundManager.Instance.PlayCombo(comboAction.Index++);
      comboAction.Count += atkUnit.attacker.AtkCnt;
      atkUnit.attacker.OnCombo(comboAction.Count, comboAction.MaxCount, ComboActionCallBack, hKey);
      comboAction.Defender.SetComboAction(comboAction.Count);
      // Attackers are compared by Uid, so every attacker except the one acting now advances its
      // displayed count to the running total.
      foreach (var otherUnit in comboAction.AttackerList) {
        if (otherUnit.attacker.Uid != atkUnit.attacker.Uid) {
          otherUnit.attacker.CountUpCombo(comboAction.Count);
        }
      }
    }
    else {
      // The last combo step is done; the sequence moves on to leader skills and then the real
      // attack.
      StartLeaderSkillAtkAction(GameUtility.AttackType.Combo, hKey);
    }
  }

  private void ComboActionCallBack(UnitController unit, ushort hKey) {
    this.StartComboAction(hKey);
  }

  /// <summary>
  /// Every attacker's OnAttackLeaderSkill is called, with no early exit; a single true result is
  /// enough to wait for the leader-skill pop.
  /// </summary>
  private void StartLeaderSkillAtkAction(GameUtility.AttackType type, ushort hKey) {
    bool isExistLeaderSkill = false;
    StAttackAction attackAct = (StAttackAction)this.attackActionTable[hKey];
    foreach (var atkUnit in attackAct.attackers) {
      if (atkUnit.attacker.OnAttackLeaderSkill()) {
        isExistLeaderSkill = true;
      }
    }

    float atkActDelayBeforeLSkill = 0.1f;
    // Wait before attacking: lSkillPopAnimationTime + 0.1 s if any leader skill fired, otherwise
    // 0.1 s after a combo, otherwise no wait.
    float delay = type == GameUtility.AttackType.Combo ? atkActDelayBeforeLSkill : 0f;
    StartCoroutine(this.AttackExecAferDelay(type, hKey, 
      isExistLeaderSkill ? UnitController.lSkillPopAnimationTime + atkActDelayBeforeLSkill : delay));
  }

  private IEnumerator AttackExecAferDelay(GameUtility.AttackType type, ushort hKey, float delayTime) {
    yield return new WaitForSeconds(delayTime);

    this.AttackExec(type, hKey);
  }

  /// <summary>
  /// Groups entries by attacker Uid, because one Normal attacker can appear several times when it
  /// borders more than one cell of a Large defender. The semaphore is then set to the number of
  /// distinct attackers, and each one calls OnAttack once.
  /// </summary>
  private void AttackExec(GameUtility.AttackType type, ushort hKey) {
    StAttackAction attackAct = (StAttackAction)this.attackActionTable[hKey];
    //UIDごとの攻撃リストを作成する。複数の攻撃ユニットが同一ユニットを攻撃する場合対策
    Dictionary<int, List<AttackUnit>> attackDict = new Dictionary<int, List<AttackUnit>>();
    // Dictionary key order decides the order of the OnAttack calls; entries with the same Uid keep
    // their order within their list.
    foreach (var a in attackAct.attackers) {
      List<AttackUnit> attackList = null;
      if (attackDict.ContainsKey(a.attacker.Uid)) {
        attackList = attackDict[a.attacker.Uid];
      }
      else {
        attackList = new List<AttackUnit>();
        attackDict.Add(a.attacker.Uid, attackList);
      }
      attackList.Add(a);
    }
    //カウンティングセマフォにUIDリストのカウント数を登録
    this.countingSemaphore[hKey] = (ushort)attackDict.Keys.Count;

    //攻撃開始
    int i = 0;
    // Each group produces one OnAttack call, and each of those later calls FinishAttackAction once
    // with the same hKey.
    foreach (int uid in attackDict.Keys) {
      List<UnitController> defenders = new List<UnitController>();
      UnitController attacker = null;
      GameUtility.MoveDir dir = GameUtility.MoveDir.None;
      var attackers = attackDict[uid];
      foreach (AttackUnit atkUnit in attackers) {
        // The first entry's direction is taken, and any later T, B, L or R entry replaces it. TL
        // followed by T gives T, T followed by L gives L, and TL followed by BR stays TL.
        if (dir == GameUtility.MoveDir.None || atkUnit.dir == GameUtility.MoveDir.T || 
          atkUnit.dir == GameUtility.MoveDir.B || atkUnit.dir == GameUtility.MoveDir.L || atkUnit.dir == GameUtility.MoveDir.R) {
          dir = atkUnit.dir;
        }
        // The defender is added once per entry, so an attacker grouped from two entries passes the
        // same defender twice.
        defenders.Add(attackAct.defender);
        if (attacker == null) {
          attacker = atkUnit.attacker;
        }
      }
      // Uses the first entry's UnitController; every entry in a group has the same Uid.
      attacker.OnAttack(defenders, dir, type, FinishAttackAction, hKey);
      ++i;
    }
  }

  /// <summary>
  /// アニメーション完了の通知を受け取る
  /// </summary>
  /// <param name="attacker">Attacker.</param>
  /// <param name="hKey">Hash key.</param>
  private void FinishAttackAction(UnitController attacker, ushort hKey) {
    //countingSemaphoreのハッシュキーを指定して、登録された数こ分のメソッドが来ているかどうかを判定する
    this.countingSemaphore[hKey] -= 1;
    // The counter is unsigned, so this is true only when it reaches exactly 0, that is, after the
    // last attacker of this key has finished.
    if (this.countingSemaphore[hKey] <= 0) {
      this.AttackFinished(hKey, true);
    }
  }

  /// <summary>
  /// Resets the defender's combo, calls the caller's handler, then removes the entry. The key's
  /// semaphore slot is left as it is and is overwritten when the key is used again.
  /// </summary>
  private void AttackFinished(ushort hKey, bool isAttackPlay) {
    var attackAct = (StAttackAction)this.attackActionTable[hKey];
    attackAct.defender.ResetCombo();

    if (attackAct.m != null) {
      // Only FinishAttackAction calls this method, and it passes true: the attack played.
      attackAct.m(isAttackPlay);
    }
    this.attackActionTable.Remove(hKey);
  }

  /// <summary>
  /// 攻撃アクションのコール
  /// </summary>
  private void FinishKnockBack(ushort key) {
    // Whether or not a handler was found, the entry is removed, so a second call with the same key
    // does nothing.
    if (this.attackKnockBackCallBack.ContainsKey(key)) {
      UnitRootHandler m = (UnitRootHandler)this.attackKnockBackCallBack[key];
      if (m != null) {
        m();
      }
    }
    this.attackKnockBackCallBack.Remove(key);
  }

  /// <summary>
  /// Applies a hit to the unit with uid and then knocks it back along dir if it can move. m is
  /// always called exactly once, either at once or after the move animation.
  /// </summary>
  public void AttackKnockBackAction(int uid, GameUtility.MoveDir dir, GameUtility.KnockBackType kType, 
    int dmg, GameUtility.DamageType dmgType, int atkCnt, int comboMax, GameUtility.Attr attr, 
    GameUtility.Attr sub1Attr, int sub1AttrLv, GameUtility.Attr sub2Attr, int sub2AttrLv, GameUtility.AttackType atkType, 
    bool isCritical, float criticalRate, int index, UnitRootHandler m) {
    // The handler is stored before any early exit, so every return path below can finish through
    // FinishKnockBack.
    var key = this.UniqueKey;
    this.attackKnockBackCallBack[key] = m;

    // A missing or dead target receives no damage; the handler is still called.
    GameObject unitObject = this.GetUnit(uid);
    if (unitObject == null) {
      FinishKnockBack(key);
      return;
    }

    UnitController control = unitObject.GetComponent<UnitController>();
    if (control.Dead) {
      FinishKnockBack(key);
      return;
    }

    // Damage is applied before any movement check, so Large units and hits with no direction still
    // take it.
    control.ReceiveAttack(dmg, dmgType, atkCnt, comboMax, attr, sub1Attr, sub1AttrLv, 
      sub2Attr, sub2AttrLv, atkType, dir, isCritical, criticalRate, index);

    // Large units and hits with MoveDir.None are never displaced.
    if (control.Size == GameUtility.Size.Large || dir == GameUtility.MoveDir.None) {
      FinishKnockBack(key);
      return;
    }

    // Scans from the unit's cell along dir, stepping over occupied cells; movableIndex is the
    // farthest empty cell reached before the board edge or a blocking field object. For example,
    // from (0,2) with the step +1 col, if (1,2) is occupied and (2,2) and (3,2) are empty, the
    // unit lands on (3,2); a Once hit checks only (1,2) and stays.
    GameUtility.Number2 currentIndex = this.GetIndexFromUid(uid);
    GameUtility.Number2 movableIndex = new GameUtility.Number2(currentIndex.col, currentIndex.row);
    GameUtility.Number2 searchIndex = new GameUtility.Number2(currentIndex.col, currentIndex.row);
    int cnt = 0;
    while (true) {
      // A Once knock-back looks one cell only; any other kType keeps going until the board edge
      // or a field object that blocks it.
      if (kType == GameUtility.KnockBackType.Once && cnt > 0) {
        break;
      }
      // Moves one cell by the offset GetNextIndex gives for dir.
      var n = this.GetNextIndex(searchIndex.col, searchIndex.row, dir);
      if (n.col < 0 || n.row < 0 || n.col >= GameUtility.FIELD_COL || n.row >= GameUtility.FIELD_ROW) {
        break;
      }
      // A field object that cannot be moved blocks the scan unless the unit has the Flying
      // ability. Cells without a field object never block.
      var f = this.gameMain.FieldRoot.GetField(n.col, n.row);
      if (f != null) {
        FieldController fc = f.GetComponent<FieldController>();
        if (fc.FieldObj != null) {
          if (!fc.FieldObj.CanMove && (control.Ability & GameUtility.Ability.Flying) == 0) {
            break;
          }
        }
      }
      searchIndex = n;
      // An occupied cell does not stop the scan; it just cannot be the landing cell.
      if (this.GetUnit(searchIndex.col, searchIndex.row) == null) {
        movableIndex = new GameUtility.Number2(searchIndex.col, searchIndex.row);
      }
      cnt++;
    }

    //ユニットを移動する
    if (movableIndex.col != currentIndex.col || movableIndex.row != currentIndex.row) {
      // The grid is updated only after the 0.2 s delay in StartKnockBackUnit, so until then the
      // unit still occupies its old cell.
      control.ReadyMoveTo = true;
      this.StartCoroutine(this.StartKnockBackUnit(control, currentIndex.col, currentIndex.row, 
        movableIndex.col, movableIndex.row, key, 0.2f));
    }
    else {
      FinishKnockBack(key);
    }
  }

  /// <summary>
  /// The start cell is cleared and the destination becomes an anchor cell right after MoveTo is
  /// started, not when the move finishes.
  /// </summary>
  private IEnumerator StartKnockBackUnit(UnitController unit, int fCol, int fRow, int tCol, int tRow, ushort key, float delayTime) {
    yield return new WaitForSeconds(delayTime);

    Vector2 toPos = this.FiledDefaultPos[tCol, tRow];
    Vector3 pos = new Vector3(toPos.x, toPos.y, 0);

    // MoveTo calls UnitMoveCallBack with the same key when it finishes, and that callback
    // completes the knock-back.
    unit.MoveTo(pos, UnitMoveCallBack, key);
    this.unitObjects[fCol, fRow] = UnitContainer.Empty;
    this.unitObjects[tCol, tRow] = new UnitContainer(unit.gameObject, 0);
  }

  /// <summary>
  /// Returns the neighbour of (col, row) in direction dir.
  /// </summary>
  private GameUtility.Number2 GetNextIndex(int col, int row, GameUtility.MoveDir dir) {

    // The eight neighbour offsets (col, row) with (0,0) left out; the integer value of dir selects
    // the entry. AttackKnockBackAction returns before reaching here when dir is MoveDir.None.
    int[,] indexList =  new int[,] {{-1, -1}, {-1, 0}, {-1, 1}, {0, -1}, {0, 1}, {1, -1}, {1, 0}, {1, 1}};

    GameUtility.Number2 num = new GameUtility.Number2(col + indexList[(int)dir, 0], row + indexList[(int)dir, 1]);
    return num;
  }

  /// <summary>
  /// Completes the knock-back handler once the move animation has finished.
  /// </summary>
  private void UnitMoveCallBack(UnitController unit, ushort key) {
    this.FinishKnockBack(key);
  }

  /// <summary>
  /// True while any unit placed by the last SetAreaUnit is still playing; dead units in the list
  /// are checked as well.
  /// </summary>
  public bool UnitPlaying {
    get {
      foreach (var u in areaUnitList) {
        if (u.Playing) return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Holds the handler of the pending buff sequence; a second StartTurnBuffAction call replaces it.
  /// </summary>
  private UnitRootHandler finishBuffAction;
  /// <summary>
  /// Two passes on one side: leader-skill RegeneA and RegeneB first, then the regular RegeneA,
  /// RegeneB, Poison and Paralysis actions. m is called after the second pass ends.
  /// </summary>
  public void StartTurnBuffAction(GameUtility.UnitStand stand, UnitRootHandler m) {
    this.finishBuffAction = m;
    StartCoroutine(this.DoLeaderBuffAction(stand));
  }

  private IEnumerator DoLeaderBuffAction(GameUtility.UnitStand stand) {
    //リーダースキル付与のみバフアクションを先にしなければならない
    BuffType[] buffTypes = new BuffType[] {
      BuffType.RegeneA, BuffType.RegeneB,
    };

    // Waits 1 s after a buff type only if at least one unit started an action for it, so types
    // with no effect take no time.
    foreach (var buff in buffTypes) {
      bool isYield = this.BuffAction(buff, stand, true);

      if (isYield) {
        yield return new WaitForSeconds(1.0f);
      }
    }

    // The regular pass begins only once every leader-skill type has been handled.
    StartCoroutine(this.DoBuffAction(stand));
  }

  private IEnumerator DoBuffAction(GameUtility.UnitStand stand) {

    BuffType[] buffTypes = new BuffType[] {
      BuffType.RegeneA, BuffType.RegeneB,
      BuffType.Poison, BuffType.Paralysis,
    };

    foreach (var buff in buffTypes) {
      bool isYield = this.BuffAction(buff, stand, false);

      if (isYield) {
        yield return new WaitForSeconds(1.0f);
      }
    }
    // Called only when the coroutine reaches its end, after the last buff type and any wait that
    // followed it.
    this.finishBuffAction();
  }

  /// <summary>
  /// Returns true if any living anchor unit of the given side started an action of this type; units
  /// of the other side are skipped.
  /// </summary>
  private bool BuffAction(BuffType type, GameUtility.UnitStand stand, bool isLeaderSkill) {
    bool yield = false;
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      GameObject unitObject = this.GetUnit(col, row);
      if (unitObject == null) continue;
      // The index check means a Large unit is asked only once, from its anchor cell.
      int index = this.GetUnitIndex(col, row);
      if (index != 0) continue;
      UnitController unit = unitObject.GetComponent<UnitController>();
      if (unit.Dead) continue;
      if (stand != unit.Stand) continue;

      if (isLeaderSkill) {
        if (unit.StartLeaderBuffTurnAction(type)) {
          yield = true;
        }
      }
      else {
        if (unit.StartBuffTurnAction(type)) {
          yield = true;
        }
      }
    }

    return yield;
  }

  /// <summary>
  /// 開始ディレイアクションの呼び出し
  /// </summary>
  /// <returns><c>true</c>, if turn was started, <c>false</c> otherwise.</returns>
  /// <param name="stand">Stand.</param>
  public bool StartTurn(GameUtility.UnitStand stand) {
    // Returns true if any living anchor unit's own StartTurn returned true; every unit is asked,
    // even after one has returned true.
    bool yield = false;
    //全ユニットを走査して待機しているユニットを停止状態にする。
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      GameObject unitObject = this.GetUnit(col, row);
      if (unitObject == null) continue;
      int index = this.GetUnitIndex(col, row);
      if (index != 0) continue;
      UnitController unit = unitObject.GetComponent<UnitController>();
      if (unit.Dead) continue;
      //StartTurn内で該当ユニットが待機状態か判定する
      if (unit.StartTurn(stand)) {
        yield = true;
      }
    }

    return yield;
  }

  /// <summary>エンド終了</summary>
  public void EndTurn(GameUtility.UnitStand stand) {
    // Calls EndTurn with the side on every living anchor unit, whichever side the unit is on.
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      GameObject unitObject = this.GetUnit(col, row);
      if (unitObject == null) continue;
      int index = this.GetUnitIndex(col, row);
      if (index != 0) continue;
      UnitController unit = unitObject.GetComponent<UnitController>();
      if (unit.Dead) continue;
      unit.EndTurn(stand);
    }
  }

  /// <summary>
  /// Notifies every living anchor unit that the next area is starting.
  /// </summary>
  public void StartNextArea() {
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
      for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
        GameObject unitObject = this.GetUnit(col, row);
        if (unitObject == null) continue;
        int index = this.GetUnitIndex(col, row);
        if (index != 0) continue;
        UnitController unit = unitObject.GetComponent<UnitController>();
        if (unit.Dead) continue;
        unit.StartNextArea();
      }
  }

  /// <summary>
  /// Checks every occupied cell, not only anchors, so all cells of a dead Large unit are cleared
  /// and Remove is reached once per cell it covers.
  /// </summary>
  public void RemoveDeadUnits() {
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
      for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
        GameObject unitObject = this.GetUnit(col, row);
        if (unitObject == null) continue;
        UnitController unit = unitObject.GetComponent<UnitController>();
        if (unit.Dead) {
          unit.Remove();
          this.unitObjects[col, row] = UnitContainer.Empty;
        }
      }
  }

  /// <summary>
  /// Passes the drop straight to the game's drop-item root.
  /// </summary>
  public void AddDropItem(GameUtility.DropItem itemId, Vector2 pos, int val) {
    this.gameMain.DropItemRoot.AddDropItem(itemId, pos, val);
  }

  #region GetAttackUnitList

  /// <summary>
  /// Returns the anchor cell of the unit with the given uid, or Number2.Empty when no anchor
  /// matches.
  /// </summary>
  public GameUtility.Number2 GetIndexFromUid(int uid) {
    for (int col = 0; col < GameUtility.FIELD_COL; ++col)
    for (int row = 0; row < GameUtility.FIELD_ROW; ++row) {
      UnitContainer container = this.GetContainer(col, row);
      if (container.IsEmpty) continue;
      if (container.index != 0) continue;
      if (uid == container.unit.Uid) {
        return new GameUtility.Number2(col, row);
      }
    }

    return GameUtility.Number2.Empty;
  }

  /// <summary>
  /// Lists the units on side stand that can hit defUnit. For each cell of the defender's footprint,
  /// the eight neighbouring cells are checked, and a neighbour qualifies if its range reaches that
  /// defender cell.
  /// </summary>
  public List<AttackUnit> GetAttackUnits(UnitController defUnit, GameUtility.UnitStand stand) {

    List<AttackUnit> attackableList = new List<AttackUnit>();

    // A defender on the attacking side or already dead gets an empty list.
    if (defUnit.Stand == stand) return attackableList;
    if (defUnit.Dead) return attackableList;
    //被攻撃ユニットのインデックスリストを取得する

    GameUtility.Number2 n = this.GetIndexFromUid(defUnit.Uid);
    GameUtility.Number2[] indexList;
    // A Normal defender is checked from its anchor cell only; a Large one from all four cells of
    // its block.
    if (defUnit.Size == GameUtility.Size.Normal) {
      indexList = new GameUtility.Number2[] {
        new GameUtility.Number2(n.col, n.row)
      };
    }
    else {
      indexList = new GameUtility.Number2[] {
        new GameUtility.Number2(n.col, n.row),
        new GameUtility.Number2(n.col, n.row + 1),
        new GameUtility.Number2(n.col + 1, n.row),
        new GameUtility.Number2(n.col + 1, n.row + 1)
      };
    }

    // An attacker that borders two cells of a Large defender can be added twice with different
    // directions; AttackExec later groups such entries by Uid.
    for (int i = 0; i < indexList.Length; ++i)
    for (int offsetCol = 0; offsetCol < 3; ++offsetCol)
    for (int offsetRow = 0; offsetRow < 3; ++offsetRow) {
      if (offsetCol == 1 && offsetRow == 1) continue;
      GameUtility.Number2 num = indexList[i];
      int col = num.col + (offsetCol - 1);
      int row = num.row + (offsetRow - 1);
      if (col >= 0 && col < GameUtility.FIELD_COL && row >= 0 && row < GameUtility.FIELD_ROW) {
        UnitContainer container = this.GetContainer(col, row);
        if (container.IsEmpty) continue; 
        UnitController uc = container.unit;
        if (uc.Stand != stand) continue;
        if (uc.Uid == defUnit.Uid) continue;
        if (uc.Dead) continue;
        // Large units and units with status bit 512 never take part as attackers here.
        if (uc.Size == GameUtility.Size.Large) continue;
        if ((uc.Status & 512) > 0) continue;
        GameUtility.MoveDir dir = AttackRangeJudge(uc, col, row, num.col, num.row, container.index);

        if (dir != GameUtility.MoveDir.None) {
          attackableList.Add(new AttackUnit(uc, dir));
        }
      }
    }
    return attackableList;
  }

  /// <summary>
  /// Returns the direction from the attacker's cell (col, row) that reaches the target cell (tCol,
  /// tRow), or None if its range does not reach it.
  /// </summary>
  private GameUtility.MoveDir AttackRangeJudge(UnitController attacker, int col, int row, int tCol, int tRow, int idx) {
    int[,] range = attacker.GetAtkRange(idx);
    for (int offsetCol = 0; offsetCol < 3; ++offsetCol)
    for (int offsetRow = 0; offsetRow < 3; ++offsetRow) {
      // range[offsetCol, offsetRow] is the reach in that direction; a negative value disables the
      // direction.
      int leng = range[offsetCol, offsetRow];
      if (leng < 0) continue;
      // The probed cell is the attacker's cell plus (offset - 1) * leng. For an attacker at (2,1)
      // with range[0,1] = 1, this gives (1,1), which matches a target at (1,1) and yields T.
      int cCol = col + ((offsetCol - 1) * leng);
      int cRow = row + ((offsetRow - 1) * leng);
      if (cCol >= 0 && cCol < GameUtility.FIELD_COL && cRow >= 0 && cRow < GameUtility.FIELD_ROW) {
        if (cCol == tCol && cRow == tRow) {
          return this.GetAttackDir(offsetCol, offsetRow);
        }
      }
    }
    return GameUtility.MoveDir.None;
  }

  /// <summary>
  /// The grid is [colOffset, rowOffset]: a column offset of -1 is the top row of directions (TL, T,
  /// TR), and a row offset of -1 is the left column (TL, L, BL).
  /// </summary>
  private GameUtility.MoveDir GetAttackDir(int col, int row) {
    GameUtility.MoveDir[,] dir = new GameUtility.MoveDir[,] {
      {GameUtility.MoveDir.TL, GameUtility.MoveDir.T, GameUtility.MoveDir.TR}, 
      {GameUtility.MoveDir.L, GameUtility.MoveDir.None, GameUtility.MoveDir.R},
      {GameUtility.MoveDir.BL, GameUtility.MoveDir.B, GameUtility.MoveDir.BR},
    };
    return dir[col, row];
  }
  #endregion

  public void ShowSkillRange(int uid) {
    this.gameMain.ShowSkillRange(uid);
  }

  public void HideSkillRange() {
    this.gameMain.HideSkillRange();
  }

  #region Entering & Exiting
  public void StartArea() {
  }

  /// <summary>
  /// Tells each player anchor unit, dead or alive, to start its area-move animation.
  /// </summary>
  public void StartAreaMove() {
    List<UnitController> players = GetPlayerUnits();
    foreach (var p in players) {
      p.StartAreaMove();
    }
  }

  /// <summary>
  /// Each player fades out over 10.0 s with its own fresh key, and LastAreaMoveCallBack then resets
  /// it to its home cell.
  /// </summary>
  public void StartLastAreaMove() {
    List<UnitController> players = GetPlayerUnits();
    foreach (var p in players) {
      p.MoveFadeOut(10.0f, LastAreaMoveCallBack, this.UniqueKey);
    }
  }

  /// <summary>
  /// Resets the unit's position at its home cell through Initialize; the grid itself is not changed
  /// here.
  /// </summary>
  private void LastAreaMoveCallBack(UnitController unit, ushort key) {
    GameUtility.Number2 n = this.GetIndexsFromUnitIndex(unit.Index);
    Vector3 defPos = this.FiledDefaultPos[n.col, n.row];
    unit.Initialize(new Vector3(defPos.x, defPos.y, 0f));
  }

  /// <summary>
  /// Starts the appear animation on every player anchor unit, including dead ones.
  /// </summary>
  public void AppearArea4Players() {
    List<UnitController> players = GetPlayerUnits();
    foreach (var p in players) {
      p.AppearArea();
    }
  }

  public void AppearArea4Enemys() {
    List<UnitController> enemys = GetEnemyUnits();
    foreach (var p in enemys) {
      p.AppearArea();
    }
  }

  /// <summary>
  /// Dead enemies are skipped here, but HideStrongIcon below calls every enemy regardless.
  /// </summary>
  public void ShowStrongIcon() {
    List<UnitController> enemys = GetEnemyUnits();
    foreach (var p in enemys) {
      if (p.Dead) continue;
      p.ShowStrongIcon();
    }
  }

  public void HideStrongIcon() {
    List<UnitController> enemys = GetEnemyUnits();
    foreach (var p in enemys) {
      p.HideStrongIcon();
    }
  }

  #endregion

  /// <summary>
  /// ゲームコンティニュー 
  /// </summary>
  public void Continue() {
    // Every unit object is destroyed and the grid is emptied first, so the layout rebuilt below
    // starts from an empty board.
    this.RemoveALLUnit();

    GamePlayManager.Instance.Continue();

    // With isContinue true, players are placed at their home cells again in the first, last and
    // middle area layouts.
    SetAreaUnit(true);
  }

  /// <summary>
  /// Marks every anchor unit of the given side as dead; the units stay on the grid until
  /// RemoveDeadUnits runs.
  /// </summary>
  public void DeadALLUnit(GameUtility.UnitStand stand) {
    List<UnitController> units = stand == GameUtility.UnitStand.Player ? GetPlayerUnits() : GetEnemyUnits();
    foreach (var u in units) {
      u.Dead = true;
    }
  }

  /// <summary>
  /// Flashes red for the player side and white for the enemy side.
  /// </summary>
  public void DoFlash(GameUtility.UnitStand stand) {
    this.gameMain.DoFlash(stand == GameUtility.UnitStand.Player ? Color.red : Color.white);
  }

  #endregion

}
