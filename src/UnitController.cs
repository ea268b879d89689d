/*
 * Drives one board unit in the battle scene. It exposes the unit's GameUnitModel stats with buff,
 * leader-skill and floor-item modifiers, works out damage, critical hits, dodges and recovery, and
 * plays the unit's procedural movements through per-frame timers. Callers start actions with
 * OnAttack, OnCombo, MoveTo, MoveFadeOut, OnSkill or StartAreaMove, and learn that an action has
 * finished through UnitHandler callbacks that carry the shared handlerKey. Update ticks each
 * animation whose bit is set in isAnimation, plays queued attacks one at a time, starts queued hit
 * shakes, and then runs the death and removal steps once nothing is Playing. Damage lowers Hp at
 * once, while coroutines delay the hit effects, numbers and shake so that several hits spread out
 * in time. Build must run before most members, because nearly every property reads model and Build
 * creates the HP gauge, sprite and skill component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SkillKind = Skill.SkillKind;
using SkillType = Skill.SkillType;

public class UnitController : FactoryProductController {
    public GameObject Root;
    public GameObject SpriteRoot;
    private GameObject unitSprite;
    public GameObject UnitAtkRoot;
    public GameObject BottomEffectRoot;
    public GameObject HpRoot;
    private GameObject HpObject;
    private UnitHpGaugeController hpGauge;
    public GameObject ReaderMarkObject;
    public GameObject skillReadyObject;
    private tk2dCustomSprite skillReadySprite;
    public GameObject StrongObject;
    private AnimationController strongIcon;
    public GameObject targetIconObject;
    private TargetIconController targetIcon;
    public GameObject statusIcons;
    private ArrayList buffIconArray = new ArrayList();
    protected UnitRootController unitRoot;
    private UnitAtkTextController unitAtkText;
    public GameObject fieldItemRoot;
    public GameObject abilityObj;
    private UnitAbilityController abilityIcons;
    public AudioClip SkillStandbySE;
    public AudioClip DeadSE;
    public AudioClip fieldItemGetSE;
    protected GameUnitModel model;
    private Vector3 defaultPosition = Vector3.zero;
    /// <summary>
    /// Per-cell arrow controllers in the same 3x3 layout as the attack range; a null entry means
    /// that cell shows no arrow.
    /// </summary>
    private AttackArrowController[,] attackArrow = new AttackArrowController[3, 3];
    protected SkillController skillCtl;
    private bool isDropItem;
    private bool readyDeadAction;
    private int comboCount;
    private bool isCombo;
    private bool moving;
    protected AnimationController unitSpriteAnimation;
    private Vector3 unitSpritePosition;
    private bool isOnMove;
    private int totalComboNum = 1;
    /// <summary>
    /// Attacks wait here so that only one plays at a time: Update dequeues the next entry only
    /// while attacking is false, and FinishAttack clears that flag.
    /// </summary>
    private Queue<StAttackStack> attackQue = new Queue<StAttackStack>();
    public GameObject[] attackArrows;
    private UnitHandler attacked;
    private UnitHandler comboFinish;
    private UnitHandler finishMove;
    private UnitHandler finishMoveFadeOut;
    protected UnitHandler skillFinish;
    /// <summary>
    /// One key is shared by all callbacks; PlayAttack, OnCombo, MoveTo and MoveFadeOut each
    /// overwrite it, so a callback fires with the key of the most recent of those calls.
    /// </summary>
    private ushort handlerKey;
    private bool isComboAttack;
    private bool isLastAttack;
    private GameUtility.AttackType atkType;
    /// <summary>
    /// Arguments of one OnAttack call, held until PlayAttack can run them.
    /// </summary>
    private struct StAttackStack {
        public List<UnitController> targets;
        public GameUtility.MoveDir dir;
        public GameUtility.AttackType type;
        public UnitHandler m;
        public ushort hKey;
    }
    private bool attacking;
    /// <summary>
    /// Bit set of running animations, built from the power-of-two constants below. A timer routine
    /// runs only while its bit is set and clears it with XOR when it ends, so that XOR must only
    /// run while the bit is known to be set.
    /// </summary>
    protected int isAnimation;
    /// <summary>
    /// True while a hit or dodge coroutine is still waiting, so that Playing stays true before the
    /// coroutine sets its animation bit.
    /// </summary>
    private bool isReadyAnimation;
    protected readonly int isShowAnimation = 1;
    protected readonly int isAreaMoveAnimation = 2;
    protected readonly int isLSkillPopAnimation = 4;
    protected readonly int isComboAnimation = 8;
    protected readonly int isAttackWaitAnimation = 16;
    protected readonly int isAttackAnimation = 32;
    protected readonly int isDodgeAnimation = 64;
    protected readonly int isReceiveAnimation = 128;
    protected readonly int isDeadAnimation = 256;
    protected readonly int isMoveAnimation = 512;
    protected readonly int isMoveFadeOutAnimation = 1024;
    protected float showAnimationTimer;
    protected float showAnimationTime = 0.3f;
    public virtual float ShowDelayTime {
		get {
			return 0.2f;
		}
	}
	private Vector3 areaMoveStartPosition = Vector3.zero;
    private float areaMoveAnimationTimer;
    private readonly float areaMoveAnimationTime = 0.3f;
    /// <summary>
    /// Two cells' width, gap included: how far right of its slot a player unit starts before it
    /// slides in.
    /// </summary>
    private readonly float playerShowMoveLength = (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * 2;
    private float attackWaitAnimationTimer;
    private readonly float attackWaitAnimationTime = 0.2f;
    private readonly float attackWaitMoveLength = 25.0f;
    private float attackAnimationTimer;
    private readonly float attackAnimationTime = 0.22f;
    /// <summary>
    /// False during the lunge toward the target and true during the return.
    /// </summary>
    private bool attackAnimationCounter;
    private Vector3 attackVector;
    private readonly float attackMoveLength = 50.0f;
    private GameUtility.MoveDir attackDir;
    private ArrayList attackTargets = new ArrayList();
    private float dodgeAnimationTimer;
    private readonly float dodgeAnimationTime = 0.2f;
    private Vector3 dodgeVector;
    private readonly float dodgeMoveLength = 50.0f;
    private float receiveAnimationTimer;
    private readonly float receiveAnimationTime = 0.12f;
    private float receiveAnimationRad;
    private Vector2 startReceiveOffset = Vector2.zero;
    private float startReceiveRad;
    private float receiveMoveLength = 10.0f;
    private float deadAnimationTimer;
    private float comboAnimationTimer;
    public static readonly float comboAnimationTime = 0.4f;
    private readonly float comboMoveLength = 50.0f;
    private float lSkillPopAnimationTimer;
    public static readonly float lSkillPopAnimationTime = 0.3f;
    private readonly float lSkillPopAnimScale = 1.4f;
    private Vector3 startMovePos;
    private Vector3 endMovePos;
    private Vector3 finishMovePos;
    private float moveAnimationTimer;
    private readonly float moveAnimationTime = 0.3f;
    private float moveFadeOutTimer;
    private float moveFadeOutSpeed = 1.0f;
    private readonly float moveFadeOutTime = 0.2f;
    private bool isMoveFadeOuting;
    private bool isSkillReadyIconAnimation;
    private float skillReadyIconAnimationTimer;
    private float skillReadyIconAnimationTime = 0.2f;
    /// <summary>
    /// Counter labels pushed by PlayAttack; each FinishAttack pops and hides one.
    /// </summary>
    private Stack counterTextStack = new Stack();
    private bool isRemove;
    /// <summary>
    /// Combo hits received so far. It sets each hit's delay, the combo text and the attack sound,
    /// and ResetCombo clears it.
    /// </summary>
    private int comboNum;
    private bool isShowStrongIcon;
    private float addAttackAnimationTimer;
    /// <summary>
    /// isAddAttackAnimation is true while the follow-up lunge runs. isStartAddAttackAnimation stays
    /// true until FinishAttack, so the follow-up happens at most once per attack.
    /// </summary>
    private bool isAddAttackAnimation;
    private bool isStartAddAttackAnimation;
    protected bool showAttackArrow;
	private bool isMoved;
    /// <summary>
    /// Flipped on every attribute hit so that attack effects alternate between left and right.
    /// </summary>
    private bool atkEffectLeft;
    private GameUtility.Dir dmgTxtDir = GameUtility.Dir.Right;
    /// <summary>
    /// Fixed z values for effects and texts; PlayEffect and SetText replace the z of the computed
    /// position with one of them.
    /// </summary>
    public static readonly float layer1 = -120f;
    public static readonly float layer2 = -320f;
    public static readonly float layer3 = -550f;
    public static readonly float layer4 = -552f;
    public static readonly float layer5 = -554f;
    /// <summary>
    /// Step of the visual delay per hit: hit i of a multi-hit attack shows i × 0.08 s late, and
    /// combo hits use the running comboNum instead of i.
    /// </summary>
    private readonly float _atkDelayTime = 0.08f;
    /// <summary>
    /// Pending hit shakes. StartReceiveAnimation enqueues one per hit on a unit that is not
    /// invincible, and Update starts the next only after the current shake's bit clears, so rapid
    /// hits shake one after another instead of overlapping.
    /// </summary>
    private Queue<StReceiveData> receiveQue = new Queue<StReceiveData>();
    private struct StReceiveData {
        public float moveLength;
        public StReceiveData(float _moveLength) {
            moveLength = _moveLength;
        }
    }
    private ComboTextController comboText;
    /// <summary>
    /// StartNextArea compares these values by order, so the declaration order is part of the logic.
    /// </summary>
    enum TurnState {
        startPlayerTurn,
        endPlayerTurn,
        startEnemyTurn,
        endEnemyTurn
    }
    private static String TAG = "UnitController";
    // 属性相性
    private static GameUtility.Affinity[,] affTable = {
        {GameUtility.Affinity.Normal, GameUtility.Affinity.Strong, GameUtility.Affinity.Weak, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal},
        {GameUtility.Affinity.Weak, GameUtility.Affinity.Normal, GameUtility.Affinity.Strong, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal},
        {GameUtility.Affinity.Strong, GameUtility.Affinity.Weak, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal},
        {GameUtility.Affinity.Normal, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal, GameUtility.Affinity.Weak},
        {GameUtility.Affinity.Normal, GameUtility.Affinity.Normal, GameUtility.Affinity.Normal, GameUtility.Affinity.Weak, GameUtility.Affinity.Normal}

    };
    /**
    ** 情報
    */
    public GameUnitModel Model {
        get {
            return model;
        }
    }
    public int Uid {
        get {
            return model.Uid;
        }
    }
    public int Id {
        get {
            return model.Id;
        }
    }
    public int Lv {
        get {
            return model.Lv;
        }
    }
    /// <summary>
    /// Clamps to the range 0 to MaxHp before storing; for example, 50 HP taking 80 damage stores 0.
    /// Reaching 0 sets Dead, and the death bookkeeping runs before model.Hp is written. Raising HP
    /// above 0 never clears Dead; the tutorial clears it through TutorialRecoveryDead.
    /// </summary>
    public int Hp {
        get {
            return model.Hp;
        }
        set {
            int val = value;
            if (val > MaxHp) {
                val = MaxHp;
            }
            else if (val < 0) {
                val = 0;
            }
            if (val == 0) {
                Dead = true;
            }
            model.Hp = val;
        }
    }
    public int MaxHp {
        get {
            return model.MaxHp;
        }
    }
    public int TotalDmg {
        get {
            return model.TotalDmg;
        }
        set {
            model.TotalDmg = value;
        }
    }
    public int ReceiveMaxCombo {
        get {
            return model.ReceiveMaxCombo;
        }
        set {
            // Only ever grows during a turn. EndTurn resets it by setting the model value directly
            // to 0.
            if (model.ReceiveMaxCombo > value) {
                return;
            }
            model.ReceiveMaxCombo = value;
        }
    }

    public GameUtility.Ability Ability {
        get {
            return model.Ability;
        }
    }
    public GameUtility.Attr Attr {
        get {
            return model.Attr;
        }
    }
    public GameUtility.Attr Sub1Attr {
        get {
            return model.Sub1Attr;
        }
    }
    public int Sub1AttrLv {
        get {
            return model.Sub1AttrLv;
        }
    }
    public GameUtility.Attr Sub2Attr {
        get {
            return model.Sub2Attr;
        }
    }
    public int Sub2AttrLv {
        get {
            return model.Sub2AttrLv;
        }
    }
    public int Cost {
        get {
            return model.Cost;
        }
    }
    /// <summary>
    /// 攻撃力を算出する
    /// </summary>
    private int Atk {
        // AtkUp wins over AtkDown if both bits are set, although AttachBuff removes the opposite
        // buff. StatusVal holds a percentage: a base of 200 with AtkUp 150 gives 300, and with
        // AtkDown 50 gives 100. The result is never below 1.
        get {
            int atk = model.Atk;
            if((Status & (int)BuffType.AtkUp) > 0) {
                atk = (int)(atk * (StatusVal[GameUtility.GetBuffTypeIndex(BuffType.AtkUp)] / 100f));
            }
            else if((Status & (int)BuffType.AtkDown) > 0) {
                atk = (int)(atk * (StatusVal[GameUtility.GetBuffTypeIndex(BuffType.AtkDown)] / 100f));
            }
            if (atk < 1) atk = 1;
            return atk;
        }
    }
	/// <summary>
	/// Adds the leader AtkUp rate on top of Atk, but only while the leader skill is active; for
	/// example, Atk 300 with a leader value of 120 gives 360. The result is truncated to int at the
	/// end.
	/// </summary>
	public int AtkWithLSkill {
        get {
			float atk = Atk;
			if (EnableLeaderSkill && ( LeaderStatus & (int)BuffType.AtkUp ) > 0) {
				atk *= LSkillAtkRate;
			}
            return (int) atk;
        }
    }
    /// <summary>
    /// Leader AtkUp percent from column 0, read as a multiplier that is never below 1. A stored 80
    /// reads as 1.0, so this rate can only raise attack.
    /// </summary>
    private float LSkillAtkRate
    {
        get
        {
            float percentage = LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.AtkUp), 0]/100f;
            if (percentage < 1f)
                percentage = 1f;
            return percentage;
        }
    }
    /// <summary>
    /// 攻撃力を算出する、属性補正あり
    /// </summary>
    /// <param name="defAttr">防御対象の属性</param>
    public int GetExpectDmg(GameUtility.Attr defAttr,
                             GameUtility.Attr defSub1Attr, int defSub1AttrLv,
                             GameUtility.Attr defSub2Attr, int defSub2AttrLv) {
        // Predicts one full attack against the given defender. It takes the leader-adjusted
        // attack, applies the floor item's attack effect without spending it (the return value is
        // ignored), applies attribute affinity, and multiplies by the hit count. Combo, critical
        // hits and defence are not included.
        int baseVal = AtkWithLSkill;
        GetAttackData(ref baseVal);
        int val = GetAttrDamage(baseVal, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv,
                                 defAttr, defSub1Attr, defSub1AttrLv, defSub2Attr, defSub2AttrLv);

        return val * AtkCnt;

    }
    /// <summary>
    /// 攻撃回数
    /// </summary>
    public int AtkCnt {
        get {
            return model.AtkCnt;
        }
    }

    /// <summary>
    /// 防御力を算出する
    /// </summary>
    public int Def {
        // Only DefDown changes the stat here; DefUp is applied later in ReceiveAttack as a damage
        // multiplier. The result is never below 0.
        get {
            int def = model.Def;
            if((Status & (int)BuffType.DefDown) > 0) {
                def = (int)(def * (StatusVal[GameUtility.GetBuffTypeIndex(BuffType.DefDown)] / 100f));
            }
            if (def < 0) def = 0;
            return def;
        }
    }
    public GameUtility.Size Size {
        get {
            return model.Size;
        }
    }

    /// <summary>
    /// 状態異常を取得、設定する
    /// </summary>
    public int Status {
        get {
            return model.Status;
        }
        set {
            model.Status = value;
        }
    }
    /// <summary>
    /// 状態異常各々の残りターン
    /// </summary>
    public int[] StatusCnt {
        get {
            return model.StatusCnt;
        }
    }
    /// <summary>
    /// 状態異常各々の詳細
    /// </summary>
    public int[] StatusVal {
        get {
            return model.StatusVal;
        }
    }
    public int TurnSequence {
        get {
            return model.TurnSequence;
        }
        set {
            model.TurnSequence = value;
        }
    }
    /// <summary>
    /// リーダー効果を取得、設定する
    /// </summary>
    public int LeaderStatus {
        get {
            return model.LeaderStatus;
        }
        private set {
            model.LeaderStatus = value;
        }
    }
    /// <summary>
    /// リーダー効果各々の詳細
    /// </summary>
    public int[,] LeaderStatusVal {
        get {
            return model.LeaderStatusVal;
        }
    }
    public void RemoveLeaderSkillBuff() {
        LeaderStatus = 0;
    }
    /// <summary>
    /// リーダースキルが有効かどうか
    /// </summary>
    public bool EnableLeaderSkill {
        // Active only on turns where the owning side's LeaderSkillInterval has counted down to 0;
        // the leader effects in this class check it before they apply.
        get {
            if(Stand == GameUtility.UnitStand.Player) {
                return GamePlayManager.Instance.Player.LeaderSkillInterval == 0;
            }
            else {
                return GamePlayManager.Instance.Enemy.LeaderSkillInterval == 0;
            }
        }
    }
    /// <summary>
    /// 支援専用スキルを使用できるかどうか
    /// </summary>
    public bool Leader {
        get {
            return model.Leader;
        }
    }
    private bool IsFirstTurn {
        get {
            return model.IsFirstTurn;
        }
        set {
            model.IsFirstTurn = value;
        }
    }
    /// <summary>
    /// プレイヤー、敵のどちらか
    /// </summary>
    public GameUtility.UnitStand Stand {
        get {
            return model.Stand;
        }
    }
    /// <summary>
    /// 盤面上での位置
    /// </summary>
    public int Index {
        get {
            return model.Index;
        }
    }
    /// <summary>
    /// ドラゴン化済みかどうか
    /// </summary>
    public bool Strong {
        // Player units are never strong. An enemy is strong when its full-turn attack reaches the
        // player's average max HP scaled by strongPercent; for example, 300 attack × 2 hits = 600
        // against an average of 1000 and a factor of 0.5 (500) qualifies.
        get {
            if (Stand == GameUtility.UnitStand.Player) return false;
            int HpAverage = GamePlayManager.Instance.Player.AverageMaxHp;
            return AtkWithLSkill * AtkCnt >= HpAverage * GameManager.Instance.strongPercent;
        }
    }
    /// <summary>
    /// 攻撃レンジ
    /// </summary>
    public int[,] AtkRange {
        get {
            return model.AtkRge;
        }
    }
    /// <summary>
    /// 盤面上での位置によって攻撃レンジの判定をずらす
    /// </summary>
    public int[,] GetAtkRange(int index) {
        // Normal units use the whole range. For a large unit, index 0 to 3 keeps only the three
        // range entries around one corner of the 3x3 grid: [0,0] for 0, [0,2] for 1, [2,0] for 2
        // and [2,2] for 3. All other entries are zero. Any other index on a large unit returns
        // null.
        if (Size == GameUtility.Size.Normal) {
            return model.AtkRge;
        }
        if (index == 0) {
            int[,] range = new int[3,3];
            range[0, 0] = model.AtkRge[0, 0]; range[0, 1] = model.AtkRge[0, 1];
            range[1, 0] = model.AtkRge[1, 0];
            return range;
        }
        if (index == 1) {
            int[,] range = new int[3,3];
            range[0, 1] = model.AtkRge[0, 1]; range[0, 2] = model.AtkRge[0, 2];
            range[1, 2] = model.AtkRge[1, 2];
            return range;
        }
        if (index == 2) {
            int[,] range = new int[3,3];
            range[1, 0] = model.AtkRge[1, 0]; 
            range[2, 0] = model.AtkRge[2, 0]; range[2, 1] = model.AtkRge[2, 1];
            return range;
        }
        if (index == 3) {
            int[,] range = new int[3,3];
            range[1, 2] = model.AtkRge[1, 2];
            range[2, 1] = model.AtkRge[2, 1]; range[2, 2] = model.AtkRge[2, 2];
            return range;
        }
        return null;
    }
    /// <summary>
    /// 移動レンジ
    /// </summary>
    public int[,] MvRge {
        get {
            return model.MvRge;
        }
    }
    /// <summary>
    /// スキルID
    /// </summary>
    public virtual int Skill {
        get {
            return model.Skill;
        }
    }
    /// <summary>
    /// スキル種別を取得
    /// </summary>
    public SkillType SType {
        // With no skill component the unit reports Chain type and Atk kind, and SkillRange reports
        // 0.
        get {
            if(skillCtl == null) {
                return SkillType.Chain;
            }
            return skillCtl.Type;
        }
    }
    public SkillKind SKind {
        get {
            if(skillCtl == null) {
                return SkillKind.Atk;
            }
            return skillCtl.Kind;
        }
    }
    /// <summary>
    /// スキルの発動レンジを取得
    /// </summary>
    public int SkillRange {
        get {
            if (skillCtl == null) return 0;
            return skillCtl.Range;
        }
    }
    /// <summary>
    /// スキル発動に必要なターン数
    /// </summary>
    public int SkillTurn {
        get {
            return model.SkillTurn;
        }
    }
    /// <summary>
    /// Turns left until the skill charges; StartTurn counts it down and OnSkill resets it to
    /// SkillTurn. Negative and unchanged values are ignored, and values above SkillTurn are
    /// clamped. Reaching 0 shows the collect-skill text, except for enemies when IsBattle is false.
    /// </summary>
    public int SkillPoint {
        get {
            return model.SkillPoint;
        }
        set {
            if (value < 0) return;
            if (model.SkillPoint == value) return;
            model.SkillPoint = value;

            if (model.SkillPoint > SkillTurn)
                model.SkillPoint = SkillTurn;
            else if (model.SkillPoint < 0)
                model.SkillPoint = 0;

            if (model.SkillPoint == 0) {
                if (GamePlayManager.Instance.IsBattle || Stand != GameUtility.UnitStand.Enemy) {
                    GameObject obj = GameFactory.Instance.CreateGameText(GameText.CollectSkill, 0);
                    SetText(obj, Vector3.zero, 0, layer1);
                    CollectSkillController txt = obj.GetComponent<CollectSkillController>();
                    txt.Show();
                }
            }
        }
    }
    /// <summary>
    /// 0 hides the ready icon. Any other value shows it, picks the sprite whose name is built from
    /// the value (2 gives ico_skill02) and restarts the icon's pulse in SkillReadyIconAnimation.
    /// </summary>
    public int SkillReady {
        get {
            return model.SkillReady;
        }
        set {
            if (model.SkillReady == value) return;
            model.SkillReady = value;
            if (value == 0) {
                skillReadyObject.SetActive(false);
            }
            else {
                skillReadyObject.SetActive(true);
                skillReadySprite.spriteId = skillReadySprite.GetSpriteIdByName("ico_skill0" + value);
                skillReadyIconAnimationTimer = 0f;
                isSkillReadyIconAnimation = true;
            }
        }
    }

    /// <summary>
    /// The coin reward scales with level; for example, CoinUp 5 at Lv 3 gives 15. UnitExp below
    /// works the same way with ExpUp.
    /// </summary>
    private int UnitCoin {
        get {
            return model.CoinUp * model.Lv;
        }
    }

    /// <summary>
    /// 経験値
    /// </summary>
    private int UnitExp {
        get {
            return model.ExpUp * model.Lv;
        }
    }

    /// <summary>
    /// 死亡フラグ
    /// </summary>
    public bool Dead {
        // Acts only when the value changes. Becoming dead books rewards through DeadGetItem, sets
        // readyDeadAction so that Update starts the fade once nothing else is playing, and
        // notifies the tutorial hook set by StopDead. Setting it back to false cancels a pending
        // death action.
        get {
            return model.Dead;
        }
        set {
            if (model.Dead == value) return;
            model.Dead = value;
            if (model.Dead) {
                DeadGetItem();
                readyDeadAction = true;
                if(whenDead != null) {
                    whenDead(this);
                }
            }
            else {
                readyDeadAction = false;
            }
        }
    }
    // 倒されたら、アイテムをゲット
    private void DeadGetItem() {
        // Rewards are booked the moment the unit dies, and DropItemAction later only shows the
        // drop. Player units and IsBattle mode get no rewards. Pawn drops pass a 0-based offset,
        // so Pawn03 adds pawn 2.
        if (Stand != GameUtility.UnitStand.Enemy || GamePlayManager.Instance.IsBattle) return;
        GamePlayManager.Instance.AddTotalExp(UnitExp);
        GamePlayManager.Instance.AddUnitCoin(UnitCoin);

        if (model.HasAward()) {
            GameUtility.DropItem item = GetDropItem();
            switch (item) {
            case GameUtility.DropItem.Coin:
                GamePlayManager.Instance.AddTreasureCoin(model.ANum);
                break;
            case GameUtility.DropItem.Ticket:
                GamePlayManager.Instance.AddTotalTicket(model.ANum);
                break;
            case GameUtility.DropItem.Pawn01:
            case GameUtility.DropItem.Pawn02:
            case GameUtility.DropItem.Pawn03:
            case GameUtility.DropItem.Pawn04:
                GamePlayManager.Instance.AddPawn((int)item - (int)GameUtility.DropItem.Pawn01);
                break;
            }
        }
    }

    private FieldItemUnitController FieldItem {
        get {
            return model.FieldItem;
        }
        set {
            model.FieldItem = value;
        }
    }
    /// <summary>
    /// Set when the unit moves or attacks after it picks up its floor item, and cleared by each new
    /// pickup. DecTurnFieldItem uses it to decide whether a use-limited move item spends a charge.
    /// </summary>
    private bool DidMoveFieldItemGeted {
        get {
            return model.DidMoveFieldItemGeted;
        }
        set {
            model.DidMoveFieldItemGeted = value;
        }
    }
    /// <summary>
    /// Stores the target number for the target icon; Update pushes it to the icon every frame.
    /// </summary>
    public void SetComboCount(int count, bool isCombo) {
        this.isCombo = isCombo;
        ComboCount = count;
    }

    /// <summary>
    /// Negative values are stored as 0.
    /// </summary>
    private int ComboCount {
        get {
            return comboCount;
        }
        set {
            if (comboCount == value) return;
            comboCount = value;
            if (comboCount < 0) comboCount = 0;
        }
    }
    /// <summary>
    /// 攻撃ターゲット確定の確定アイコンを消す
    /// </summary>
    /// <returns>アニメーション終了までの時間、アニメーションしない時は0</returns>
    public float HideComboCount(bool animated) {
        // Returns how long the caller should wait: the icon's hide time if it was showing a count
        // and animation was requested, otherwise 0.
        if (animated && ComboCount > 0) {
            targetIcon.StartComboAction();
            ComboCount = 0;
            return targetIcon.HideAnimtationTime;
        }
        else {
            ComboCount = 0;
            return 0;
        }
    }
    /// <summary>
    /// 攻撃ターゲットかどうか
    /// </summary>
    public void SetComboAction(int count) {
        targetIcon.SetComboAction(count);
    }

    /// <summary>
    /// 動かさない時の定位置、スクロールの影響を受けない字相対位置
    /// </summary>
    public Vector3 DefaultPosition {
        // Setting it also moves the transform, so the animations write through here and keep the
        // resting position and the shown position together.
        get {
            return defaultPosition;
        }
        set {
            gameObject.transform.localPosition = value;
            defaultPosition = value;
        }
    }

    /// <summary>
    /// While the unit is dragged its arrows are drawn at 1.2 scale, and OnIntervalAnimation skips
    /// the arrow pulse.
    /// </summary>
    public bool Moving {
        get {
            return moving;
        }
        set {
            moving = value;
            if (moving) {
                SetAttackArrowScale(1.2f);
            }
            else {
                SetAttackArrowScale(1f);
            }
        }
    }

    public Vector3 WorldPosition {
        get {
            return Root.transform.position;
        }
    }

    /// <summary>
    /// True while any animation bit is set, a hit coroutine is pending, a death has not started
    /// yet, the HP gauge is tweening or a shake is queued. Update holds back destruction until it
    /// is false.
    /// </summary>
    public bool Playing {
        get {
            return isAnimation > 0 || isReadyAnimation || readyDeadAction || hpGauge.IsDoing || receiveQue.Count > 0;
        }
    }

    /// <summary>
    /// Death waits until every other animation, hit coroutine, gauge tween and queued shake has
    /// ended, and while the tutorial hold from StopDead is in place.
    /// </summary>
    private bool OkDoDeading { 
        get {
            return Dead && isAnimation < 1 && !isReadyAnimation && !hpGauge.IsDoing && !isStopDeadAnimation && receiveQue.Count == 0;
        }
    }

    /// <summary>
    /// Large units fade more slowly because they also shake while fading.
    /// </summary>
    public float DeadAnimationTime {
        get {
            return Size == GameUtility.Size.Normal ? 0.6f : 2.0f;
        }
    }
    /// <summary>
    /// Delay of the next combo hit; comboNum 3 gives 0.24 s. ReceiveAttack raises comboNum once per
    /// combo hit.
    /// </summary>
    private float ComboDelayTime {
        get {
            return comboNum * _atkDelayTime;
        }
    }
    // コンボのリセット
    public void ResetCombo() {
        comboNum = 0;
    }

    private float AtkDelayTime(int cnt) {
        return cnt * _atkDelayTime;
    }

    /// <summary>
    /// Caches components of objects wired up in the inspector; these must exist before Build,
    /// SkillReady or any target-icon call runs.
    /// </summary>
    void Awake() {
        skillReadySprite = skillReadyObject.GetComponentInChildren<tk2dCustomSprite>();
        targetIcon = targetIconObject.GetComponent<TargetIconController>();
        abilityIcons = abilityObj.GetComponent<UnitAbilityController>();
    }

    /// <summary>
    /// Parents the new sprite under SpriteRoot and records SpriteRoot's resting offset, which the
    /// sprite animations return to. The sprite is flipped for player units with Dir 1 and for enemy
    /// units with Dir 0.
    /// </summary>
    void SetSprite(GameObject sprite) {
        sprite.transform.parent = SpriteRoot.transform;
        sprite.transform.localPosition = Vector3.zero;
        sprite.layer = gameObject.layer;
        unitSprite = sprite;
        unitSpritePosition = SpriteRoot.transform.localPosition;
        unitSpriteAnimation = sprite.GetComponent<AnimationController>();
        if ((Stand == GameUtility.UnitStand.Player && model.Dir == 1) ||
            (Stand == GameUtility.UnitStand.Enemy && model.Dir == 0)) {
            unitSpriteAnimation.Flip = true;
        }
        else {
            unitSpriteAnimation.Flip = false;
        }
        
    }
    /// <summary>
    /// Returns to the factories the pooled pieces created in Build, RefreshBuffIcon and
    /// SetFieldItem. RemoveFieldItem runs before HpObject is cleared.
    /// </summary>
    public virtual void Dispose() {
        foreach (GameObject obj in buffIconArray) {
            GameFactory.Instance.DestroyUnitStatusIcon(obj);
        }
        buffIconArray.Clear();

        UnitFactory.Instance.DestroyUnitAnim(unitSprite);
        unitSprite = null;

        GameFactory.Instance.DestroyUnitHpGauge(HpObject, Stand, Size);
        RemoveFieldItem();
        HpObject = null;
    }
    /// <summary>
    /// Readies a pooled controller for a new model. model is assigned before SetSprite because Id,
    /// Stand and Size read it. Arrows are laid out from the model's ranges and buff icons from its
    /// Status, and a floor item saved in the model is restored. The shake queue and combo counter
    /// are cleared so that nothing carries over from the previous unit.
    /// </summary>
    public void Build(GameUnitModel model) {
        Initialize ();
        isRemove = false;

        dmgTxtDir = GameUtility.Dir.Right;
        this.model = model;
        SetSprite(UnitFactory.Instance.CreateUnitAnim(Id, true));
        HpObject = GameFactory.Instance.CreateUnitHpGauge(Stand, Size);
        HpObject.transform.parent = HpRoot.transform;
        HpObject.transform.localPosition = Vector3.zero;
        hpGauge = HpObject.GetComponent<UnitHpGaugeController>();
        hpGauge.Setup(Hp, MaxHp, Attr);
        SetSkill();
        targetIcon.Build(HpRoot.transform.localPosition, Stand);
        abilityIcons.SetAbility(Ability);
        totalComboNum = AtkCnt;
        isComboAttack = false;
        SetAttackArrow();
        SetAttackArrowScale(1f);
        RefreshBuffIcon();
        unitSpriteAnimation.Play();
        moving = false; OffMove(false);
        ResumeFieldItem();
        ResetCombo();
        receiveQue.Clear();
    }

    /// <summary>
    /// Replaces any previous skill component. Skill ids of 0 or above 4200000 get no component and
    /// no ready icon. Otherwise the component type is looked up by the skill's cid and added to
    /// this GameObject, and then the ready icon is restored from SkillReady.
    /// </summary>
    protected virtual void SetSkill() {
        if (skillCtl != null) {
            Destroy(skillCtl);
        }
        if(Skill == 0 || Skill > 4200000) {
            skillReadyObject.SetActive(false);
            return;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(Skill);
        skillCtl = (SkillController)gameObject.AddComponent(MasterManager.Instance.GetSkillComponentName(skill.cid));
        if (skillCtl != null) {
            skillCtl.Build(skill);
        }
        if(SkillReady > 0) {
            skillReadyObject.SetActive(true);
            skillReadySprite.spriteId = skillReadySprite.GetSpriteIdByName("ico_skill0" + SkillReady);
        }
        else {
            skillReadyObject.SetActive(false);
        }
    }
    /// <summary>
    /// Enemies appear at once through a ShowUnit effect; player units slide in from the right and
    /// fade in through ShowAnimation. Without animation the unit is placed and made opaque
    /// immediately.
    /// </summary>
    public virtual void Show(bool animated) {
        gameObject.transform.localPosition = startPosition;
        if (animated) {
            if(Stand == GameUtility.UnitStand.Enemy) {
                GameEffect type = GameEffect.ShowUnit;
                GameObject obj = GameFactory.Instance.CreateEffect(type);
                PlayEffect(obj, Vector3.zero, 0, layer1);
            }
            else {
                showAnimationTime = 0.3f;
                showAnimationTimer = 0;
                isAnimation |= isShowAnimation;
            }
        }
        else {
            DefaultPosition = startPosition;
            SetColor(Color.white);
        }
    }
    /// <summary>
    /// Dead units keep their overlays hidden.
    /// </summary>
    public void AppearArea() {
        if (Dead) return;
        ShowParts();
    }    
    /// <summary>
    /// Restores the overlays that HideParts removes, including the current target count and the
    /// held floor item.
    /// </summary>
    private void ShowParts() {
        SetAttackArrow();
        ShowTextObject();
        targetIcon.SetCombo(ComboCount, isCombo);
        statusIcons.SetActive(true);
        abilityObj.SetActive(true);
        ShowLeaderIcon();
        if (FieldItem != null) {
            FieldItem.Show();
        }
    }

    private void HideParts() {
        RemoveAttackArrow();
        HideTextObject();
        targetIcon.SetCombo(0, false);
        statusIcons.SetActive(false);
        abilityObj.SetActive(false);
        HideLeaderIcon();
        if (FieldItem != null) {
            FieldItem.Hide();
        }
    }

    /// <summary>
    /// Shown at most once per unit, and only on its first turn while Strong holds. The icon plays
    /// its intro and then loops its idle animation.
    /// </summary>
    public void ShowStrongIcon() {
        if (!Strong || isShowStrongIcon || !IsFirstTurn) return;
        GameObject obj = GameFactory.Instance.CreateStrongIcon();
        strongIcon = obj.GetComponent<AnimationController>();
        obj.transform.parent = StrongObject.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Size == GameUtility.Size.Normal ? Vector3.one * 0.8f : Vector3.one;
        isShowStrongIcon = true;
        strongIcon.Play("icon_strong_in");
        strongIcon.PushAnim("icon_strong_idle");
    }
    /// <summary>
    /// The icon object goes back to the factory when its end animation finishes.
    /// </summary>
    public void HideStrongIcon() {
        if (!isShowStrongIcon) return;
        isShowStrongIcon = false;
        strongIcon.PlayToDisable("icon_strong_end", DidStrongIconHide);
    }
    private void DidStrongIconHide() {
        GameFactory.Instance.DestroyStrongIcon(strongIcon.gameObject);
    }

    /// <summary>
    /// Player leaders are always marked; enemy leaders are marked only in IsBattle mode.
    /// </summary>
    private void ShowLeaderIcon() {
        if (ReaderMarkObject == null) return;
        if (ReaderMarkObject.activeSelf) return;
        ReaderMarkObject.SetActive(model.Leader && (Stand == GameUtility.UnitStand.Player || GamePlayManager.Instance.IsBattle));
    }

    private void HideLeaderIcon() {
        if (ReaderMarkObject == null) return;
        if (!ReaderMarkObject.activeSelf) return;
        ReaderMarkObject.SetActive(false);
    }

    /// <summary>
    /// 登場予定時の定位置
    /// </summary>
    private Vector3 startPosition = Vector3.zero;
    /// <summary>
    /// Walks up the parent chain to find the UnitRootController unless one is already set. Drop
    /// items, flashes, unit lists and the field origin are all reached through it.
    /// </summary>
    void Start() {
        if (unitRoot == null) {
            Transform tr = transform;
            while ((bool)tr && tr.GetComponent<UnitRootController>() == null) {
                tr = tr.parent;
            }
            if ((bool)tr && tr.GetComponent<UnitRootController>() != null) {
                unitRoot = tr.GetComponent<UnitRootController>();
            }
        }
    }
    /// <summary>
    /// Places the unit before Show. A player unit waits transparent two cells to the right of its
    /// slot so that ShowAnimation can slide it in. An enemy is parked at 9999 until Show moves it.
    /// Overlays stay hidden until AppearArea.
    /// </summary>
    public void Initialize(Vector3 position) {
        startPosition = position;
        if (Stand == GameUtility.UnitStand.Player) {
            DefaultPosition = new Vector3(startPosition.x + playerShowMoveLength, startPosition.y, startPosition.z);
            SetColor(new Color(1f, 1f, 1f, 0f));
        }
        else {
            DefaultPosition = new Vector3(9999, 9999, 9999);
            SetColor(Color.white);
        }
        HideParts();
    }
    /// <summary>
    /// Ticks the timer animations, then handles queued work in a fixed order: the next attack once
    /// the previous one has finished, the target icon, the next hit shake, the item drop once any
    /// move has ended, the death fade, and finally destruction after Remove once nothing is
    /// playing.
    /// </summary>
    void Update() {
        float deltaTime = Time.deltaTime;
        TutorialUpdate(deltaTime);
        ShowAnimation(deltaTime);
        AreaMoveAnimation(deltaTime);
        LSkillPopAnimation(deltaTime);
        ComboAnimation(deltaTime);
        AttackWaitAnimation(deltaTime);
        AttackAnimation(deltaTime);
        DodgeAnimation(deltaTime);
        ReceiveAnimation(deltaTime);
        DeadAnimation(deltaTime);
        MoveAnimation(deltaTime);
        MoveFadeOutAnimation(deltaTime);
        SkillReadyIconAnimation(deltaTime);

        // Keeps the sprite frozen while the player is dragging it.
        if (isOnMove) {
            unitSpriteAnimation.Stop();
        }
        if (!attacking) {
            if (attackQue.Count > 0) {
                StAttackStack st = attackQue.Dequeue();
                PlayAttack(st.targets, st.dir, st.type, st.m, st.hKey);
            }
        }
        /* ターゲットとして指定された時のアイコン表示 */
        if (ComboCount > 0) {
            targetIcon.SetCombo(ComboCount, isCombo);
            // コンボアプリ引き継ぎ時対応
            if (isCombo) targetIcon.SetScale(unitRoot.TargetIconScale);
        }
        else {
            targetIcon.SetCombo(0, false);
        }

        if (receiveQue.Count > 0 && (isAnimation & isReceiveAnimation) < 1) {
            StReceiveData rData = receiveQue.Dequeue();
            receiveMoveLength = rData.moveLength;
            // Picks a random start angle between -10° and -170° and offsets the circle so that its
            // rim passes through the sprite origin at that angle; ReceiveAnimation then sweeps
            // around the circle.
            startReceiveRad = UnityEngine.Random.Range(10, 170) * Mathf.Deg2Rad * -1;
            startReceiveOffset.x = receiveMoveLength * Mathf.Cos(startReceiveRad) * -1;
            startReceiveOffset.y = receiveMoveLength * Mathf.Sin(startReceiveRad) * -1;
            receiveAnimationTimer = 0;
            isAnimation |= isReceiveAnimation;
        }

        // The drop waits while a move to the next area is pending or running, so that it appears
        // at the unit's final position.
        if (isDropItem && !readyMoveTo && (isAnimation & isMoveAnimation) < 1) {
            // 死亡、ゲットアイテム処理
            DropItemAction();
            isDropItem = false;
        }

        // Retried every frame; StartDeadAction does nothing until OkDoDeading holds.
        if (readyDeadAction) {
            StartDeadAction();
        }

        if(isRemove && !Playing) {
            GameFactory.Instance.DestroyUnit(gameObject);
            isRemove = false;
        }
    }
    /// <summary>
    /// Clears the ready icon, leader buff and overlays, queues the item drop for enemies, adds to
    /// the shown coin count outside IsBattle, and starts the fade. readyDeadAction is cleared only
    /// here, so Update keeps retrying until the conditions allow.
    /// </summary>
    private void StartDeadAction() {
        if (OkDoDeading) {
            SkillReady = 0;
            RemoveLeaderSkillBuff();

            RemoveAttackArrow();
            statusIcons.SetActive(false);
            abilityObj.SetActive(false);
            HideLeaderIcon();
            if(Stand == GameUtility.UnitStand.Enemy) {
                if(!GamePlayManager.Instance.IsBattle) {
                    GamePlayManager.Instance.AddUnitShowCoin(UnitCoin);
                }
                isDropItem = true;
            }
            SoundManager.Instance.PlayOneShot(DeadSE);
            deadAnimationTimer = 0;
            isAnimation |= isDeadAnimation;
            readyDeadAction = false;
        }
    }

    /// <summary>
    /// 登場時のアニメーション
    /// </summary>
    protected virtual void ShowAnimation(float deltaTime) {
        // Eases out with a sine: at half time (0.15 s of 0.3 s) the rate is sin 45° ≈ 0.71, so the
        // unit is 29% of the slide length right of its slot at 71% opacity.
        if ((isAnimation & isShowAnimation) < 1) return;
        showAnimationTimer += deltaTime;
        if (showAnimationTimer < showAnimationTime) {
            float rate = Mathf.Sin(90.0f * showAnimationTimer / showAnimationTime * Mathf.Deg2Rad);
            DefaultPosition = new Vector3(startPosition.x + (1 - rate) * playerShowMoveLength, startPosition.y, startPosition.z);
            SetColor(new Color(1f, 1f, 1f, rate));
        }
        else {
            DefaultPosition = startPosition;
            SetColor(Color.white);
            showAnimationTimer = 0;
            isAnimation ^= isShowAnimation;
        }
    }
    /// <summary>
    /// 陣地交代時のアニメーション
    /// </summary>
    private void AreaMoveAnimation(float deltaTime) {
        // A 20-unit hop along half a sine wave that lands back at the start position; the sprite's
        // frame animation, stopped by StartAreaMove, resumes at the end.
        if ((isAnimation & isAreaMoveAnimation) < 1) return;
        areaMoveAnimationTimer += deltaTime;
        if (areaMoveAnimationTimer < areaMoveAnimationTime) {
            float moveLength = Mathf.Sin(180.0f * areaMoveAnimationTimer / areaMoveAnimationTime * Mathf.Deg2Rad) * 20;
            DefaultPosition = new Vector3(areaMoveStartPosition.x, areaMoveStartPosition.y + moveLength, areaMoveStartPosition.z);
        }
        else {
            DefaultPosition = areaMoveStartPosition;
            unitSpriteAnimation.Play();
            areaMoveAnimationTimer = 0;
            isAnimation ^= isAreaMoveAnimation;
        }
    }
    /// <summary>
    /// リーダースキル発動時のアニメーション
    /// </summary>
    private void LSkillPopAnimation(float deltaTime) {
        // Scales the sprite up to 1.4 at mid-time and back down to 1.
        if ((isAnimation & isLSkillPopAnimation) < 1) return;
        lSkillPopAnimationTimer += deltaTime;
        if (lSkillPopAnimationTimer < lSkillPopAnimationTime) {
            float rate = Mathf.Sin(180.0f * lSkillPopAnimationTimer / lSkillPopAnimationTime * Mathf.Deg2Rad);
            float scale = Mathf.Lerp(1f, lSkillPopAnimScale, rate);
            unitSprite.transform.localScale = Vector3.one * scale;
        }
        else {
            unitSprite.transform.localScale = Vector3.one;
            lSkillPopAnimationTimer = 0;
            isAnimation ^= isLSkillPopAnimation;
        }
    }
    /// <summary>
    /// コンボ時のアニメーション
    /// </summary>
    private void ComboAnimation(float deltaTime) {
        // Jumps SpriteRoot up to 50 units and back; comboFinish is called with the current
        // handlerKey when it lands.
        if ((isAnimation & isComboAnimation) < 1) return;
        comboAnimationTimer += deltaTime;
        if (comboAnimationTimer < comboAnimationTime) {
            float rad = 180.0f * comboAnimationTimer / comboAnimationTime * Mathf.Deg2Rad;
            float moveLength = Mathf.Sin(rad) * comboMoveLength;
            SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x, unitSpritePosition.y + moveLength, unitSpritePosition.z);
        }
        else {
            SpriteRoot.transform.localPosition = unitSpritePosition;
            comboAnimationTimer = 0;
            isAnimation ^= isComboAnimation;
            if(comboFinish != null) {
                comboFinish(this, handlerKey);
            }
        }
    }
    /// <summary>
    /// 通常攻撃時のアニメーション
    /// </summary>
    private void AttackWaitAnimation(float deltaTime) {
        // A 25-unit hop before the strike; AttackExec starts the strike 0.1 s after the hop ends.
        if ((isAnimation & isAttackWaitAnimation) < 1) return;
        attackWaitAnimationTimer += deltaTime;
        if (attackWaitAnimationTimer < attackWaitAnimationTime) {
            float rad = 180.0f * attackWaitAnimationTimer / attackWaitAnimationTime * Mathf.Deg2Rad;
            float moveLength = Mathf.Sin(rad) * attackWaitMoveLength;
            SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x, unitSpritePosition.y + moveLength, unitSpritePosition.z);
        }
        else {
            SpriteRoot.transform.localPosition = unitSpritePosition;
            attackWaitAnimationTimer = 0;
            isAnimation ^= isAttackWaitAnimation;

            Invoke("AttackExec", 0.1f);
        }
    }
    /// <summary>
    /// 通常攻撃時のアニメーション
    /// </summary>
    private void AttackAnimation(float deltaTime) {
        // Three phases, each lasting half of attackAnimationTime: the lunge toward attackVector,
        // damage to each target when the lunge ends, and the return while attackAnimationCounter
        // is true. An active leader AddAtk follow-up runs once between the return and the finish.
        // isStartAddAttackAnimation stops it from repeating, because after the follow-up this
        // method enters the final branch again.
        if ((isAnimation & isAttackAnimation) < 1) return;

        if (isAddAttackAnimation) {
            AddAttackAnimation(deltaTime);
            return;
        }

        attackAnimationTimer += deltaTime;
        float animTime = attackAnimationTime * 0.5f;
        if (attackAnimationTimer < animTime) {

            float rad = 90.0f * attackAnimationTimer / animTime * Mathf.Deg2Rad;
            if (attackAnimationCounter) rad = 1f - rad;
            Vector3 moveAnim = Mathf.Sin(rad) * attackMoveLength * attackVector;
            SpriteRoot.transform.localPosition = unitSpritePosition + moveAnim;
        }
        else if (!attackAnimationCounter) {
            // Each target gets its own critical roll and its own floor-item check. Damage is Atk,
            // scaled by the combo power when isComboAttack is set, then by the leader combo rate
            // and the leader AtkUp rate.
            foreach (UnitController unit in attackTargets) {
                bool _isCritical = IsCritical();
                int comboAtk = GetComboDmg(totalComboNum, isComboAttack);
                comboAtk = (int)(comboAtk * GetLeaderSkillComboRate(totalComboNum, isComboAttack));
                // リーダースキル床、踏んだら攻撃力アップを適用
				if (EnableLeaderSkill && ( LeaderStatus & (int)BuffType.AtkUp ) > 0) {
                    comboAtk = (int)(comboAtk * LSkillAtkRate);
                }
                // A counter ignores the combo math above: damage is the leader-adjusted attack
                // times the Counter percent, so 200 with a value of 50 gives 100. The floor item
                // still applies afterwards.
                if (atkType == GameUtility.AttackType.Counter) {
                    int i = GameUtility.GetBuffTypeIndex(BuffType.Counter);
                    comboAtk = (int)(AtkWithLSkill * (StatusVal[i] / 100f));
                }
                // A use-limited attack item spends a charge here only when it is aimed at attacks.
                if (GetAttackData(ref comboAtk)) DecCountFieldItem();
                float criticalRate = GameManager.Instance.CriticalRate;
                // An active CriticalVal leader effect replaces the critical multiplier passed to
                // the target; for example, 250 becomes 2.5. Leader-skill use is recorded only when
                // this roll is a critical hit.
                if (EnableLeaderSkill && ( LeaderStatus & (int)BuffType.CriticalVal ) > 0) {
                    int i = GameUtility.GetBuffTypeIndex(BuffType.CriticalVal);
                    criticalRate = LeaderStatusVal[i,0] / 100f;
                    if (_isCritical) model.IsLeaderSkillOn = true;
                }
                unit.ReceiveAttack(comboAtk, GameUtility.DamageType.Val, AtkCnt, totalComboNum, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv, atkType, attackDir, _isCritical, criticalRate);
            }
            attackAnimationTimer = 0;
            attackAnimationCounter = true;
        }
        else {
            // The attack number shown over the unit is removed when the return finishes.
            if(unitAtkText != null) {
                unitAtkText.Hide();
                unitAtkText = null;
            }

            // リーダースキルの、追撃を適用
            if (!isStartAddAttackAnimation && EnableLeaderSkill && ( LeaderStatus & (int)BuffType.AddAtk ) > 0) {
                addAttackAnimationTimer = 0f;
                isAddAttackAnimation = true;
                isStartAddAttackAnimation = true;
                return;
            }

            SpriteRoot.transform.localPosition = unitSpritePosition;
            attackAnimationCounter = false;
            attackAnimationTimer = 0;
            isAnimation ^= isAttackAnimation;

            Invoke("FinishAttack", 0.2f);
        }
    }
    /// <summary>
    /// A half-length lunge lasting 0.8 of the attack time, then one extra hit per target of base
    /// model.Atk times the leader AddAtk percent, for example 400 × 30% = 120. The hit has no
    /// attribute and no critical, and its AddAttack type cannot be dodged.
    /// </summary>
    private void AddAttackAnimation(float deltaTime) {
        float animTime = attackAnimationTime * 0.8f;
        addAttackAnimationTimer += deltaTime;
        if (addAttackAnimationTimer < animTime) {
            float rad = 180.0f * addAttackAnimationTimer / animTime * Mathf.Deg2Rad;
            Vector3 moveAnim = Mathf.Sin(rad) * attackMoveLength * 0.5f * attackVector;
            SpriteRoot.transform.localPosition = unitSpritePosition + moveAnim;
        }
        else {
            foreach(UnitController unit in attackTargets) {
                int typeIndex = GameUtility.GetBuffTypeIndex(BuffType.AddAtk);
				int addAttackAtk = (int)( model.Atk * ( model.LeaderStatusVal[ typeIndex, 0 ] / 100f ) );
                model.IsLeaderSkillOn = true; // リーダースキル発動
                unit.ReceiveAttack(addAttackAtk, GameUtility.DamageType.Val, 1, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, GameUtility.AttackType.AddAttack, attackDir, false, GameManager.Instance.CriticalRate);
            }
            addAttackAnimationTimer = 0;
            isAddAttackAnimation = false;
        }
    }

    /// <summary>
    /// The combo multiplier comes from GameUtility.ComboPow; outside a combo the buffed Atk is used
    /// as it is.
    /// </summary>
    private int GetComboDmg(int comboCnt, bool isCombo) {
        if (!isCombo) {
            return Atk;
        }
        return (int)(Atk * GameUtility.ComboPow(comboCnt));
    }

    /// <summary>
    /// Column 1 of the leader Combo entry holds the minimum combo count and column 0 the percent.
    /// With 3 and 150, a 4-hit combo gets 1.5 and a 2-hit combo gets 1.
    /// </summary>
    private float GetLeaderSkillComboRate(int num, bool isCombo) {
		if (EnableLeaderSkill == false || 
			( LeaderStatus & (int)BuffType.Combo ) < 1 || 
			isCombo == false) {
            return 1f;
        }
		if (num >= LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.Combo), 1])
        {
            return LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.Combo), 0] / 100f;
        }

        return 1f;
    }

    /// <summary>
    /// 床踏む処理の取得　消費した時はtrue
    /// </summary>
    public bool GetAttackData(ref int dmg) {
        // Only a floor item aimed at attacks changes dmg: Add adds Val, Mul scales by Val percent,
        // and Over replaces the value. For example, 100 with Val 30 Add gives 130, and with Val
        // 120 Mul gives 120. It returns true whenever such an item is held, so callers can spend
        // its charge.
        if (FieldItem != null) {
            bool res = false;
            // 敵を攻撃するのに踏んでいる時
            if (FieldItem.Aim == FieldItemAim.Attack) {
                switch (FieldItem.Type) {
                case FieldItemType.Add:
                    dmg += FieldItem.Val;
                    break;
                case FieldItemType.Mul:
                    dmg = (int)(dmg * (FieldItem.Val / 100f));
                    break;
                case FieldItemType.Over:
                    dmg = FieldItem.Val;
                    break;
                }
                res = true;
            }
            return res;
        }
        return false;
    }

    /// <summary>
    /// Runs 0.2 s after the return ends. The combo state is reset to the plain hit count before the
    /// attacked callback, and attacking is cleared last so that Update can start the next queued
    /// attack.
    /// </summary>
    private void FinishAttack() {

        if(counterTextStack.Count > 0) {
            CounterTextController ctrl = (CounterTextController)counterTextStack.Pop();
            ctrl.Hide();
        }

        totalComboNum = AtkCnt;
        isComboAttack = false;
        isStartAddAttackAnimation = false;

        unitSpriteAnimation.Play();
        if (attacked != null) {
            attacked(this, handlerKey);
        }
        attacking = false;
    }

    /// <summary>
    /// 攻撃回避時のアニメーション
    /// </summary>
    private void DodgeAnimation(float deltaTime) {
        // Sidesteps along the attack direction by up to 50 units and back.
        if ((isAnimation & isDodgeAnimation) < 1) return;
        dodgeAnimationTimer += deltaTime;
        if (dodgeAnimationTimer < dodgeAnimationTime) {
            float rad = 180.0f * dodgeAnimationTimer / dodgeAnimationTime * Mathf.Deg2Rad;
            Vector3 moveAnim = Mathf.Sin(rad) * dodgeMoveLength * dodgeVector;
            SpriteRoot.transform.localPosition = unitSpritePosition + moveAnim;
        }
        else {
            SpriteRoot.transform.localPosition = unitSpritePosition;
            unitSpriteAnimation.Play();
            dodgeAnimationTimer = 0;
            isAnimation ^= isDodgeAnimation;
        }
    }

    /// <summary>
    /// ダメージ受け時のアニメーション
    /// </summary>
    private void ReceiveAnimation(float deltaTime) {
        // Moves SpriteRoot once around the circle set up in Update over 0.12 s. Its x and y are
        // set directly, not added to the resting offset, and the resting offset is restored at the
        // end.
        if ((isAnimation & isReceiveAnimation) < 1) return;
        receiveAnimationTimer += deltaTime;
        if (receiveAnimationTimer < receiveAnimationTime) {
            receiveAnimationRad += 360.0f * deltaTime / receiveAnimationTime * Mathf.Deg2Rad;
            float xLength = startReceiveOffset.x + receiveMoveLength * Mathf.Cos(startReceiveRad + receiveAnimationRad);
            float yLength = startReceiveOffset.y + receiveMoveLength * Mathf.Sin(startReceiveRad + receiveAnimationRad);
            SpriteRoot.transform.localPosition = new Vector3(xLength, yLength, unitSpritePosition.z);
        }
        else {
            SpriteRoot.transform.localPosition = unitSpritePosition;
            unitSpriteAnimation.Play();
            isAnimation ^= isReceiveAnimation;
        }
    }

    /// <summary>
    /// 死亡時のアニメーション
    /// </summary>
    private void DeadAnimation(float deltaTime) {
        // The fade starts only when the death bit is the only bit set; the XOR is non-zero
        // whenever another animation is running or the death bit is clear. Alpha falls linearly to
        // 0 for both the sprite and the HP gauge, and large units also shake sideways by up to 10
        // units.
        if ((isAnimation ^ isDeadAnimation) > 0) return;
        if ((isAnimation & isDeadAnimation) < 1) return;
        deadAnimationTimer += deltaTime;
        if (deadAnimationTimer < DeadAnimationTime) {
            float alpha = 1 - deadAnimationTimer / DeadAnimationTime;
            SetColor(new Color(1f, 1f, 1f, alpha));
            hpGauge.SetAlpha(alpha);
            if (Size == GameUtility.Size.Large) {
                float magnification = 30f;
                float moveLength = Mathf.Cos(deadAnimationTimer * magnification) * 10.0f;
                SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x + moveLength, unitSpritePosition.y, unitSpritePosition.z);
            }
        }
        else {
            SetColor(new Color(1f, 1f, 1f, 0f));
            hpGauge.SetAlpha(0f);
            if (Size == GameUtility.Size.Large) {
                SpriteRoot.transform.localPosition = unitSpritePosition;
            }
            isAnimation ^= isDeadAnimation;
            deadAnimationTimer = 0;
        }
    }

    // アイテム落とす処理
    private void DropItemAction() {
        // Large units drop the item at the centre of their 2x2 area, half a cell right of and
        // below their origin.
        if (!model.HasAward()) return;
        float setX = Size == GameUtility.Size.Normal ? gameObject.transform.localPosition.x : gameObject.transform.localPosition.x + (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * 0.5f;
        float setY = Size == GameUtility.Size.Normal ? gameObject.transform.localPosition.y : gameObject.transform.localPosition.y - (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * 0.5f;
        unitRoot.AddDropItem(GetDropItem(), new Vector2(setX, setY), model.ANum);
    }
    /// <summary>
    /// Pawn awards map rarity rank 1 to 4 onto Pawn01 to Pawn04, so rank 3 gives Pawn03. Other
    /// award types fall back to coin.
    /// </summary>
    private GameUtility.DropItem GetDropItem() {
        int aw = model.Award;
        AwardType type = model.AType;
        switch (type) {
        case AwardType.Coin:
            return GameUtility.DropItem.Coin;
        case AwardType.Ticket:
            return GameUtility.DropItem.Ticket;
        case AwardType.Pawn:
            UnitMasterModel u = MasterManager.Instance.GetUnit(aw);
            int index = (int)u.RarityRank;
            GameUtility.DropItem[] items = {
                GameUtility.DropItem.Pawn01,
                GameUtility.DropItem.Pawn02,
                GameUtility.DropItem.Pawn03,
                GameUtility.DropItem.Pawn04
            };
            return items[index - 1];
        default:
            return GameUtility.DropItem.Coin;
        }
    }

    /// <summary>
    /// 移動時のアニメーション
    /// </summary>
    private void MoveAnimation(float deltaTime) {
        // Eases out between the two positions; finishMove is called when the end is reached.
        if ((isAnimation & isMoveAnimation) < 1) return;
        moveAnimationTimer += deltaTime;
        if (moveAnimationTimer < moveAnimationTime) {
            float rate = Mathf.Sin(90.0f * moveAnimationTimer / moveAnimationTime * Mathf.Deg2Rad);
            Vector3 pos = Vector3.Lerp(startMovePos, endMovePos, rate);
            DefaultPosition = pos;
        }
        else {
            DefaultPosition = endMovePos;
            moveAnimationTimer = 0;
            isAnimation ^= isMoveAnimation;
            unitSpriteAnimation.Play();
            if (finishMove != null) {
                finishMove(this, handlerKey);
            }
        }
    }
    /// <summary>
    /// 盤面外へ移動時のアニメーション
    /// </summary>
    private void MoveFadeOutAnimation(float deltaTime) {
        // Slides left by moveFadeOutSpeed each frame, so the speed is per frame, not per second.
        // Once the unit passes the x of field cell [0,0], a 0.2 s fade starts while the slide
        // continues, and finishMoveFadeOut is called when the fade ends.
        if ((isAnimation & isMoveFadeOutAnimation) < 1) return;
        if (isMoveFadeOuting) {
            moveFadeOutTimer += deltaTime;
            if (moveFadeOutTimer < moveFadeOutTime) {
                float rate = Mathf.Sin(90.0f * moveFadeOutTimer / moveFadeOutTime * Mathf.Deg2Rad);
                SetColor(new Color(1f, 1f, 1f, 1f - rate));
            }
            else {
                moveFadeOutTimer = 0;
                isAnimation ^= isMoveFadeOutAnimation;
                if (finishMoveFadeOut != null) {
                    finishMoveFadeOut(this, handlerKey);
                }
            }
        }
        Vector3 pos = DefaultPosition;
        DefaultPosition = new Vector3(pos.x - moveFadeOutSpeed, pos.y, pos.z);
        if (!isMoveFadeOuting) {
            float lineX = unitRoot.FiledDefaultPos[0,0].x;
            if (DefaultPosition.x < lineX) {
                isMoveFadeOuting = true;
            }
        }
    }
    /// <summary>
    /// スキルが発動可能の時のアイコン
    /// </summary>
    private void SkillReadyIconAnimation(float deltaTime) {
        // Pulses the ready icon up to 1.4 and back, with the same peak as the leader-skill pop.
        if (!isSkillReadyIconAnimation) return;
        skillReadyIconAnimationTimer += deltaTime;
        if (skillReadyIconAnimationTimer < skillReadyIconAnimationTime) {
            float rate = Mathf.Sin(180.0f * skillReadyIconAnimationTimer / skillReadyIconAnimationTime * Mathf.Deg2Rad);
            float scale = Mathf.Lerp(1f, lSkillPopAnimScale, rate);
            skillReadySprite.scale = new Vector3(scale, scale, 1f);
        }
        else {
            skillReadySprite.scale = Vector3.one;
            isSkillReadyIconAnimation = false;
        }
    }

    /// <summary>
    /// Shows the HP gauge, and shows the ready icon only while SkillReady is above 0.
    /// </summary>
    public void ShowTextObject() {
        ShowHp();
        if (!skillReadyObject.activeSelf && SkillReady > 0) {
            skillReadyObject.SetActive(true);
        }
    }
    public void HideTextObject() {
        HideHp();
        if (skillReadyObject.activeSelf) {
            skillReadyObject.SetActive(false);
        }
    }
    public void ShowHp() {
        if (!HpObject.activeSelf) {
            HpObject.SetActive(true);
        }
    }
    public void HideHp() {
        if (HpObject.activeSelf) {
            HpObject.SetActive(false);
        }
    }
    /// <summary>
    /// Base units never change their attack range.
    /// </summary>
    public virtual bool ChangeAtkRange() {
        return false;
    }

    /// <summary>
    /// attackArrows holds nine slots in row-major order, so slot cnt matches cell [cnt / 3, cnt %
    /// 3]. A slot is shown for each cell with an attack range above 0 and initialised with that
    /// cell's move-range value; other slots are hidden and their entries set to null.
    /// </summary>
    public void SetAttackArrow() {
        showAttackArrow = true;
        int cnt = 0;
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 3; j++) {
                GameObject arrow = attackArrows[cnt];
                if (arrow != null) {
                    if (model.AtkRge[i,j] > 0) {
                        arrow.SetActive(true);
                        AttackArrowController ctrl = arrow.GetComponent<AttackArrowController>();
                        ctrl.Initialize(Stand, model.MvRge[i,j]);
                        attackArrow[i,j] = ctrl;
                    }
                    else {
                        arrow.SetActive(false);
                        attackArrow[i,j] = null;
                    }
                }
                cnt++;
            }
        }
    }
    /// <summary>
    /// Clears showAttackArrow, so floor-item range changes stop redrawing arrows until
    /// SetAttackArrow runs again.
    /// </summary>
    private void RemoveAttackArrow() {
        showAttackArrow = false;
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 3; j++) {
                if (attackArrow[i,j] == null) continue;
                attackArrow[i,j].gameObject.SetActive(false);
                attackArrow[i,j] = null;
            }
        }
    }

    private void SetAttackArrowScale(float pow) {
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 3; j++) {
                if (attackArrow[i, j] == null) continue;
                AttackArrowController ctrl = attackArrow[i,j];
                ctrl.SetScale(pow);
            }
        }
    }

    private void SetColor(Color color) {
        unitSpriteAnimation.SetColor(color);
    }

    /// <summary>
    /// Pulls the unit forward to layer1 and lifts the sprite 10 units while it is picked up;
    /// further calls are ignored until OffMove.
    /// </summary>
    public void OnMove() {
        if (isOnMove) return;
        isOnMove = true;
        Vector3 orgPos = Root.transform.localPosition;
        Root.transform.localPosition = new Vector3(orgPos.x, orgPos.y, layer1);
        SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x, unitSpritePosition.y + 10, unitSpritePosition.z);
    }
    /// <summary>
    /// isMoved records whether the drag ended in a move; the same value marks the floor item as
    /// used for move purposes.
    /// </summary>
    public void OffMove(bool isMoved) {
        if (!isOnMove) return;
        isOnMove = false;
        this.isMoved = isMoved;
        DidMoveFieldItemGeted = isMoved;
        Vector3 orgPos = Root.transform.localPosition;
        Root.transform.localPosition = new Vector3(orgPos.x, orgPos.y, 0);
        SpriteRoot.transform.localPosition = unitSpritePosition;
        unitSpriteAnimation.Play();
    }
    /// <summary>
    /// Periodic pulse of the arrows and the floor item's arrow, skipped while the unit is being
    /// dragged.
    /// </summary>
    public void OnIntervalAnimation() {
        if (moving) return;
        if (FieldItem != null) {
            FieldItem.StartArrowAnimation();
        }
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 3; j++) {
                if (attackArrow[i,j] == null) continue;
                if (!attackArrow[i,j].gameObject.activeSelf) continue;
                AttackArrowController ctrl = attackArrow[i,j];
                ctrl.OnAnim();
            }
        }
    }

    /// <summary>
    /// Returns true if a leader combo rate other than 1 or an active leader AtkUp applies to the
    /// coming attack. In that case the shown attack number counts up to the boosted value, for
    /// example 200 × 1.5 × 1.2 = 360, and the pop animation plays. ShowAtkText must have created
    /// unitAtkText first.
    /// </summary>
    public bool OnAttackLeaderSkill() {
        bool res = false;
        float pow = 1f;
        pow = GetLeaderSkillComboRate(totalComboNum, isComboAttack);
        if (Mathf.Approximately(pow, 1f) == false) {
            res = true;
        }
		if (EnableLeaderSkill && ( LeaderStatus & ( int ) BuffType.AtkUp ) > 0) {
            pow *= LSkillAtkRate;
            res = true;
        }
        if (res) {
            int dmg = GetComboDmg(totalComboNum, isComboAttack);
            dmg = (int)(dmg * pow);
            unitAtkText.CountUp(dmg);
            PlayLeaderSkillActiveEffect();
            model.IsLeaderSkillOn = true;
            lSkillPopAnimationTimer = 0f;
            isAnimation |= isLSkillPopAnimation;
        }
        return res;
    }
    private void PlayLeaderSkillActiveEffect() {
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.LeaderSkillActive);
        effect.transform.parent = SpriteRoot.transform;
        effect.transform.localPosition = new Vector3(0, 30, layer1);
        EffectController ctrl = effect.GetComponent<EffectController>();
        ctrl.Play();
    }

    /// <summary>
    /// Marks the next attack as part of a combo of totalCount hits, so that AttackAnimation uses
    /// combo damage. It counts the shown number up for count hits and starts the combo jump, and
    /// comboFinish later receives hkey.
    /// </summary>
    public void OnCombo(int count, int totalCount, UnitHandler m, ushort hkey) {
        comboFinish = m;
        handlerKey = hkey;
        totalComboNum = totalCount;
        isComboAttack = true;
        unitAtkText.CountUp(GetComboDmg(count, true));
        PlayComboEffect();
        comboAnimationTimer = 0.0f;
        isAnimation |= isComboAnimation;
        unitSpriteAnimation.Stop();
    }

	public void CountUpCombo(int count){
		unitAtkText.CountUp(GetComboDmg(count, true));
	}

	private void PlayComboEffect() {
        GameObject obj = GameFactory.Instance.CreateEffect(GameEffect.Combo);
        obj.transform.parent = SpriteRoot.transform;
        obj.transform.localPosition = new Vector3(0, 0, layer1);
        EffectController ctrl = obj.GetComponent<EffectController>();
        ctrl.Play();
    }

    /// <summary>
    /// Created once and reused until AttackAnimation hides it; it shows the buffed Atk without the
    /// leader rate.
    /// </summary>
    public void ShowAtkText() {
        if(unitAtkText == null) {
            GameObject obj = GameFactory.Instance.CreateGameText(GameText.UnitAtk, 0);
            obj.transform.parent = UnitAtkRoot.transform;
            obj.transform.localPosition = Vector3.zero;
            unitAtkText = obj.GetComponent<UnitAtkTextController>();
        }
        unitAtkText.Show(Atk, Attr);
    }

    /// <summary>
    /// Only queues the attack; Update starts it once any current attack has finished. The attack
    /// also marks the floor item as used for move purposes.
    /// </summary>
    public void OnAttack(List<UnitController> targets, GameUtility.MoveDir mDir, GameUtility.AttackType type, UnitHandler m, ushort hKey) {
        StAttackStack st;
        st = new StAttackStack();
        st.targets = targets;
        st.dir = mDir;
        st.type = type;
        st.m = m;
        st.hKey = hKey;
        DidMoveFieldItemGeted = true;
        attackQue.Enqueue(st);
    }

    /// <summary>
    /// 通常攻撃の演出
    /// </summary>
    private void PlayAttack(List<UnitController> targets, GameUtility.MoveDir dir, GameUtility.AttackType type, UnitHandler m, ushort hKey) {
        // Copies the targets so that later changes to the caller's list do not reach the attack.
        // It stores the callback, key, type and direction for AttackAnimation and stops the frame
        // animation. A counter first shows its label and starts the strike after the label's
        // animation time; other types strike at once.
        attacking = true;

        attackTargets.Clear();
        foreach (UnitController unit in targets) {
            attackTargets.Add(unit);
        }
        attacked = m;
        handlerKey = hKey;
        atkType = type;
        attackDir = dir;
        attackVector = GetAttackVector(attackDir);

        unitSpriteAnimation.Stop();
        if (atkType == GameUtility.AttackType.Counter) {
            GameObject obj = GameFactory.Instance.CreateGameText(GameText.Counter, 0);
            SetText(obj, Vector3.zero, 0, layer3);
            CounterTextController ctrl = obj.GetComponent<CounterTextController>();
            ctrl.Show();
            counterTextStack.Push(ctrl);
            Invoke("AttackExec", ctrl.AnimationTime);
        }
        else if (atkType == GameUtility.AttackType.Combo) {
            AttackExec();
        }
        else {
            AttackExec();
        }
        return;
    }

    /// <summary>
    /// vecs covers a 3x3 grid without its centre, row by row from the top: up-left, up, up-right,
    /// left, right, down-left, down, down-right, indexed by the MoveDir value. None gives a zero
    /// vector, so the lunge stays in place.
    /// </summary>
    private Vector3 GetAttackVector(GameUtility.MoveDir dir) {
        if (dir == GameUtility.MoveDir.None) {
            return Vector3.zero;
        }
        float f = GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET;
        Vector3[] vecs = {
            new Vector3(-f, f, 0).normalized,
            new Vector3(0, f, 0).normalized,
            new Vector3(f, f, 0).normalized,
            new Vector3(-f, 0, 0).normalized,
            new Vector3(f, 0, 0).normalized,
            new Vector3(-f, -f, 0).normalized,
            new Vector3(0, -f, 0).normalized,
            new Vector3(f, -f, 0).normalized
        };
        return vecs[(int)dir];
    }
    /// <summary>
    /// Starts the hop that comes before AttackExec.
    /// </summary>
    private void AttackWaitExec() {
        attackWaitAnimationTimer = 0;
        isAnimation |= isAttackWaitAnimation;
    }
    private void AttackExec() {
        attackAnimationTimer = 0;
        isAnimation |= isAttackAnimation;
    }

    /// <summary>
    /// The chance in percent comes from the HP band: below 10%, 10–30%, 30–70%, or 70% and above,
    /// so 25% HP uses CriticalHp30to10Rate. Buffs and the leader CriticalUp scale it by their
    /// percent. A critical floor item adds to it or scales it up to the CriticalMaxRate cap, or
    /// with Over sets it past the cap, and spends a charge. A roll of 0–99 below the chance is a
    /// critical hit, so 0 never crits and 100 always does.
    /// </summary>
    private bool IsCritical() {
        float rate = (float)Hp / (float)MaxHp;
        int per = model.Critical;
        if (rate < 0.1f) {
            per = GameManager.Instance.CriticalHp10to0Rate;
        }
        else if (rate < 0.3f) {
            per = GameManager.Instance.CriticalHp30to10Rate;
        }
        else if (rate < 0.7f) {
            per = GameManager.Instance.CriticalHp70to30Rate;
        }
        else {
            per = GameManager.Instance.CriticalHp100to70Rate;
        }

        if ((Status & (int)BuffType.CriticalUp) > 0) {
            per = (int)(per * (StatusVal[GameUtility.GetBuffTypeIndex(BuffType.CriticalUp)] / 100f));
        }
        if ((Status & (int)BuffType.CriticalDown) > 0) {
            per = (int)(per * (StatusVal[GameUtility.GetBuffTypeIndex(BuffType.CriticalDown)] / 100f));
        }
        if (EnableLeaderSkill && (LeaderStatus & (int)BuffType.CriticalUp) > 0) {
            per = (int)(per * (LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.CriticalUp), 0] / 100f));
        }
        if (FieldItem != null && FieldItem.Aim == FieldItemAim.Critical) {
            switch (FieldItem.Type) {
            case FieldItemType.Add:
                per += FieldItem.Val;
                break;
            case FieldItemType.Mul:
                per = (int)(per * (FieldItem.Val / 100f)); 
                break;
            }
            if(per > GameManager.Instance.CriticalMaxRate) {
                per = GameManager.Instance.CriticalMaxRate;
            }

            if(FieldItem.Type == FieldItemType.Over) {
                per = FieldItem.Val;
            }
            
            DecCountFieldItem();
        }
        int rand = UnityEngine.Random.Range(0, 100);
        return rand < per;
    }

    /// <summary>
    /// 攻撃対象になった時の処理
    /// </summary>
    public void ReceiveAttack(int _dmg, GameUtility.DamageType dmgType, int atkCnt, int totalCombo, GameUtility.Attr attr,
                               GameUtility.Attr sub1Attr, int sub1AttrLv,
                               GameUtility.Attr sub2Attr, int sub2AttrLv,
                               GameUtility.AttackType attackType, GameUtility.MoveDir atkDir, bool _isCritical, float criticalRate, int index = 0) {
        // Applies atkCnt hits of _dmg each. Three values travel together: dmg (raw),
        // dmgWithCritical, and dmgWithAttr, which is the one taken from Hp; the other two feed the
        // damage text. Hp drops at once for each hit, while effects, numbers and shake start in
        // coroutines after skillWait plus the hit's delay.
        for (int i = 0; i < atkCnt; i++) {
            int dmg = _dmg;
            bool isCritical = _isCritical;
            float shakePow = 10f;
            int dmgWithCritical = dmg;
            // A rolled critical counts only if GameManager allows both this attack type and this
            // damage type. The arrays are indexed by enum value, so their order must follow
            // AttackType and DamageType.
            if (isCritical) {
                bool[] a = { GameManager.Instance.isCriticalOKNormal,
                              GameManager.Instance.isCriticalOKCounter,
                              GameManager.Instance.isCriticalOKCombo, 
                              GameManager.Instance.isCriticalOKSkill,
                              GameManager.Instance.isCriticalOKBuff,
                              GameManager.Instance.isCriticalOKAddAttack };
                bool[] b = { GameManager.Instance.isCriticalOKDmgVal,
                              GameManager.Instance.isCriticalOKDmgHp,
                              GameManager.Instance.isCriticalOKDmgMaxHp };
                if (a[(int)attackType] && b[(int)dmgType]) {
                    dmgWithCritical = (int)(dmg * criticalRate);
                    shakePow = 20f;
                }
                else {
                    isCritical = false;
                }
            }

            int dmgWithAttr = GetDamageVal(dmgWithCritical, dmgType, attr, sub1Attr, sub1AttrLv, sub2Attr, sub2AttrLv); // 属性ダメージ
            // 防御力関係
            bool[] isDefOK = {  GameManager.Instance.isDefOKNormal, 
                                GameManager.Instance.isDefOKCounter,
                                GameManager.Instance.isDefOKCombo,
                                GameManager.Instance.isDefOKSkill,
                                GameManager.Instance.isDefOKBuff, 
                                GameManager.Instance.isDefOKAddAttack };
            bool[] isDefOKCate = {  GameManager.Instance.isDefOKDmgVal,
                                    GameManager.Instance.isDefOKDmgHp, 
                                    GameManager.Instance.isDefOKDmgMaxHp };
            // Defence is subtracted from all three values, and then multipliers apply in turn: a
            // Mul defence floor item, DefUp, leader DefUp, and leader DefAttr when the attacker's
            // attribute bit is in the mask at column 1. For example, 100 against Def 30 with DefUp
            // 50 gives (100 − 30) × 0.5 = 35. The values are floored at 1 only on this path.
            if (isDefOK[(int)attackType] && isDefOKCate[(int)dmgType]) {
                int def = Def;
                if (FieldItem != null && FieldItem.Aim == FieldItemAim.Def) {
                    switch (FieldItem.Type) {
                    case FieldItemType.Add:
                        def += FieldItem.Val;
                        break;
                    case FieldItemType.Over:
                        def = FieldItem.Val;
                        break;
                    }
                }
                dmg -= def;
                dmgWithCritical -= def;
                dmgWithAttr -= def;

                if (FieldItem != null && FieldItem.Aim == FieldItemAim.Def) {
                    if (FieldItem.Type == FieldItemType.Mul) {
                        SetMulDamage(ref dmg, ref dmgWithCritical, ref dmgWithAttr, FieldItem.Val / 100f);
                    }
                    DecCountFieldItem();
                }
                if ((Status & (int)BuffType.DefUp) > 0) {
                    SetMulDamage(ref dmg, ref dmgWithCritical, ref dmgWithAttr, StatusVal[GameUtility.GetBuffTypeIndex(BuffType.DefUp)] / 100f);
                }
                if (EnableLeaderSkill && (LeaderStatus & (int)BuffType.DefUp) > 0) {
                    model.IsLeaderSkillOn = true;
                    SetMulDamage(ref dmg, ref dmgWithCritical, ref dmgWithAttr, LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.DefUp), 0] / 100f);
                }
                if (EnableLeaderSkill && (LeaderStatus & (int)BuffType.DefAttr) > 0 && (1 << (int)attr & LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.DefAttr), 1]) > 0) {
                    model.IsLeaderSkillOn = true;
                    SetMulDamage(ref dmg, ref dmgWithCritical, ref dmgWithAttr, LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.DefAttr), 0] / 100f);
                }

                if (dmg < 1) dmg = 1;
                if (dmgWithCritical < 1) dmgWithCritical = 1;
                if (dmgWithAttr < 1) dmgWithAttr = 1;
            }
            // 攻撃回避判定
            bool isDodge = IsDodge(dmgWithAttr);
            // 無敵
            if ((Status & (int)BuffType.Invincible) > 0) {
                dmgWithAttr = 0;
                isCritical = false;
                isDodge = false;
            }
            else {
				// アドアタ無効
				if(attackType == GameUtility.AttackType.AddAttack){
					isDodge = false;
				}
                unitSpriteAnimation.Stop();
            }

            Vector3 addPos = new Vector3(0, 0, -20);
            if (attr != GameUtility.Attr.None && attackType == GameUtility.AttackType.Skill) {
                // スキルは属性を出す
                PlayEffect(GameFactory.Instance.CreateSkillAtkEffect(attr), addPos, index, layer1);
            }
            float skillWait = attackType == GameUtility.AttackType.Skill ? 0.2f : 0f;

            // Skill and Buff hits ignore a dodge roll and take the damage.
            if (isDodge && attackType != GameUtility.AttackType.Skill && attackType != GameUtility.AttackType.Buff) {
                isReadyAnimation = true;
                StartCoroutine(StartDodgeAnimation(atkDir, attackType, skillWait)); 
            }
            else {
                // 攻撃される毎にダメージ出力が遅れ、攻撃地点へ、広がる
                addPos = new Vector3(Size == GameUtility.Size.Normal ? UnityEngine.Random.Range(-30f, 30f) : UnityEngine.Random.Range(-60f, 60f),
                                      Size == GameUtility.Size.Normal ? UnityEngine.Random.Range(-30f, 10f) : UnityEngine.Random.Range(-60f, 40f), -20);
                float cWait = 0;
                // Attribute hits that are not skills get a hit effect. On the first hit, a combo
                // effect is used when the combo hits so far plus atkCnt reach totalCombo;
                // otherwise a background effect is used. Combo hits wait comboNum × 0.08 s and
                // then advance comboNum; other hits wait i × 0.08 s.
                if (attr != GameUtility.Attr.None && attackType != GameUtility.AttackType.Skill) {
                    GameObject obj = null;
                    if (i == 0) {
                        if (attackType == GameUtility.AttackType.Combo && totalCombo == comboNum + atkCnt) {
                            obj = GameFactory.Instance.CreateAtkComboEffect(attr, comboNum + atkCnt);
                        }
                        if (obj == null) {
                            obj = GameFactory.Instance.CreateAtkBgEffect(attr);
                        }
                        else {
                            addPos = new Vector3(0, 0, -20);
                        }
                    }
                    // 攻撃される毎に攻撃は遅れ、それを使用した時間、ダメージを出すので、遅れる時間は後で加算
                    if (attackType == GameUtility.AttackType.Combo) {
                        cWait = ComboDelayTime;
                        comboNum++;
                    }
                    else {
                        cWait = AtkDelayTime(i);
                    }
                    atkEffectLeft = !atkEffectLeft;
                    // 被ダメ側で攻撃エフェクトを設定
                    StartCoroutine(PlayAttackEffectAfterDelay(GameFactory.Instance.CreateAtkEffect(attr, atkEffectLeft ? GameUtility.Dir.Left : GameUtility.Dir.Right), obj, addPos, layer1, comboNum, isCritical, index, skillWait + cWait));
                }
                // ダメージ値の設定
                Hp -= dmgWithAttr;
                TotalDmg += dmgWithAttr;
                isReadyAnimation = true;
                StartCoroutine(StartReceiveAnimation(dmg, dmgWithCritical, dmgWithAttr, attr, GetAffinity(attr, Attr), addPos, attackType, comboNum, isCritical, shakePow, index, skillWait + cWait));
            }
        }
    }
    /// <summary>
    /// Scales all three damage values by the same factor and truncates each one.
    /// </summary>
    private void SetMulDamage(ref int dmg1, ref int dmg2, ref int dmg3, float val) {
        dmg1 = (int)(dmg1 * val);
        dmg2 = (int)(dmg2 * val);
        dmg3 = (int)(dmg3 * val);
    }
    // 回避する時はtrue
    private bool IsDodge(int dmg) {
        // Only player units have a base chance: 30% when the hit would bring HP to 0 or below,
        // otherwise 10%. Enemies start at 0, which leader and Mul scaling keep at 0, so only Add
        // or Over floor items give them a chance. A dodge floor item spends a charge each time it
        // is checked.
        int per = 0;
        if (Stand == GameUtility.UnitStand.Player) {
            per = Hp - dmg <= 0 ? 30 : 10;
        }
        if (EnableLeaderSkill && (LeaderStatus & (int)BuffType.DodgeUp) > 0) {
            per = (int)(per * (LeaderStatusVal[GameUtility.GetBuffTypeIndex(BuffType.DodgeUp), 0] / 100f));
        }

        if (FieldItem != null && FieldItem.Aim == FieldItemAim.Dodge) {
            switch (FieldItem.Type) {
            case FieldItemType.Add:
                per += FieldItem.Val;
                break;
            case FieldItemType.Mul:
                per = (int)(per * (FieldItem.Val / 100f));
                break;
            case FieldItemType.Over:
                per = FieldItem.Val;
                break;
            }

            DecCountFieldItem();
        }
        int rand = UnityEngine.Random.Range(0, 100);
        return rand < per;
    }
    /// <summary>
    /// After the delay, shows the Dodge text and starts the sidestep along the attack direction.
    /// Clearing isReadyAnimation lets Playing become false once the sidestep ends.
    /// </summary>
    IEnumerator StartDodgeAnimation(GameUtility.MoveDir dir, GameUtility.AttackType attackType, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        targetIcon.EndComboAction();

        GameObject obj = GameFactory.Instance.CreateGameText(GameText.Dodge, 0);
        SetText(obj, new Vector3(UnityEngine.Random.Range(-10f, 10f), -20f, 0f), 0, layer4);
        DodgeTextController text = obj.GetComponent<DodgeTextController>();
        text.Show();
        dodgeVector = GetAttackVector(dir);
        dodgeAnimationTimer = 0;
        isAnimation |= isDodgeAnimation;
        isReadyAnimation = false;
    }
    /// <summary>
    /// After the delay, the gauge and the damage text show the hit. The combo text is created on
    /// combo hit 1 and updated on later hits, using the comboNum captured when the hit was dealt.
    /// The text side alternates on every hit except follow-up hits, and invincible units get no
    /// shake.
    /// </summary>
    IEnumerator StartReceiveAnimation(int dmg, int dmgWithCritical, int dmgWithAttr, GameUtility.Attr attr, GameUtility.Affinity aff, Vector3 effPos, GameUtility.AttackType attackType, int comboNum, bool isCritical, float moveLength, int index, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        targetIcon.EndComboAction();
        hpGauge.OnDamage(dmgWithAttr, true);

        GameObject obj = GameFactory.Instance.CreateGameText(GameText.Damage, (int)attr);
        SetText(obj, effPos, index, layer4);
        DamageTextController damage = obj.GetComponent<DamageTextController>();
        damage.Show(dmg, dmgWithCritical, dmgWithAttr, dmgTxtDir, attackType, aff, isCritical);
        if (comboNum > 0) {
            if(comboNum == 1) {
                GameObject comboObj = GameFactory.Instance.CreateGameText(GameText.Combo, comboNum);
                SetText(comboObj, Size == GameUtility.Size.Normal ? new Vector3(0, 100, 0) : new Vector3(0, 200, 0), 0, layer5);
                comboText = comboObj.GetComponent<ComboTextController>();
            }
            comboText.SetCombo(comboNum);
        }

        if (attackType != GameUtility.AttackType.AddAttack) {
            dmgTxtDir = dmgTxtDir == GameUtility.Dir.Right ? GameUtility.Dir.Left : GameUtility.Dir.Right;
        }

        if ((Status & (int)BuffType.Invincible) < 1) {
            StReceiveData rData = new StReceiveData();
            rData.moveLength = moveLength;
            receiveQue.Enqueue(rData);
        }
        isReadyAnimation = false;
        yield break;
    }

    /// <summary>
    /// Converts val like damage but with attribute None, so every affinity lookup gives Normal.
    /// MaxHpPercent heals that share of MaxHp, so 25 of 800 heals 200. Hp is clamped at MaxHp, and
    /// healing does not clear Dead.
    /// </summary>
    public void ReceiveRecovery(int val, GameUtility.DamageType type) {
        val = GetDamageVal(val, type, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0);
        Hp += val;

        PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Recovery), Vector3.zero, 0, layer1);
        StartCoroutine(StartReceiveRecoveryAnimation(val, 0.2f));
    }
    /// <summary>
    /// The shown number lags 0.2 s behind the Hp change so that it follows the recovery effect.
    /// </summary>
    IEnumerator StartReceiveRecoveryAnimation(int val, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        hpGauge.OnRecovery(val, true);

        GameObject obj = GameFactory.Instance.CreateGameText(GameText.Recovery, 0);
        SetText(obj, new Vector3(0f, -30f, 0), 0, layer4);
        RecoveryTextController recovery = obj.GetComponent<RecoveryTextController>();
        recovery.Show(val);
    }
    // 属性関係導出
    private GameUtility.Affinity GetAffinity(GameUtility.Attr atkAttr, GameUtility.Attr defAttr) {
        // affTable rows are the attacker's attribute and columns the defender's, both indexed by
        // enum value. An attacker with attribute None always gets Normal.
        if (atkAttr == GameUtility.Attr.None) return GameUtility.Affinity.Normal;
        return affTable[(int)atkAttr, (int)defAttr];
    }
    // ダメージを固定、割合に置き換える
    private int GetDamageVal(int val, GameUtility.DamageType type, GameUtility.Attr attr,
                              GameUtility.Attr sub1Attr, int sub1AttrLv, GameUtility.Attr sub2Attr, int sub2AttrLv) {
        // The percent types ignore attributes and use this unit's current or max HP, so HpPercent
        // 50 at 300 HP gives 150. Plain values go through attribute scaling against this unit's
        // attributes.
        if (type == GameUtility.DamageType.HpPercent) {
            return (int)(Hp * (val / 100f));
        }
        if (type == GameUtility.DamageType.MaxHpPercent) {
            return (int)(MaxHp * (val / 100f));
        }
        return GetAttrDamage(val, attr, sub1Attr, sub1AttrLv, sub2Attr, sub2AttrLv, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv);
    }
    // 属性の有利不利による補正
    private int GetAttrDamage(int val, GameUtility.Attr attr,
                               GameUtility.Attr sub1Attr, int sub1AttrLv,
                               GameUtility.Attr sub2Attr, int sub2AttrLv,
                               GameUtility.Attr defAttr,
                               GameUtility.Attr defSub1Attr, int defSub1AttrLv,
                               GameUtility.Attr defSub2Attr, int defSub2AttrLv) {
        // Multiplies up to five factors: main attribute against main attribute, the attacker's
        // main against each defender sub attribute that has a level, and each attacker sub
        // attribute that has a level against the defender's main. Sub attributes are never matched
        // against each other, and truncation happens once at the end.
        float dmg = val;
        GameUtility.Affinity aff = GetAffinity(attr, defAttr);
        dmg *= GetAttrDmgRate(aff);

        if (defSub1AttrLv > 0) {
            GameUtility.Affinity aff2 = GetAffinity(attr, defSub1Attr);
            dmg *= GetSubAttrDmgRate(aff2, defSub1AttrLv);
        }
        if (defSub2AttrLv > 0) {
            GameUtility.Affinity aff2 = GetAffinity(attr, defSub2Attr);
            dmg *= GetSubAttrDmgRate(aff2, defSub2AttrLv);
        }
        if (sub1AttrLv > 0) {
            GameUtility.Affinity aff2 = GetAffinity(sub1Attr, defAttr);
            dmg *= GetSubAttrDmgRate(aff2, sub1AttrLv);
        }
        if(sub2AttrLv > 0) {
            GameUtility.Affinity aff2 = GetAffinity(sub2Attr, defAttr);
            dmg *= GetSubAttrDmgRate(aff2, sub2AttrLv);
        }

        return (int)dmg;
    }
    /// <summary>
    /// Indexed by Affinity value: weak rate, 1, strong rate.
    /// </summary>
    private float GetAttrDmgRate(GameUtility.Affinity aff) {
        float[] val = { GameManager.Instance.attrRateWeek,
                         1f,
                         GameManager.Instance.attrRateStrong };
        return val[(int)aff];
    }
    /// <summary>
    /// The row is the sub-attribute level from 0 to 4, where level 0 is neutral; the column is the
    /// affinity.
    /// </summary>
    private float GetSubAttrDmgRate(GameUtility.Affinity aff, int lv) {
        float[,] val = {{1f,1f,1f},
                        {GameManager.Instance.subAttrLv1RateWeek, 1f, GameManager.Instance.subAttrLv1RateStrong},
                        {GameManager.Instance.subAttrLv2RateWeek, 1f, GameManager.Instance.subAttrLv2RateStrong},
                        {GameManager.Instance.subAttrLv3RateWeek, 1f, GameManager.Instance.subAttrLv3RateStrong},
                        {GameManager.Instance.subAttrLv4RateWeek, 1f, GameManager.Instance.subAttrLv4RateStrong}};
        return val[lv, (int)aff];
    }

    private bool readyMoveTo = false;
    /// <summary>
    /// Set by outside code ahead of MoveTo; while it is true, Update holds back the item drop.
    /// MoveTo clears it.
    /// </summary>
    public bool ReadyMoveTo
    {
        get { return readyMoveTo; }
        set { readyMoveTo = value; }
    }

    /// <summary>
    /// 次区分への移動の処理のスタート
    /// </summary>
    public void MoveTo(Vector3 movePos, UnitHandler m, ushort hKey) {
        startMovePos = gameObject.transform.localPosition;
        endMovePos = movePos;
        finishMove = m;
        handlerKey = hKey;
        unitSpriteAnimation.Stop();
        moveAnimationTimer = 0;
        isAnimation |= isMoveAnimation;
        readyMoveTo = false;
    }
    /// <summary>
    /// Hides the overlays and starts the leftward slide; MoveFadeOutAnimation starts the fade
    /// later.
    /// </summary>
    public void MoveFadeOut(float moveSpeed, UnitHandler m, ushort hKey) {
        finishMoveFadeOut = m;
        handlerKey = hKey;
        HideParts();
        moveFadeOutSpeed = moveSpeed;
        moveFadeOutTimer = 0;
        isMoveFadeOuting = false;
        isAnimation |= isMoveFadeOutAnimation;
    }

	protected bool usedSkill = false;
	public bool UsedSkill{
		get{ return usedSkill; }
	}

    public virtual bool IsUseLargeSkill() {
        return false;
    }

    /// <summary>
    /// With no skill component, the callback runs at once with key 0. Otherwise the charge is
    /// spent: the ready icon is cleared, the countdown is reset to SkillTurn, and the overlays stay
    /// hidden until SkillCallBack restores them and reports with key 0.
    /// </summary>
    public virtual void OnSkill(UnitHandler m) {
        if(skillCtl == null) {
            m(this, 0);
            return;
        }
		usedSkill = true;
        SkillReady = 0;
        SkillPoint = SkillTurn;
        skillFinish = m;
        HideTextObject();
        skillCtl.Play(SkillCallBack);
    }
    public void PlaySkillAnimation(bool onEffect) {
        unitSpriteAnimation.Play(model.SkillAnimName);
        if (onEffect) {
            PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Skill), Vector3.zero, 0, layer1);
            SoundManager.Instance.PlayOneShot(SkillStandbySE);
        }
    }
    /// <summary>
    /// Unlike PlaySkillAnimation, this queues the idle animation after the skill animation and
    /// plays no standby sound.
    /// </summary>
    public void PlayLargeSkillAnimation(bool onEffect) {
        unitSpriteAnimation.Play(model.SkillAnimName);
        unitSpriteAnimation.PushAnim(model.IdleAnimName);
        if (onEffect) {
            PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Skill), Vector3.zero, 0, layer1);
        }
    }
    private void SkillCallBack() {
        ShowTextObject();
        unitSpriteAnimation.Play(model.IdleAnimName);
        skillFinish(this, 0);
    }
    /// <summary>
    /// Opposite buffs cancel, so attaching one detaches its pair. The counter stores twice the
    /// turns because DecBuff runs at the start of both sides' turns, so 3 turns become 6 ticks.
    /// Attaching the same buff again overwrites its count and value.
    /// </summary>
    public void AttachBuff(BuffType buff, int val, int turnCount) {
        // Effect作成 
        int typeIndex = GameUtility.GetBuffTypeIndex(buff);
        PlayEffect(GameFactory.Instance.CreateBuffEffect(buff), Vector3.zero, 0, layer1);
        switch (buff) {
        case BuffType.AtkUp:
            DetachBuff(BuffType.AtkDown);
            break;
        case BuffType.AtkDown:
            DetachBuff(BuffType.AtkUp);
            break;
        case BuffType.DefUp:
            DetachBuff(BuffType.DefDown);
            break;
        case BuffType.DefDown:
            DetachBuff(BuffType.DefUp);
            break;
        case BuffType.CriticalUp:
            DetachBuff(BuffType.CriticalDown);
            break;
        case BuffType.CriticalDown:
            DetachBuff(BuffType.CriticalUp);
            break;
        case BuffType.RegeneA:
            DetachBuff(BuffType.RegeneB);
            break;
        case BuffType.RegeneB:
            DetachBuff(BuffType.RegeneA);
            break;
        }
        Status |= (int)buff;
        StatusCnt[typeIndex] = turnCount * 2;
        StatusVal[typeIndex] = val;
        RefreshBuffIcon();
    }
    /// <summary>
    /// The XOR is reached only when the bit is set, so it clears the bit.
    /// </summary>
    public void DetachBuff(BuffType buff) {
        if ((Status & (int)buff) < 1) return;
        int typeIndex = GameUtility.GetBuffTypeIndex(buff);
        Status ^= (int)buff;
        StatusCnt[typeIndex] = 0;
        StatusVal[typeIndex] = 0;
    }
    /// <summary>
    /// Rebuilds all icons from the 17 Status bits, five per column, with new columns added to the
    /// left; player icons stack downward and enemy icons upward. Each icon shows the tick count
    /// halved and rounded up, so 5 ticks show 3 turns.
    /// </summary>
    private void RefreshBuffIcon() {
        statusIcons.SetActive(true);
        foreach (GameObject obj in buffIconArray) {
            GameFactory.Instance.DestroyUnitStatusIcon(obj);
        }
        buffIconArray.Clear();
        int idxX = 0;
        int idxY = 0;
        float offset = 30;

        int total = 0;
        for (int i = 0; i < 17; i++) {
            if ((Status & (1 << i)) > 0) {
                idxY = total % 5;
                idxX = total / 5;

                BuffType type = (BuffType)(1 << i);
                int typeIndex = GameUtility.GetBuffTypeIndex(type);
                GameObject obj = GameFactory.Instance.CreateUnitStatusIcon(type);
                obj.transform.parent = statusIcons.transform;
                obj.transform.localPosition = new Vector3(-offset * idxX, Stand == GameUtility.UnitStand.Player ? -offset * idxY : offset * idxY, 0);
                UnitStatusIconController ctrl = obj.GetComponent<UnitStatusIconController>();

                int val = StatusCnt[typeIndex] / 2;
                if (StatusCnt[typeIndex] % 2 > 0) {
                    val++;
                }
                ctrl.Count = val;
                total++;
                buffIconArray.Add(obj);
            }
        }
    }
    /// <summary>
    /// ターンが始まった時の処理　ターンを開始するならtrue
    /// </summary>
    /// <param name="_stand">Stand.</param>
    public bool StartTurn(GameUtility.UnitStand _stand) {
        // Runs for every unit at the start of each side's turn. Buffs tick each time except on the
        // unit's first turn. On the unit's own side, the skill countdown and turn-limited floor
        // items also advance. Returns true only when the skill point drops from 1 to 0 this turn;
        // on the first turn nothing is decremented, so the result is false.
        if (!IsFirstTurn) {
            DecBuff();
        }
        if (Stand == _stand) {
            TurnSequence = (int)TurnState.startPlayerTurn;
            bool op = SkillPoint > 0;
            if (!IsFirstTurn) {
                SkillPoint--;
                DecTurnFieldItem();
            }
            if (op && SkillPoint > 0) {
                op = false;
            }
            return op;
        }
        else {
            TurnSequence = (int)TurnState.startEnemyTurn;
        }
        return false;
    }
    /// <summary>
    /// ターンが終わった時の処理
    /// </summary>
    /// <param name="_stand">Stand.</param>
    public void EndTurn(GameUtility.UnitStand _stand) {
        // On the unit's own side, clears the received-combo peak and the used-skill flag and ends
        // the first-turn state.
        if (Stand == _stand) {
            TurnSequence = (int) TurnState.endPlayerTurn;
            model.ReceiveMaxCombo = 0;
			usedSkill = false;
            if (IsFirstTurn) IsFirstTurn = false;
        } else {
            TurnSequence = (int) TurnState.endEnemyTurn;
        }
    }
    /// <summary>
    /// Areaの移動時、生存時に呼ばれる　古い物が、死、不死身の時は被らないはず
    /// </summary>
    public void StartNextArea() {
        // Brings the turn state forward when the area changes mid-sequence. A unit still at
        // startPlayerTurn ends its turn, and a unit at endPlayerTurn ticks its buffs once in place
        // of the enemy turn start.
        if (TurnSequence < (int)TurnState.endPlayerTurn) {
            EndTurn(GameUtility.UnitStand.Player);
        }
        if (TurnSequence < (int)TurnState.startEnemyTurn) {
            DecBuff();
        }
    }

    /// <summary>
    /// Leader効果のターン時の処理
    /// </summary>
    public bool StartLeaderBuffTurnAction(BuffType type) {
        // Runs only while the leader skill is active and the type's leader bit is set, and the
        // heal follows the effect by 0.1 s. Returns whether anything was started.
        if (!EnableLeaderSkill) return false;
        if ((LeaderStatus & (int)type) <= 0) return false;
        PlayEffect(GameFactory.Instance.CreateBuffTurnEffect(type), Vector3.zero, 0, layer1);
        StartCoroutine(LeaderBuffTurnAction(type, 0.1f));
        return true;
    }
    /// <summary>
    /// Only the regeneration types act: RegeneA heals the column-0 value as a flat amount, and
    /// RegeneB heals it as a percent of MaxHp.
    /// </summary>
    IEnumerator LeaderBuffTurnAction(BuffType type, float delayTime) {
        yield return new WaitForSeconds(delayTime);

        int index = GameUtility.GetBuffTypeIndex(type);

        if (type == BuffType.RegeneA) {
            model.IsLeaderSkillOn = true;
            ReceiveRecovery(LeaderStatusVal[index, 0], GameUtility.DamageType.Val);
        } else if (type == BuffType.RegeneB) {
            model.IsLeaderSkillOn = true;
            ReceiveRecovery(LeaderStatusVal[index, 0], GameUtility.DamageType.MaxHpPercent);
        }
    }
    public bool StartBuffTurnAction(BuffType type) {
        if ((Status & (int)type) <= 0) return false;
        PlayEffect(GameFactory.Instance.CreateBuffTurnEffect(type), Vector3.zero, 0, layer1);
        StartCoroutine(BuffTurnAction(type, 0.1f));
        return true;
    }
    /// <summary>
    /// Poison hits for StatusVal as a one-hit Buff-type attack with no attribute, so it cannot be
    /// dodged. RegeneA heals a flat amount and RegeneB a percent of MaxHp.
    /// </summary>
    IEnumerator BuffTurnAction(BuffType type, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        GameUtility.MoveDir dir = GameUtility.MoveDir.None;
        int index = GameUtility.GetBuffTypeIndex(type);
        if (type == BuffType.Poison) {
            ReceiveAttack(StatusVal[index], GameUtility.DamageType.Val, 1, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, GameUtility.AttackType.Buff, dir, false, GameManager.Instance.CriticalRate);
        }
        else if (type == BuffType.RegeneA) {
            ReceiveRecovery(StatusVal[index], GameUtility.DamageType.Val);
        }
        else if (type == BuffType.RegeneB) {
            ReceiveRecovery(StatusVal[index], GameUtility.DamageType.MaxHpPercent);
        }
    }
    // バフのターンを減らす
    private void DecBuff() {
        // Index i and bit 1 << i refer to the same buff, as in RefreshBuffIcon. A buff is detached
        // when its tick count reaches 0.
        for (int i = 0; i < 17; i++) {
            if (StatusCnt[i] < 1) continue;
            if (--StatusCnt[i] < 1) DetachBuff((BuffType)(1 << i));
        }
        RefreshBuffIcon();
    }

    /// <summary>
    /// Spends a charge only from use-limited items, whose Term is 0 or less; turn-limited items
    /// count down in DecTurnFieldItem.
    /// </summary>
    public void DecCountFieldItem() {
        if (FieldItem == null || FieldItem.Term > 0) return;
        FieldItem.DecTerm();
    }
    /// <summary>
    /// Turn-limited items lose a turn on each of the unit's own turns. Use-limited items lose a
    /// charge here only if they are move items and the unit has moved or attacked since picking
    /// them up.
    /// </summary>
    private void DecTurnFieldItem() {
        if (FieldItem == null) return;
        if (FieldItem.Term < 1) {
            if (FieldItem.Aim == FieldItemAim.Mov && DidMoveFieldItemGeted) {
                FieldItem.DecTerm();
            }
        }
        else {
            FieldItem.DecTerm();
        }
    }

    private Vector3 GetLocalPosition(int index = 0) {
        // Index 1 to 4 points to the four quadrant centres of a large unit, half a cell from its
        // origin. Normal units, or index 0, use the origin.
        Vector3 pos = gameObject.transform.localPosition + Root.transform.localPosition;
        if(Size == GameUtility.Size.Normal || index == 0) {
            return pos;
        }
        float offset = (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) / 2f;
        switch (index) {
        case 1:
            return new Vector3(pos.x - offset, pos.y + offset, pos.z);
        case 2:
            return new Vector3(pos.x + offset, pos.y + offset, pos.z);
        case 3:
            return new Vector3(pos.x - offset, pos.y - offset, pos.z);
        case 4:
            return new Vector3(pos.x + offset, pos.y - offset, pos.z);
        default:
            return pos;
        }
    }

    /// <summary>
    /// Places the effect at the unit's position, or at one quadrant of a large unit, plus addPos,
    /// with z replaced by the layer.
    /// </summary>
    protected void PlayEffect(GameObject obj, Vector3 addPos, int index, float layer) {
        if (obj == null) return;
        Vector3 pos = GetLocalPosition(index);
        obj.transform.localPosition = new Vector3(pos.x + addPos.x, pos.y + addPos.y, layer);
        EffectController ctrl = obj.GetComponent<EffectController>();
        ctrl.Play();
    }
    /// <summary>
    /// A critical hit is recorded in the model and, on an enemy, flashes the root. The attack sound
    /// is picked by comboNum − 1.
    /// </summary>
    protected IEnumerator PlayAttackEffectAfterDelay(GameObject atkEffect, GameObject atkBgEffect, Vector3 addPos, float layer, int comboNum, bool isCritical, int index, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        if (isCritical) {
            model.IsCriticalOn = true;
            if (Stand == GameUtility.UnitStand.Enemy) {
                unitRoot.DoFlash(Stand);
            }
        }
        SoundManager.Instance.PlayAttack(comboNum - 1);
        PlayEffect(atkEffect, addPos, index, layer);
        if (atkBgEffect != null)
            PlayEffect(atkBgEffect, addPos, index, layer);
    }
    protected void SetText(GameObject obj, Vector3 addPos, int index, float layer) {
        if (obj == null) return;
        Vector3 pos = GetLocalPosition(index);
        obj.transform.localPosition = new Vector3(pos.x + addPos.x, pos.y + addPos.y, layer);
    }

    /// <summary>
    /// Marks the unit for destruction; Update destroys it once Playing is false.
    /// </summary>
    public void Remove() {
        if (isRemove) return;
        isRemove = true;
    }

    /// <summary>
    /// Restores a floor item saved in the model together with its remaining term; ids below 1 mean
    /// there is none.
    /// </summary>
    public void ResumeFieldItem() {
        int id = model.resumeFieldItemId;
        if (id < 1) return;
        SetFieldItem(id);
        FieldItem.SetParam(model.resumeFieldItemRestTerm);
        ShowFieldItem();
    }

    public void GetFieldItem(int id) {
        if (id == 0) return;
        FieldItemMasterModel fItem = MasterManager.Instance.GetFieldItem(id);
        // For recovery items, Add heals a flat amount and Mul heals a percent of max HP. An FItemALL unit
        // heals every ally instead of only itself.
        if(fItem.aim == FieldItemAim.Recovery) {
            GameUtility.DamageType type = GameUtility.DamageType.Val;
            switch (fItem.type) {
            case FieldItemType.Add:
                type = GameUtility.DamageType.Val;
                break;
            case FieldItemType.Mul:
                type = GameUtility.DamageType.MaxHpPercent;
                break;
            }
            if ((Ability & GameUtility.Ability.FItemALL) > 0) {
                List<UnitController> units = Stand == GameUtility.UnitStand.Player ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
                foreach(UnitController unit in units) {
                    unit.ReceiveRecovery(fItem.val, type);
                }
            }
            else {
                ReceiveRecovery(fItem.val, type);
            }
        } else {
            // Other items are attached at once and shown 0.3 s later, after the pickup effect and
            // sound.
            SetFieldItem(id);
            PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.GetFieldItem), Vector3.zero, 0, layer1);
            SoundManager.Instance.PlayOneShot(fieldItemGetSE);
            Invoke("ShowFieldItem", 0.3f);
        }
    }
    /// <summary>
    /// A unit holds one floor item, so a new item replaces the old one. The item's finish callback
    /// removes it through RemoveFieldItem.
    /// </summary>
    private void SetFieldItem(int id) {
        if (FieldItem != null) {
            GameFactory.Instance.DestroyFieldItem4Unit(FieldItem.gameObject);
        }
        GameObject obj = GameFactory.Instance.CreateFieldItem4Unit(id);
        obj.transform.parent = fieldItemRoot.transform;
        obj.transform.localPosition = Vector3.zero;
        FieldItemUnitController ctrl = obj.GetComponent<FieldItemUnitController>();
        ctrl.AttachReceiver(FieldItemFinish);
        FieldItem = ctrl;
        DidMoveFieldItemGeted = false;
    }
    /// <summary>
    /// Move items rewrite the model's ranges: Val 0 calls SetLongRge and any other Val calls
    /// SetALLRge. The arrows are redrawn if they are on screen.
    /// </summary>
    private void ShowFieldItem() {
        FieldItem.Show();
        // 移動力を増減させる床が踏まれた時
        if(FieldItem.Aim == FieldItemAim.Mov) {
            if (FieldItem.Val == 0) {
                model.SetLongRge();
            }
            else {
                model.SetALLRge();
            }
            if (showAttackArrow) {
                SetAttackArrow();
            }
        }
    }
    private void FieldItemFinish() {
        RemoveFieldItem();
    }

    /// <summary>
    /// ユニットの移動範囲表示の調整
    /// </summary>
    private void RemoveFieldItem() {
        // A move item's ranges are reverted, and visible arrows redrawn, before the item object is
        // destroyed.
        if (FieldItem == null) return;
        // 移動力を制限する床の効果が終わる時
        if (FieldItem.Aim == FieldItemAim.Mov) {
            model.RevertRge();
            if (showAttackArrow) {
                SetAttackArrow();
            }
        }
        GameFactory.Instance.DestroyFieldItem4Unit(FieldItem.gameObject);
        FieldItem = null;
    }

    /// <summary>
    /// Indexes the same arrow grid as SetAttackArrow, in which cells without an arrow hold null.
    /// </summary>
    public void SetRatio(int col, int row, float t) {
        attackArrow[col,row].SetRatio(t);
    }
    public void AtkArrowInit(int col, int row, Vector3 toPos) {
        attackArrow[col,row].Init(toPos);
    }
    public void AtkArrowInit(int col, int row) {
        attackArrow[col,row].Init();
    }

    /// <summary>
    /// Freezes the sprite and starts a hop from the current position; AreaMoveAnimation resumes the
    /// sprite when the hop ends.
    /// </summary>
    public void StartAreaMove() {
        unitSpriteAnimation.Stop();
        areaMoveStartPosition = gameObject.transform.localPosition;
        areaMoveAnimationTimer = 0;
        isAnimation |= isAreaMoveAnimation;
    }

    #region チュートリアルクリアするため、死なないように - チュートリアルでしかこの処理やらないように。
    private void TutorialUpdate(float deltaTime) {
        PopAnimation(deltaTime);
    }

    /// <summary>
    /// Callback for a finished action; it receives the unit and the handler key given when the
    /// action began.
    /// </summary>
    public delegate void UnitHandler(UnitController u, ushort hkey);

    private bool isStopDeadAnimation;
    private Action<UnitController> whenDead;
    /// <summary>
    /// Tutorial hold: when the unit dies, whenDead is notified but the fade waits, because
    /// OkDoDeading fails while isStopDeadAnimation is set. PlayDead releases the hold.
    /// </summary>
    public void StopDead(Action<UnitController> _whenDead) {
        whenDead = _whenDead;
        isStopDeadAnimation = true;
    }
    public void PlayDead() {
        whenDead = null;
        isStopDeadAnimation = false;
    }

    /// <summary>
    /// Clears the dead flag directly, so the Dead setter's rewards and callbacks do not run.
    /// </summary>
    public void TutorialRecoveryDead() {
        model.Dead = false;
    }

    /// <summary>
    /// Cancels the pending death action and heals by MaxHp, which the Hp setter clamps to full HP.
    /// </summary>
    public void TutorialDeadToRecovery() {
        readyDeadAction = false;
        ReceiveRecovery(MaxHp, GameUtility.DamageType.Val);
    }
    #endregion

    #region チュートリアルでアイコンをはねさせる、タップさせる

    /// <summary>
    /// Ignored while a pop is running; otherwise the hop starts after delayTime.
    /// </summary>
    public void PlayPopAction(float delayTime) {
        if (isPopAnimation) return;
        Invoke("PlayPopActionExc", delayTime);
    }
    private bool isPopAnimation = false;
    private float popAniamtionTimer = 0;
    private float popAniamtionTime = 0.2f;
    private readonly float popMoveLength = 50f;
    private void PlayPopActionExc() {
        popAniamtionTimer = 0;
        isPopAnimation = true;
    }
    /// <summary>
    /// A 50-unit hop over 0.2 s, ticked from Update through TutorialUpdate.
    /// </summary>
    private void PopAnimation(float deltaTime) {
        if (!isPopAnimation) return;
        popAniamtionTimer += deltaTime;
        if (popAniamtionTimer < popAniamtionTime) {
            float rad = 180.0f * popAniamtionTimer / popAniamtionTime * Mathf.Deg2Rad;
            float moveLength = Mathf.Sin(rad) * popMoveLength;
            SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x, unitSpritePosition.y + moveLength, unitSpritePosition.z);
        }
        else {
            SpriteRoot.transform.localPosition = unitSpritePosition;

            popAniamtionTimer = 0;
            isPopAnimation = false;
        }
    }

    public void AttachTutorialHpArrow() {
        GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Left, HpRoot.transform, 50, false);
    }

    public void AttachTutorialDubleTap() {
        GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Top, HpRoot.transform, 10, true);
    }

    /// <summary>
    /// Pulses each visible arrow once.
    /// </summary>
    public void PlayPumpArrow() {
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 3; j++) {
                if (attackArrow[i,j] == null) continue;
                if (!attackArrow[i,j].gameObject.activeSelf) continue;
                AttackArrowController ctrl = attackArrow[i,j];
                ctrl.OnPump();
            }
        }
    }
    #endregion
}
