/// <summary>
/// Holds one unit's battle state: master stats, guild buffs, HP, status flags, skill points, award
/// data and movement and attack grids. SetModel fills a new unit from a UnitModel, and the
/// constructors that take raw ids first build that UnitModel as Enemy or BattleEnemy. The restore
/// constructor copies every saved field from a GameResumeUnitModel and keeps that object as
/// `resume`, so Save, SaveDisk and the resume getters go on working on the same instance. The 3x3
/// grids come from the master move range held in defRge: SetRge turns it into mvRge and atkRge, and
/// the range methods rebuild both from defRge.
/// </summary>
public sealed class GameUnitModel {
	// ユニットのID
	private int uid;

	// idはマスターのUnitId
	private int id;

	// ユニットの属性
	private GameUtility.Attr attr;

	// ユニットの種類
	private GameUtility.UnitType mtype;
	
	// ユニットの性能
	private GameUtility.Ability ability;

	// 描画する向き
	private int dir;
	
	// オブジェクトの盛り上がり
	private int bfY;
	
	// Lv
	private int lv;

	// 通常攻撃力
	private int atk;

	// 防御力
	private int def;

	// 会心の一撃確率アップ
	private int critical;

	// コインドロップ率アップ
	private int coinUp;

	// 獲得EXP増加
	private int expUp;

	// ユニットのサイズ
	private GameUtility.Size size;

	// スキル名・特技名
	private int skill;
	/// <summary>
	/// Leader skill id, where 0 means none, as HasLSkill checks.
	/// </summary>
	private int lSkill;

	// サブ属性値
	private int sub1AttrVal;
	/// <summary>
	/// Both sub attribute values pack two digits: the tens digit is the attribute and the ones
	/// digit is its level, as the Sub1Attr/Sub1AttrLv getters decode them.
	/// </summary>
	private int sub2AttrVal;

	// コスト
	private int cost;
	
	// 元々の防御範囲
	private int[,] defRge;

	// 攻撃範囲 8方向の敵のみ
	private int[,] atkRge;

	// 移動範囲 元々の移動範囲（通行止用）
	private int[,] mvRge;

	// 味方か敵か
	private GameUtility.UnitStand stand;

	// HP
	private int hp;
	// original hp 
	private int maxHp;

	/*
	 * 0bit:BURN
	 * 1bit:POISON
	 * 2bit:BARR_POISON
	 * 3bit:CLOCK_UP
	 * 4bit:CLOCK_DOWN
	 * 5bit:IRON_DEF
	 * 6bit:ATK_UP
	 * 7bit:ATK_DOWN
	 * 0〜7は即時反映され、8〜bitはターン経過で変化する（毎ターンの始めに処理される）
	 * 8bit:AGGRAVATE
	 * 9bit:EXTEND_DEF
	 */
	private int status;
	/// <summary>
	/// Seventeen slots each for per-status counters and values. Continue swaps in new zeroed arrays
	/// for player units. The restore constructor takes the resume model's array instances as they
	/// are.
	/// </summary>
	private int[] statusCnt = new int[17];
	private int[] statusVal = new int[17];

	/// <summary>
	/// HasLeaderSkillBuff treats any value above 0 as an active leader buff. leaderStatusVal has 17
	/// rows of two values.
	/// </summary>
	private int leaderStatus;
	private int[,] leaderStatusVal = new int[17, 2];
	
	// デバフ発動リストの順番
	private int turnSequence;
	
	// ダメージ合計
	private int totalDmg;
	
	// 最大コンボ数
	private int receiveMaxCombo;
	
	// 生存判定
	private bool dead;
	
	// スキル発動可能かどうか
	private int skillReady;

	// スキルターン
	private int skillTurn;
	
	// スキルターンポイント
	private int skillPoint;
	
	// リーダー判定
	private bool leader;
	
	// リーダースキルが発動しているか
	private bool isleaderSkillOn;
	
	// 会心の一撃が発動しているか
	private bool isCriticalOn;

	/// <summary>
	/// A new unit starts as true; a restored unit takes the saved value instead.
	/// </summary>
	private bool isFirstTurn = true;

	// 勢力配列上のINDEX
	private int index;

	// 配置上のINDEX
	private int pos;

	/*
	 * 報酬アイテムの種類
	 *  0:なし（没収）
	 *  1:ゲーム内通貨
	 *  2:ゲーム内アイテム
	 *  3:課金アイテム
	 */
	private int award;
	/// <summary>
	/// HasAward treats any aType above 0 as an award. AreaReset sets optIndex back to -1 and
	/// optSelectIndex back to 0.
	/// </summary>
	private AwardType aType;
	private int aNum;
	private int optIndex = -1;
	private int optSelectIndex = 0;
	
	// レアリティ
	private int rarity;

	// レアリティランク
	private GameUtility.RarityRank rarityRank;

#region Field item

	// フィールドに配置されているフィールドアイテム
	private FieldItemUnitController fieldItem = null;
	/// <summary>
	/// Live reference to the field item controller. The restore constructor does not set it, so
	/// after loading only the saved id and remaining term are reachable through the resume getters.
	/// </summary>
	public FieldItemUnitController FieldItem{
		get {return fieldItem;}
		set {fieldItem = value;}
	}

	// フィールドアイテムを移動し終わったアプローチを実行したかどうか
	private bool didMoveFieldItemGeted = false;
	public bool DidMoveFieldItemGeted{
		get {return didMoveFieldItemGeted;}
		set {didMoveFieldItemGeted = value;}
	}

	/// <summary>
	/// These read the `resume` object, which Save fills for new units and which is the loaded model
	/// for restored ones.
	/// </summary>
	public int resumeCol{
		get {return resume.col;}
	}
	public int resumeRow{
		get {return resume.row;}
	}
	public int resumeFieldItemId{
		get {return resume.fieldItemId;}
	}
	public int resumeFieldItemRestTerm{
		get {return resume.fieldItemRestTerm;}
	}
#endregion

	/// <summary>
	/// Passes this unit and its grid position to the shared resume object. SaveDisk then acts on
	/// that same object, so it writes whatever Save last stored.
	/// </summary>
	public void Save(int col, int row){
		resume.Save(this, col, row);
	}
	public void SaveDisk(){
		resume.SaveDisk();
	}

	/*
	 * 復帰用のユニットモデル
	 */ 
	GameResumeUnitModel resume = new GameResumeUnitModel();

	// ログ用
	static readonly string TAG = "GameUnitModel";

	private GameUnitModel () {}

	public GameUnitModel (UnitModel model, int index, bool isLeader) {
		this.leader = isLeader;
		this.index = index;
		SetModel(model);
	}

	/// <summary>
	/// Builds an enemy that carries award data. The UnitModel gets the Enemy stand, so no guild
	/// buffs apply in SetModel.
	/// </summary>
	public GameUnitModel (int id, int uid, int lv, int slv, int _sub1Attr, int _sub2Attr, int pos, int index, int award, AwardType aType, int aNum, bool isLeader) {
		this.leader = isLeader;
		this.pos = pos;
		this.index = index;
		this.award = award;
		this.aType = aType;
		this.aNum = aNum;
		SetModel(new UnitModel(id , uid, lv, slv, 0, _sub1Attr, _sub2Attr, UnitModel.UnitModelStand.Enemy));
	}

	/// <summary>
	/// Same as the previous constructor but with the BattleEnemy stand and no position or award;
	/// pos and award stay 0.
	/// </summary>
	public GameUnitModel (int id, int uid, int lv, int slv, int _sub1Attr, int _sub2Attr, int index, bool isLeader) {
		this.leader = isLeader;
		this.index = index;
		SetModel(new UnitModel(id, uid, lv, slv, 0, _sub1Attr, _sub2Attr, UnitModel.UnitModelStand.BattleEnemy));
	}

	/*
	 * ユーザーを復帰する
	 */ 
	public GameUnitModel (GameResumeUnitModel model){
		// Every field is copied from the saved model except critical. critical is read again from
		// the guild Crit buff for player units and otherwise stays 0.
		this.uid = model.uid;
		this.id = model.id;
		this.attr = model.attr;
		this.mtype = model.mtype;
		this.ability = model.ability;
		this.dir = model.dir;
		this.bfY = model.bfY;
		this.lv = model.lv;
		this.atk = model.atk;
		if (model.stand == GameUtility.UnitStand.Player) {
			this.critical = GuildManager.Instance.GetBuff(GameUtility.NurtureType.Crit);
		}
		this.def = model.def;
		this.coinUp = model.coinUp;
		this.expUp = model.expUp;
		this.size = model.size;
		this.skill = model.skill;
		this.lSkill = model.lSkill;
		this.sub1AttrVal = model.sub1AttrVal;
		this.sub2AttrVal = model.sub2AttrVal;
		this.cost = model.cost;
		this.defRge = model.defRge;
		this.atkRge = model.atkRge;
		this.mvRge = model.mvRge;
		this.stand = model.stand;
		this.hp = model.hp;
		this.maxHp = model.maxHp;
		this.status = model.status;
		this.statusCnt = model.statusCnt;
		this.statusVal = model.statusVal;
		this.leaderStatus = model.leaderStatus;
		this.leaderStatusVal = model.leaderStatusVal;
		this.turnSequence = model.turnSequence;
		this.totalDmg = model.totalDmg;
		this.receiveMaxCombo = model.receiveMaxCombo;
		this.dead = model.dead;
		this.skillReady = model.skillReady;
		this.skillTurn = model.skillTurn;
		this.skillPoint = model.skillPoint;
		this.leader = model.leader;
		this.isFirstTurn = model.isFirstTurn;
		this.index = model.index;
		this.pos = model.pos;
		this.award = model.award;
		this.aType = model.aType;
		this.aNum = model.aNum;
		this.rarity = model.rarity;
		this.rarityRank = model.rarityRank;
		this.optIndex = model.optIndex;
		this.optSelectIndex = model.optSelectIndex;
		this.didMoveFieldItemGeted = model.didMoveFieldItemGeted;

		// Keeping the loaded object means later Save and SaveDisk calls write into the same resume
		// instance.
		this.resume = model;
	}

	public static GameUnitModel LoadDisk(int uid){
		GameResumeUnitModel model = GameResumeUnitModel.LoadDisk(uid);
		return new GameUnitModel (model);
	}

	/*
	 *	ゲッターメソッド群 
	 */ 

	public int Uid {
		get {return uid;}
	}

	public int Id {
		get { return id; }
	}

	/*
	 * 画像再生用にファイル名を取得する
	 */ 
	public string DetailFileName {
		// Id % 3000000 is padded to at least five digits; for example, Id 3000123 gives
		// "ut00123_d".
		get {return string.Format ("ut{0:D5}_d", Id % 3000000);}
	}

	public string FaceFileName {
		get {return string.Format ("ut{0:D5}_f", Id % 3000000);}
	}

	public string SkillAnimName {
		get {return string.Format ("ua{0:D5}_s", Id % 3000000);}
	}

	public string IdleAnimName {
		get {return string.Format ("ua{0:D5}_i", Id % 3000000);}
	}

	public GameUtility.Attr Attr {
		get {return attr;}
	}

	public GameUtility.UnitType Mtype {
		get {return mtype;}
	}

	public GameUtility.Ability Ability {
		get {return ability;}
	}

	public int Dir {
		get { return dir; }
	}

	public int BfY {
		get { return bfY; }
	}

	public int Lv {
		get { return lv; }
	}

	public int Atk {
		get { return atk; }
	}

	public int AtkCnt {
		get {return GameUtility.RarityToAtkCnt(Rarity);}
	}

	public int Def {
		get { return def; }
	}

	public int Critical {
		get { return critical; }
	}

	public int CoinUp {
		get { return coinUp; }
	}

	public int ExpUp {
		get { return expUp; }
	}

	public GameUtility.Size Size {
		get { return size; }
	}

	public int Skill {
		get { return skill; }
	}

	public bool HasSkill () {
		return Skill == 0 ? false : true;
	}

	public int LSkill {
		get { return lSkill; }
	}

	public bool HasLSkill () {
		return LSkill == 0 ? false : true;
	}

	// サブ属性値
	public int Sub1AttrVal { 
		get { return sub1AttrVal; }
	}

	public GameUtility.Attr Sub1Attr {
		// Example: sub1AttrVal 47 gives attribute 4 and level 7. For 147, 147/10 = 14 and 14 % 10
		// = 4, so the hundreds digit is dropped.
		get { return (GameUtility.Attr)(sub1AttrVal / 10 % 10); }
	}

	public int Sub1AttrLv {
		get { return sub1AttrVal % 10; }
	}

	public int Sub2AttrVal { 
		get { return sub2AttrVal; }
	}

	public GameUtility.Attr Sub2Attr {
		get { return (GameUtility.Attr)(sub2AttrVal / 10 % 10); }
	}

	public int Sub2AttrLv {
		get { return sub2AttrVal % 10; }
	}

	public int Cost {
		get { return cost; }
	}
	
	public int[,] DefRge {
		get { return defRge; }
	}

	public int[,] AtkRge {
		get { return atkRge; }
	}

	public int[,] MvRge {
		get { return mvRge; }
	}

	public void SetRge (int[,] mrge) {
		// A player keeps the given array instance. For other units each row is mirrored left to
		// right, so row {1,0,2} becomes {2,0,1}.
		if (this.Stand == GameUtility.UnitStand.Player) {
			this.mvRge = mrge;
		} else {
			// move a range
			this.mvRge = new int[,]
			{
				{mrge [0, 2], mrge [0, 1], mrge [0, 0]},
				{mrge [1, 2], mrge [1, 1], mrge [1, 0]},
				{mrge [2, 2], mrge [2, 1], mrge [2, 0]}
			};
		}

		// attack a range (for enemy)
		this.atkRge = new int[,] 
			{
				{mvRge [0, 0] > 0 ? 1 : 0, mvRge [0, 1] > 0 ? 1 : 0, mvRge [0, 2] > 0 ? 1 : 0},
				{mvRge [1, 0] > 0 ? 1 : 0,                        0, mvRge [1, 2] > 0 ? 1 : 0},
				{mvRge [2, 0] > 0 ? 1 : 0, mvRge [2, 1] > 0 ? 1 : 0, mvRge [2, 2] > 0 ? 1 : 0}
			};
	}
	
	/// <summary>
	/// Every direction the master range (defRge) allows is stretched to MOVE_RANGE_MAX; blocked directions
	/// stay 0. The centre is always 0.
	/// </summary>
	public void SetLongRge () {
		// Reads defRge, so for a non-player SetRge mirrors this stretched grid in the same way as
		// RevertRge does.
		SetRge (new int[,] {
				{defRge[0, 0] > 0 ? GameUtility.MOVE_RANGE_MAX : 0,										  defRge[0, 1] > 0 ? GameUtility.MOVE_RANGE_MAX : 0, defRge[0, 2] > 0 ? GameUtility.MOVE_RANGE_MAX : 0},
				{defRge[1, 0] > 0 ? GameUtility.MOVE_RANGE_MAX : 0,                                                                                 0, defRge[1, 2] > 0 ? GameUtility.MOVE_RANGE_MAX : 0},
				{defRge[2, 0] > 0 ? GameUtility.MOVE_RANGE_MAX : 0, defRge[2, 1] > 0 ? GameUtility.MOVE_RANGE_MAX : 0, defRge[2, 2] > 0 ? GameUtility.MOVE_RANGE_MAX : 0}
			});
	}

	/// <summary>
	/// All eight directions get MOVE_RANGE_MAX whatever defRge holds. The grid is symmetric, so the
	/// mirroring for non-players changes nothing.
	/// </summary>
	public void SetALLRge () {
		SetRge (new int[,] {
				{GameUtility.MOVE_RANGE_MAX, GameUtility.MOVE_RANGE_MAX, GameUtility.MOVE_RANGE_MAX},
				{GameUtility.MOVE_RANGE_MAX,                          0, GameUtility.MOVE_RANGE_MAX},
				{GameUtility.MOVE_RANGE_MAX, GameUtility.MOVE_RANGE_MAX, GameUtility.MOVE_RANGE_MAX}
			});
	}

	/// <summary>
	/// defRge holds the master move range stored in SetModel. For a player, mvRge becomes that same
	/// array instance again.
	/// </summary>
	public void RevertRge () {
		SetRge (defRge);
	}

	public GameUtility.UnitStand Stand {
		get { return stand; }
	}

	public int Hp {
		get { return hp; }
		set { hp = value; }
	}

	public int MaxHp {
		get { return maxHp; }
	}

	public int Status {
		get { return status; }
		set { status = value; }
	}

	public int[] StatusCnt {
		get { return statusCnt; }
	}

	public int[] StatusVal {
		get { return statusVal; }
	}

	public bool HasLeaderSkillBuff () {
		return LeaderStatus > 0;
	}

	public int LeaderStatus {
		get { return leaderStatus; }
		set { leaderStatus = value; }
	}

	public int[,] LeaderStatusVal {
		get { return leaderStatusVal; }
	}

	public int TurnSequence {
		get { return turnSequence; }
		set { turnSequence = value; }
	}

	public int TotalDmg {
		get { return totalDmg; }
		set { totalDmg = value; }
	}

	public int ReceiveMaxCombo {
		get { return receiveMaxCombo; }
		set { receiveMaxCombo = value; }
	}

	public bool Dead {
		get { return dead; }
		set { dead = value;}
	}

	public int SkillReady {
		get { return skillReady; }
		set { skillReady = value; }
	}

	public int SkillTurn { 
		get { 
			// バトル中は半分にする
			int num = skillTurn;
			// Halving rounds down and is clamped to at least 1: 5 becomes 2, and 1 becomes 0 and
			// then 1. A value of 0 stays 0 because the num > 0 check skips halving.
			if (GamePlayManager.Instance.IsBattle && num > 0) {
				num = (int)((double)skillTurn / 2.0);
				if(num < 1){
					num = 1;
				}
			}
			return num; 
		} 
	}

	public int SkillPoint { 
		get { return skillPoint; }
		set { skillPoint = value; }
	}

	public bool Leader {
		get { return leader; }
		set { leader = value;}
	}

	public bool IsFirstTurn {
		get { return isFirstTurn; }
		set { isFirstTurn = value; }
	}

	public bool IsLeaderSkillOn {
		get { return isleaderSkillOn; }
		set { isleaderSkillOn = value; }
	}
	
	public bool IsCriticalOn {
		get { return isCriticalOn; }
		set { isCriticalOn = value; }
	}

	public int Index {
		get { return index;}
	}

	public int Pos {
		get { return pos; }
	}

	public int Award {
		get { return award; }
	}

	public AwardType AType {
		get {return aType;}
	}

	public int ANum {
		get {return aNum;}
	}

	public bool HasAward () {
		return aType > 0;
	}

	public int Rarity {
		get{ return rarity;}
	}
	
	public GameUtility.RarityRank RarityRank {
		get{ return rarityRank;}
	}

	public int OptIndex {
		get { return optIndex; }
		set { optIndex = value;}
	}

	public int OptSelectIndex {
		get { return optSelectIndex; }
		set { optSelectIndex = value; }
	}

	/*
	 *	メソッド群
	 */

	public void Continue () {
		// Only player units are revived: full HP, not dead, all status bits cleared and new
		// counter arrays. Other units are left unchanged.
		if (this.Stand == GameUtility.UnitStand.Player) {
			Hp = MaxHp;
			Dead = false;
			Status = 0;
			statusCnt = new int[17];
			statusVal = new int[17];
		}
	}

	public void AreaReset () {
		// Clears per-area combo and damage totals and returns the option indices to their initial
		// values.
		receiveMaxCombo = 0;
		TotalDmg = 0;

		optIndex = -1;
		optSelectIndex = 0;
	}

	public void ResetSkill () {
		// Goes through the SkillTurn getter, so during a battle the points start at the halved
		// turn count.
		SkillPoint = SkillTurn;
	}

	private void SetModel (UnitModel model) {
		// Stand must be set first, because the buff checks below test Stand.
		stand = model.Stand;
		uid = model.Uid;
		id = model.Id;
		attr = model.Attr;
		mtype = model.Mtype;
		ability = model.Ability;
		dir = model.Dir;
		bfY = model.BfY;
		lv = model.Lv;
		def = model.Def;
		coinUp = model.CoinUp;
		expUp = model.ExpUp;
		size = model.Size;
		skill = model.Skill;
		lSkill = model.LSkill;
		sub1AttrVal = model.Sub1AttrValue;
		sub2AttrVal = model.Sub2AttrValue;
		cost = model.Cost;
		skillTurn = model.SkillTurn;
		rarity = model.Rarity;
		rarityRank = model.RarityRank;
		atk = model.Atk;
		// Only player units get the guild Atk buff added to the master value.
		if (this.Stand == GameUtility.UnitStand.Player) {
			atk += GuildManager.Instance.GetBuff(GameUtility.NurtureType.Atk); 
		}

		// バフデバフの判定
		hp = maxHp = model.Hp;
		if (this.Stand == GameUtility.UnitStand.Player) {
			int upHp = GuildManager.Instance.GetBuff(GameUtility.NurtureType.HP);
			hp += upHp; 
			maxHp += upHp; 

		}
		if (this.Stand == GameUtility.UnitStand.Player) {
			critical = GuildManager.Instance.GetBuff(GameUtility.NurtureType.Crit);
		}
		// defRge keeps the master grid for RevertRge and SetLongRge. SetRge then derives mvRge and
		// atkRge from it, and ResetSkill runs last, once skillTurn has been set.
		defRge = model.MvRge;
		SetRge(model.MvRge);
		ResetSkill();
	}
}
