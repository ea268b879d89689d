/*
 * Runs one play session of a grid-based turn battle as a Unity component. On start it builds the
 * stage, field and units and shows them on staggered timers. It then loops through turns: a
 * touch-driven move for the player or an AI move for the enemy, followed by readied skills, attack
 * judging, reflected attacks and drop items, until the area changes, the game is cleared or it is
 * lost. Most steps are chained through Invoke by method name, coroutines, or callbacks from the
 * unit, field and AI controllers. Update hands pending work on through the single
 * UnitWaitPlayAction slot, and only once no unit animation is playing and play is not stopped.
 * Turn, tutorial and resume state live in the GamePlayManager singleton, and the end-of-game
 * server requests report back through Complete, which dispatches on the type of the last request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SkillType = Skill.SkillType;

/// <summary>
/// Implements WWWManagerDelegate so that the clear, quit, battle-failed and continue requests all
/// return through Complete; the tutorial and main interfaces expose the public methods further down
/// to other components.
/// </summary>
public class GameMainController : MonoBehaviour, IGameTutorial, IGameMain, WWWManagerDelegate {
    private static readonly string TAG = "GameMainController";

    /// <summary>
    /// Converts touch screen positions into world points; every touch handler depends on it being
    /// assigned in the inspector.
    /// </summary>
    public Camera mainCameraObject;
    /// <summary>
    /// Its local position is subtracted from each converted touch point, so hit tests are measured
    /// relative to this panel rather than to the world origin.
    /// </summary>
    public GameObject gameView;
    /// <summary>
    /// Parent for the stage object created in Start; the stage also takes this object's layer, so
    /// it renders with the background camera setup.
    /// </summary>
    public GameObject backgroundView;

    /// <summary>
    /// Input gate for the whole screen: OnLock and OffLock on it bracket animations, dialogs and
    /// server requests, and the GUI-only lock is used while a unit is dragged.
    /// </summary>
    private GameInputController input;
    /// <summary>
    /// Stays Init until ShowUnitView builds the unit views; OffLock replays a touch stacked during
    /// a lock only once this is Playing.
    /// </summary>
    private GameScene scene = GameScene.Init;
    /// <summary>
    /// Set just before each first-time server request and read in Complete to index the callback
    /// array, so a retry reuses the type recorded by the original request.
    /// </summary>
    private WWWType wwwType;

    private enum GameScene {
        Init = 0,
        Playing = 1
    }

    /// <summary>
    /// The numeric values 0 to 3 index the actions array in Complete (Continue, Clear, Failed,
    /// BattleFailed); changing the order here or there sends results to the wrong handler.
    /// </summary>
    private enum WWWType {
        Continue = 0,
        Clear = 1,
        Failed = 2,
        BattleFailed = 3
    }

    /// <summary>
    /// Centre point of each cell, indexed [col, row], where col runs along y and row along x;
    /// filled once in Awake and used by CancelMove to put a unit back on its cell.
    /// </summary>
    private Vector2[,] fieldDefaultPos = new Vector2[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
    public Vector2[,] FieldDefaultPos {
        get { return fieldDefaultPos; }
    }

    private FieldRootController fieldRoot = null;
    public FieldRootController FieldRoot {
        get { return fieldRoot; }
    }

    private UnitRootController unitRoot = null;
    public UnitRootController UnitRoot {
        get { return unitRoot; }
    }

    private GameAIController aiController = null;
    private DropItemRootController dropItemRoot = null;
    public DropItemRootController DropItemRoot {
        get { return dropItemRoot; }
    }

    /// <summary>
    /// Built on first access; ResetLeaderSkill drops it so that the next access builds a fresh
    /// helper, which DidContinue relies on before calling DoSetPlayer again.
    /// </summary>
    private LeaderSkillHelper leaderSkill = null;
    public LeaderSkillHelper LeaderSkill {
        get {
            if (leaderSkill == null) {
                leaderSkill = LeaderSkillHelper.Build();
            }
            return leaderSkill;
        }
    }

    private void ResetLeaderSkill() {
        leaderSkill = null;
    }

    /// <summary>
    /// Built lazily from unitRoot and fieldRoot, so it must not be read before Awake has found
    /// both; Start is its first user.
    /// </summary>
    private MoveRangeHelper moveRange = null;
    public MoveRangeHelper MoveRange {
        get {
            if (moveRange == null) {
                moveRange = MoveRangeHelper.Build(unitRoot, fieldRoot);
            }
            return moveRange;
        }
    }

    /// <summary>
    /// Cells marked reachable by the most recent SetMoveRange call, indexed [col, row]; touch move
    /// and touch end read it to accept or reject the cell under the finger, and each enemy seed is
    /// built from it.
    /// </summary>
    private bool[,] CurrentMoveRange {
        get { return MoveRange.CurrentMoveRange; }
    }

    private SkillRangeHelper skillRange = null;
    public SkillRangeHelper SkillRange {
        get {
            if (skillRange == null) {
                skillRange = SkillRangeHelper.Build(unitRoot, fieldRoot);
            }
            return skillRange;
        }
    }

    public void ShowTargetSkillRange(int uid) {
        SkillRange.ShowTargetSkillRange(uid);
    }

    public void HideTargetSkillRange(int uid) {
        SkillRange.HideTargetSkillRange(uid);
    }

    /// <summary>
    /// Drives the ratio passed to every registered attack arrow; PlayTargetMoveIcon starts it and
    /// TargetMoveIconAnimation stops it after targetMoveIconAnimationTime seconds.
    /// </summary>
    private bool isTargetMoveIconAnimation = false;

    private float targetMoveIconAnimationTimer = 0f;
    private float targetMoveIconAnimationTime = 0.3f;

    private GameGuiController guiController = null;
    private GameOverlayViewController overlayController = null;
    private GameCutInController cutIn = null;
    public GameObject fadeObject;
    private FadeMaskController fadeMask = null;

    /// <summary>
    /// Added to the screen y of every touch before conversion, so the sampled point is shifted by
    /// this many screen units from where the finger actually touches.
    /// </summary>
    public float touchOffset = 0f;

    /// <summary>
    /// Armed by the first release on a unit's own start cell; a second release there before
    /// singleTapEvent clears it, singleTapTime seconds later, is treated as a double tap.
    /// </summary>
    private bool isSingleTapReady = false;
    private Vector2 tapPos;

    public float shortLockTime = 0.2f;
    private float singleTapTime = 0.3f;

    private Vector2 touchDownScreenPosition;
    private Vector3 touchDownWorldosition;

    private int playerTurnCount = 0;
    public int PlayerTurnCount { get { return playerTurnCount; } set { playerTurnCount = value; } }

    /// <summary>
    /// Units whose readied skills fire this turn; StartSkillAction fills it and SkillAction pops
    /// one per skill, each skill's completion pulling the next.
    /// </summary>
    private Stack skillUnitStack = new Stack();

    /// <summary>
    /// Running number of readied chain skills, kept in GamePlayManager so it survives a resume;
    /// ReadyUnitSkill hands out the next number, CancelSkill renumbers, StartAttack resets it to
    /// zero.
    /// </summary>
    private int ChainSkillStackCount {
        get { return GamePlayManager.Instance.ChainSkillStackCount; }
        set { GamePlayManager.Instance.ChainSkillStackCount = value; }
    }

    private GameUtility.UnitStand CurrentTurn {
        get { return GamePlayManager.Instance.CurrentTurn; }
        set { GamePlayManager.Instance.CurrentTurn = value; }
    }

    public bool IsEnemyFirstTurn {
        get { return GamePlayManager.Instance.IsEnemyFirstTurn; }
        set { GamePlayManager.Instance.IsEnemyFirstTurn = value; }
    }

    public bool IsFirstTurn {
        get { return GamePlayManager.Instance.IsFirstTurn; }
        set { GamePlayManager.Instance.IsFirstTurn = value; }
    }

    public bool IsSkipTurn {
        get { return GamePlayManager.Instance.IsSkipTurn; }
    }

    public bool IsResume {
        get { return GamePlayManager.Instance.IsResume; }
    }

    public bool IsBattle {
        get { return GamePlayManager.Instance.IsBattle; }
    }

    private bool IsFirstArea {
        get { return GamePlayManager.Instance.IsFirstArea; }
    }

    private bool IsLastArea {
        get { return GamePlayManager.Instance.IsLastArea; }
    }

    /// <summary>
    /// Cell where the moved unit ended its move; AttackJudge starts there and works outward, so
    /// attacks around the moved unit are queued first. Reset to (0, 0) on every touch down.
    /// </summary>
    private GameUtility.Number2 lastSelectedIndex = GameUtility.Number2.zero;

    /// <summary>
    /// Pending normal attacks, one JudgeInfo per defender, drained by AttackAttacker; cleared at
    /// the start of each AttackJudge and on continue.
    /// </summary>
    private Queue judgeQue = new Queue();
    /// <summary>
    /// Pending counterattacks found by ReflectRangeJudge; AttackReflector plays them only after
    /// every normal attack has finished.
    /// </summary>
    private Queue reflectQue = new Queue();
    /// <summary>
    /// Tutorial units that were revived instead of dying; their recovery animation is held until
    /// the recovery dialog is closed.
    /// </summary>
    private Queue<UnitController> tutorialPlayerUnits = new Queue<UnitController>();

    /// <summary>
    /// Uids already examined during the current AttackJudge; a large unit covers several cells, and
    /// this table stops it from being queued as a defender once per cell.
    /// </summary>
    private Hashtable checkAttackJudgeTable = new Hashtable();

    /// <summary>
    /// Caches sibling and child controllers; Unity runs this before Start, so the lazy helpers used
    /// in Start find unitRoot and fieldRoot already set.
    /// </summary>
    void Awake() {
        CreateFiledDefaultPos();
        input = this.gameObject.GetComponent<GameInputController>();
        fieldRoot = this.gameObject.GetComponentInChildren<FieldRootController>();
        unitRoot = this.gameObject.GetComponentInChildren<UnitRootController>();
        aiController = this.gameObject.GetComponent<GameAIController>();
        guiController = this.gameObject.GetComponentInChildren<GameGuiController>();
        overlayController = this.gameObject.GetComponentInChildren<GameOverlayViewController>();
        cutIn = this.gameObject.GetComponentInChildren<GameCutInController>();
        dropItemRoot = this.gameObject.GetComponentInChildren<DropItemRootController>();
        // fadeObject comes from the inspector; its fade mask provides the fade-in at the end of
        // Start and the fade-out in GoToMenu.
        fadeMask = fadeObject.GetComponent<FadeMaskController>();
        tutorialHelper = GameTutorialHelper.Build(this, this.gameObject);
    }

    /// <summary>
    /// Centres the grid on the origin with a pitch p = FIELD_SIZE + FIELD_OFFSET: for an odd count
    /// the middle cell sits at zero, for an even count the cells straddle zero by half a pitch.
    /// With 5 rows, x = -2p + j*p gives -2p to 2p.
    /// </summary>
    private void CreateFiledDefaultPos() {
        for (int i = 0; i < GameUtility.FIELD_COL; i++) {
            for (int j = 0; j < GameUtility.FIELD_ROW; j++) {
                // Even example: with 4 rows, x = -2p + p/2 + j*p gives -1.5p, -0.5p, 0.5p and
                // 1.5p.
                float x = GameUtility.FIELD_ROW % 2 > 0 ? -(GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_ROW / 2) + (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * j
                                                        : -(GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_ROW / 2) + (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) / 2 + (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * j;
                // y applies the same rule to the columns but decreases as i grows, so column 0 is
                // the top line and the last column the bottom.
                float y = GameUtility.FIELD_COL % 2 > 0 ? (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_COL / 2) - (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * i
                                                        : (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_COL / 2) - (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) / 2 - (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * i;
                fieldDefaultPos[i, j] = new Vector2(x, y);
            }
        }
    }

    /// <summary>
    /// Sets up the stage and units with input locked, then branches. A resumed game restores the
    /// saved field state and skips the intro; otherwise new items and slates are placed, plus field
    /// objects when no large enemy is defined for the area, and ShowArea starts the staggered
    /// intro.
    /// </summary>
    void Start() {
        // Input stays locked through the whole intro and turn start; DoStartTurnAfterDelay unlocks
        // it on the player's turn.
        this.input.OnLock();
        judgeQue.Clear();
        reflectQue.Clear();
        fieldRoot.OffCurrent();
        MoveRange.HideMoveRange(false);
        GameObject stage = GameFactory.Instance.CreateStage();
        stage.transform.parent = this.backgroundView.transform;
        stage.transform.localPosition = Vector3.zero;
        stage.layer = this.backgroundView.layer;
        unitRoot.SetAreaUnit(false);
        fieldRoot.BuildFields();
        // In the tutorial each player unit gets a StopDead callback: the unit is revived, queued
        // and a dialog shown, and closing the dialog plays the recovery for every unit queued by
        // then.
        if (GameManager.Instance.IsPlayTutorial) {
            tutorialPlayerUnits.Clear();
            List<UnitController> units = unitRoot.GetPlayerUnits();
            foreach (UnitController unit in units) {
                unit.StopDead(
                    delegate(UnitController unit1) {
                        unit1.TutorialRecoveryDead();
                        tutorialPlayerUnits.Enqueue(unit1);
                        DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_RECOVERY_DEAD, GameUtility.TutorialPosition.Middle, delegate() {
                            // Draining the queue in the dialog's close callback means units that
                            // fell in the same exchange recover together after a single dialog.
                            while (tutorialPlayerUnits.Count > 0) {
                                UnitController unit2 = tutorialPlayerUnits.Dequeue();
                                unit2.TutorialDeadToRecovery();
                            }
                        }, false);
                    }
                );
            }
        }
        // The player's leader skill is applied in every mode; the enemy's leader skill only in
        // battle mode.
        LeaderSkill.DoSetPlayer();
        if (IsBattle) {
            LeaderSkill.DoSetEnemy();
        }
        fadeMask.FadeIn(null);
        if (IsResume) {
            ShowResumeArea();
        } else {
            fieldRoot.SetFieldItem(IsFirstTurn, IsLastArea);
            fieldRoot.SetSlate();
            if (CanFieldObject()) {
                fieldRoot.SetFieldObj();
            }
            ShowArea();
        }
    }

    /// <summary>
    /// Starts an area's intro; it is reached from Start, after an area change and after a continue.
    /// After a continue the players are shown at once. Otherwise any slates appear first; the first
    /// and last areas then show players before enemies, while other areas go straight to
    /// ShowEnemys. The remaining-turn counter is reset or set only outside battle mode.
    /// </summary>
    private void ShowArea() {
        PlayMusic();
        if (GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.EnemyTurn2) {
            GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.AreaBoss1;
        }
        if (isContinue) {
            if (!IsBattle) {
                GamePlayManager.Instance.ResetZanTurn();
            }
            ShowPlayers();
        } else {
            // Delay example: with a slate present the slate is shown at 0.6 s and the next step
            // waits 1.2 s; without one the next step waits 0.3 s.
            float delayTime = 0.3f;
            if (fieldRoot.ExistSlate()) {
                delayTime = 0.6f;
                fieldRoot.ShowSlate(delayTime);
                delayTime += 0.6f;
            }
            if (IsFirstArea || IsLastArea) {
                if (!IsBattle) {
                    GamePlayManager.Instance.SetZanTurn();
                }
                Invoke("ShowPlayers", delayTime);
            } else {
                if (!IsBattle) {
                    GamePlayManager.Instance.SetZanTurn();
                }
                Invoke("ShowEnemys", delayTime);
            }
        }
        // Resume data is saved right away with the flag false, while the intro steps above are
        // still only scheduled.
        GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, false);
    }

    /// <summary>
    /// Clears any touch stacked while the menu was open before unlocking, so that touch is not
    /// replayed as a touch down afterwards.
    /// </summary>
    public void CloseMenu() {
        overlayController.Hide(delegate() {
            stackPos = Vector2_.Empty;
            input.OffLock();
        });
    }

    /// <summary>
    /// Refused while this controller or the GUI is locked, a dialog is open or the tutorial is
    /// running. Only index 0 passes true as the last Show argument; battle mode opens the battle
    /// menu instead of the normal one.
    /// </summary>
    private void ShowMenu(int index = 0) {
        if (isLock || guiController.IsLocked || DialogManager.Instance.IsShowDialog || GameManager.Instance.IsPlayTutorial) {
            return;
        }
        input.OnLock();
        if (IsBattle) {
            overlayController.Show(GameOverlayViewController.OverlayView.BattleMenu, this, null, index == 0);
        } else {
            overlayController.Show(GameOverlayViewController.OverlayView.Menu, this, null, index == 0);
        }
    }

    /// <summary>
    /// Returns at once if music is already playing, so a track that continues across areas is not
    /// restarted; battle mode plays music index 1, an area plays its own bgm.
    /// </summary>
    private void PlayMusic() {
        SoundManager sound = SoundManager.Instance;
        if (sound.isPlaying) {
            return;
        }
        if (IsBattle) {
            sound.PlayMusic(sound.GetMusicName(1));
        } else {
            AreaMasterModel area = GamePlayManager.Instance.Area;
            sound.PlayMusic(sound.GetMusicName(area.bgm));
        }
    }

    /// <summary>
    /// Fades the music out over 1.4 s only when a next area exists and its bgm differs, which lets
    /// the PlayMusic call after the area change start the new track.
    /// </summary>
    private void StopMusic() {
        AreaMasterModel next = GamePlayManager.Instance.NextArea;
        if (next == null) {
            return;
        }
        AreaMasterModel now = GamePlayManager.Instance.Area;
        if (now.bgm == next.bgm) {
            return;
        }
        SoundManager.Instance.StopMusic(1.4f);
    }

    /// <summary>
    /// Each player appears after a random 0.3, 0.35 or 0.4 s, a leader after 0.7 s; ShowEnemys
    /// follows 0.2 s after the latest of them, e.g. 0.9 s when a leader is present.
    /// </summary>
    private void ShowPlayers() {
        List<UnitController> players = unitRoot.GetPlayerUnits();
        float maxDelayTime = 0f;
        foreach (UnitController player in players) {
            float[] delays = new float[] { 0.1f, 0.15f, 0.2f };
            float delay = player.Leader ? 0.5f : delays[UnityEngine.Random.Range(0, delays.Length)];
            delay += 0.2f;
            maxDelayTime = Mathf.Max(maxDelayTime, delay);
            StartCoroutine(ShowPlayer(player, delay));
        }
        Invoke("ShowEnemys", maxDelayTime + 0.2f);
    }

    private IEnumerator ShowPlayer(UnitController player, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        player.Show(true);
    }

    /// <summary>
    /// Enemies appear one after another in descending Index order, each adding its own
    /// ShowDelayTime to the start of the next.
    /// </summary>
    private void ShowEnemys() {
        float delayTime = 0.2f;
        List<UnitController> enemys = unitRoot.GetEnemyUnits();
        enemys.Sort(
            delegate(UnitController m1, UnitController m2) {
                return m2.Index.CompareTo(m1.Index);
            }
        );
        foreach (UnitController enemy in enemys) {
            StartCoroutine(ShowEnemy(enemy, delayTime));
            delayTime += enemy.ShowDelayTime;
        }
        // Field objects are shown only in a fresh, non-battle, non-tutorial area without a large
        // enemy on the field, in line with the placement check in CanFieldObject.
        if (!IsBattle && !isContinue && !GameManager.Instance.IsPlayTutorial) {
            List<UnitController> units = unitRoot.GetEnemyUnits();
            bool flag = true;
            foreach (UnitController unit in units) {
                if (unit.Size == GameUtility.Size.Large) {
                    flag = false;
                }
            }
            if (flag) {
                StartCoroutine(ShowFieldObjects(delayTime));
                delayTime += 0.2f;
            }
        }
        // ShowUnitView starts 0.3 s after the last scheduled appearance, including the field
        // objects' extra 0.2 s when they were shown.
        Invoke("ShowUnitView", delayTime + 0.3f);
    }

    private IEnumerator ShowEnemy(UnitController enemy, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        enemy.Show(true);
    }

    private IEnumerator ShowFieldObjects(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        fieldRoot.ShowFieldObject(true);
    }

    /// <summary>
    /// Restores a saved game without the staggered intro: every unit appears at once and the saved
    /// items, objects and slates are restored before ShowUnitView.
    /// </summary>
    private void ShowResumeArea() {
        List<UnitController> players = unitRoot.GetPlayerUnits();
        foreach (UnitController player in players) {
            player.Show(false);
        }
        List<UnitController> enemys = unitRoot.GetEnemyUnits();
        foreach (UnitController enemy in enemys) {
            enemy.Show(false);
        }
        fieldRoot.ResumeFieldItem();
        fieldRoot.ResumeFieldObject();
        fieldRoot.ResumeSlate();
        ShowUnitView();
        // Skill ranges are drawn one fixed update later than the rest of the restore.
        StartCoroutine("ResumeShowLastUpdate");
    }

    private IEnumerator ResumeShowLastUpdate() {
        yield return new WaitForFixedUpdate();
        ShowSkillRange();
    }

    /// <summary>
    /// Unit views are created only in the first area or on resume, and not after a continue;
    /// isFirst is false on resume. The scene becomes Playing here, which enables the replay of
    /// stacked touches in OffLock.
    /// </summary>
    private void ShowUnitView() {
        if (IsFirstArea || IsResume) {
            if (!isContinue) {
                bool isFirst = !IsResume;
                guiController.CreateUnitView(isFirst);
                if (IsBattle) {
                    guiController.CreateEnemyUnitView(isFirst);
                }
                this.scene = GameScene.Playing;
            }
        }
        if (!IsBattle) {
            unitRoot.ShowStrongIcon();
        }
        bool isOnCutIn = StartArea();
        float delayTime = isOnCutIn ? 1.2f : 0.3f;
        // Passing false skips the resume save inside IsGameEnd. If the area already meets an end
        // condition, that handler runs instead of the first turn; otherwise the turn starts after
        // 1.2 s when the start cut-in is shown, or 0.3 s.
        GameMainHandler isGameEndHandler = IsGameEnd(false);
        if (isGameEndHandler == null) {
            PlayMusic();
            Invoke("StartTurn", delayTime);
        } else {
            GamePlayManager.Instance.CompliteResume();
            isGameEndHandler();
        }
    }

    /// <summary>
    /// Builds the AI for the mode or area, shows the start cut-in only on a fresh first area,
    /// places the units for the area, and returns whether the cut-in was shown.
    /// </summary>
    private bool StartArea() {
        bool flag = false;
        if (IsBattle) {
            aiController.Build(WaveManager.EnemyWaveDate.AI_TYPE.Combo);
        } else {
            aiController.Build(GamePlayManager.Instance.Area.ai);
        }
        if (IsFirstArea && !isContinue && !IsResume) {
            cutIn.Show(IsBattle ? GameCutInController.Type.BattleStart : GameCutInController.Type.GameStart, null);
            flag = true;
        }
        unitRoot.StartArea();
        if (isContinue || IsResume || IsFirstArea || IsLastArea) {
            unitRoot.AppearArea4Players();
        }
        unitRoot.AppearArea4Enemys();
        // Clearing isContinue here ends the continue-specific path, so later checks in the area
        // see a normal game.
        isContinue = false;
        return flag;
    }

    public void ShowSkillRange() {
        SkillRange.ShowSkillRange();
    }

    public void ShowSkillRange(int uid) {
        SkillRange.ShowUnitSkillRange(uid);
    }

    public void HideSkillRange() {
        SkillRange.HideSkillRange();
    }

    /// <summary>
    /// Holds off a second menu opening until UnLockAndroidReturnKey runs unlockTime seconds after
    /// the back key opened one.
    /// </summary>
    private bool isAndroidReturnKeyLock = false;

    private void LockAndroidReturnKey(float unlockTime = 0.3f) {
        isAndroidReturnKeyLock = true;
        Invoke("UnLockAndroidReturnKey", unlockTime);
    }

    private void UnLockAndroidReturnKey() {
        isAndroidReturnKeyLock = false;
    }

    /// <summary>
    /// Edge detector for the back key: GetKey stays true every frame while it is held, so the key
    /// must be released before it can act again.
    /// </summary>
    private bool isTouchAndroidReturnKey = false;

    private void Update() {
        float deltaTime = Time.deltaTime;
        TutorialUpdate(deltaTime);
        // Androidの戻るボタン入力受付
        if (Input.GetKey(KeyCode.Escape) && !Input.GetMouseButton(0)) {
            if (isTouchAndroidReturnKey) {
                return;
            }
            isTouchAndroidReturnKey = true;
            if (!isAndroidReturnKeyLock) {
                ShowMenu();
                LockAndroidReturnKey();
            }
        } else {
            isTouchAndroidReturnKey = false;
        }
        TargetMoveIconAnimation(deltaTime);

        // 非同期処理待ち
        if (startTurnAction > 0) {
            bool flag = false;
            if (CurrentTurn == GameUtility.UnitStand.Player) {
                if (IsBattle || GamePlayManager.Instance.ZanTurn > 0) {
                    if ((startTurnAction & StartTurnAction.TurnBuff) > 0) {
                        flag = true;
                    }
                } else {
                    if ((startTurnAction & StartTurnAction.TurnFailed) > 0) {
                        flag = true;
                    }
                }
            } else {
                if ((startTurnAction & StartTurnAction.TurnAnim) > 0 && (startTurnAction & StartTurnAction.TurnBuff) > 0) {
                    flag = true;
                }
            }
            if (flag) {
                // Clearing the bits first makes the check fire once per turn; DoStartTurnAction
                // then runs through the UnitWaitPlayAction hand-off below.
                this.startTurnAction = 0;
                UnitWaitPlayAction = DoStartTurnAction;
            }
        }
        // Single hand-off slot: the action runs 0.3 s after no unit is playing and the tutorial
        // has not stopped play. The slot is emptied before the delay, and assigning it while an
        // action is still pending replaces that action.
        if (UnitWaitPlayAction != null && !unitRoot.UnitPlaying && !isStopPlay) {
            GameMainHandler handler = UnitWaitPlayAction;
            UnitWaitPlayAction = null;
            StartCoroutine(ActionAfterDelay(handler, 0.3f));
        }
    }

    private IEnumerator ActionAfterDelay(GameMainHandler action, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        action();
    }

    /// <summary>
    /// Set by the turn, attack, skill, tutorial and area-change steps; consumed and cleared by
    /// Update.
    /// </summary>
    GameMainHandler UnitWaitPlayAction = null;

    // ターン開始処理
    private void DoStartTurnAction() {
        // Dead units are removed before the end check, so units killed by turn-start effects count
        // as dead. Either the end handler or DoStartTurn then runs after drop items have been
        // collected.
        RemoveDeadUnits();
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            isGameEndHandler = DoStartTurn;
        }
        DropItemCheck(isGameEndHandler);
    }

    /// <summary>
    /// True while the dragged unit is over a cell outside its move range; ShowAttackTargetMark then
    /// leaves that unit's attacks out.
    /// </summary>
    bool isCurrentUnitOutOfRange = false;
    /// <summary>
    /// Holds an end-of-game handler found in the middle of skills or attacks until
    /// Attack2EndGameAction runs it once animations have finished.
    /// </summary>
    GameMainHandler endGameAction = null;

    /// <summary>
    /// The ratio climbs from 0 toward 1 over targetMoveIconAnimationTime, e.g. 0.15 s into 0.3 s
    /// gives 0.5. On the frame the time is reached the ratio is set to 0 and the animation stops,
    /// leaving the arrows at ratio 0.
    /// </summary>
    private void TargetMoveIconAnimation(float deltaTime) {
        if (!isTargetMoveIconAnimation) {
            return;
        }
        float ratio = 0f;
        targetMoveIconAnimationTimer += deltaTime;
        if (targetMoveIconAnimationTimer < targetMoveIconAnimationTime) {
            ratio = targetMoveIconAnimationTimer / targetMoveIconAnimationTime;
        } else {
            ratio = 0f;
            targetMoveIconAnimationTimer = 0f;
            isTargetMoveIconAnimation = false;
        }
        foreach (StTargetIcon info in targetMoveIconArray) {
            info.attacker.SetRatio(info.atkCol, info.atkRow, ratio);
        }
    }

    /// <summary>
    /// isLock makes touches be stacked instead of handled; isTouching blocks a second touch handler
    /// from running while one is already in progress.
    /// </summary>
    private bool isLock = false, isTouching = false;
    /// <summary>
    /// Last touch position received while locked; Empty marks that no touch is pending.
    /// </summary>
    private Vector2_ stackPos;

    /// <summary>
    /// Coordinate pair with an explicit empty marker, so a pending touch at (0, 0) is distinct from
    /// no pending touch at all.
    /// </summary>
    private struct Vector2_ {
        public float x;
        public float y;
        private bool isEmpty;

        public Vector2_(float x, float y) {
            this.x = x;
            this.y = y;
            isEmpty = false;
        }

        public static Vector2_ Zero {
            get { return new Vector2_(0f, 0f); }
        }

        public static Vector2_ Empty {
            get {
                Vector2_ empty = new Vector2_(0f, 0f);
                empty.isEmpty = true;
                return empty;
            }
        }

        public bool IsEmpty {
            get { return isEmpty; }
        }
    }

    // 入力受付オン
    public void OnLock() {
        isLock = true;
    }

    // 入力受付オフ
    public void OffLock() {
        isLock = false;
        if (stackPos.IsEmpty) {
            return;
        }
        if (scene == GameScene.Playing) {
            inputTouchDownEvent(new Vector2(stackPos.x, stackPos.y));
        }
        stackPos = Vector2_.Empty;
    }

    /// <summary>
    /// Set when any normal or reflected attack ran in the current judge; AttackAttacker then waits
    /// 0.5 s before starting reflections.
    /// </summary>
    private bool execAttack = false;
    /// <summary>
    /// True from DidContinue until StartArea; makes ShowArea show the players directly and skip the
    /// slate and area intro.
    /// </summary>
    private bool isContinue = false;

    private void OnEnable() {
        // OnDisable removes the same four handlers, so a disabled controller gets no touches from
        // the static input events.
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
    }

    private void OnDisable() {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
    }

    /// <summary>
    /// Subtracts the game view's local x and y from a world point and keeps z; e.g. a panel at (0,
    /// 50) turns world (10, 80) into (10, 30).
    /// </summary>
    private Vector3 convertPanelWorldPosition(Vector3 pos) {
        Vector3 panelPos = this.gameView.transform.localPosition;
        return new Vector3(pos.x - panelPos.x, pos.y - panelPos.y, pos.z);
    }

    private GameTutorialHelper tutorialHelper = null;
    /// <summary>
    /// Set through PlayOnStop during tutorial explanations; while true, Update holds
    /// UnitWaitPlayAction until PlayOnPlay.
    /// </summary>
    private bool isStopPlay = false;

    /// <summary>
    /// moving is true while a player unit is being dragged; cuid is the uid of the unit being
    /// moved, set by touch down or by the enemy AI.
    /// </summary>
    private bool moving = false;
    private int cuid;
    /// <summary>
    /// cIndex is the cell the drag started on, bIndex the last cell under the finger, lastIndex the
    /// last in-range cell the unit was placed on; all three are reset to Empty on each touch down.
    /// </summary>
    private GameUtility.Number2 cIndex = GameUtility.Number2.Empty;
    private GameUtility.Number2 bIndex = GameUtility.Number2.Empty;
    private GameUtility.Number2 lastIndex = GameUtility.Number2.Empty;

    /// <summary>
    /// On pause a drag in progress is undone so the unit returns to its start cell; on return the
    /// skill ranges are redrawn.
    /// </summary>
    private void OnApplicationPause(bool pause) {
        if (pause) {
            if (this.moving) {
                // 移動を中断
                CancelMove();
                FinishTouchEnd();
                this.isTouching = false;
            }
        } else {
            ShowSkillRange();
        }
    }

    /// <summary>
    /// On the player's turn, touching one of the player's own units starts a drag: cursor, attack
    /// marks and move range are set, the unit view is activated and moving becomes true. Touching
    /// an enemy only shows its move range. isTouching is released in the finally block on every
    /// exit path.
    /// </summary>
    private void inputTouchDownEvent(Vector2 pos) {
        if (this.isTouching || DialogManager.Instance.IsShowDialog) {
            return;
        }
        if (isLock) {
            this.stackPos = new Vector2_(pos.x, pos.y);
            return;
        }
        this.isTouching = true;
        try {
            // The offset is applied before conversion, and the converted point must lie in the
            // field area before any cell lookup.
            pos = new Vector2(pos.x, pos.y + touchOffset);
            this.touchDownScreenPosition = pos;
            Vector3 tempPos = touchDownScreenPosition;
            tempPos.z = 0;
            this.touchDownWorldosition = convertPanelWorldPosition(mainCameraObject.ScreenToWorldPoint(tempPos));
            if (!GameUtility.IsInArea(this.touchDownWorldosition)) {
                return;
            }
            // col comes from y and row from x, the same layout as fieldDefaultPos.
            int col = GetTouchCol(this.touchDownWorldosition.y);
            int row = GetTouchRow(this.touchDownWorldosition.x);
            moving = false;
            cIndex = this.bIndex = this.lastIndex = GameUtility.Number2.Empty;
            lastSelectedIndex = GameUtility.Number2.zero;
            if (CurrentTurn == GameUtility.UnitStand.Player) {
                GameObject unitObject = unitRoot.GetUnit(col, row);
                if (unitObject == null) {
                    return;
                }
                UnitController unit = unitObject.GetComponent<UnitController>();
                // Each tutorial step limits which unit may be picked: the first player turn needs
                // a non-leader, the second only the leader, each pointing an arrow at the target
                // cell; the skill steps block picking entirely.
                if (GameManager.Instance.IsPlayTutorial) {
                    switch (GamePlayManager.Instance.Tutorial) {
                        case GamePlayManager.TutorialState.PlayerTurn1:
                            if (unit.Stand == GameUtility.UnitStand.Enemy) {
                                return;
                            }
                            if (unit.Leader) {
                                ShowTutorialNotMoveUnitDialog();
                                return;
                            }
                            StopPopUnits();
                            AttachFieldArrow(1, 2);
                            break;
                        case GamePlayManager.TutorialState.PlayerTurn2:
                            if (unit.Stand == GameUtility.UnitStand.Enemy) {
                                return;
                            }
                            if (!unit.Leader) {
                                ShowTutorialNotMoveUnitDialog();
                                return;
                            }
                            StopPopUnits();
                            AttachFieldArrow(0, 1);
                            break;
                        case GamePlayManager.TutorialState.AreaMove1:
                            if (unit.Stand == GameUtility.UnitStand.Enemy) {
                                return;
                            }
                            break;
                        case GamePlayManager.TutorialState.SkillReady:
                        case GamePlayManager.TutorialState.SkillReady2:
                            return;
                    }
                }
                if (unit.Stand == GameUtility.UnitStand.Player) {
                    this.OnMove(unit);
                    fieldRoot.OnStaticCurrent(col, row);
                    // Lets the target arrows animate once for this pick.
                    isFirstTargetMoveAction = true;
                    ShowAttackTargetMark(CurrentTurn);
                    MoveRange.SetMoveRange(unit.Uid, true, true);
                    fieldRoot.OffCurrent();
                    fieldRoot.OnCurrent(col, row, true);
                    guiController.ActiveUnitView(unit.Uid);
                    cIndex = new GameUtility.Number2(col, row);
                    this.bIndex = cIndex;
                    this.lastIndex = cIndex;
                    this.cuid = unit.Uid;
                    this.isCurrentUnitOutOfRange = false;
                    moving = true;
                    CursorSEPlay();
                } else {
                    MoveRange.SetMoveRange(unit.Uid, true, false);
                }
            }
        } finally {
            isTouching = false;
        }
    }

    /// <summary>
    /// Scans columns from the top. offsetY is the top edge of column 0, each column spans one pitch
    /// downward, and the first column whose lower bound is below y wins; points below every bound
    /// fall into the last column. With 5 columns and pitch p, the top is 2p + FIELD_SIZE/2, so y =
    /// 2p lands in column 0.
    /// </summary>
    private int GetTouchCol(float y) {
        float offsetY = GameUtility.FIELD_COL % 2 > 0 ? (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_COL / 2) + GameUtility.FIELD_SIZE / 2
                                                      : (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_COL / 2);
        for (int col = 0; col < GameUtility.FIELD_COL; col++) {
            if (y > offsetY - (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (col + 1)) {
                return col;
            }
        }
        return GameUtility.FIELD_COL - 1;
    }

    /// <summary>
    /// Same scan along x: offsetX is the left edge, rows grow to the right, and a point past the
    /// last boundary maps to the last row.
    /// </summary>
    private int GetTouchRow(float x) {
        float offsetX = GameUtility.FIELD_ROW % 2 > 0 ? -((GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_ROW / 2) + GameUtility.FIELD_SIZE / 2)
                                                      : -((GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (GameUtility.FIELD_ROW / 2));
        for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
            if (x < offsetX + (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * (row + 1)) {
                return row;
            }
        }
        return GameUtility.FIELD_ROW - 1;
    }

    /// <summary>
    /// Acts only during a drag. Over an in-range cell the cursor follows, with a sound only when
    /// the cell changed, and the unit is placed there; outside the range the cursor is hidden and
    /// the unit's marks suppressed. The unit sprite follows the finger in both cases, and skill
    /// ranges and attack marks are redrawn.
    /// </summary>
    private void inputTouchMoveEvent(Vector2 pos) {
        if (this.isTouching || DialogManager.Instance.IsShowDialog) {
            return;
        }
        if (isLock && isLock) {
            this.stackPos = new Vector2_(pos.x, pos.y);
            return;
        }
        this.isTouching = true;
        try {
            if (!moving) {
                return;
            }
            pos = new Vector2(pos.x, pos.y + touchOffset);
            Vector3 tempPos = pos;
            tempPos.z = 0;
            Vector3 worldosition = convertPanelWorldPosition(mainCameraObject.ScreenToWorldPoint(tempPos));
            if (!GameUtility.IsInArea(worldosition)) {
                return;
            }
            int col = GetTouchCol(worldosition.y);
            int row = GetTouchRow(worldosition.x);
            if (CurrentMoveRange[col, row]) {
                fieldRoot.OffCurrent();
                fieldRoot.OnCurrent(col, row, true);
                if (this.bIndex.col != col || bIndex.row != row) {
                    CursorSEPlay();
                }
                // ReplaceUnit is called with the previous and the new cell, and lastIndex then
                // tracks the new cell, so the next move, CancelMove or commit starts from where
                // the unit now is.
                unitRoot.ReplaceUnit(lastIndex.col, lastIndex.row, col, row);
                this.lastIndex = new GameUtility.Number2(col, row);
                this.isCurrentUnitOutOfRange = false;
            } else {
                this.isCurrentUnitOutOfRange = true;
                fieldRoot.OffCurrent();
            }
            this.bIndex = new GameUtility.Number2(col, row);
            ShowSkillRange();
            ShowAttackTargetMark(CurrentTurn);
            GameObject unit = unitRoot.GetUnit(this.cuid);
            unit.transform.localPosition = worldosition;
        } finally {
            isTouching = false;
        }
    }

    private void inputTouchUpEvent(Vector2 pos) {
        // A release and a cancel both finish the touch through inputTouchEnd.
        this.inputTouchEnd(pos);
    }

    private void inputTouchCancelEvent(Vector2 pos) {
        this.inputTouchEnd(pos);
    }

    /// <summary>
    /// Decides the outcome of a drag. A release outside the field cancels the drag; in the tutorial
    /// a drop on any cell other than the one pointed at cancels and replays the hint. In range on
    /// the start cell it counts as a tap or double tap, in range elsewhere it commits the move and
    /// starts the attack, and out of range it cancels. FinishTouchEnd runs on every path that
    /// passes the lock checks.
    /// </summary>
    private void inputTouchEnd(Vector2 pos) {
        if (this.isTouching || DialogManager.Instance.IsShowDialog) {
            return;
        }
        // A release during a lock discards the stacked touch, so a complete tap made while locked
        // is not replayed on unlock.
        if (isLock) {
            this.stackPos = Vector2_.Empty;
            return;
        }
        this.isTouching = true;
        try {
            if (!moving) {
                return;
            }
            pos = new Vector2(pos.x, pos.y + touchOffset);
            Vector3 tempPos = pos;
            tempPos.z = 0;
            Vector3 worldosition = convertPanelWorldPosition(mainCameraObject.ScreenToWorldPoint(tempPos));
            if (!GameUtility.IsInArea(worldosition)) {
                CancelMove();
                if (GameManager.Instance.IsPlayTutorial) {
                    switch (GamePlayManager.Instance.Tutorial) {
                        case GamePlayManager.TutorialState.PlayerTurn1:
                            DetachTutorialArrow();
                            PlayPopUnit(1, 3);
                            break;
                        case GamePlayManager.TutorialState.PlayerTurn2:
                            DetachTutorialArrow();
                            PlayPopLeaderUnit(GameUtility.UnitStand.Player);
                            break;
                    }
                }
                return;
            }
            int col = GetTouchCol(worldosition.y);
            int row = GetTouchRow(worldosition.x);

            if (GameManager.Instance.IsPlayTutorial) {
                switch (GamePlayManager.Instance.Tutorial) {
                    case GamePlayManager.TutorialState.PlayerTurn1:
                        DetachTutorialArrow();
                        if (col != 1 || row != 2) {
                            CancelMove();
                            PlayPopUnit(1, 3);
                            return;
                        }
                        break;
                    case GamePlayManager.TutorialState.PlayerTurn2:
                        DetachTutorialArrow();
                        if (col != 0 || row != 1) {
                            CancelMove();
                            PlayPopLeaderUnit(GameUtility.UnitStand.Player);
                            return;
                        } else {
                            // Registers a StopDead callback on the unit at cell (0, 0) that runs
                            // the attack explanation for it.
                            GameObject so = unitRoot.GetUnit(0, 0);
                            UnitController u = so.GetComponent<UnitController>();
                            u.StopDead(delegate(UnitController target) {
                                tutorialHelper.ExplainAttackPlayerUnit(u);
                            });
                        }
                        break;
                }
            }

            if (CurrentMoveRange[col, row]) {
                if (cIndex.col == col && cIndex.row == row) {
                    // The first release on the start cell cancels the drag and arms a window of
                    // singleTapTime; a second release there inside the window confirms staying put
                    // as the move.
                    if (this.isSingleTapReady) {
                        doubleTapEvent(pos);
                    } else {
                        this.isSingleTapReady = true;
                        CancelMove();
                        Invoke("singleTapEvent", singleTapTime);
                    }
                } else {
                    // In the area-move tutorial step a move to another cell is refused.
                    if (GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.AreaMove1) {
                        CancelMove();
                        return;
                    }
                    GameObject unit = unitRoot.GetUnit(this.cuid);
                    UnitController actor = unit.GetComponent<UnitController>();
                    OffMove(actor, true);
                    fieldRoot.OffStaticCurrent();
                    // ChangeUnits commits from the last placed cell to the drop cell, and
                    // lastSelectedIndex becomes the origin of AttackJudge.
                    unitRoot.ChangeUnits(lastIndex.col, lastIndex.row, col, row);
                    lastSelectedIndex = new GameUtility.Number2(col, row);
                    ReadyAttack();
                }
            } else {
                CancelMove();
            }
        } finally {
            FinishTouchEnd();
            this.isTouching = false;
        }
    }

    /// <summary>
    /// Returns the dragged unit to cIndex and resets its default position to that cell's centre,
    /// then clears the target arrows and combo marks. Needs cuid, cIndex and lastIndex from the
    /// current drag.
    /// </summary>
    private void CancelMove() {
        unitRoot.ReplaceUnit(lastIndex.col, lastIndex.row, cIndex.col, cIndex.row);
        GameObject unit = unitRoot.GetUnit(this.cuid);
        UnitController actor = unit.GetComponent<UnitController>();
        OffMove(actor, false);
        fieldRoot.OffStaticCurrent();
        Vector2 pos = FieldDefaultPos[cIndex.col, cIndex.row];
        actor.DefaultPosition = new Vector3(pos.x, pos.y, 0);
        this.lastIndex = cIndex;
        StopTargetMoveIcon();
        HideAttackTargetMark(false);
    }

    /// <summary>
    /// Common teardown after a release or a pause: hides the move range and cursor, deactivates the
    /// unit view and clears the drag flags.
    /// </summary>
    private void FinishTouchEnd() {
        MoveRange.HideMoveRange(true);
        fieldRoot.OffCurrent();
        guiController.InactiveUnitView();
        moving = false;
        isCurrentUnitOutOfRange = false;
        isFirstTargetMoveAction = false;
    }

    //シングルタップイベント
    private void singleTapEvent() {
        // Closes the double-tap window armed in inputTouchEnd, unless doubleTapEvent has already
        // done so.
        if (!isSingleTapReady) {
            return;
        }
        isSingleTapReady = false;
    }

    //ダブルタップイベント
    private void doubleTapEvent(Vector2 pos) {
        if (GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.AreaMove1) {
            DetachTutorialArrow();
        }
        input.OnLock();
        this.isSingleTapReady = false;
        GameObject unit = unitRoot.GetUnit(this.cuid);
        UnitController actor = unit.GetComponent<UnitController>();
        OffMove(actor, false);
        fieldRoot.OffStaticCurrent();
        unitRoot.ChangeUnits(this.lastIndex.col, this.lastIndex.row, cIndex.col, cIndex.row);
        lastSelectedIndex = new GameUtility.Number2(cIndex.col, cIndex.row);
        ReadyAttack();
    }

    /// <summary>
    /// Locks only the GUI input type while dragging, so the unit panel cannot be used mid-drag;
    /// OffMove lifts the same lock.
    /// </summary>
    private void OnMove(UnitController unit) {
        unit.OnMove();
        input.OnLock(GameInputType.Gui);
    }

    private void OffMove(UnitController unit, bool isMoved) {
        unit.OffMove(isMoved);
        input.OffLock(GameInputType.Gui);
    }

    /// <summary>
    /// Shared entry to the attack phase, used for the player's confirmed move and, through
    /// ReadyAttackAfterDelay, for the enemy. It locks input, hides the move range and strong icons,
    /// lets units pick up items, then calls StartAttack after the pickup delay.
    /// </summary>
    private void ReadyAttack() {
        this.input.OnLock();
        if (CurrentTurn == GameUtility.UnitStand.Player) {
            UnitStopSEPlay();
        }
        unitRoot.HideStrongIcon();
        this.MoveRange.HideMoveRange(true);
        GetItem("StartAttack");
    }

    /// <summary>
    /// Every living unit standing on a field item picks it up, and one standing on a slate collects
    /// the slate for its side. The delay becomes 1 s for an item, 2 s for a player slate and 1 s
    /// for an enemy slate, and stays 0 when nothing is picked up.
    /// </summary>
    private void GetItem(string methodName) {
        float delayTime = 0f;
        for (int col = 0; col < GameUtility.FIELD_COL; col++) {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
                GameObject unitObject = unitRoot.GetUnit(col, row);
                if (unitObject == null) {
                    continue;
                }
                UnitController unit = unitObject.GetComponent<UnitController>();
                if (unit == null || unit.Dead) {
                    continue;
                }
                if (fieldRoot.ExistFieldItem(col, row)) {
                    int type = fieldRoot.GetFieldItem(col, row);
                    unit.GetFieldItem(type);
                    delayTime = 1f;
                } else if (fieldRoot.ExistSlate(col, row)) {
                    fieldRoot.GetSlate(unit.Stand);
                    delayTime = unit.Stand == GameUtility.UnitStand.Player ? 2f : 1f;
                }
            }
        }
        // methodName is invoked by name after the delay; a null or empty name only collects the
        // items.
        if (!string.IsNullOrEmpty(methodName)) {
            this.Invoke(methodName, delayTime);
        }
    }

    /// <summary>
    /// Resets the chain counter and hides skill ranges. On the enemy's turn the target marks are
    /// shown for 0.7 s so the coming attacks are visible; on the player's turn the marks from the
    /// drag are hidden after 0.2 s.
    /// </summary>
    private void StartAttack() {
        this.ChainSkillStackCount = 0;
        HideSkillRange();
        StopTargetMoveIcon();
        if (CurrentTurn == GameUtility.UnitStand.Player) {
            Invoke("StartHideAttackTargetMark", 0.2f);
        } else {
            isFirstTargetMoveAction = true;
            ShowAttackTargetMark(CurrentTurn);
            Invoke("StartHideAttackTargetMark", 0.7f);
        }
    }

    private void StartHideAttackTargetMark() {
        // HideAttackTargetMark(true) returns the longest hide animation time, and that becomes the
        // wait before skills fire.
        StartCoroutine(StartSkillAction(HideAttackTargetMark(true)));
    }

    private delegate IEnumerator GameMainExecHandler(float delayTime);

    // スキルを発動する
    private IEnumerator StartSkillAction(float delayTime) {
        // After the wait, the current side's units are sorted with SkillReadyComparer and every
        // unit with SkillReady above 0 is pushed; the stack pops the last pushed unit first.
        yield return new WaitForSeconds(delayTime);
        List<UnitController> units = CurrentTurn == GameUtility.UnitStand.Player ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
        IComparer<UnitController> comp = new SkillReadyComparer();
        units.Sort(comp);
        foreach (UnitController unit in units) {
            if (unit.SkillReady > 0) {
                skillUnitStack.Push(unit);
            }
        }
        SkillAction();
    }

    // スキル発動アクション
    private void SkillAction() {
        // Skills run one at a time: each skill's completion collects items and calls back here
        // until the stack is empty. Then, unless the game has ended, judging starts; an end
        // handler waits in endGameAction until animations have finished.
        if (skillUnitStack.Count > 0) {
            UnitController unit = (UnitController)skillUnitStack.Pop();
            unit.OnSkill(SkillActionCallBack);
        } else {
            GameMainHandler isGameEndHandler = IsGameEnd();
            if (isGameEndHandler == null) {
                StartCoroutine(StartJudge(0f));
            } else {
                endGameAction = isGameEndHandler;
                UnitWaitPlayAction = Attack2EndGameAction;
            }
        }
    }

    // スキル発動アクションコールバック
    private void SkillActionCallBack(UnitController unit, ushort hKey) {
        // After each skill, units pick up items and SkillAction continues after the pickup delay.
        GetItem("SkillAction");
    }

    // ターン開始前ジャッジ開始処理
    private IEnumerator StartJudge(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        Judge(CurrentTurn);
    }

    // 攻撃判定処理
    private void Judge(GameUtility.UnitStand stand) {
        // Queues every attack for the side, then starts the large attackers' queue after the delay
        // from ShowDefenseIcon.
        this.execAttack = false;
        AttackJudge(stand);
        float newDelayTime = ShowDefenseIcon();
        Invoke("AttackLargeAttacker", newDelayTime);
    }

    private float ShowDefenseIcon() {
        float max = 0f;
        for (int col = 0; col < GameUtility.FIELD_COL; col++) {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
                GameObject obj = unitRoot.GetUnit(col, row);
                if (obj == null) {
                    continue;
                }
                UnitController unit = obj.GetComponent<UnitController>();
                float delayTime = 0f;
                max = Mathf.Max(max, delayTime);
            }
        }
        return max;
    }

    /// <summary>
    /// Attacks by large units, one StLargeJudge per attacker and direction; AttackLargeAttacker
    /// plays them before anything in judgeQue.
    /// </summary>
    private Queue largeJudgeQue = new Queue();

    private delegate void LargeAttackAction(UnitController attacker, int col, int row);

    /// <summary>
    /// For each large unit of the current side, tests all eight directions from its top-left cell.
    /// The unit covers col..col+1 and row..row+1, so its neighbours lie at col-1 or col+2 and at
    /// row-1 or row+2.
    /// </summary>
    private void LargeAttackJudge() {
        List<UnitController> attackerList = CurrentTurn == GameUtility.UnitStand.Player ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
        foreach (UnitController attacker in attackerList) {
            if (attacker.Size != GameUtility.Size.Large) {
                continue;
            }
            GameUtility.Number2 index = unitRoot.GetIndexFromUid(attacker.Uid);
            LargeAttackAction[] actions = new LargeAttackAction[] {
                LargeAttackJudge4T, LargeAttackJudge4B, LargeAttackJudge4L, LargeAttackJudge4R,
                LargeAttackJudge4TL, LargeAttackJudge4TR, LargeAttackJudge4BL, LargeAttackJudge4BR
            };
            foreach (LargeAttackAction action in actions) {
                if (action != null) {
                    action(attacker, index.col, index.row);
                }
            }
        }
    }

    /// <summary>
    /// Diagonal case: the single cell above and left of the block. A range entry below 1 means no
    /// attack that way; a living unit not of the current side becomes the defender, and its
    /// reflection is checked.
    /// </summary>
    private void LargeAttackJudge4TL(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[0, 0] < 1) {
            return;
        }
        int defCol = col - 1;
        int defRow = row - 1;
        if (!GameUtility.IsInArea(defCol, defRow)) {
            return;
        }
        GameObject unit = unitRoot.GetUnit(defCol, defRow);
        if (unit == null) {
            return;
        }
        UnitController item = unit.GetComponent<UnitController>();
        if (item.Stand == CurrentTurn || item.Dead) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.TL);
        params_.AttachDefender(item);
        ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Edge case: both cells above the block, (col-1, row) and (col-1, row+1), can be hit and go
    /// into one StLargeJudge.
    /// </summary>
    private void LargeAttackJudge4T(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[0, 1] < 1) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.T);
        for (int i = 0; i < 2; i++) {
            int defCol = col - 1;
            int defRow = row + i;
            if (!GameUtility.IsInArea(defCol, defRow)) {
                continue;
            }
            GameObject unit = unitRoot.GetUnit(defCol, defRow);
            if (unit == null) {
                continue;
            }
            UnitController item = unit.GetComponent<UnitController>();
            if (item.Stand == CurrentTurn || item.Dead) {
                continue;
            }
            params_.AttachDefender(item);
            ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        }
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Diagonal case: the single cell above and right of the block, (col-1, row+2).
    /// </summary>
    private void LargeAttackJudge4TR(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[0, 2] < 1) {
            return;
        }
        int defCol = col - 1;
        int defRow = row + 2;
        if (!GameUtility.IsInArea(defCol, defRow)) {
            return;
        }
        GameObject unit = unitRoot.GetUnit(defCol, defRow);
        if (unit == null) {
            return;
        }
        UnitController item = unit.GetComponent<UnitController>();
        if (item.Stand == CurrentTurn || item.Dead) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.TR);
        params_.AttachDefender(item);
        ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Edge case: both cells left of the block, (col, row-1) and (col+1, row-1).
    /// </summary>
    private void LargeAttackJudge4L(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[1, 0] < 1) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.L);
        for (int i = 0; i < 2; i++) {
            int defCol = col + i;
            int defRow = row - 1;
            if (!GameUtility.IsInArea(defCol, defRow)) {
                continue;
            }
            GameObject unit = unitRoot.GetUnit(defCol, defRow);
            if (unit == null) {
                continue;
            }
            UnitController item = unit.GetComponent<UnitController>();
            if (item.Stand == CurrentTurn || item.Dead) {
                continue;
            }
            params_.AttachDefender(item);
            ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        }
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Edge case: both cells right of the block, (col, row+2) and (col+1, row+2).
    /// </summary>
    private void LargeAttackJudge4R(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[1, 2] < 1) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.R);
        for (int i = 0; i < 2; i++) {
            int defCol = col + i;
            int defRow = row + 2;
            if (!GameUtility.IsInArea(defCol, defRow)) {
                continue;
            }
            GameObject unit = unitRoot.GetUnit(defCol, defRow);
            if (unit == null) {
                continue;
            }
            UnitController item = unit.GetComponent<UnitController>();
            if (item.Stand == CurrentTurn || item.Dead) {
                continue;
            }
            params_.AttachDefender(item);
            ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        }
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Diagonal case: the single cell below and left of the block, (col+2, row-1).
    /// </summary>
    private void LargeAttackJudge4BL(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[2, 0] < 1) {
            return;
        }
        int defCol = col + 2;
        int defRow = row - 1;
        if (!GameUtility.IsInArea(defCol, defRow)) {
            return;
        }
        GameObject unit = unitRoot.GetUnit(defCol, defRow);
        if (unit == null) {
            return;
        }
        UnitController item = unit.GetComponent<UnitController>();
        if (item.Stand == CurrentTurn || item.Dead) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.BL);
        params_.AttachDefender(item);
        ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Edge case: both cells below the block, (col+2, row) and (col+2, row+1).
    /// </summary>
    private void LargeAttackJudge4B(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[2, 1] < 1) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.B);
        for (int i = 0; i < 2; i++) {
            int defCol = col + 2;
            int defRow = row + i;
            if (!GameUtility.IsInArea(defCol, defRow)) {
                continue;
            }
            GameObject unit = unitRoot.GetUnit(defCol, defRow);
            if (unit == null) {
                continue;
            }
            UnitController item = unit.GetComponent<UnitController>();
            if (item.Stand == CurrentTurn || item.Dead) {
                continue;
            }
            params_.AttachDefender(item);
            ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        }
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Diagonal case: the single cell below and right of the block, (col+2, row+2).
    /// </summary>
    private void LargeAttackJudge4BR(UnitController attacker, int col, int row) {
        if (attacker.AtkRange[2, 2] < 1) {
            return;
        }
        int defCol = col + 2;
        int defRow = row + 2;
        if (!GameUtility.IsInArea(defCol, defRow)) {
            return;
        }
        GameObject unit = unitRoot.GetUnit(defCol, defRow);
        if (unit == null) {
            return;
        }
        UnitController item = unit.GetComponent<UnitController>();
        if (item.Stand == CurrentTurn || item.Dead) {
            return;
        }
        StLargeJudge params_ = new StLargeJudge(attacker, GameUtility.MoveDir.BR);
        params_.AttachDefender(item);
        ReflectRangeJudge(unit, defCol, defRow, attacker.Uid);
        if (params_.defenders.Count > 0) {
            this.largeJudgeQue.Enqueue(params_);
        }
    }

    /// <summary>
    /// Queues one JudgeInfo for the unit on a cell if any units attack it, and checks whether the
    /// defender reflects each attacker. The uid is marked in the table even when no attacker is
    /// found, so a large unit is not examined again from its other cells.
    /// </summary>
    private void AttackJudgeExec(int col, int row, GameUtility.UnitStand stand, Hashtable table) {
        GameObject unit = unitRoot.GetUnit(col, row);
        if (unit == null) {
            return;
        }
        UnitController item = unit.GetComponent<UnitController>();
        if ((UnitController)table[item.Uid] != null) {
            return;
        }
        table[item.Uid] = item;
        List<AttackUnit> units = unitRoot.GetAttackUnits(item, stand);
        if (units.Count > 0) {
            JudgeInfo info = new JudgeInfo(item);
            foreach (AttackUnit unit1 in units) {
                info.AttachAttacker(unit1);
                ReflectRangeJudge(unit, col, row, unit1.attacker.Uid);
            }
            judgeQue.Enqueue(info);
        }
    }

    /// <summary>
    /// One defender together with every attacker that hits it in a single attack action; the
    /// private constructor forces a defender to be given.
    /// </summary>
    private class JudgeInfo {
        public UnitController defender = null;
        public List<AttackUnit> attackers = new List<AttackUnit>();

        private JudgeInfo() {
        }

        public JudgeInfo(UnitController defender) {
            this.defender = defender;
        }

        public void AttachAttacker(AttackUnit atkUnit) {
            this.attackers.Add(atkUnit);
        }
    }

    /// <summary>
    /// If the unit on the given cell has status bit 64 set, it counterattacks targetUid when that
    /// attacker lies in its own attack range. refNo is the part of a large unit on that cell (0
    /// top-left, 1 next row, 2 next col, 3 both), so baseCol and baseRow are the block's top-left;
    /// each of rangeNo parts then checks its own 3x3 range from its own cell.
    /// </summary>
    private void ReflectRangeJudge(GameObject refObj, int refCol, int refRow, int targetUid) {
        UnitController attacker = refObj.GetComponent<UnitController>();
        if ((attacker.Status & 64) <= 0) {
            return;
        }
        int rangeNo = attacker.Size == GameUtility.Size.Large ? 4 : 1;
        int refNo = unitRoot.GetUnitIndex(refCol, refRow);
        int[,] refCorrection = new int[,] { { 0, 0 }, { 0, -1 }, { -1, 0 }, { -1, -1 } };
        // Example: refNo 3 at (4, 5) gives base (3, 4); part 1 then checks from (3, 5), part 2
        // from (4, 4).
        int baseCol = refCol + refCorrection[refNo, 0];
        int baseRow = refRow + refCorrection[refNo, 1];
        for (int i = 0; i < rangeNo; i++) {
            int[,] atkRange = attacker.GetAtkRange(i);
            int col = baseCol - refCorrection[i, 0];
            int row = baseRow - refCorrection[i, 1];
            for (int j = 0; j < 3; j++) {
                for (int k = 0; k < 3; k++) {
                    // Entries below 0 are skipped; any other entry is a step distance along
                    // direction (j-1, k-1), e.g. j=0, k=2 with distance 2 checks col-2, row+2.
                    int interval = atkRange[j, k];
                    if (interval < 0) {
                        continue;
                    }
                    int defCol = col + (j - 1) * interval;
                    int defRow = row + (k - 1) * interval;
                    if (defCol >= 0 && defCol < GameUtility.FIELD_COL && defRow >= 0 && defRow < GameUtility.FIELD_ROW) {
                        GameObject unit = unitRoot.GetUnit(defCol, defRow);
                        if (unit == null) {
                            continue;
                        }
                        UnitController item = unit.GetComponent<UnitController>();
                        if (item.Uid != targetUid) {
                            continue;
                        }
                        JudgeInfo info = new JudgeInfo(item);
                        info.AttachAttacker(new AttackUnit(attacker, GetAttackDir(j, k)));
                        this.reflectQue.Enqueue(info);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Maps a 3x3 range index to a direction: the first index is vertical (0 top), the second
    /// horizontal (0 left), and the centre has no direction.
    /// </summary>
    private GameUtility.MoveDir GetAttackDir(int col, int row) {
        GameUtility.MoveDir[,] atkDirArray = new GameUtility.MoveDir[,]{
            {GameUtility.MoveDir.TL, GameUtility.MoveDir.T, GameUtility.MoveDir.TR},
            {GameUtility.MoveDir.L, GameUtility.MoveDir.None, GameUtility.MoveDir.R},
            {GameUtility.MoveDir.BL, GameUtility.MoveDir.B, GameUtility.MoveDir.BR}
        };
        return atkDirArray[col, row];
    }

    // 攻撃判定
    private void AttackJudge(GameUtility.UnitStand stand) {
        // Clears all queues, queues the large attackers, then judges the move's end cell first and
        // afterwards rings of growing distance around it, marking visited cells so each is judged
        // once. From (2, 2), ring 1 visits the 8 neighbours and ring 2 the next in-bounds cells;
        // max, the larger field dimension, is enough rings to reach every cell.
        bool[,] checkPlot = new bool[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
        judgeQue.Clear();
        reflectQue.Clear();
        largeJudgeQue.Clear();
        checkAttackJudgeTable.Clear();
        LargeAttackJudge();
        AttackJudgeExec(lastSelectedIndex.col, lastSelectedIndex.row, stand, checkAttackJudgeTable);
        checkPlot[lastSelectedIndex.col, lastSelectedIndex.row] = true;
        int max = Mathf.Max(GameUtility.FIELD_COL, GameUtility.FIELD_ROW);
        for (int i = 1; i < max; i++) {
            for (int j = -i; j <= i; j++) {
                for (int k = -i; k <= i; k++) {
                    int col = this.lastSelectedIndex.col + j;
                    int row = this.lastSelectedIndex.row + k;
                    if (col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW) {
                        continue;
                    }
                    if (checkPlot[col, row]) {
                        continue;
                    }
                    this.AttackJudgeExec(col, row, stand, checkAttackJudgeTable);
                    checkPlot[col, row] = true;
                }
            }
        }
    }

    /// <summary>
    /// One large attacker, its attack direction and the defenders found there; defenders is a list
    /// reference, so a copy of the struct shares the same list.
    /// </summary>
    private struct StLargeJudge {
        public UnitController attacker;
        public GameUtility.MoveDir dir;
        public List<UnitController> defenders;

        public StLargeJudge(UnitController unit, GameUtility.MoveDir dir) {
            this.attacker = unit;
            this.dir = dir;
            defenders = new List<UnitController>();
        }

        public void AttachDefender(UnitController defender) {
            defenders.Add(defender);
        }
    }

    /// <summary>
    /// Records which attacker arrow slot (atkCol, atkRow in the 3x3 range) is animated and later
    /// reset; ShowAttackTargetMark stores null for moveIcon.
    /// </summary>
    private struct StTargetIcon {
        public GameObject moveIcon;
        public UnitController attacker;
        public int atkCol, atkRow;

        public StTargetIcon(GameObject icon, UnitController atk, int col, int row) {
            moveIcon = icon;
            attacker = atk;
            atkCol = col;
            atkRow = row;
        }
    }

    private List<StTargetIcon> targetMoveIconArray = new List<StTargetIcon>();

    /// <summary>
    /// Per-target totals for the combo display: comboCount sums the attackers' AtkCnt and unitCount
    /// counts the attackers, starting at 1 for the first.
    /// </summary>
    private struct StAttackTarget {
        public UnitController unit;
        public int comboCount;
        public int unitCount;

        public StAttackTarget(UnitController _unit, int _comboCount) {
            unit = _unit;
            comboCount = _comboCount;
            unitCount = 1;
        }
    }
    /// <summary>
    /// Keyed by the target's uid and rebuilt on each ShowAttackTargetMark.
    /// </summary>
    private Dictionary<int, StAttackTarget> attackTargetStab = new Dictionary<int, StAttackTarget>();

    // 攻撃アクション
    private void AttackLargeAttacker() {
        // Large-unit attacks play one at a time; each callback checks for game end before taking
        // the next, then the normal attacks follow.
        if (largeJudgeQue.Count > 0) {
            StLargeJudge info = (StLargeJudge)this.largeJudgeQue.Dequeue();
            this.unitRoot.LargeAttackAction(info.attacker, info.defenders, info.dir, AttackLargeAttackerCallback);
        } else {
            AttackAttacker();
        }
    }

    private void AttackLargeAttackerCallback(bool isPlay) {
        // An end condition stops the chain; the handler is parked until Update sees every
        // animation finished.
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            AttackLargeAttacker();
        } else {
            endGameAction = isGameEndHandler;
            UnitWaitPlayAction = Attack2EndGameAction;
        }
    }

    private void AttackAttacker() {
        // Drains judgeQue one animation at a time through AttackAttackerCallback. When it is
        // empty, reflections start after 0.5 s if any attack ran in this judge, or immediately
        // otherwise.
        if (judgeQue.Count > 0) {
            JudgeInfo info = (JudgeInfo)this.judgeQue.Dequeue();
            this.unitRoot.AttackAction(info.attackers, info.defender, false, AttackAttackerCallback);
            this.execAttack = true;
        } else {
            Invoke("StartReflect", this.execAttack ? .5f : 0f);
        }
    }

    private void StartReflect() {
        AttackReflector();
    }

    private void AttackAttackerCallback(bool isPlay) {
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            AttackAttacker();
        } else {
            endGameAction = isGameEndHandler;
            UnitWaitPlayAction = Attack2EndGameAction;
        }
    }

    // 攻撃アクション
    private void AttackReflector() {
        // Reflections are played with the reflect flag true; after the last one the turn ends.
        if (reflectQue.Count > 0) {
            JudgeInfo info = (JudgeInfo)this.reflectQue.Dequeue();
            this.unitRoot.AttackAction(info.attackers, info.defender, true, AttackReflectorCallback);
            this.execAttack = true;
        } else {
            EndTurn();
        }
    }

    private void AttackReflectorCallback(bool isPlay) {
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            AttackReflector();
        } else {
            endGameAction = isGameEndHandler;
            UnitWaitPlayAction = Attack2EndGameAction;
        }
    }

    private delegate void GameMainHandler();

    /// <summary>
    /// Runs the saved end handler once, after drop items are collected; clearing it afterwards
    /// makes later calls do nothing.
    /// </summary>
    private void Attack2EndGameAction() {
        if (endGameAction != null) {
            DropItemCheck(endGameAction);
            endGameAction = null;
        }
    }

    /// <summary>
    /// Bit flags OR-ed into startTurnAction by StartTurn and its callbacks; Update tests them to
    /// know when the turn may begin.
    /// </summary>
    private enum StartTurnAction {
        StartTurn = 1 << 0,
        TurnAnim = 1 << 1,
        TurnBuff = 1 << 2,
        TurnFailed = 1 << 3
    }

    private StartTurnAction startTurnAction;

    // ターン開始
    private void StartTurn() {
        startTurnAction = StartTurnAction.StartTurn;
        // A skipped turn sets both bits at once, so Update moves on without a cut-in or buffs.
        if (IsSkipTurn) {
            startTurnAction |= StartTurnAction.TurnAnim;
            startTurnAction |= StartTurnAction.TurnBuff;
            return;
        }
        // From the second turn on, every player turn outside battle uses up one remaining turn. At
        // zero all player units die, and once that animation has finished TurnFailed lets Update
        // run DoStartTurnAction, which checks for the end of the game.
        if (!IsFirstTurn && CurrentTurn == GameUtility.UnitStand.Player) {
            if (!IsBattle) {
                GamePlayManager.Instance.DecZanTurn();
                if (GamePlayManager.Instance.ZanTurn < 1) {
                    unitRoot.DeadALLUnit(GameUtility.UnitStand.Player);
                    this.UnitWaitPlayAction = delegate {
                        startTurnAction |= StartTurnAction.TurnFailed;
                    };
                    return;
                }
            }
            LeaderSkill.PlayerTurn();
        }
        if (!IsEnemyFirstTurn && CurrentTurn == GameUtility.UnitStand.Enemy && IsBattle) {
            LeaderSkill.EnemyTurn();
        }
        // New field items are placed on each player turn except the first, which got them in
        // Start, and the items are shown unless the game was resumed.
        if (!IsResume && CurrentTurn == GameUtility.UnitStand.Player) {
            if (!IsFirstTurn) {
                fieldRoot.SetFieldItem(IsFirstTurn, IsLastArea);
            }
            fieldRoot.ShowFieldItem();
        }
        // The cut-in's completion sets TurnAnim; the enemy's turn waits for it.
        if (CurrentTurn == GameUtility.UnitStand.Player) {
            cutIn.Show(GameCutInController.Type.PlayerTurn, delegate() {
                this.startTurnAction |= StartTurnAction.TurnAnim;
            });
        } else {
            cutIn.Show(GameCutInController.Type.EnemyTurn, delegate() {
                this.startTurnAction |= StartTurnAction.TurnAnim;
            });
        }
        // Buffs run alongside the cut-in; whichever finishes last completes the bits Update waits
        // for.
        DoTurnBuff();
    }

    private void DoTurnBuff() {
        CheckLeaderSkill(CurrentTurn);
        unitRoot.StartTurnBuffAction(CurrentTurn, delegate() {
            this.startTurnAction |= StartTurnAction.TurnBuff;
        });
    }

    /// <summary>
    /// Once a side has no leader left, every unit on that side loses its leader-skill buff.
    /// </summary>
    private void CheckLeaderSkill(GameUtility.UnitStand stand) {
        List<UnitController> units = stand == GameUtility.UnitStand.Player ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
        bool isExist = false;
        foreach (UnitController unit in units) {
            if (unit.Leader) {
                isExist = true;
            }
        }
        if (!isExist) {
            foreach (UnitController unit in units) {
                unit.RemoveLeaderSkillBuff();
            }
        }
    }

    private void DoStartTurn() {
        float delayTime = 0f;
        // Start-of-turn unit effects add a 1 s wait when unitRoot.StartTurn reports any; the
        // resume state is completed before the delayed step.
        if (!IsSkipTurn && unitRoot.StartTurn(CurrentTurn)) {
            delayTime = 1f;
        }
        GamePlayManager.Instance.CompliteResume();
        Invoke("DoStartTurnAfterDelay", delayTime);
    }

    private void DoStartTurnAfterDelay() {
        // tutorialHelper is set in Awake only while the tutorial plays; then, outside battle, the AI
        // is rebuilt for the area at every turn start.
        if (tutorialHelper != null) {
            tutorialHelper.StartCheck();
            if (!IsBattle) {
                aiController.Build(GamePlayManager.Instance.Area.ai);
            }
        }
        // The player's turn is saved for resume and input unlocked. The enemy's turn begins with
        // skills: static skills in battle, large-unit skills otherwise, both ending in
        // EnemySKillCallBack.
        if (CurrentTurn == GameUtility.UnitStand.Player) {
            GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, true);
            input.OffLock();
        } else {
            if (IsBattle) {
                PlayEnemyStaticSkill();
            } else {
                PlayLargeEnemySkill();
            }
        }
    }

    private void PlayEnemyStaticSkill() {
        aiController.PlayStaticSkill(EnemySKillCallBack);
    }

    private void PlayLargeEnemySkill() {
        aiController.StartEnemyLargeSkillAI();
        aiController.PlayLargeSkill(EnemySKillCallBack);
    }

    // 敵スキル実行完了
    private void EnemySKillCallBack() {
        // Dead units are cleared, then either the end handler or the enemy move is handed to
        // Update.
        RemoveDeadUnits();
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            isGameEndHandler = StartEnemyMoveAction;
        }
        UnitWaitPlayAction = isGameEndHandler;
    }

    // 敵移動処理開始
    private void StartEnemyMoveAction() {
        // Each enemy's move range is computed in turn and captured in a GameAISeed. The AI picks
        // the unit to move, whose uid becomes cuid, and plays chain skills before the move.
        List<UnitController> units = unitRoot.GetEnemyUnits();
        GameAISeed[] seeds = new GameAISeed[units.Count];
        for (int i = 0; i < units.Count; i++) {
            UnitController unit = units[i];
            MoveRange.SetMoveRange(unit.Uid, false, true);
            GameAISeed seed = new GameAISeed(unit, CurrentMoveRange);
            seeds[i] = seed;
        }
        this.cuid = aiController.StartEnemyAI(seeds, IsEnemyFirstTurn);
        aiController.PlayChainSkill(NextEnemyMoveAction);
    }

    // 次の移動ユニット処理
    private void NextEnemyMoveAction() {
        // Shows the chosen enemy's move range for 0.8 s before the AI moves it.
        this.MoveRange.SetMoveRange(this.cuid, true, true);
        Invoke("EnemyMoveAction", 0.8f);
    }

    //移動
    private void EnemyMoveAction() {
        aiController.StartEnemyTurn(FinishEnemyMove);
    }

    //移動終了
    private void FinishEnemyMove() {
        // In the first enemy tutorial turn play is stopped for the move explanation, which also
        // holds the attack below until PlayOnPlay.
        if (GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.EnemyTurn1) {
            PlayOnStop();
            tutorialHelper.ExplainMoveEnemyUnit();
        }
        Invoke("ReadyAttackAfterDelay", 0.2f);
    }

    /// <summary>
    /// Routes the enemy's attack phase through Update, so it starts only once no unit is playing
    /// and the tutorial has not stopped play.
    /// </summary>
    public void ReadyAttackAfterDelay() {
        UnitWaitPlayAction = ReadyAttack;
    }

    private void RemoveDeadUnits() {
        unitRoot.RemoveDeadUnits();
    }

    // ターン終了
    private void EndTurn() {
        // Dead units are removed now; the end check waits for Update, so it runs only once no unit
        // is playing.
        RemoveDeadUnits();
        UnitWaitPlayAction = EndTurnWaitAction;
    }

    private void EndTurnWaitAction() {
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            isGameEndHandler = EndTurnNextAction;
        }
        DropItemCheck(isGameEndHandler);
    }

    /// <summary>
    /// Ends the current side's turn and switches sides. After an enemy turn, an enemy that changes
    /// attack range adds a 2 s wait, and the enemy's first turn is marked over.
    /// </summary>
    private void EndTurnNextAction() {
        unitRoot.EndTurn(CurrentTurn);
        float delayTime = 0f;
        if (CurrentTurn == GameUtility.UnitStand.Enemy) {
            List<UnitController> units = unitRoot.GetEnemyUnits();
            foreach (UnitController unit in units) {
                if (unit.ChangeAtkRange()) {
                    delayTime = 2f;
                }
            }
            this.IsEnemyFirstTurn = false;
        }
        this.IsFirstTurn = false;
        CurrentTurn = CurrentTurn == GameUtility.UnitStand.Player ? GameUtility.UnitStand.Enemy : GameUtility.UnitStand.Player;
        bool isChangeAreaMove = false;
        // The tutorial step advances here; in the area-move step the next turn waits in
        // UnitWaitPlayAction, so the explanation can hold it with PlayOnStop.
        if (GameManager.Instance.IsPlayTutorial) {
            switch (GamePlayManager.Instance.Tutorial) {
                case GamePlayManager.TutorialState.PlayerTurn1:
                    GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.EnemyTurn1;
                    break;
                case GamePlayManager.TutorialState.EnemyTurn1:
                    GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.Turn2;
                    break;
                case GamePlayManager.TutorialState.AreaMove1:
                    isChangeAreaMove = true;
                    PlayOnStop();
                    tutorialHelper.ExplainFreeBattle01();
                    break;
            }
        }
        GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, false);
        if (isChangeAreaMove) {
            UnitWaitPlayAction = StartTurn;
        } else {
            Invoke("StartTurn", delayTime);
        }
    }

    /// <summary>
    /// Turn start, turn end, skill use and mid-attack game end all go through here; m runs from the
    /// drop-item completion callback.
    /// </summary>
    private void DropItemCheck(GameMainHandler m) {
        this.dropItemRoot.GetDropItem(
            delegate() {
                m();
            }
        );
    }

    /// <summary>
    /// Returns the handler for the first condition met, checked in the order clear, game over, next
    /// area, or null to go on. The finally block saves resume data only when a handler is returned
    /// and saved is true, so ShowUnitView's call with false never saves.
    /// </summary>
    private GameMainHandler IsGameEnd(bool saved = true) {
        bool flag = false;
        try {
            if (IsGameClear()) {
                flag = saved;
                return StartGameClear;
            }
            if (IsGameOver()) {
                flag = saved;
                return StartGameOver;
            }
            if (IsNextArea()) {
                flag = saved;
                return StartNextArea;
            }
            return null;
        } finally {
            if (flag) {
                GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, false);
            }
        }
    }

    /// <summary>
    /// Last area only: true when no enemy is alive, including a null or empty enemy list.
    /// </summary>
    private bool IsGameClear() {
        if (!IsLastArea) {
            return false;
        }
        List<UnitController> enemys = unitRoot.GetEnemyUnits();
        if (enemys == null) {
            return true;
        }
        foreach (UnitController enemy in enemys) {
            if (!enemy.Dead) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same enemy test for every other area, leading to the next area instead of the clear.
    /// </summary>
    private bool IsNextArea() {
        if (IsLastArea) {
            return false;
        }
        List<UnitController> enemys = unitRoot.GetEnemyUnits();
        if (enemys == null) {
            return true;
        }
        foreach (UnitController enemy in enemys) {
            if (!enemy.Dead) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when every player unit is dead; a null or empty list also counts as game over.
    /// </summary>
    private bool IsGameOver() {
        List<UnitController> players = unitRoot.GetPlayerUnits();
        if (players == null) {
            return true;
        }
        foreach (UnitController player in players) {
            if (!player.Dead) {
                return false;
            }
        }
        return true;
    }

    public AudioClip WinSE;
    public AudioClip LoseSE;

    /// <summary>
    /// Stops the music, plays the win sound and cut-in, then shows a hint, then sends the clear
    /// request.
    /// </summary>
    private void StartGameClear() {
        SoundManager.Instance.StopMusic();
        SoundManager.Instance.PlayOneShot(WinSE);
        cutIn.Show(IsBattle ? GameCutInController.Type.BattleClear : GameCutInController.Type.GameClear, delegate() {
            ShowHints(false, GoToResult);
        });
    }

    /// <summary>
    /// In two tutorial steps the area change is held: play is stopped, the step advances, an
    /// explanation is shown, and StartNextAreaExc waits in UnitWaitPlayAction until PlayOnPlay.
    /// </summary>
    private void StartNextArea() {
        if (GameManager.Instance.IsPlayTutorial) {
            if (GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.PlayerTurn2) {
                PlayOnStop();
                GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.AreaMove1;
                UnitWaitPlayAction = StartNextAreaExc;
                tutorialHelper.ExplainNextArea01();
                return;
            } else if (GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.SkillReady2) {
                PlayOnStop();
                GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.AreaBoss2;
                UnitWaitPlayAction = StartNextAreaExc;
                tutorialHelper.ExplainSkillFinish();
                return;
            }
        }
        StartNextAreaExc();
    }

    /// <summary>
    /// The turn resets to the player and AreaIndex advances, so IsFirstArea and IsLastArea below
    /// refer to the new area. The field animation calls FinishNextAreaAnimation when it is done.
    /// </summary>
    private void StartNextAreaExc() {
        StopMusic();
        RemoveDeadUnits();
        unitRoot.StartNextArea();
        CurrentTurn = GameUtility.UnitStand.Player;
        GamePlayManager.Instance.AreaIndex++;
        float delayTime = fieldRoot.GoNextArea(FinishNextAreaAnimation);
        if (!IsFirstArea && !IsLastArea) {
            // Middle areas show the area-move cut-in 0.2 s after the animation time returned by
            // GoNextArea.
            Invoke("StartAreaMoveCutIn", delayTime + .2f);
        }
    }

    private void StartAreaMoveCutIn() {
        cutIn.Show(GameCutInController.Type.AreaMove, null);
    }

    /// <summary>
    /// Places the next area's units; the last-area variant also shows the boss warning overlay,
    /// which FinishNextAreaAnimation hides.
    /// </summary>
    public void StartAreaMove() {
        unitRoot.StartAreaMove();
        StartAreaMoved();
    }

    public void StartLastAreaMove() {
        overlayController.Show(GameOverlayViewController.OverlayView.BossWarning, this, null, true);
        unitRoot.StartLastAreaMove();
        StartAreaMoved();
    }

    private void StartAreaMoved() {
        unitRoot.SetAreaUnit(false);
        fieldRoot.SetSlate();
    }

    /// <summary>
    /// False when any enemy unit defined for the current area index is large; field objects are
    /// placed only in areas without one.
    /// </summary>
    private bool CanFieldObject() {
        GameUnitModel[] units = GamePlayManager.Instance.Enemy.Units(GamePlayManager.Instance.AreaIndex);
        bool flag = false;
        foreach (GameUnitModel unit in units) {
            if (unit.Size == GameUtility.Size.Large) {
                flag = true;
            }
        }
        return !flag;
    }

    /// <summary>
    /// Resets per-area state in GamePlayManager and the leader skills, then replays the area intro
    /// through ShowArea.
    /// </summary>
    private void FinishNextAreaAnimation() {
        if (!IsResume && CanFieldObject()) {
            fieldRoot.SetFieldObj();
        }
        overlayController.Hide(null);
        GamePlayManager.Instance.AreaReset();
        LeaderSkill.AreaReset();
        ShowArea();
    }

    /// <summary>
    /// Battle mode goes on to a hint and the battle-failed request; otherwise the game-over cut-in
    /// leads to IsDidContinue, which can offer a continue.
    /// </summary>
    private void StartGameOver() {
        RemoveDeadUnits();
        SoundManager.Instance.StopMusic();
        SoundManager.Instance.PlayOneShot(LoseSE);
        if (IsBattle) {
            cutIn.Show(GameCutInController.Type.BattleFailed, delegate() {
                ShowHints(true, WWWBattleFailedRequest);
            });
        } else {
            cutIn.Show(GameCutInController.Type.GameOver, IsDidContinue);
        }
    }

    /// <summary>
    /// Picks one of 23 hints at random, but a failure always shows the game-over hint and a run
    /// with any collected slate always shows the slate hint. The first two strings of the chosen
    /// hint go to the dialog, and whenEnd runs after OK.
    /// </summary>
    private void ShowHints(bool failed, Action whenEnd) {
        string[][] hints_all = {
            StringUtility.HINT_01, StringUtility.HINT_02, StringUtility.HINT_03, StringUtility.HINT_04, StringUtility.HINT_05,
            StringUtility.HINT_06, StringUtility.HINT_07, StringUtility.HINT_08, StringUtility.HINT_09, StringUtility.HINT_10,
            StringUtility.HINT_11, StringUtility.HINT_12, StringUtility.HINT_13, StringUtility.HINT_14, StringUtility.HINT_15,
            StringUtility.HINT_16, StringUtility.HINT_17, StringUtility.HINT_18, StringUtility.HINT_19, StringUtility.HINT_20,
            StringUtility.HINT_21, StringUtility.HINT_22, StringUtility.HINT_SLATE
        };
        int index = UnityEngine.Random.Range(0, hints_all.Length);
        string[] hint = hints_all[index];
        if (failed) {
            hint = StringUtility.HINT_GAMEOVER;
        } else if (GamePlayManager.Instance.TotalSlate > 0) {
            hint = StringUtility.HINT_SLATE;
        }
        DialogManager.Instance.ShowDialog(hint[0], hint[1], StringUtility.OK, delegate() {
            if (whenEnd != null) {
                whenEnd();
            }
        }, false, 0);
    }

    /// <summary>
    /// Result of the last server request; Complete stores it before the matching callback reads it.
    /// </summary>
    private WWW_RESULT rCode;
    private WWW_ERROR_CODE errorCode;

    private void GoToResult() {
        WWWClearRequest();
    }

    /// <summary>
    /// Set by the retry dialog so the next WWWClearRequest re-sends through WWWManager.Retry
    /// instead of building a new request.
    /// </summary>
    private bool isClearRequestRetry = false;

    /// <summary>
    /// Server callback for every request this class starts: stores the result, then hides the
    /// loading dialog and calls the handler chosen by wwwType, so the array order must match
    /// WWWType's values.
    /// </summary>
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
        this.rCode = rCode;
        this.errorCode = errorCode;
        System.Action[] actions = new System.Action[] {
            ContinueCallBack, ClearCallBack, FailedCallBack, BattleFailedCallBack
        };
        DialogManager.Instance.Hide(actions[(int)wwwType]);
    }

    private PurchaseHelper purchaseHelper = null;

    private PurchaseHelper PHelper {
        get {
            if (purchaseHelper == null) {
                purchaseHelper = PurchaseHelper.Build();
            }
            return purchaseHelper;
        }
    }

    /// <summary>
    /// Locks input and shows the loading dialog. A retry re-sends the previous request; otherwise
    /// Clear is recorded as the pending type and a new request is started.
    /// </summary>
    private void WWWClearRequest() {
        input.OnLock();
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
        if (isClearRequestRetry) {
            isClearRequestRetry = false;
            WWWManager.Instance.Retry(this);
        } else {
            this.wwwType = WWWType.Clear;
            GamePlayManager.Instance.ClearRequest(this);
        }
    }

    private void ClearCallBack() {
        // A failure offers only a retry; success ends any finished tutorial floor and shows the
        // result screen 0.1 s later.
        if (this.rCode != WWW_RESULT.Success) {
            DialogManager.Instance.ShowRetryDialog(
                StringUtility.ERROR_COMMUNICATION_TITLE,
                StringUtility.COMMUNICATION_GO_RETRY,
                errorCode,
                delegate() {
                    isClearRequestRetry = true;
                    WWWClearRequest();
                },
                false
            );
        } else {
            TutorialFloorClear();
            Invoke("ShowResultView", 0.1f);
        }
    }

    private void ShowResultView() {
        if (IsBattle) {
            overlayController.Show(GameOverlayViewController.OverlayView.BattleResult, this, ResultCallBack, true);
        } else {
            overlayController.Show(GameOverlayViewController.OverlayView.Result, this, ResultCallBack, true);
        }
    }

    /// <summary>
    /// Outside battle this goes to the menu. In battle, a guild master with free member slots is
    /// offered to invite when BattleResultData.bGid is not positive, and a user without a guild is
    /// offered to join when bGid is positive; otherwise it goes straight to the menu. Each offer
    /// ends in GoToMenu.
    /// </summary>
    private void ResultCallBack() {
        if (!IsBattle) {
            GoToMenu();
        } else if (GuildManager.Instance.IsMaster && GuildManager.Instance.Guild.mCnt < GuildManager.Instance.Guild.maxMCnt && GamePlayManager.Instance.BattleResultData.bGid <= 0) {
            // The first unit of the enemy's first area is shown in the dialog.
            GameUnitModel unitSummary = GamePlayManager.Instance.Enemy.Units(0)[0];
            UnitModel unit = UnitModel.GetUnitModel(unitSummary.Id, unitSummary.Uid, unitSummary.Lv, unitSummary.LSkill, 0, 0, 0);
            DialogManager.Instance.ShowGuildRecruitGameDialog(
                unit,
                GamePlayManager.Instance.Bname,
                GamePlayManager.Instance.Brank.ToString(),
                delegate() {
                    RequestGuildInviteMember(GoToMenu);
                },
                delegate() {
                    GoToMenu();
                },
                true
            );
        } else if (GuildManager.Instance.GuildId <= 0 && 0 < GamePlayManager.Instance.BattleResultData.bGid) {
            ShowGuildJoinGameDialog(GoToMenu);
        } else {
            GoToMenu();
        }
    }

    /// <summary>
    /// attempt is declared before it is assigned so the retry handler inside can call it again: the
    /// first call passes retry false, later ones true. The known errors (already requested, already
    /// joined, member full) clear WWWManager and end with a message; any other error offers retry,
    /// or cancel through whenEnd.
    /// </summary>
    private void RequestGuildInviteMember(Action whenEnd) {
        int targetUid = GamePlayManager.Instance.Buid;
        Action<bool> attempt = null;
        attempt = delegate(bool retry) {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
            GuildManager.Instance.RequestGuildInviteMember(
                targetUid,
                delegate() {
                    DialogManager.Instance.Hide(
                        delegate() {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_SUCCESS, StringUtility.YES, whenEnd, true);
                        }
                    );
                },
                delegate(WWW_ERROR_CODE errorCode) {
                    DialogManager.Instance.Hide(
                        delegate() {
                            switch (errorCode) {
                                case WWW_ERROR_CODE.GuildUserAlreadyRequested:
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_USER_ALREADY_REQUESTED, StringUtility.YES, whenEnd, true);
                                    break;
                                case WWW_ERROR_CODE.GuildAlreadyJoined:
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_JOINED, StringUtility.YES, whenEnd, true);
                                    break;
                                case WWW_ERROR_CODE.GuildMemberFull:
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, whenEnd, true);
                                    break;
                                default:
                                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                        attempt(true);
                                    }, whenEnd, true);
                                    break;
                            }
                        }
                    );
                },
                retry
            );
        };
        attempt(false);
    }

    /// <summary>
    /// Searches the guild by bGid. No result ends with a not-found message; otherwise the first
    /// result is shown with the first enemy unit, and accepting sends a join request. Uses the same
    /// self-calling retry pattern as the invite.
    /// </summary>
    private void ShowGuildJoinGameDialog(Action whenEnd) {
        long _gid = GamePlayManager.Instance.BattleResultData.bGid;
        Action<bool> attempt = null;
        attempt = delegate(bool retry) {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
            GuildManager.Instance.RequestGuildSearch(
                (int)GameUtility.GuildSearchType.GuildId,
                _gid.ToString(),
                delegate(GuildSearchResultModel res) {
                    DialogManager.Instance.Hide(
                        delegate() {
                            if (res.guilds.Length == 0) {
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, whenEnd, true);
                            } else {
                                GuildListModel guild = res.guilds[0];
                                GameUnitModel unitSummary = GamePlayManager.Instance.Enemy.Units(0)[0];
                                UnitModel unit = UnitModel.GetUnitModel(unitSummary.Id, unitSummary.Uid, unitSummary.Lv, unitSummary.LSkill, 0, 0, 0);
                                DialogManager.Instance.ShowGuildJoinGameDialog(
                                    unit,
                                    guild.gName,
                                    guild.gLv.ToString(),
                                    delegate() {
                                        RequestGuildJoin(_gid, whenEnd);
                                    },
                                    whenEnd,
                                    true
                                );
                            }
                        }
                    );
                },
                delegate(WWW_ERROR_CODE errorCode) {
                    DialogManager.Instance.Hide(
                        delegate() {
                            if (errorCode == WWW_ERROR_CODE.GuildNotFound) {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, whenEnd, true);
                            } else {
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                    attempt(true);
                                }, whenEnd, true);
                            }
                        }
                    );
                },
                retry
            );
        };
        attempt(false);
    }

    /// <summary>
    /// Sends the join request. Not found, already joined and member full clear WWWManager and end
    /// with a message; other errors offer retry or cancel, and success ends with the requested
    /// message.
    /// </summary>
    private void RequestGuildJoin(long gid, Action whenEnd) {
        Action<bool> attempt = null;
        attempt = delegate(bool retry) {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
            GuildManager.Instance.RequestGuildRequest(
                gid,
                delegate(GuildRequestResultModel res) {
                    DialogManager.Instance.Hide(
                        delegate() {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_JOIN_REQUESTED, StringUtility.YES, whenEnd, true);
                        }
                    );
                },
                delegate(WWW_ERROR_CODE errorCode) {
                    DialogManager.Instance.Hide(
                        delegate() {
                            switch (errorCode) {
                                case WWW_ERROR_CODE.GuildNotFound:
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, whenEnd, true);
                                    break;
                                case WWW_ERROR_CODE.GuildAlreadyJoined:
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, whenEnd, true);
                                    break;
                                case WWW_ERROR_CODE.GuildMemberFull:
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, whenEnd, true);
                                    break;
                                default:
                                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                        attempt(true);
                                    }, whenEnd, true);
                                    break;
                            }
                        }
                    );
                },
                retry
            );
        };
        attempt(false);
    }

    /// <summary>
    /// When a saved continue hash exists and equals the user's CDHash, the continue runs without
    /// consuming a stone; otherwise the game-over dialog offers a paid continue.
    /// </summary>
    private void IsDidContinue() {
        string hash = SaveManager.Instance.LoadContinueHash();
        string confirmHash = UserManager.Instance.CDHash;
        if (string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(confirmHash) || hash.CompareTo(confirmHash) != 0) {
            ShowGameOverDialog();
        } else {
            input.OnLock();
            StartCoroutine("DoDidContinue");
        }
    }

    /// <summary>
    /// Waits for the end of the frame before the continue starts.
    /// </summary>
    private IEnumerator DoDidContinue() {
        yield return new WaitForEndOfFrame();
        DoContinue(false);
    }

    /// <summary>
    /// Dialog loop: accepting with stones asks for confirmation and sends the continue request;
    /// accepting without stones starts a purchase, which continues on success or leads to the quit
    /// confirmation on failure; declining leads to the quit confirmation, whose No returns here.
    /// </summary>
    private void ShowGameOverDialog() {
        DialogManager.Instance.ShowYesNoDialog(
            StringUtility.GAMEOVER_DIALOG1_TITLE,
            string.Format(StringUtility.GAMEOVER_DIALOG1_MESSAGE, UserManager.Instance.MStone),
            StringUtility.OK,
            StringUtility.NO,
            delegate() {
                if (UserManager.Instance.MStone > 0) {
                    DialogManager.Instance.ShowYesNoDialog(
                        StringUtility.CONTINUE_CONFIRM_DIALOG_TITLE,
                        StringUtility.CONTINUE_CONFIRM_DIALOG_MESSAGE,
                        StringUtility.YES,
                        StringUtility.NO,
                        delegate() {
                            WWWContinueRequest();
                        },
                        delegate() {
                            ShowGameOverDialog();
                        },
                        false, 0
                    );
                } else {
                    DialogManager.Instance.ShowYesNoDialog(
                        StringUtility.GAMEOVER_DIALOG3_TITLE,
                        StringUtility.GAMEOVER_DIALOG3_MESSAGE,
                        StringUtility.BUY_OK,
                        StringUtility.NO,
                        delegate() {
                            PHelper.StartRetryPurchase(
                                delegate() {
                                    WWWContinueRequest();
                                },
                                delegate() {
                                    ShowGameOverReDialog();
                                }
                            );
                        },
                        delegate() {
                            ShowGameOverDialog();
                        },
                        false, 0
                    );
                }
            },
            ShowGameOverReDialog,
            false, 0
        );
    }

    /// <summary>
    /// Confirms giving up: OK ends the game, No returns to the continue offer.
    /// </summary>
    private void ShowGameOverReDialog() {
        DialogManager.Instance.ShowYesNoDialog(
            StringUtility.GAMEOVER_DIALOG2_TITLE,
            StringUtility.GAMEOVER_DIALOG2_MESSAGE,
            StringUtility.OK,
            StringUtility.NO,
            delegate() {
                GameOver();
            },
            delegate() {
                ShowGameOverDialog();
            },
            false, 0
        );
    }

    private void GameOverReDialogCallBack(int index) {
        if (index == 0) {
            DialogManager.Instance.Hide(null);
        } else {
            DialogManager.Instance.Hide(null);
        }
    }

    /// <summary>
    /// Hides the game-over cut-in with false, shows the failure hint, then sends the quit request.
    /// </summary>
    private void GameOver() {
        cutIn.GameOverHide(false, delegate() {
            ShowHints(true, WWWFailedRequest);
        });
    }

    private bool isFailedRetry = false;

    /// <summary>
    /// Same pattern as WWWClearRequest, with the Failed type and the quit request.
    /// </summary>
    private void WWWFailedRequest() {
        input.OnLock();
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
        if (isFailedRetry) {
            this.isFailedRetry = false;
            WWWManager.Instance.Retry(this);
        } else {
            this.wwwType = WWWType.Failed;
            GamePlayManager.Instance.QuitRequest(this);
        }
    }

    private void FailedCallBack() {
        // A failure offers only a retry; success goes to the menu after 0.1 s.
        if (this.rCode != WWW_RESULT.Success) {
            DialogManager.Instance.ShowRetryDialog(
                StringUtility.ERROR_COMMUNICATION_TITLE,
                StringUtility.COMMUNICATION_GO_RETRY,
                errorCode,
                delegate() {
                    isFailedRetry = true;
                    WWWFailedRequest();
                },
                false
            );
        } else {
            Invoke("GoToMenu", 0.1f);
        }
    }

    private bool isBattleFailedRequestRetry = false;

    /// <summary>
    /// Same pattern as WWWClearRequest, with the BattleFailed type and the battle-failed request.
    /// </summary>
    private void WWWBattleFailedRequest() {
        input.OnLock();
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
        if (isBattleFailedRequestRetry) {
            this.isBattleFailedRequestRetry = false;
            WWWManager.Instance.Retry(this);
        } else {
            this.wwwType = WWWType.BattleFailed;
            GamePlayManager.Instance.BattleFailedRequest(this);
        }
    }

    private void BattleFailedCallBack() {
        if (this.rCode != WWW_RESULT.Success) {
            DialogManager.Instance.ShowRetryDialog(
                StringUtility.ERROR_COMMUNICATION_TITLE,
                StringUtility.COMMUNICATION_GO_RETRY,
                errorCode,
                delegate() {
                    isBattleFailedRequestRetry = true;
                    WWWBattleFailedRequest();
                },
                false
            );
        } else {
            // Success reuses ResultCallBack, so the guild offers also follow a lost battle.
            Invoke("ResultCallBack", 0.1f);
        }
    }

    /// <summary>
    /// Locks input and saves the result: the battle result in battle mode; otherwise the run
    /// result, and each enemy id returned for the current area index is marked checked in the book.
    /// Then it fades out and changes scene.
    /// </summary>
    public void GoToMenu() {
        input.OnLock();
        if (IsBattle) {
            GamePlayManager.Instance.SaveBattleResult();
        } else {
            GamePlayManager.Instance.SaveResult();
            int[] enemyIds = GamePlayManager.Instance.GetShowedEnemyIds(GamePlayManager.Instance.AreaIndex);
            foreach (int enemyId in enemyIds) {
                UserManager.Instance.UpdateBook(enemyId, GameUtility.BookStatus.Checked);
            }
        }
        fadeMask.FadeOut(FadeOutCallBack);
    }

    private void FadeOutCallBack() {
        SceneManager.Instance.GoToMenu(IsBattle ? GameUtility.TabType.Battle : GameUtility.TabType.Home, null);
    }

    private bool isContinueRequestRetry = false;

    /// <summary>
    /// Same pattern as WWWClearRequest, with the Continue type and the continue request.
    /// </summary>
    private void WWWContinueRequest() {
        input.OnLock();
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
        if (isContinueRequestRetry) {
            this.isContinueRequestRetry = false;
            WWWManager.Instance.Retry(this);
        } else {
            this.wwwType = WWWType.Continue;
            GamePlayManager.Instance.StartContinue(this);
        }
    }

    private void ContinueCallBack() {
        // A failure offers a retry or a return to the game-over dialog; success continues and
        // consumes one stone.
        if (this.rCode != WWW_RESULT.Success) {
            DialogManager.Instance.ShowRetryDialog(
                StringUtility.ERROR_COMMUNICATION_TITLE,
                StringUtility.COMMUNICATION_GO_RETRY,
                errorCode,
                delegate() {
                    isContinueRequestRetry = true;
                    WWWContinueRequest();
                },
                delegate() {
                    ShowGameOverDialog();
                },
                false
            );
        } else {
            DoContinue(true);
        }
    }

    /// <summary>
    /// Consumes one stone only when asked to; then hides the game-over cut-in with true and shows
    /// the continue overlay, whose callback is DidContinue.
    /// </summary>
    private void DoContinue(bool doConsumeStone) {
        if (doConsumeStone) {
            UserManager.Instance.ConsumeStone(1);
        }
        cutIn.GameOverHide(true, delegate() {
            overlayController.Show(GameOverlayViewController.OverlayView.Continue, this, DidContinue, true);
        });
    }

    /// <summary>
    /// Deletes the continue hash so it cannot be replayed, clears the queues, gives the turn to the
    /// player, revives the field and units and rebuilds the leader skills from scratch. isContinue
    /// makes ShowArea show the players at once, and resume data is saved before the overlay hides.
    /// </summary>
    private void DidContinue() {
        SaveManager.Instance.DeleteContinueHash();
        judgeQue.Clear();
        reflectQue.Clear();
        CurrentTurn = GameUtility.UnitStand.Player;
        fieldRoot.DoContinue();
        MoveRange.HideMoveRange(false);
        unitRoot.Continue();
        fieldRoot.SetSlate4Continue();
        ResetLeaderSkill();
        LeaderSkill.DoSetPlayer();
        guiController.Continue();
        isContinue = true;
        GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, false);
        Invoke("HideContinue", 0.2f);
    }

    private void HideContinue() {
        overlayController.Hide(DidHideContinue);
    }

    private void DidHideContinue() {
        ShowArea();
    }

    /// <summary>
    /// Lets the target arrows animate only for the first ShowAttackTargetMark after a pick or an
    /// enemy attack start; StartTargetMoveIocn clears it.
    /// </summary>
    private bool isFirstTargetMoveAction = false;

    /// <summary>
    /// Rebuilds the marks for one side. For each living unit of that side without status bit 512,
    /// every range direction with a distance of at least 1 that lands on a unit of the other side
    /// counts as a hit; the totals go to each target's combo display, and arrows of non-large
    /// attackers are registered for animation.
    /// </summary>
    private void ShowAttackTargetMark(GameUtility.UnitStand stand) {
        HideAttackTargetMark(false);
        attackTargetStab.Clear();
        for (int col = 0; col < GameUtility.FIELD_COL; col++) {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
                GameObject unitObject = unitRoot.GetUnit(col, row);
                if (unitObject == null) {
                    continue;
                }
                UnitController unit = unitObject.GetComponent<UnitController>();
                if (unit.Dead || unit.Stand != stand || ((unit.Status & 512) > 0)) {
                    continue;
                }
                // The dragged unit is left out while it hovers over an out-of-range cell.
                if (unit.Uid == this.cuid && this.isCurrentUnitOutOfRange) {
                    continue;
                }

                // The range comes from the part index of this cell, so each cell of a large unit
                // uses its own range.
                int[,] atkRange = unit.GetAtkRange(unitRoot.GetUnitIndex(col, row));
                for (int i = 0; i < 3; i++) {
                    for (int j = 0; j < 3; j++) {
                        if (i == 1 && j == 1) {
                            continue;
                        }
                        int interval = atkRange[i, j];
                        if (interval < 1) {
                            continue;
                        }
                        // Example: i=0, j=2 with distance 2 from (3, 1) targets (1, 3).
                        int atkCol = col + (i - 1) * interval;
                        int atkRow = row + (j - 1) * interval;
                        if (atkCol < 0 || atkCol >= GameUtility.FIELD_COL || atkRow < 0 || atkRow >= GameUtility.FIELD_ROW) {
                            continue;
                        }
                        GameObject atkObj = unitRoot.GetUnit(atkCol, atkRow);
                        if (atkObj == null) {
                            continue;
                        }
                        UnitController atker = atkObj.GetComponent<UnitController>();
                        if (atker.Stand != unit.Stand) {
                            if (attackTargetStab.ContainsKey(atker.Uid)) {
                                // StAttackTarget is a struct, so the updated copy must be written
                                // back into the dictionary.
                                StAttackTarget target = attackTargetStab[atker.Uid];
                                target.comboCount += unit.AtkCnt;
                                target.unitCount++;
                                attackTargetStab[atker.Uid] = target;
                            } else {
                                attackTargetStab.Add(atker.Uid, new StAttackTarget(atker, unit.AtkCnt));
                            }
                            if (unit.Size != GameUtility.Size.Large) {
                                unit.AtkArrowInit(i, j, atker.WorldPosition);
                                StTargetIcon info = new StTargetIcon(null, unit, i, j);
                                this.targetMoveIconArray.Add(info);
                            }
                        }
                    }
                }
            }
        }
        foreach (StAttackTarget target in attackTargetStab.Values) {
            target.unit.SetComboCount(target.comboCount, target.unitCount > 1);
        }
        StartTargetMoveIocn();
    }

    private void StartTargetMoveIocn() {
        if (isFirstTargetMoveAction && targetMoveIconArray.Count > 0) {
            unitRoot.StartTargetIconAnimation();
            PlayTargetMoveIcon();
            isFirstTargetMoveAction = false;
        }
    }

    /// <summary>
    /// Hides the combo counts on every unit and resets the registered arrows; returns the longest
    /// hide time, which StartHideAttackTargetMark uses as the wait before skills.
    /// </summary>
    private float HideAttackTargetMark(bool animated) {
        float max = 0f;
        for (int col = 0; col < GameUtility.FIELD_COL; col++) {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++) {
                GameObject unitObject = unitRoot.GetUnit(col, row);
                if (unitObject == null) {
                    continue;
                }
                UnitController unit = unitObject.GetComponent<UnitController>();
                float delayTime = unit.HideComboCount(animated);
                max = Mathf.Max(max, delayTime);
            }
        }
        ClearTargetMoveIconArray();
        return max;
    }

    /// <summary>
    /// Calls AtkArrowInit with only the slot to reset each registered arrow, then empties the list.
    /// </summary>
    private void ClearTargetMoveIconArray() {
        foreach (StTargetIcon info in this.targetMoveIconArray) {
            info.attacker.AtkArrowInit(info.atkCol, info.atkRow);
        }
        targetMoveIconArray.Clear();
    }

    public void PlayTargetMoveIcon() {
        this.targetMoveIconAnimationTimer = 0f;
        this.isTargetMoveIconAnimation = true;
    }

    public void StopTargetMoveIcon() {
        this.targetMoveIconAnimationTimer = 0f;
        this.isTargetMoveIconAnimation = false;
    }

    public AudioClip cursorSE;
    public AudioClip unitStopSE;

    private void CursorSEPlay() {
        SoundManager.Instance.PlayOneShot(cursorSE);
    }

    private void UnitStopSEPlay() {
        SoundManager.Instance.PlayOneShot(unitStopSE);
    }

    /// <summary>
    /// Skills of type Soon fire at once with input locked and end through UnitSkillUseCallBack.
    /// Other skills are only readied: the unit gets the next chain number, e.g. the third readied
    /// unit gets 3, and the skill fires in StartSkillAction after the move. The ready order is
    /// saved for resume.
    /// </summary>
    public void ReadyUnitSkill(int uid) {
        GameObject obj = unitRoot.GetUnit(uid);
        UnitController unit = obj.GetComponent<UnitController>();
        SkillMasterModel skill = MasterManager.Instance.GetSkill(unit.Skill);
        if (skill == null) {
            return;
        }
        if (skill.type == SkillType.Soon) {
            input.OnLock();
            unit.OnSkill(UnitSkillUseCallBack);
        } else {
            unit.SkillReady = ++ChainSkillStackCount;
            GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, true);
            input.OffLock(0.2f);
        }
    }

    /// <summary>
    /// Orders by ascending SkillReady, with null before any unit.
    /// </summary>
    private static int CompareBySkillReady(UnitController a, UnitController b) {
        if (a == null && b == null) {
            return 0;
        } else if (a == null) {
            return -1;
        } else if (b == null) {
            return 1;
        } else {
            return a.SkillReady - b.SkillReady;
        }
    }

    /// <summary>
    /// Clears this unit's number and renumbers the remaining readied player units 1..n in their
    /// previous order, e.g. 1, 3 and 4 after cancelling 2 become 1, 2 and 3; the chain count
    /// becomes n.
    /// </summary>
    public void CancelSkill(int uid) {
        GameObject unitObject = unitRoot.GetUnit(uid);
        UnitController unit = unitObject.GetComponent<UnitController>();
        unit.SkillReady = 0;
        List<UnitController> lists = new List<UnitController>();
        List<UnitController> units = unitRoot.GetPlayerUnits();
        foreach (UnitController unit1 in units) {
            if (unit1.SkillReady > 0) {
                lists.Add(unit1);
            }
        }
        lists.Sort(CompareBySkillReady);
        int readyCnt = 0;
        foreach (UnitController unit1 in lists) {
            unit1.SkillReady = ++readyCnt;
        }
        ChainSkillStackCount = readyCnt;
        GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, true);
        input.OffLock(0.2f);
    }

    /// <summary>
    /// Immediate-skill path: dead units are removed, then through Update come the end check, drop
    /// items, item pickup, and finally the save and unlock.
    /// </summary>
    private void UnitSkillUseCallBack(UnitController unit, ushort hkey) {
        RemoveDeadUnits();
        UnitWaitPlayAction = UnitSkillUseWaitAction;
    }

    private void UnitSkillUseWaitAction() {
        GameMainHandler isGameEndHandler = IsGameEnd();
        if (isGameEndHandler == null) {
            isGameEndHandler = UnitSkillUseNextAction;
        }
        DropItemCheck(isGameEndHandler);
    }

    private void UnitSkillUseNextAction() {
        GetItem("UnitSkillUseNextActionExec");
    }

    private void UnitSkillUseNextActionExec() {
        GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, true);
        input.OffLock(0.2f);
    }

    /// <summary>
    /// PlayOnStop and PlayOnPlay pause and resume Update's hand-off of UnitWaitPlayAction around
    /// tutorial explanations.
    /// </summary>
    public void PlayOnStop() {
        this.isStopPlay = true;
    }

    public void PlayOnPlay() {
        this.isStopPlay = false;
    }

    /// <summary>
    /// Runs every frame from Update; both animations return at once unless the tutorial has started
    /// them.
    /// </summary>
    private void TutorialUpdate(float deltaTime) {
        PopUnitAnimation(deltaTime);
        PumpArrowAnimation(deltaTime);
    }

    /// <summary>
    /// Tutorial only: reaching the clear in step Finish1 or Finish2 ends the tutorial with the
    /// matching next state.
    /// </summary>
    private void TutorialFloorClear() {
        if (!GameManager.Instance.IsPlayTutorial) {
            return;
        }
        if (GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.Finish1) {
            GameManager.Instance.FinishTutorial(GameUtility.TutorialState.DeckEditStart);
        }
        if (GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.Finish2) {
            GameManager.Instance.FinishTutorial(GameUtility.TutorialState.Gacha600);
        }
    }

    /// <summary>
    /// Pops every unit of a side each popIntervalTime; PlayPopLeaderUnit pops only the side's
    /// leader, and a list filled by PlayPopUnit takes priority over both.
    /// </summary>
    public void PlayPopUnits(GameUtility.UnitStand stand) {
        popUnitStand = stand;
        popIntervalTimer = 0f;
        isPopLeaderOnly = false;
        isPopPlayerUnits = true;
    }

    public void PlayPopLeaderUnit(GameUtility.UnitStand stand) {
        popUnitStand = stand;
        popIntervalTimer = 0f;
        isPopLeaderOnly = true;
        isPopPlayerUnits = true;
    }

    public void PlayPopUnit(int col, int row) {
        if (popUnitArray == null) {
            popUnitArray = new List<UnitController>();
        }
        GameObject unitObject = unitRoot.GetUnit(col, row);
        popUnitArray.Add(unitObject.GetComponent<UnitController>());
        popIntervalTimer = 0f;
        isPopPlayerUnits = true;
    }

    public void StopPopUnits() {
        popIntervalTimer = 0f;
        isPopLeaderOnly = false;
        isPopPlayerUnits = false;
        if (popUnitArray != null) {
            popUnitArray.Clear();
        }
    }

    private bool isPopPlayerUnits = false;
    private GameUtility.UnitStand popUnitStand;
    private bool isPopLeaderOnly = false;
    private List<UnitController> popUnitArray;
    private float popIntervalTimer = 0f;
    private float popIntervalTime = 1f;

    /// <summary>
    /// Once the timer passes 1 s, listed units pop 0.2 s apart in list order (0, 0.2, 0.4 s and so
    /// on); without a list, the side's leader pops at 0 and the others at 0.2 s, or only the leader
    /// in leader-only mode.
    /// </summary>
    private void PopUnitAnimation(float deltaTime) {
        if (!isPopPlayerUnits) {
            return;
        }
        popIntervalTimer += deltaTime;
        if (popIntervalTimer > popIntervalTime) {
            if (popUnitArray != null && popUnitArray.Count > 0) {
                int index = 0;
                foreach (UnitController unit in popUnitArray) {
                    unit.PlayPopAction(index * 0.2f);
                    index++;
                }
            } else {
                List<UnitController> units = popUnitStand == GameUtility.UnitStand.Player ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
                foreach (UnitController unit in units) {
                    if (!unit.Leader && isPopLeaderOnly) {
                        continue;
                    }
                    unit.PlayPopAction(unit.Leader ? 0f : 0.2f);
                }
            }
            popIntervalTimer = 0f;
        }
    }

    public void PlayPumpArrow() {
        pumpArrowIntervalTimer = 0f;
        isPumpArrow = true;
    }

    public void StopPumpArrow() {
        pumpArrowIntervalTimer = 0f;
        isPumpArrow = false;
    }

    private bool isPumpArrow = false;
    private float pumpArrowIntervalTimer = 0f;
    private float pumpArrowIntervalTime = 0.6f;

    /// <summary>
    /// Every 0.6 s the arrow pump is replayed on every player and enemy unit.
    /// </summary>
    private void PumpArrowAnimation(float deltaTime) {
        if (!isPumpArrow) {
            return;
        }
        pumpArrowIntervalTimer += deltaTime;
        if (pumpArrowIntervalTimer > pumpArrowIntervalTime) {
            List<UnitController> players = unitRoot.GetPlayerUnits();
            List<UnitController> enemys = unitRoot.GetEnemyUnits();
            foreach (UnitController player in players) {
                player.PlayPumpArrow();
            }
            foreach (UnitController enemy in enemys) {
                enemy.PlayPumpArrow();
            }
            pumpArrowIntervalTimer = 0f;
        }
    }

    public void AttachPlayerHpArrow() {
        List<UnitController> units = unitRoot.GetPlayerUnits();
        foreach (UnitController unit in units) {
            unit.AttachTutorialHpArrow();
        }
    }

    /// <summary>
    /// Puts the tutorial arrow on the field cell at the given column and row.
    /// </summary>
    public void AttachFieldArrow(int col, int row) {
        GameObject fieldObject = fieldRoot.GetField(col, row);
        FieldController field = fieldObject.GetComponent<FieldController>();
        field.AttachTutorialArrow();
    }

    public void AttachDoubleTap() {
        List<UnitController> units = unitRoot.GetPlayerUnits();
        foreach (UnitController unit in units) {
            unit.AttachTutorialDubleTap();
        }
    }

    public void AttachSkillReadyArrow() {
        guiController.ShowTutorialSkillReadyArrow();
    }

    /// <summary>
    /// Sets the first leader's SkillPoint to 0 before showing the leader skill arrow.
    /// </summary>
    public void AttachSkillLeaderArrow() {
        List<UnitController> units = unitRoot.GetPlayerUnits();
        foreach (UnitController unit in units) {
            if (unit.Leader) {
                unit.SkillPoint = 0;
                break;
            }
        }
        guiController.ShowTutorialSkillLeaderArrow();
    }

    public void DetachTutorialArrow() {
        GameManager.Instance.DestroyTutorialArrow();
    }

    public void ShowMoveRange(int col, int row, GameUtility.UnitStand stand) {
        fieldRoot.ShowMoveRange(col, row, stand);
    }

    public void HideMoveRange() {
        fieldRoot.HideMoveRange();
    }

    private void ShowTutorialNotMoveUnitDialog() {
        DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_SELECT_NOT_MOVE_UNIT, GameUtility.TutorialPosition.GameLower, null, false);
    }

    public void DoFlash(Color color) {
        fadeMask.DoFlash(color);
    }
}
