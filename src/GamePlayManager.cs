/*
 * Holds the state of one dungeon run or versus battle as a singleton component: the selected
 * dungeon, floor and area, turn and tutorial flags, accumulated rewards, and the player and enemy
 * models. A run is started with BreakDungeon or BreakBattle, or ReBreak when resuming, and then
 * assigning BreakModel or BattleModel either restores state from the resume store or builds fresh
 * player and enemy models. During play, ResumeSave copies live values into the resume* snapshot
 * fields, and every server request (continue, clear, fail, give up, quit) first writes that
 * snapshot to disk with ResumeSaveDisk. Responses come back through WWWSuccess, which fills the
 * result models that SaveResult and SaveBattleResult later apply to the user. Coins, tickets,
 * pawns and slates are each tracked twice: a real total and a show total that is advanced
 * separately for display.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements WWWOperationDelegate so it can be handed to WWWManager.GetOperation as the owner of
/// network operations and receive the WWWSuccess, WWWCancel and WWWFailed callbacks.
/// </summary>
public class GamePlayManager : MonoBehaviour, WWWOperationDelegate {
	private readonly string TAG = "GamePlayManager";
	
	/**
	 * turtial state 
	 */
	public enum TutorialState {
		/// <summary>
		/// Values rise in the order the steps happen, and the Tutorial setter relies on this
		/// numeric order to refuse moving backwards.
		/// </summary>
		First = 0,

		PlayerTurn1,

		EnemyTurn1,

		Turn2,

		PlayerTurn2,

		AreaMove1,

		EnemyTurn2,

		AreaBoss1,

		Finish1,

		SkillReady,

		SkillReady2,

		AreaBoss2,

		Finish2
	};
	
	//===================================================
	// instance
	private static GamePlayManager instance = null;

	//===================================================
	// Dungeon
#region Dungeon

	//===================================================
	/** dungeon id */
	private int dungeonId = 1000001;
	public int DungeonId { get { return dungeonId; } }
	//===================================================
	/** floor id */
	private int floorId = 2000001;
	public int FloorId { get { return floorId; } }
	//===================================================
	/** battle flg */
	private bool isBattle = false;
	/// <summary>
	/// Set to true by BreakBattle and false by BreakDungeon; it picks the clear operation in
	/// ClearRequest, while ReBreak works out the mode on its own from the ids.
	/// </summary>
	public bool IsBattle { get { return isBattle; } }
	//===================================================
	/** tutorial state */
	private TutorialState tutorial = TutorialState.First;
	public TutorialState Tutorial {
		get { return tutorial; }
		set {
			// One-way: for example, with the current value AreaBoss1 (7), setting PlayerTurn2 (4)
			// is ignored. ResumeLoadDisk and the BreakModel setter write the field directly and so
			// bypass this check.
			if (value < tutorial) { return; }
			tutorial = value;
		}
	}

	//===================================================
	/** skill ready arrow */
	private bool isShowTutorialSkillReadyArrow = false;
	public bool IsShowTutorialSkillReadyArrow { 
		get { return isShowTutorialSkillReadyArrow; }
		set { isShowTutorialSkillReadyArrow = value; }
	}

	//===================================================
	/** leader arrow */
	private bool isShowTutorialSkillLeaderArrow = false;
	public bool IsShowTutorialSkillLeaderArrow {
		get { return isShowTutorialSkillLeaderArrow; }
		set { isShowTutorialSkillLeaderArrow = value; }
	}

	//===================================================
	/** battle id */
	private int buid = 0;
	public int Buid { get { return buid; } }
	//===================================================
	/** battle name */
	private string bName = string.Empty;
	public string Bname { get { return bName; } }
	//===================================================
	/** battle rank */
	private int bRank = 0;
	public int Brank { get { return bRank; } }
	//===================================================
	/** result battle */
	private GameUtility.BattleResult battleResult = GameUtility.BattleResult.Win;
	public GameUtility.BattleResult BattleResult { get { return battleResult; } }
	//===================================================

	//===================================================
	/** area index */
	private int areaIndex = 0;
	/// <summary>
	/// Zero-based position within the floor's areas, so it runs from 0 to AreaNum - 1.
	/// </summary>
	public int AreaIndex { 
		get { return areaIndex; }
		set { areaIndex = value; }
	}
	//===================================================
	/** total area */
	private int areaNum = 1;
	/// <summary>
	/// Taken from the floor's area count when BreakModel is set, and fixed to 1 when BattleModel is
	/// set.
	/// </summary>
	public int AreaNum { get { return areaNum; } }
	//===================================================
	/** first area */
	public bool IsFirstArea { get { return AreaIndex == 0; } }

	//===================================================
	/** last area */
	public bool IsLastArea { get { return AreaIndex == AreaNum - 1; } }

	//===================================================
	/** select dungeon */
	DungeonMasterModel dungeon = null;
	/// <summary>
	/// Stays null until BreakModel is assigned, and FloorModel, Area, NextArea and HasLimitTurn all
	/// read through it.
	/// </summary>
	public DungeonMasterModel DungeonModel { get { return dungeon; } }
	//===================================================
	/** now floor */
	public FloorMasterModel FloorModel { get { return DungeonModel.GetFloor(floorId); } }
	//===================================================
	/** now area */
	public AreaMasterModel Area { get { return FloorModel.GetArea(AreaIndex); } }
	//===================================================
	/** next area */
	public AreaMasterModel NextArea {
		get {
			// With AreaNum 3 and AreaIndex 2 this returns null; otherwise it returns the following
			// area of the same floor.
			if (IsLastArea) { return null; }
			return FloorModel.GetArea(AreaIndex + 1);
		}
	}
	//===================================================
	/** show enemy ids */
	public int[] GetShowedEnemyIds(int areaIndex) {
		// Gathers the enemy ids of areas 0 through the given index inclusive, in area order,
		// keeping duplicates; for example, an index of 1 covers areas 0 and 1. The parameter
		// shadows the areaIndex field.
		var list = new List<int>();
		for (var i = 0; i < areaIndex + 1; i++) {
			var area = FloorModel.GetArea(i);
			foreach (var enemy in area.units) {
				list.Add(enemy.id);
			}
		}
		return list.ToArray();
	}

	//===================================================
	/** has dungeon limit turn */
	public bool HasLimitTurn { get { return dungeon.turn > 0 ? true : false; } }
	//===================================================
	/** limit turn */
	private int zanTurn = 0;
	/// <summary>
	/// When the dungeon has no turn limit (turn of 0 or less), this reports a constant 1 and the
	/// three methods below do nothing.
	/// </summary>
	public int ZanTurn { get { return HasLimitTurn ? zanTurn : 1; } }
	/// <summary>
	/// SetZanTurn adds the area's turns to whatever remains, while ResetZanTurn replaces it: with 2
	/// left and Area.turn 5, Set gives 7 and Reset gives 5.
	/// </summary>
	public void SetZanTurn() { if (HasLimitTurn) { zanTurn += Area.turn; } }
	public void ResetZanTurn() { if (HasLimitTurn) { zanTurn = Area.turn; } }
	public void DecZanTurn() { if (HasLimitTurn) { zanTurn--; } }
	//===================================================

	//===================================================
	/** resume hash */
	private string resumeHash = null;
	public string ResumeHash { get { return resumeHash; } }
	/// <summary>
	/// IsReBreak stays true as long as ReBreak supplied a hash, even after the resume is done.
	/// IsResume also requires a successful disk load and that CompliteResume has not been called
	/// yet.
	/// </summary>
	public bool IsReBreak { get { return !string.IsNullOrEmpty(resumeHash); } }
	/** resume flg */
	public bool IsResume { get { return !string.IsNullOrEmpty(resumeHash) && !isCompliteResume && isResumeLoadDisk; } }
	private bool isCompliteResume = false;
	/// <summary>
	/// A latch that is cleared again only when BreakModel or BattleModel is assigned.
	/// </summary>
	public void CompliteResume() {
		if (isCompliteResume) { return; }
		isCompliteResume = true;
	}

	/** turn */
	private GameUtility.UnitStand currentTurn = GameUtility.UnitStand.Player;
	public GameUtility.UnitStand CurrentTurn { 
		get { return currentTurn; } 
		set { currentTurn = value; }
	}

	/// <summary>
	/// This and the other resume* fields are the snapshot that ResumeSaveDisk writes; they lag the
	/// live fields until ResumeSave runs again.
	/// </summary>
	private GameUtility.UnitStand resumeCurrentTurn = GameUtility.UnitStand.None;

	/** enemy first turn */
	private bool isEnemyFirstTurn = true;
	private bool resumeIsEnemyFirstTurn = false;
	public bool IsEnemyFirstTurn { get { return isEnemyFirstTurn; } set { isEnemyFirstTurn = value; } }

	/** first turn */
	private bool isFirstTurn = true;
	private bool resumeIsFirstTurn = false;
	public bool IsFirstTurn { get { return isFirstTurn; } set { isFirstTurn = value; } }

	/** chain stack */
	private int chainSkillStackCount = 0;
	private int resumeChainSkillStackCount = 0;
	public int ChainSkillStackCount {
		get { return chainSkillStackCount; }
		set { chainSkillStackCount = value; }
	}

	/** skip flg */
	private bool isSkipTurn = false;
	/// <summary>
	/// The saved skip flag takes effect only while a resume is still pending.
	/// </summary>
	public bool IsSkipTurn { get { return isSkipTurn && IsResume; } }
	private bool resumeIsSkilTurn = false;

	/** area index */
	private int resumeAreaIndex = 0;

	/** total coin. unit coin. no bonus */
	private int resumeTotalCoin = 0;

	/** total ticket */
	private int resumeTotalTicket = 0;

	/** exp */
	private int resumeTotalExp = 0;

	/** totalPawn */
	private List<int> resumeTotalPawn = new List<int>();
	
	/** items */
	private int[,] resumeFieldItem = new int[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
	/// <summary>
	/// Returns the stored array itself, so callers see the values written by ResumeSave and
	/// ResumeLoadDisk.
	/// </summary>
	public int[,] ResumeFieldItem { get { return resumeFieldItem; } }

		/** field objects */
	private int[,] resumeFieldObject = new int[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
	public int[,] ResumeFieldObject { get { return resumeFieldObject; } }

	/** slate */
	private GameUtility.Number2 resumeSlateIndex = GameUtility.Number2.Empty;
	/// <summary>
	/// Number2.Empty marks that no slate is on the field.
	/// </summary>
	public GameUtility.Number2 ResumeSlateIndex { get { return resumeSlateIndex; } }

	private int resumeTutorial = (int)TutorialState.First;

	/** limit turn */
	private int resumeZanTurn = 0;

	/** resume data save */
	public void ResumeSave(UnitRootController unitRoot, FieldRootController fieldRoot, bool isSkipTurn) {
		// Copies the live counters into the snapshot. The skip flag stored is the isSkipTurn
		// argument, not the field of the same name.
		resumeCurrentTurn = currentTurn;
		resumeIsEnemyFirstTurn = isEnemyFirstTurn;
		resumeIsFirstTurn = isFirstTurn;
		resumeChainSkillStackCount = chainSkillStackCount;
		resumeIsSkilTurn = isSkipTurn;
		resumeAreaIndex = areaIndex;
		resumeTotalCoin = totalCoin;
		resumeTotalTicket = totalTicket;
		resumeTotalExp = totalExp;
		// A new list is made so that later AddPawn calls do not change the snapshot.
		resumeTotalPawn = new List<int>(totalPawn);
		resumeTotalSlate = totalSlate;
		resumeShowSlateCnt = showSlateCnt;
		resumeTutorial = (int)Tutorial;
		resumeZanTurn = zanTurn;

		// Field data is captured only when a field root is given. ResumeLoadDisk passes null, so
		// the field arrays it has just loaded stay as they are.
		if (fieldRoot != null) {
			// When FieldItems is null, the previous item ids remain in the snapshot unchanged.
			if (fieldRoot.FieldItems != null) {
				for (var i = 0; i < GameUtility.FIELD_COL; i++) {
					for (var j = 0; j < GameUtility.FIELD_ROW; j++) {
						var fieldItem = fieldRoot.FieldItems[i, j];
						if (fieldItem != null) {
							// Each cell holds an item id, with 0 meaning an empty cell; field
							// objects below use the same convention.
							resumeFieldItem[i, j] = fieldItem.Id;
						} else {
							resumeFieldItem[i, j] = 0;
						}
					}
				}
			}
			for (var i = 0; i < GameUtility.FIELD_COL; i++) {
				for (var j = 0; j < GameUtility.FIELD_ROW; j++) {
					var mass = fieldRoot.GetField(i, j);
					// Every cell returned by GetField is expected to carry a FieldController.
					var fieldCtrl = mass.GetComponent<FieldController>();
					if (fieldCtrl.FieldObj != null) {
						resumeFieldObject[i, j] = (int)fieldCtrl.FieldObj.Id;
					} else {
						resumeFieldObject[i, j] = 0;
					}
				}
			}
			resumeSlateIndex = fieldRoot.SlateIndex;
		}

		// The player and enemy models keep their own snapshots and are saved only when a unit root
		// is given.
		if (unitRoot != null) {
			player.ResumeSave(unitRoot);
		}

		if (unitRoot != null) {
			enemy.ResumeSave(unitRoot);
		}
	}

	/** resume data save to disk */
	public void ResumeSaveDisk() {
		// Writes the snapshot, not the live values, so the current state reaches disk only if
		// ResumeSave ran first. Booleans are stored as 1 or 0 because the dictionary holds only
		// ints.
		var save = SaveManager.Instance;
		var dic = new Dictionary<string, int>();
		dic.Add("currentTurn", (int)resumeCurrentTurn);
		dic.Add("isEnemyFirstTurn", resumeIsEnemyFirstTurn ? 1 : 0);
		dic.Add("isFirstTurn", resumeIsFirstTurn ? 1 : 0);
		dic.Add("chainSkillStackCount", resumeChainSkillStackCount);
		dic.Add("isSkipTurn", resumeIsSkilTurn ? 1 : 0);
		dic.Add("areaIndex", resumeAreaIndex);
		dic.Add("totalCoin", resumeTotalCoin);
		dic.Add("totalTicket", resumeTotalTicket);
		dic.Add("totalExp", resumeTotalExp);
		dic.Add("totalSlate", resumeTotalSlate);
		dic.Add("showSlateCnt", resumeShowSlateCnt);
		// A separate presence flag lets an empty slate index survive the round trip; loading
		// rebuilds the position from col and row only when the flag is above 0.
		dic.Add("slateIndex", resumeSlateIndex.IsEmpty ? 0 : 1);
		dic.Add("slateIndexCol", resumeSlateIndex.col);
		dic.Add("slateIndexRow", resumeSlateIndex.row);
		dic.Add("tutorial", resumeTutorial);
		dic.Add("zanTurn", resumeZanTurn);

		save.SaveListResume(resumeTotalPawn, "totalPawn");

		save.SaveResume(resumeFieldItem, "fieldItems");
		save.SaveResume(resumeFieldObject, "fieldObjects");

		player.ResumeSaveDisk();
		enemy.ResumeSaveDisk();

		// The "intDic_gm" entry is the one ResumeLoadDisk checks first to decide whether any
		// resume data exists.
		save.SaveDictionaryResume(dic, "intDic_gm");
	}

	private bool isResumeLoadDisk = false;

	/** resume data load for disk */
	private void ResumeLoadDisk() {
		var save = SaveManager.Instance;
		var dic = save.LoadDictionaryResume<string, int>("intDic_gm");
		// With no stored dictionary, isResumeLoadDisk stays false and the model setters build
		// fresh player and enemy models instead.
		if (dic == null) {
			return;
		}
		isResumeLoadDisk = true;
		// The keys are read with the Dictionary indexer, so a dictionary missing any of them
		// throws KeyNotFoundException.
		currentTurn = (GameUtility.UnitStand)dic["currentTurn"];
		isEnemyFirstTurn = dic["isEnemyFirstTurn"] > 0 ? true : false;
		isFirstTurn = dic["isFirstTurn"] > 0 ? true : false;
		chainSkillStackCount = dic["chainSkillStackCount"];
		isSkipTurn = dic["isSkipTurn"] > 0 ? true : false;
		zanTurn = dic["zanTurn"];
		// Written to the field directly, so the saved step is restored even when it is lower than
		// the current one.
		tutorial =(TutorialState)dic["tutorial"];
		
		areaIndex = dic["areaIndex"];
		// Each show total starts equal to its real total, so the display begins already caught up.
		totalCoin = showTotalCoin = dic["totalCoin"];
		totalTicket = showTotalTicket = dic["totalTicket"];
		totalExp = dic["totalExp"];
		totalSlate = showTotalSlate = dic["totalSlate"];
		showSlateCnt = dic["showSlateCnt"];

		totalPawn = save.LoadListResume<int>("totalPawn");
		showTotalPawn = save.LoadListResume<int>("totalPawn");

		// If either array fails to load, the arrays already held are kept.
		var fieldItems = save.Load2DArrayResume<int>("fieldItems");
		if (fieldItems != null) {
			resumeFieldItem = fieldItems;
		}
		var fieldObjects = save.Load2DArrayResume<int>("fieldObjects");
		if (fieldObjects != null) {
			resumeFieldObject = fieldObjects;
		}
		var slateIndex = dic["slateIndex"];
		if (slateIndex > 0) {
			resumeSlateIndex = new GameUtility.Number2(dic["slateIndexCol"], dic["slateIndexRow"]);
		} else {
			resumeSlateIndex = GameUtility.Number2.Empty;
		}

		// The player and enemy models are replaced by the ones rebuilt from disk.
		player = PlayerModel.ResumeLoadDisk(GameUtility.UnitStand.Player);
		enemy = PlayerModel.ResumeLoadDisk(GameUtility.UnitStand.Enemy);
		
		// Copies the freshly loaded values into the snapshot, so a disk save made before the next
		// in-play ResumeSave writes the same state back. The null roots leave the field arrays and
		// the unit snapshots untouched.
		ResumeSave(null, null, isSkipTurn);
	}

	//===================================================
	/** break init */
	public void BreakDungeon(int dungeonId, int floorId) {
		// Starts a fresh dungeon run. The battle identifiers keep whatever values they last had,
		// and BreakSave writes those too.
		this.dungeonId = dungeonId;
		this.floorId = floorId;
		isBattle = false;
		InitBreak();
	}
	public void BreakBattle(int buid, string bName, int bRank) {
		this.buid = buid;
		this.bName = bName;
		this.bRank = bRank;
		isBattle = true;
		InitBreak();
	}
	/// <summary>
	/// Resets the totals and the show totals, sets every leader bonus back to 100 (no bonus),
	/// clears resumeHash so the model setter that follows builds fresh models, and drops any
	/// earlier results.
	/// </summary>
	private void InitBreak() {
		areaIndex = 0;
		totalCoin = showTotalCoin = 0;
		totalExp = 0;
		totalPawn = new List<int>();
		showTotalPawn = new List<int>();
		totalTicket = showTotalTicket = 0;
		totalSlate = showTotalSlate = 0;
		leaderSkillCoinBonus = leaderSkillExpBonus = leaderSkillTicketBonus = 100;
		showSlateCnt = 0;

		resumeHash = null;
		currentTurn = GameUtility.UnitStand.Player;
		isEnemyFirstTurn = true;
		isFirstTurn = true;
		zanTurn = 0;
		resultModel = null;
		battleResultModel = null;
		BreakSave();
	}
	private void BreakSave() {
		var save = SaveManager.Instance;
		// Old resume data is deleted first, then the identifiers that ReBreak later compares or
		// restores are written.
		save.DeleteResume();
		save.SaveResume(dungeonId, "dungeonId");
		save.SaveResume(floorId, "floorId");
		save.SaveResume(buid, "buid");
		save.SaveResume(bName, "bName");
		save.SaveResume(bRank, "bRank");
	}
	/** rebreak */
	public bool ReBreak(string hash, int dId, int fId) {
		// The mode is inferred from the ids: both positive means a dungeon, anything else a
		// battle. For example, dId 1000001 with fId 0 is treated as a battle. resumeHash is kept
		// even when this returns false.
		resumeHash = hash;
		dungeonId = dId;
		floorId = fId;
		isBattle = (dId > 0 && fId > 0) ? false : true;
		var save = SaveManager.Instance;
		if (!isBattle) {
			try {
				var did = save.LoadResume<int>("dungeonId");
				var fid = save.LoadResume<int>("floorId");
				// 再開の前提条件
				if (did != dungeonId || fid != floorId) { throw new System.ArgumentException(); }
			} catch (System.Exception e) {
				return false;
			}
		} else {
			try {
				// For a battle, the identifiers are restored from the store instead of being
				// checked, and any load failure returns false.
				buid = save.LoadResume<int>("buid");
				bName = save.LoadResume<string>("bName");
				bRank = save.LoadResume<int>("bRank");
			} catch (System.Exception e) {
				return false;
			}
		}
		return true;
	}
	#endregion

	//===================================================
	// Player
	#region Player
	/**
	 * player
	 */
	private PlayerModel player;
	public PlayerModel Player { get { return player; } }
	/**
	 * enemy
	 */
	private PlayerModel enemy;
	public PlayerModel Enemy { get { return enemy; } }

	/// <summary>
	/// Ending the enemy turn is handed on to the player's model.
	/// </summary>
	public void EnemyTurnEnd() {
		player.EnemyTurnEnd();
	}
	#endregion

	//===================================================
	// Area
	#region Area

	private string hash;
	private GameUtility.BonusType bType;
	private int bArgs;

	public BreakDungeonModel BreakModel {
		set {
			// Order matters: dungeon must be assigned before FloorModel is used for areaNum, and
			// the resume flags must be cleared before ResumeLoadDisk may set isResumeLoadDisk.
			hash = value.hash;
			bType = value.bType;
			bArgs = value.bArgs;
			dungeon = value.dungeon;
			
			areaNum = FloorModel.areas.Length;
			tutorial = TutorialState.First;
			
			isResumeLoadDisk = false;
			isCompliteResume = false;
			if (!string.IsNullOrEmpty(resumeHash)) { ResumeLoadDisk(); }
			
			// Fresh models are built when there is no hash or the stored dictionary was missing;
			// the enemy model gets one unit set per area of the floor.
			if (!isResumeLoadDisk) {
				CreatePlayer();
				CreateEnemy(FloorModel.areas);
			}
		}
	}

	public BattleFightModel BattleModel {
		set {
			hash = value.hash;
			// A battle is a single area, and its enemy comes from the target units. dungeon is not
			// changed here, so floor-based members read whichever dungeon was set last.
			areaNum = 1;
			
			isResumeLoadDisk = false;
			isCompliteResume = false;
			if (!string.IsNullOrEmpty(resumeHash)) { ResumeLoadDisk(); }
			
			if (!isResumeLoadDisk) {
				CreatePlayer();
				CreateBattleEnemy(value.target);
			}
		}
	}

	public string Hash { get { return hash; } }

	/** leaderSkillCoinBonus. coin bonus. percent */
	private int leaderSkillCoinBonus = 100;
	public void SetLeaderSkillCoinBonus(int bonus) { leaderSkillCoinBonus = bonus; }

	/** leaderSkillExpBonus. exp bonus. percent */
	private int leaderSkillExpBonus = 100;
	public void SetLeaderSkillExpBonus(int bonus) { leaderSkillExpBonus = bonus; }

	/** leaderSkillTicketBonus. ticket bonus. percent */
	private int leaderSkillTicketBonus = 100;
	public void SetLeaderSkillTicketBonus(int bonus) { leaderSkillTicketBonus = bonus; }

	/** total coin */
	private int totalCoin = 0;
	public int TotalCoin { get { return totalCoin; } }
	/** animation total coin */
	private int showTotalCoin = 0;
	public int ShowTotalCoin { get { return showTotalCoin; } }
	/** Unit get coin */
	public void AddUnitCoin(int coin) { totalCoin += GetUnitCoin(coin, false); }
	/** Unit get show coin */
	public void AddUnitShowCoin(int coin) { showTotalCoin += GetUnitCoin(coin, true); }
	/** Unit get gain coin */
	private int GetUnitCoin(int _coin, bool isShow = false) {
		var coin = _coin;
		if (bType == GameUtility.BonusType.Coin) { coin = (int)(coin * (bArgs / 100f)); }
		if (leaderSkillCoinBonus > 100) { 
			coin = (int)(coin * (leaderSkillCoinBonus / 100f));
			// Only the show path flashes the leader icon, so the real and show totals can be added
			// without flashing it twice.
			if (isShow) { Player.FlashStaticLeaderSkillIcon(AreaIndex); }
		}
		return coin;
	}
	/** treasure get coin */
	public void AddTreasureCoin(int coin) { totalCoin += GetTreasureCoin(coin, false); }
	public void AddTreasureShowCoin(int coin) { showTotalCoin += GetTreasureCoin(coin, true); }
	/// <summary>
	/// Treasure coins skip the event bonus and get only the leader bonus.
	/// </summary>
	public int GetTreasureCoin(int _coin, bool isShow = false) {
		var coin = _coin;
		if (leaderSkillCoinBonus > 100) {
			coin = (int)(coin * (leaderSkillCoinBonus / 100f));
			if (isShow) { Player.FlashStaticLeaderSkillIcon(AreaIndex); }
		}
		return coin;
	}

	/** total ticket */
	private int totalTicket = 0;
	public int TotalTicket { get { return totalTicket; } }
	public void AddTotalTicket(int num) { 
		totalTicket += GetTicket(num, false); 
	}
	/** ticket */
	private int showTotalTicket = 0;
	public int ShowTotalTicket { get { return showTotalTicket; } }
	public void AddShowTotalTicket(int num) { 
		showTotalTicket += GetTicket(num, true); 
	}
	/// <summary>
	/// Tickets get only the leader bonus, with the same truncation as coins.
	/// </summary>
	private int GetTicket(int _ticket, bool isShow = false) {
		var ticket = _ticket;
		if (leaderSkillTicketBonus > 100) {
			ticket = (int)(ticket * (leaderSkillTicketBonus / 100f));
			if (isShow) { Player.FlashStaticLeaderSkillIcon(AreaIndex); }
		}
		return ticket;
	}

	/** total exp */
	private int totalExp = 0;
	public int TotalExp { get { return totalExp; } }
	public void AddTotalExp(int exp) { 
		totalExp += GetExp(exp);
	}
	/// <summary>
	/// Exp gets the event Exp bonus and then the leader bonus. Having no show variant, it flashes
	/// the leader icon every time the leader bonus applies.
	/// </summary>
	private int GetExp(int _exp) {
		var exp = _exp;
		if (bType == GameUtility.BonusType.Exp) { exp = (int)(exp * (bArgs / 100f)); }
		if (leaderSkillExpBonus > 100) {
			exp = (int)(exp * (leaderSkillExpBonus / 100f));
			Player.FlashStaticLeaderSkillIcon(AreaIndex);
		}
		return exp;
	}

	/** totalPawn */
	private List<int> totalPawn = new List<int>();
	public List<int> TotalPawn { get { return totalPawn; } }
	/// <summary>
	/// Indices are appended in order and duplicates are kept.
	/// </summary>
	public void AddPawn(int index) { totalPawn.Add(index); }
	/** temporary array of totalPawn. for display. */
	private List<int> showTotalPawn = new List<int>();
	public List<int> ShowTotalPawn { get { return showTotalPawn; } }
	public void AddShowPawn(int index) { showTotalPawn.Add(index); }

	/** total slate cnt */
	public int SlateCnt { get { return FloorModel.slateCnt; } }
	private int totalSlate;
	private int resumeTotalSlate = 0;
	public int TotalSlate { get { return totalSlate; } }
	/** die unit get slate. player only */
	public void GetSlate(GameUtility.UnitStand stand) {
		// Only units on the Player side grant slates; any other stand is ignored.
		if (stand != GameUtility.UnitStand.Player) { return; }
		totalSlate += SlateCnt;
	}
	/** temporary total of totalSlate. for display. */
	private int showTotalSlate;
	public int ShowTotalSlate { get { return showTotalSlate; } }
	public void AddShowTotalSlate() { 
		showTotalSlate += SlateCnt; 
	}
	/** number of slates shown so far */
	private int showSlateCnt = 0;
	private int resumeShowSlateCnt = 0;
	/// <summary>
	/// Capped first by slateMax, then gated by chance: Random.Range(0, 100) with ints yields 0 to
	/// 99, so a slateProb of 30 passes 30 values out of 100, a value of 0 never passes, and 100 or
	/// more always passes. The count rises only on success.
	/// </summary>
	public bool ShowSlate() {
		if (showSlateCnt >= FloorModel.slateMax) { return false; }
		var random = Random.Range(0, 100);
		if (random >= FloorModel.slateProb) { return false; }
		showSlateCnt++;
		return true;
	}
	#endregion

	//===================================================
	// ResultModel
	#region ResultModel
	/** battle time result */
	private ResultModel resultModel = null;
	/// <summary>
	/// Both result models stay null until the matching response arrives, and InitBreak clears them
	/// again.
	/// </summary>
	public ResultModel ResultData { get { return resultModel; } }
	private BattleResultModel battleResultModel = null;
	public BattleResultModel BattleResultData { get { return battleResultModel; } }
	// 終了処理を1回にするためdelegate保存
	private WWWManagerDelegate whenClear;
	#endregion
	//===================================================

	//===================================================
	// instance
	public static GamePlayManager Instance {
		// Looks up the instance in this order: the cached one, a root object named
		// ManagerCollection, an instance of the ManagerCollection resource, and finally a new
		// empty object. It then reuses the component found on that object or adds one.
		get {
			if (instance == null) {
				GameObject unit = GameObject.Find("/ManagerCollection");
				if (unit == null) { 
					var resObj = Resources.Load("ManagerCollection");
					if (resObj) {
						unit = Instantiate(resObj) as GameObject;
					}
					if (unit == null) { 
						unit = new GameObject("ManagerCollection");
					}
				}
				if (unit) {
					if (unit.GetComponent<GamePlayManager>()) {
						instance = unit.GetComponent<GamePlayManager>();
					} else {
						instance = unit.AddComponent<GamePlayManager>();
					}
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit() {
		// Clearing the static reference keeps a later lookup from returning this destroyed
		// component.
		instance = null;
	}
	//===================================================

	//===================================================
	// MonoBehaviour
	void Awake() {

	}

	void Start() {

	}
	
	void Update() {

	}
	//===================================================

	//===================================================
	// function
	private void CreatePlayer() {
		player = PlayerModel.Build();
	}
	
	private void CreateEnemy(AreaMasterModel[] areas) {
		// One enemy array per area, in area order, so each list position lines up with the
		// AreaIndex later passed to Units.
		var units = new List<EnemyModel[]>();
		foreach (var area in areas) {
			units.Add(area.units);
		}
		enemy = PlayerModel.Build(units);
	}

	private void CreateBattleEnemy(EnemyModel[] target) {
		enemy = PlayerModel.Build(target);
	}
	//===================================================

	//===================================================
	// 味方に交代制度が出来たので、連続して行動させるために使用する
	//===================================================
	#region Continue
	/** continue */
	public void Continue() {
		// Only units of the current area on both sides are told to continue.
		var playerUnits = player.Units(AreaIndex);
		foreach (var unit in playerUnits) {
			unit.Continue();
		}
		var enemyUnits = enemy.Units(AreaIndex);
		foreach (var unit in enemyUnits) {
			unit.Continue();
		}
	}
	
	/** area reset */
	public void AreaReset() {
		player.AreaReset();
		enemy.AreaReset();
		// Besides resetting both sides, this makes the enemy's next turn count as its first again.
		isEnemyFirstTurn = true;
	}
	#endregion
	//===================================================

	//===================================================
	/** continue request */
	public void StartContinue(WWWManagerDelegate handler) {
		// The snapshot from the last ResumeSave is written to disk before the request starts; each
		// request method below does the same.
		ResumeSaveDisk();
		var wwwManager = WWWManager.Instance;
		wwwManager.SetOperation(WWWManager.GetOperation<WWWContinueOperation>(this));
		wwwManager.StartOperations(handler);
	}
	
	/** clear request */
	public void ClearRequest(WWWManagerDelegate handler) {
		ResumeSaveDisk();
		var wwwManager = WWWManager.Instance;
		// Only the clear path keeps its handler in whenClear.
		whenClear = handler;
		if (IsBattle) {
			// Win, lose and give-up all use the same finish-fight operation built with this
			// manager, and battleResult is set beforehand to record which outcome it was.
			battleResult = GameUtility.BattleResult.Win;
			wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishFightOperation>(this));
		} else {
			wwwManager.SetOperation(WWWManager.GetOperation<WWWClearDungeonOperation>(this));
		}
		wwwManager.StartOperations(handler);
	}

	public void BattleFailedRequest(WWWManagerDelegate handler) {
		ResumeSaveDisk();
		var wwwManager = WWWManager.Instance;
		battleResult = GameUtility.BattleResult.Lose;
		wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishFightOperation>(this));
		wwwManager.StartOperations(handler);
	}

	public void BattleGiveUpRequest(WWWManagerDelegate handler) {
		ResumeSaveDisk();
		var wwwManager = WWWManager.Instance;
		battleResult = GameUtility.BattleResult.GiveUp;
		wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishFightOperation>(this));
		wwwManager.StartOperations(handler);
	}

	/** quit request */
	public void QuitRequest(WWWManagerDelegate handler) {
		ResumeSaveDisk();
		var wwwManager = WWWManager.Instance;
		wwwManager.SetOperation(WWWManager.GetOperation<WWWQuitDungeonOperation>(this));
		wwwManager.StartOperations(handler);
	}
	#region WWWDelegate
	/** WWWManager response */
	public void WWWSuccess(WWWOperation op) {
		// Matches the exact runtime type, so subclasses and unlisted types are ignored. Continue
		// and quit responses have no handler and change nothing.
		var type = op.GetType();
		System.Type[] types = {typeof(WWWContinueOperation), typeof(WWWQuitDungeonOperation), typeof(WWWClearDungeonOperation), typeof(WWWFinishFightOperation)};
		SetDataHandler[] handlers = {null, null, SetResultData, SetBattleResultData};
		for (var i = 0; i < types.Length; i++) {
			if (type != types[i]) { continue; }
			var handler = handlers[i];
			if (handler != null) { handler(op); }
			break;
		}
	}

	private delegate void SetDataHandler(WWWOperation op);
	private void SetResultData(WWWOperation op) {
		// For each returned unit, the book status is read before the book is updated, so IsNew is
		// true unless the unit was already marked Geted.
		resultModel = (ResultModel)op.GetVals();
		if (resultModel.units != null) {
			foreach (var unit in resultModel.units) {
				GameUtility.BookStatus tmpStat = UserManager.Instance.GetBookStatus(unit.mid);
				// 図鑑の状態を更新
				UserManager.Instance.UpdateBook(unit.mid, GameUtility.BookStatus.Geted);
				// 新規取得ユニットなのか判別
				unit.IsNew = (tmpStat == GameUtility.BookStatus.Geted) ? false : true;
				// 味方ユニットにユニットを追加
				UserManager.Instance.User.AddUnit(unit);
				// 新規フラグを立てるアニメーションのためのフラグをアセット
				MenuManager.Instance.NewUnitAdd(unit.muid);
			}
		}
	}

	public void SaveResult() {
		if (resultModel == null) { return; }
		var user = UserManager.Instance;
		user.SetCoin(resultModel.coin);
		user.SetStone(resultModel.mstone);
		user.SetVsTicket(resultModel.bTicket);
		user.SetSlate(resultModel.slate);
		// Requires upExp to have entries at both gainLv and gainLv + 1.
		user.LevelUp(resultModel.lv, resultModel.exp, resultModel.staMax, resultModel.costMax, resultModel.upExp[resultModel.gainLv], resultModel.upExp[resultModel.gainLv + 1]);
		user.ClearFloor(DungeonId, FloorId, resultModel.nDungId, resultModel.nFid); 
		// The fever end is the earlier of the battle period end and the bonus end. For example, if
		// the battle ends before the bonus does, the battle end is used.
		if (resultModel.bpBonusFlg != 0 && UserManager.Instance.IsBattlePeriod()) {
			var bpEnd = GameUtility.ParseDate(resultModel.bpBonusEnd);
			var bEnd = UserManager.Instance.BattleEndAt;
			if (bEnd.Ticks < bpEnd.Ticks) {
				GameManager.Instance.SetBpFeverTime(bEnd);
			} else {
				GameManager.Instance.SetBpFeverTime(bpEnd);
			}
		}

		// Google Play Games Processes
		if (UserManager.Instance.IsClearDungeon(DungeonId) && GooglePlayGamesManager.Instance.Authenticated) {
			string achievementID = GooglePlayGamesManager.Instance.GetAchievementID (DungeonId);
			GooglePlayGamesManager.Instance.UnlockAchievement(achievementID);
		}
	}

	private void SetBattleResultData(WWWOperation op) {
		battleResultModel = (BattleResultModel)op.GetVals();
		// A bonusFlg with bit value 1 set, or a class-up, raises HasBattleBonus; bit value 2 ends
		// the fever.
		if ((battleResultModel.bonusFlg & 1) != 0) {
			GameManager.Instance.HasBattleBonus = true;
		}
		if (IsClassUp()) {
			GameManager.Instance.HasBattleBonus = true;
		}
		if ((battleResultModel.bonusFlg & 2) != 0) {
			GameManager.Instance.FinishBpFever();
		}
	}

	public void SaveBattleResult() {
		// Does nothing until a battle result has arrived; otherwise it applies points and class
		// data to the user and guild, then posts to the leaderboard when signed in.
		if (battleResultModel == null) { return; }
		var user = UserManager.Instance;
		user.SetPoint(battleResultModel.point);
		var guildUser = GuildManager.Instance.User;
		guildUser.SetBattleResult(battleResultModel.bClass, battleResultModel.avblBPoint, battleResultModel.rgeBPoint);
		// Google Play Games Processes
		if (GooglePlayGamesManager.Instance.Authenticated) {
			GooglePlayGamesManager.Instance.PostLeaderboard("YOUR_LEADERBOARD_ID", battleResultModel.rgeBPoint);
		}
	}

	public bool HasBpFeverStarted() {
		if (resultModel == null) { return false; }
		// Any nonzero bonus flag counts as started.
		return resultModel.bpBonusFlg == 0 ? false : true;
	} 

	public bool IsClassUp () {
		if (battleResultModel == null) { return false; }
		// A class-up means a positive upClv; with no battle result, this is false.
		return 0 < battleResultModel.upClv;
	}

	/// <summary>
	/// Cancelled and failed operations change no state here, so the result models keep their
	/// previous values.
	/// </summary>
	public void WWWCancel(WWWOperation op) {
		
	}
	
	public void WWWFailed(WWWOperation op) {
		
	}
	#endregion
	//===================================================
	// Dispもどき
	private GameGuiController gui = null;
	public void ShowDebugText(string text) {
		// The GUI controller is looked up once and cached; this requires an object tagged
		// GameScene to have a GameGuiController among its children.
		if (gui == null) {
			GameObject sceneRoot = GameObject.FindGameObjectWithTag("GameScene");
			gui = sceneRoot.GetComponentInChildren<GameGuiController>();
		}
		gui.ShowDebugText(text);
	}
}
