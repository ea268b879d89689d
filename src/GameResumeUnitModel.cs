/*
 * Captures one battle unit's state and writes it to and reads it back from SaveManager storage.
 * Save copies a GameUnitModel's values and the board column and row into public fields. SaveDisk
 * writes all scalar fields as one string-to-int dictionary and the four 2D arrays as separate
 * entries, each keyed by a prefix plus "_u_" and the uid. LoadDisk reads those same keys back into
 * a new instance. The key strings in SaveDisk and LoadDisk must match exactly, because LoadDisk
 * reads most keys with the dictionary indexer.
 */
using System;
using UnityEngine;

public sealed class GameResumeUnitModel
{
	public int uid;

	public int id;

	public GameUtility.Attr attr;

	public GameUtility.UnitType mtype;

	public GameUtility.Ability ability;

	public int dir;

	public int bfY;

	public int lv;

	public int atk;

	public int def;

	public int coinUp;

	public int expUp;

	public GameUtility.Size size;

	public int skill;

	public int lSkill;

	public int sub1AttrVal;

	public int sub2AttrVal;

	public int cost;

	/// <summary>
	/// Save assigns these three range arrays straight from the model's properties and does not
	/// clone them, unlike the status arrays.
	/// </summary>
	public int[,] defRge;

	public int[,] atkRge;

	public int[,] mvRge;

	public GameUtility.UnitStand stand;

	public int hp;

	public int maxHp;

	public int status;

	/// <summary>
	/// The keys are "status_" plus an index, not "statusCnt_", so they stay distinct from the plain
	/// "status" key.
	/// </summary>
	public int[] statusCnt;

	/// <summary>
	/// LoadDisk always rebuilds this array and statusCnt with 17 slots, whatever length was saved.
	/// </summary>
	public int[] statusVal;

	public int leaderStatus;

	/// <summary>
	/// Save clones this array, and SaveDisk persists it as its own 2D entry, not inside the int
	/// dictionary.
	/// </summary>
	public int[,] leaderStatusVal;

	public int turnSequence;

	public int totalDmg;

	public int receiveMaxCombo;

	public bool dead;

	public int skillReady;

	public int skillTurn;

	public int skillPoint;

	public bool leader;

	public bool isFirstTurn;

	public int index;

	public int pos;

	public int award;

	public AwardType aType;

	public int aNum;

	public int rarity;

	public GameUtility.RarityRank rarityRank;

	public int optIndex;

	public int optSelectIndex;

	/// <summary>
	/// Together with fieldItemRestTerm, this is 0 when the source model had no field item.
	/// </summary>
	public int fieldItemId;

	public int fieldItemRestTerm;

	public bool didMoveFieldItemGeted;

	/// <summary>
	/// The column and row come from the arguments to Save, not from the model.
	/// </summary>
	public int col;

	public int row;

	private static readonly string TAG = "GameResumeUnitModel";

	/// <summary>
	/// Call this before SaveDisk, because SaveDisk only serializes these fields. The three Clone
	/// calls make independent int arrays, so later changes to the live unit's status arrays do not
	/// reach the snapshot. A null StatusCnt, StatusVal or LeaderStatusVal throws
	/// NullReferenceException here.
	/// </summary>
	public void Save(GameUnitModel model, int col, int row)
	{
		uid = model.Uid;
		id = model.Id;
		attr = model.Attr;
		mtype = model.Mtype;
		ability = model.Ability;
		dir = model.Dir;
		bfY = model.BfY;
		lv = model.Lv;
		atk = model.Atk;
		def = model.Def;
		coinUp = model.CoinUp;
		expUp = model.ExpUp;
		size = model.Size;
		skill = model.Skill;
		lSkill = model.LSkill;
		sub1AttrVal = model.Sub1AttrVal;
		sub2AttrVal = model.Sub2AttrVal;
		cost = model.Cost;
		defRge = model.DefRge;
		atkRge = model.AtkRge;
		mvRge = model.MvRge;
		stand = model.Stand;
		hp = model.Hp;
		maxHp = model.MaxHp;
		status = model.Status;
		statusCnt = (int[])model.StatusCnt.Clone();
		statusVal = (int[])model.StatusVal.Clone();
		leaderStatus = model.LeaderStatus;
		leaderStatusVal = (int[,])model.LeaderStatusVal.Clone();
		turnSequence = model.TurnSequence;
		totalDmg = model.TotalDmg;
		receiveMaxCombo = model.ReceiveMaxCombo;
		dead = model.Dead;
		skillReady = model.SkillReady;
		skillTurn = model.SkillTurn;
		skillPoint = model.SkillPoint;
		leader = model.Leader;
		isFirstTurn = model.IsFirstTurn;
		index = model.Index;
		pos = model.Pos;
		award = model.Award;
		aType = model.AType;
		aNum = model.ANum;
		rarity = model.Rarity;
		rarityRank = model.RarityRank;
		optIndex = model.OptIndex;
		optSelectIndex = model.OptSelectIndex;
		// A missing field item is stored as id 0 and rest term 0, so after loading, a zero id is
		// the only sign that there was none.
		if (model.FieldItem != null)
		{
			fieldItemId = model.FieldItem.Id;
			fieldItemRestTerm = model.FieldItem.RestTerm;
		}
		else
		{
			fieldItemId = 0;
			fieldItemRestTerm = 0;
		}
		didMoveFieldItemGeted = model.DidMoveFieldItemGeted;
		this.col = col;
		this.row = row;
	}

	/// <summary>
	/// For uid 42 this writes "intDec_u_42" for the dictionary, and "defRge_u_42", "atkRge_u_42",
	/// "mvRge_u_42" and "leaderStatusVal_u_42" for the arrays. Enums are stored as their int values
	/// and booleans as 1 or 0. Dictionary.Add throws on a duplicate key, so each key name may
	/// appear only once.
	/// </summary>
	public void SaveDisk()
	{
		SaveManager instance = SaveManager.Instance;
		string key = "_u_" + uid;
		System.Collections.Generic.Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>();
		dictionary.Add("id", id);
		dictionary.Add("attr", (int)attr);
		dictionary.Add("mtype", (int)mtype);
		dictionary.Add("ability", (int)ability);
		dictionary.Add("dir", dir);
		dictionary.Add("bfY", bfY);
		dictionary.Add("lv", lv);
		dictionary.Add("atk", atk);
		dictionary.Add("def", def);
		dictionary.Add("size", (int)size);
		dictionary.Add("skill", skill);
		dictionary.Add("lSkill", lSkill);
		dictionary.Add("sub1AttrVal", sub1AttrVal);
		dictionary.Add("sub2AttrVal", sub2AttrVal);
		dictionary.Add("cost", cost);
		dictionary.Add("stand", (int)stand);
		dictionary.Add("hp", hp);
		dictionary.Add("maxHp", maxHp);
		dictionary.Add("skillTurn", skillTurn);
		dictionary.Add("skillReady", skillReady);
		dictionary.Add("skillPoint", skillPoint);
		dictionary.Add("totalDmg", totalDmg);
		dictionary.Add("receiveMaxCombo", receiveMaxCombo);
		dictionary.Add("index", index);
		dictionary.Add("pos", pos);
		dictionary.Add("award", award);
		dictionary.Add("aType", (int)aType);
		dictionary.Add("aNum", aNum);
		dictionary.Add("rarity", rarity);
		dictionary.Add("rarityRank", (int)rarityRank);
		dictionary.Add("optIndex", optIndex);
		dictionary.Add("optSelectIndex", optSelectIndex);
		dictionary.Add("coinUp", coinUp);
		dictionary.Add("expUp", expUp);
		dictionary.Add("fieldItemId", fieldItemId);
		dictionary.Add("fieldItemRestTerm", fieldItemRestTerm);
		dictionary.Add("col", col);
		dictionary.Add("row", row);
		dictionary.Add("status", status);
		dictionary.Add("leaderStatus", leaderStatus);
		dictionary.Add("turnSequence", turnSequence);
		// This writes one key per element, from status_0 up to status_(Length-1). A null statusCnt
		// or statusVal throws here.
		for (int i = 0; i < statusCnt.Length; i++)
		{
			dictionary.Add("status_" + i, statusCnt[i]);
		}
		for (int j = 0; j < statusVal.Length; j++)
		{
			dictionary.Add("statusVal_" + j, statusVal[j]);
		}
		// Booleans are written as 1 or 0 so that they fit the int-valued dictionary.
		dictionary.Add("leader", (!leader) ? 0 : 1);
		dictionary.Add("dead", (!dead) ? 0 : 1);
		dictionary.Add("isFirstTurn", (!isFirstTurn) ? 0 : 1);
		dictionary.Add("didMoveFieldItemGeted", (!didMoveFieldItemGeted) ? 0 : 1);
		instance.SaveDictionaryResume(dictionary, "intDec" + key);
		instance.SaveResume(defRge, "defRge" + key);
		instance.SaveResume(atkRge, "atkRge" + key);
		instance.SaveResume(mvRge, "mvRge" + key);
		instance.SaveResume(leaderStatusVal, "leaderStatusVal" + key);
	}

	/// <summary>
	/// This builds a fresh instance from the keys that SaveDisk wrote for this uid. Every scalar
	/// key is read with the indexer, so a stored dictionary missing any of them throws
	/// KeyNotFoundException. Only the status_ and statusVal_ keys are optional.
	/// </summary>
	public static GameResumeUnitModel LoadDisk(int uid)
	{
		SaveManager instance = SaveManager.Instance;
		string key = "_u_" + uid;
		GameResumeUnitModel gameResumeUnitModel = new GameResumeUnitModel();
		System.Collections.Generic.Dictionary<string, int> dictionary = instance.LoadDictionaryResume<string, int>("intDec" + key);
		// The uid is not stored in the dictionary; it comes from the argument.
		gameResumeUnitModel.uid = uid;
		gameResumeUnitModel.id = dictionary["id"];
		gameResumeUnitModel.attr = (GameUtility.Attr)dictionary["attr"];
		gameResumeUnitModel.mtype = (GameUtility.UnitType)dictionary["mtype"];
		gameResumeUnitModel.ability = (GameUtility.Ability)dictionary["ability"];
		gameResumeUnitModel.dir = dictionary["dir"];
		gameResumeUnitModel.bfY = dictionary["bfY"];
		gameResumeUnitModel.lv = dictionary["lv"];
		gameResumeUnitModel.atk = dictionary["atk"];
		gameResumeUnitModel.def = dictionary["def"];
		gameResumeUnitModel.size = (GameUtility.Size)dictionary["size"];
		gameResumeUnitModel.skill = dictionary["skill"];
		gameResumeUnitModel.lSkill = dictionary["lSkill"];
		gameResumeUnitModel.sub1AttrVal = dictionary["sub1AttrVal"];
		gameResumeUnitModel.sub2AttrVal = dictionary["sub2AttrVal"];
		gameResumeUnitModel.cost = dictionary["cost"];
		gameResumeUnitModel.stand = (GameUtility.UnitStand)dictionary["stand"];
		gameResumeUnitModel.hp = dictionary["hp"];
		gameResumeUnitModel.maxHp = dictionary["maxHp"];
		// Any positive stored value reads as true, and 0 or a negative value reads as false.
		gameResumeUnitModel.leader = ((dictionary["leader"] <= 0) ? false : true);
		gameResumeUnitModel.isFirstTurn = ((dictionary["isFirstTurn"] <= 0) ? false : true);
		gameResumeUnitModel.dead = ((dictionary["dead"] <= 0) ? false : true);
		gameResumeUnitModel.status = dictionary["status"];
		// Slots with no saved key stay 0. A saved array longer than 17 loses its extra entries,
		// and a shorter one is padded with zeros.
		gameResumeUnitModel.statusCnt = new int[17];
		for (int i = 0; i < 17; i++)
		{
			if (dictionary.ContainsKey("status_" + i))
			{
				gameResumeUnitModel.statusCnt[i] = dictionary["status_" + i];
			}
		}
		gameResumeUnitModel.statusVal = new int[17];
		for (int j = 0; j < 17; j++)
		{
			if (dictionary.ContainsKey("statusVal_" + j))
			{
				gameResumeUnitModel.statusVal[j] = dictionary["statusVal_" + j];
			}
		}
		gameResumeUnitModel.leaderStatus = dictionary["leaderStatus"];
		gameResumeUnitModel.skillTurn = dictionary["skillTurn"];
		gameResumeUnitModel.skillReady = dictionary["skillReady"];
		gameResumeUnitModel.skillPoint = dictionary["skillPoint"];
		gameResumeUnitModel.turnSequence = dictionary["turnSequence"];
		gameResumeUnitModel.totalDmg = dictionary["totalDmg"];
		gameResumeUnitModel.receiveMaxCombo = dictionary["receiveMaxCombo"];
		gameResumeUnitModel.index = dictionary["index"];
		gameResumeUnitModel.pos = dictionary["pos"];
		gameResumeUnitModel.award = dictionary["award"];
		gameResumeUnitModel.aType = (AwardType)dictionary["aType"];
		gameResumeUnitModel.aNum = dictionary["aNum"];
		gameResumeUnitModel.rarity = dictionary["rarity"];
		gameResumeUnitModel.rarityRank = (GameUtility.RarityRank)dictionary["rarityRank"];
		gameResumeUnitModel.optIndex = dictionary["optIndex"];
		gameResumeUnitModel.optSelectIndex = dictionary["optSelectIndex"];
		gameResumeUnitModel.coinUp = dictionary["coinUp"];
		gameResumeUnitModel.expUp = dictionary["expUp"];
		gameResumeUnitModel.fieldItemId = dictionary["fieldItemId"];
		gameResumeUnitModel.fieldItemRestTerm = dictionary["fieldItemRestTerm"];
		gameResumeUnitModel.didMoveFieldItemGeted = ((dictionary["didMoveFieldItemGeted"] <= 0) ? false : true);
		gameResumeUnitModel.col = dictionary["col"];
		gameResumeUnitModel.row = dictionary["row"];
		// The range and leader arrays are loaded from their own keys, after the dictionary.
		gameResumeUnitModel.defRge = instance.Load2DArrayResume<int>("defRge" + key);
		gameResumeUnitModel.atkRge = instance.Load2DArrayResume<int>("atkRge" + key);
		gameResumeUnitModel.mvRge = instance.Load2DArrayResume<int>("mvRge" + key);
		gameResumeUnitModel.leaderStatusVal = instance.Load2DArrayResume<int>("leaderStatusVal" + key);
		return gameResumeUnitModel;
	}
}
