/*
 * Represents one owned or enemy unit instance: it pairs a master record looked up by id with
 * per-instance level, experience, skill level and two packed sub-attributes. Stats are derived
 * from the master record's min/max bounds and are recalculated whenever Lv is assigned, so the
 * constructor must load the master record and stand before it sets Lv. AddExp moves Lv up or down
 * along a cubic experience curve, and each step refreshes hp, atk and def. Display names, file
 * names, skill text and the move and attack grids are also derived from the master record.
 */
using UnityEngine;
using System.Text;

public sealed class UnitModel
{
    static readonly string TAG = "UnitModel";

    /// <summary>
    /// Shared counter for generated uids. Suid pre-increments it, so the first generated uid is
    /// 1000001.
    /// </summary>
    static uint suid = 1000000;
    /// <summary>
    /// Growth-rate table indexed by growth type and by the level band (0 to 2). Row 0 grows
    /// linearly, row 1 grows faster in early bands and row 2 grows faster in late bands.
    /// </summary>
    static readonly float[,] rates = new float[,] { { 1.0f, 1.0f, 1.0f }, { 1.3f, 1.0f, 0.7f }, { 0.7f, 1.0f, 1.3f } };
    
    UnitMasterModel model;

    int uid;
    int id;
    int lv = 1;
    int exp;
    int sLv;
    int sub1Attr;
    int sub2Attr;
    int hp;
    int atk;
    int def;
    int[,] atkRange;
    GameUtility.UnitStand stand;
    int[,] mvRge;

    UnitModelStand uStand;
    
    uint Suid { get { return ++suid; } }
    public int Uid { get { return uid; } set { uid = value; } }
    public int Id { get { return id; } }
    public int Number { get { return model.seq; } }
    public int Dir { get { return model.dir; } }
    public int BfY { get { return model.bfY; } }
    /// <summary>
    /// Asset names use Id modulo 3000000, padded to five digits, so Id 3000012 gives "ut00012_d".
    /// </summary>
    public string DetailFileName { get { return string.Format("ut{0:D5}_d", Id % 3000000); } }
    public string FaceFileName { get { return string.Format("ut{0:D5}_f", Id % 3000000); } }
    public string SkillAnimName { get { return string.Format("ua{0:D5}_s", Id % 3000000); } }
    public string IdleAnimName { get { return string.Format("ua{0:D5}_i", Id % 3000000); } }
    public GameUtility.RarityRank RarityRank
    {
        get
        {
            // Rarity 5 or more maps to Gold, 4 to Silver and 3 to Bronze. Anything lower stays
            // Normal.
            GameUtility.RarityRank rank = GameUtility.RarityRank.Normal;
            if (5 <= Rarity)
            {
                rank = GameUtility.RarityRank.Gold;
            }
            else if (Rarity == 4)
            {
                rank = GameUtility.RarityRank.Silver;
            }
            else if (Rarity == 3)
            {
                rank = GameUtility.RarityRank.Bronze;
            }
            return rank;
        }
    }
    /// <summary>
    /// The rank's enum value becomes a two-digit frame number.
    /// </summary>
    public string FrameFileName { get { return string.Format("mmh_c_frame{0:D2}", (int)RarityRank); } }
    public string Name { get { return model.name; } }
    public string AttributedName { get { return HasSubAttr ? SubAttrString + " " + Name : Name; } }
    public GameUtility.Attr Attr { get { return model.attr; } }
    public GameUtility.UnitType Mtype { get { return model.mtype; } }
    public GameUtility.Ability Ability { get { return model.ability; } }

    
    public int Lv
    {
        get
        {
            return lv;
        }
        set
        {
            // Stats are not stored separately from the level, so every level change must recompute
            // them here. GetMaster2Exec reads this field, so it has to be assigned first.
            lv = value;
            hp = GetMaster2Hp();
            atk = GetMaster2Atk();
            def = GetMaster2Def();
        }
    }
    public bool IsMaxLv { get { return (MaxLv == Lv); } }
    public string GetLevelString()
    {
        // Returns the shared max marker at the cap, otherwise text such as "12/50".
        if (IsMaxLv)
        {
            return StringUtility.NUMBER_MAX;
        }
        StringBuilder sb = new StringBuilder();
        sb.Append(Lv);
        sb.Append("/");
        sb.Append(MaxLv);
        return sb.ToString();
    }
    public int Exp
    {
        get
        {
            return exp;
        }
        set
        {
            exp = value;
        }
    }
    public int GetExpOfLv(int lv)
    {
        return GetMaster2ExpOfLv(lv);
    }
    /// <summary>
    /// Exp is cumulative, so this subtracts the threshold of the current level to give progress
    /// within that level.
    /// </summary>
    public int GetExpRemainder()
    {
        return Exp - GetMaster2ExpOfLv(Lv);
    }
    public int GetExpLeft()
    {
        return GetMaster2ExpOfLv(Lv + 1) - Exp;
    }
    public int GetNecessaryExpOfLevel()
    {
        // Span of the current level, for example 64 - 27 = 37 at Lv 2 with cexp 100. It is 0 at
        // the cap.
        return (Lv == MaxLv) ? 0 : GetMaster2ExpOfLv(Lv + 1) - GetMaster2ExpOfLv(Lv);
    }
    public float GetExpRemainderRatio()
    {
        // Fraction of the current level completed. With cexp 100, Lv 2 and Exp 40, it is 13 / 37,
        // about 0.35.
        return (Lv == MaxLv) ? 0.0f : (float)GetExpRemainder() / (float)GetNecessaryExpOfLevel();
    }
    public void AddExp(int exp)
    {
        if (exp == 0)
        {
            return;
        }
        Exp += exp;
        if (0 < exp)
        {
            // Raises the level through Lv, so hp, atk and def are recalculated here.
            // Several levels can be gained in one call, and it stops at MaxLv.
            while (!IsMaxLv && GetExpLeft() <= 0)
            {
                Lv++;
            }
        }
        else
        {
            // A negative gain walks the level back down until Exp is within the range of the
            // current level. This also refreshes the stats.
            while (Exp < GetMaster2ExpOfLv(Lv))
            {
                Lv--;
            }
        }
    }
    int cexp { get { return model.cexp; } }
    
    int Mexp { get { return model.mexp; } }
    public int MaterialExp { get { return Mexp * Lv; } }
    /// <summary>
    /// Feeding value is Mexp times Lv. It gets a 1.2x bonus, rounded to nearest, when the
    /// material's master attribute matches this unit's, so 50 becomes 60. If the id is unknown, it
    /// falls back to the plain value.
    /// </summary>
    public int GetMaterialExp(int id)
    {
        UnitMasterModel unitModel = MasterManager.Instance.GetUnit(id);
        if (unitModel == null)
        {
            return MaterialExp;
        }
        return (Attr == unitModel.attr) ? (int)((MaterialExp * 1.2f) + 0.5f) : MaterialExp;
    }
    public int SLv
    {
        get
        {
            return sLv;
        }
        set
        {
            sLv = value;
        }
    }
    public int Sub1AttrValue
    {
        get
        {
            return sub1Attr;
        }
        set
        {
            sub1Attr = value;
        }
    }
    /// <summary>
    /// Packed value: the tens digit is the attribute and the ones digit is the level, so 23 means
    /// attribute 2 at level 3. A level of 0 means there is no sub-attribute.
    /// </summary>
    public GameUtility.Attr Sub1Attr { get { return (GameUtility.Attr)((sub1Attr / 10) % 10); } }
    public int Sub1AttrLv { get { return sub1Attr % 10; } }
    public string Sub1AttrString
    {
        get
        {
            int lv = Sub1AttrLv;
            if (lv == 0)
            {
                return string.Empty;
            }
            // Names are laid out in blocks of SUB_ATTR_LV_MAX per attribute, so the index is the
            // attribute times the block size plus the level minus one.
            return StringUtility.SUB_ATTR_NAMES[((int)Sub1Attr * GameUtility.SUB_ATTR_LV_MAX) + (lv - 1)];
        }
    }
    public bool HasSub1Attr { get { return 0 < Sub1AttrLv; } }
    public int Sub2AttrValue
    {
        get
        {
            return sub2Attr;
        }
        set
        {
            sub2Attr = value;
        }
    }
    public GameUtility.Attr Sub2Attr { get { return (GameUtility.Attr)((sub2Attr / 10) % 10); } }
    public int Sub2AttrLv { get { return sub2Attr % 10; } }
    public string Sub2AttrString
    {
        get
        {
            int lv = Sub2AttrLv;
            if (lv == 0)
            {
                return string.Empty;
            }
            return StringUtility.SUB_ATTR_NAMES[((int)Sub2Attr * GameUtility.SUB_ATTR_LV_MAX) + (lv - 1)];
        }
    }
    public bool HasSub2Attr { get { return 0 < Sub2AttrLv; } }
    public bool HasSubAttr { get { return HasSub1Attr || HasSub2Attr; } }
    public string SubAttrString
    {
        get
        {
            if (!HasSubAttr)
            {
                return string.Empty;
            }
            // The higher-level sub-attribute comes first. On a tie, sub-attribute 1 leads.
            return (Sub1AttrLv < Sub2AttrLv) ? Sub2AttrString + Sub1AttrString : Sub1AttrString + Sub2AttrString;
        }
    }

    int Sellk { get { return model.sellk; } }
    /// <summary>
    /// Sale price scales linearly with level.
    /// </summary>
    public int Sell { get { return Sellk * Lv; } }

    public int Cost { get { return model.cost; } }
    public int Rarity { get { return model.rarity; } }
    
    public int Hp { get { return hp; } }
    public int Atk { get { return atk; } }
    public int AtkCnt { get { return GameUtility.RarityToAtkCnt(Rarity); } }
    /// <summary>
    /// Attack per hit times the number of hits, which depends only on rarity.
    /// </summary>
    public int AtkTotal { get { return Atk * AtkCnt; } }
    public int Def { get { return def; } }
    public int CoinUp { get { return model.coinUp; } }
    public int ExpUp { get { return model.expUp; } }
    public GameUtility.Size Size { get { return model.size; } }
    public int[,] AtkRange { get { return atkRange; } }
    public int Skill { get { return model.skill; } }
    public string SkillName
    {
        get
        {
            SkillMasterModel skillModel = MasterManager.Instance.GetSkill(Skill);
            return (skillModel == null) ? null : skillModel.name;
        }
    }
    public string SkillComment
    {
        get
        {
            SkillMasterModel skillModel = MasterManager.Instance.GetSkill(Skill);
            return (skillModel == null) ? null : skillModel.comment;
        }
    }
    public int SkillTurn
    {
        get
        {
            SkillMasterModel master = MasterManager.Instance.GetSkill(Skill);
            // Each skill level above 1 lowers the required turns by one, so SLv 3 with rqPoint 10
            // gives 8. An unknown skill gives 0.
            return (master == null) ? 0 : master.rqPoint - (SLv - 1);
        }
    }
    public int LSkill { get { return model.lSkill; } }
    public string LSkillName
    {
        get
        {
            LeaderSkillMasterModel leaderSkillModel = MasterManager.Instance.GetLeaderSkill(LSkill);
            return (leaderSkillModel == null) ? null : leaderSkillModel.name;
        }
    }
    public string LSkillComment
    {
        get
        {
            LeaderSkillMasterModel leaderSkillModel = MasterManager.Instance.GetLeaderSkill(LSkill);
            return (leaderSkillModel == null) ? null : leaderSkillModel.comment;
        }
    }
    
    public bool HasLSkill() { return LSkill != 0; }
    public bool HasAbility() { return model.HasAbility(); }
    public bool HasMtype() { return Mtype != GameUtility.UnitType.None; }
    public GameUtility.UnitStand Stand { get { return stand; } }
    public int[,] MvRge { get { return mvRge; } }
    int GrowType { get { return model.gtype; } }


    /// <summary>
    /// Only the Enemy stand reads the e-prefixed master fields. Player and BattleEnemy use the
    /// regular ones, and the same choice applies to the stat bounds below.
    /// </summary>
    public int MaxLv { get { return (uStand == UnitModelStand.Enemy) ? model.eMaxLv : model.lvMax; } }

    int HpMin { get { return (uStand == UnitModelStand.Enemy) ? model.eHpMin : model.hpMin; } }
    int HpMax { get { return (uStand == UnitModelStand.Enemy) ? model.eHpMax : model.hpMax; } }
    int AtkMin { get { return (uStand == UnitModelStand.Enemy) ? model.eAtkMin : model.atkMin; } }
    int AtkMax { get { return (uStand == UnitModelStand.Enemy) ? model.eAtkMax : model.atkMax; } }
    int DefMin { get { return (uStand == UnitModelStand.Enemy) ? model.eDefMin : model.defMin; } }
    int DefMax { get { return (uStand == UnitModelStand.Enemy) ? model.eDefMax : model.defMax; } }
    /// <summary>
    /// HP always uses growth row 0, so it is linear. Attack and defense follow the master growth
    /// type.
    /// </summary>
    private int GetMaster2Hp() { return GetMaster2Exec(HpMin, HpMax, 0); }
    private int GetMaster2Atk() { return GetMaster2Exec(AtkMin, AtkMax, GrowType); }
    private int GetMaster2Def() { return GetMaster2Exec(DefMin, DefMax, GrowType); }
    private int GetMaster2Exec(int min, int max, int gType)
    {
        // Level 1 and the cap return the exact master bounds. Only the levels between them use the
        // banded formula.
        if (lv == 1)
        {
            return min;
        }
        if (lv == MaxLv)
        {
            return max;
        }
        //Leader Rateでの計算処理
        //レートはLVMaxに依存する
        int lvBaseNum = 3;
        // The level range is split into up to three bands of MaxLv / 3 levels each. When MaxLv is
        // below 3, one band spans the whole range.
        if (MaxLv < 3)
        {
            lvBaseNum = 1;
        }
        //1レベル当たりのパラメータ
        float minmaxPara = (float)(max - min) / (float)(MaxLv - 1);
        //lv累積レート式の母数
        int lvBaseAtk = MaxLv / lvBaseNum;
        //Lv.1_B,2_Aの数
        int lvBaseCnt = (lv - 1) / lvBaseAtk;
        // Capped at 2 because the rate table has three columns. Leftover levels from integer
        // division fall into the last band.
        if (lvBaseCnt > 2)
        {
            lvBaseCnt = 2;
        }
        int tmpcurParam = min;
        //最小値にBAの基本値×総Lv分を足す
        for (int i = 0; i < lvBaseCnt; i++)
        {
            tmpcurParam += (int)(lvBaseAtk * rates[gType, i] * minmaxPara);
        }
        //Lv.1_B,2_A以降
        int nextLv = lv - 1 - lvBaseCnt * lvBaseAtk;
        // Example with growth type 0, min 100, max 1000 and MaxLv 10 at lv 5: per-level is 100,
        // the band size is 3 and one full band is completed. That adds 300, then the remaining 1
        // level adds 100, for 500.
        return (int)(nextLv * rates[gType, lvBaseCnt] * minmaxPara) + tmpcurParam;
    }

    private int GetMaster2ExpOfLv(int lv)
    {
        if (lv == 1)
        {
            return 0;
        }
        // The threshold is (lv + 1) cubed, scaled by cexp percent and rounded. With cexp 100, Lv 2
        // needs 27 and Lv 3 needs 64. Lv 1 is pinned to 0.
        return (int)((Mathf.Pow((lv + 1), 3) * (cexp * 0.01f)) + 0.5f);
    }

    private UnitModel()
    {
    }

    public UnitModel(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr, UnitModelStand uStand = UnitModelStand.Player)
    {

        this.id = id;
        this.uStand = uStand;
        // Enemy and BattleEnemy both map to stand 1, and only Player maps to 0.
        this.stand = (GameUtility.UnitStand)((uStand == UnitModelStand.Player) ? 0 : 1);
        // A uid of 0 requests a fresh value from the shared counter.
        this.uid = (uid == 0) ? (int)Suid : uid;
        this.sLv = slv;
        this.exp = exp;
        Sub1AttrValue = sub1Attr;
        Sub2AttrValue = sub2Attr;

        // The master record must be set before SetRge and the Lv assignment below, because both
        // read from it. uStand must also be set first, since MaxLv and the stat bounds depend on
        // it.
        this.model = MasterManager.Instance.UnitDictionary[this.id];
        SetRge(model);

        Lv = lv;
    }

    public static UnitModel GetUnitModel(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr)
    {
        UnitModel model = new UnitModel(id, uid, lv, slv, exp, sub1Attr, sub2Attr, UnitModelStand.Player);
        return model;
    }

    public static UnitModel GetUnitModel(AddUnitModel model)
    {
        UnitModel base1 = new UnitModel(model.mid, model.muid, model.monLv, model.monSlv, model.monExp, model.sub1Attr, model.sub2Attr, UnitModelStand.Player);
        return base1;
    }

    public static UnitModel Clone(UnitModel model)
    {
        // Rebuilds from the public values, so stats are recomputed rather than copied. The copy is
        // always created with the Player stand.
        UnitModel base1  = new UnitModel(model.Id, model.Uid, model.Lv, model.SLv, model.Exp, model.Sub1AttrValue, model.Sub2AttrValue, UnitModelStand.Player);
        return base1;
    }

    public static int GetUnitEvolutionCost(int rarity)
    {
        int result = 0;
        // Rarity 2 or lower costs 1000, 3 costs 3000, 4 costs 7000, and any higher rarity costs
        // 10000.
        if (rarity <= 1 || rarity == 2)
        {
            result = 1000;
        }else if (rarity == 3)
        {
            result = 3000;
        }else if (rarity == 4){
            result = 7000;
        }else
        {
            result = 10000;
        }
        return result;
    }


    public enum UnitModelStand
    {
        Player      = 0,
        Enemy       = 1,
        BattleEnemy = 2,
    }

    private void SetRge(UnitMasterModel model)
    {
        mvRge = new int[3, 3];
        // A master move value of 2 means unlimited reach and is widened to MOVE_RANGE_MAX. Other
        // values are kept as they are. The centre cell is the unit itself and is always 0.
        mvRge[0, 0] = model.mvRgeTL == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeTL;
        mvRge[0, 1] = model.mvRgeT == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeT;
        mvRge[0, 2] = model.mvRgeTR == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeTR;
        mvRge[1, 0] = model.mvRgeL == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeL;
        mvRge[1, 1] = 0;
        mvRge[1, 2] = model.mvRgeR == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeR;
        mvRge[2, 0] = model.mvRgeBL == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeBL;
        mvRge[2, 1] = model.mvRgeB == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeB;
        mvRge[2, 2] = model.mvRgeBR == 2 ? GameUtility.MOVE_RANGE_MAX : model.mvRgeBR;

        atkRange = new int[3, 3];
        // Any cell the unit can move into, at any distance, becomes an attackable adjacent cell.
        // The centre keeps the array's default of 0.
        atkRange[0, 0] = model.mvRgeTL > 0 ? 1 : 0;
        atkRange[0, 1] = model.mvRgeT > 0 ? 1 : 0;
        atkRange[0, 2] = model.mvRgeTR > 0 ? 1 : 0;
        atkRange[1, 0] = model.mvRgeL > 0 ? 1 : 0;
        atkRange[1, 2] = model.mvRgeR > 0 ? 1 : 0;
        atkRange[2, 0] = model.mvRgeBL > 0 ? 1 : 0;
        atkRange[2, 1] = model.mvRgeB > 0 ? 1 : 0;
        atkRange[2, 2] = model.mvRgeBR > 0 ? 1 : 0;
    }
}
