/*
 * Holds one side of a battle: its units as one array per area, two used-skill flags, the leader
 * skill interval and an average max HP. Build methods create it from the active deck or from enemy
 * lists. Saving for resume takes two steps: ResumeSave snapshots the flags and interval and saves
 * each unit's grid position, then ResumeSaveDisk writes that snapshot and the unit uids to an int
 * dictionary per side. The stand constructor reads that dictionary back.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using SkillType = Skill.SkillType;

public sealed class PlayerModel
{
	/// <summary>
	/// Reads the dictionary that ResumeSaveDisk writes, named "intDic_p" or "intDic_e" by side.
	/// Absent usedSkills keys leave a flag false, but leaderSkillInterval, averageMaxHp and
	/// unitCount must exist or the indexer throws.
	/// </summary>
	public PlayerModel(GameUtility.UnitStand stand)
	{
		var save = SaveManager.Instance;
		string local = stand == GameUtility.UnitStand.Player ? "_p" : "_e";
		
		this.stand = stand;
		var intDic = save.LoadDictionaryResume<string, int>("intDic" + local);
		usedSkills = new bool[ 2 ];
		for ( int i = 0; i < 2; i++ )
		{
			if ( intDic.ContainsKey( "usedSkills_" + i ) )
			{
				usedSkills[i] = ( intDic["usedSkills_" + i] > 0 ) ? true : false; 
			}
		}
		leaderSkillInterval = intDic["leaderSkillInterval"];
		averageMaxHp = intDic["averageMaxHp"];
		// Each of the unitCount arrays is rebuilt from uid_j_0, uid_j_1 and so on, stopping at the
		// first missing key; keys uid_1_0 and uid_1_1 give a two-unit second array.
		for ( int unitIndex = intDic["unitCount"], j = 0; j < unitIndex; j++ )
		{
			var unitList = new List<GameUnitModel>();
			for ( int areaIndex = 0; ;  areaIndex++ )
			{
				if ( !intDic.ContainsKey( "uid_" + j + "_" + areaIndex ) )
				{
					break;
				}
				var unit = GameUnitModel.LoadDisk( intDic["uid_" + j + "_" + areaIndex] );
				unitList.Add( unit );
			}
			AddUnits( unitList.ToArray() );
		}
	}
	
	public PlayerModel()
	{
	}
	
	public PlayerModel(GameUtility.UnitStand stand, int averageMaxHp)
	{
		this.stand = stand;
		this.averageMaxHp = averageMaxHp;
	}
	
	public void AddUnits(GameUnitModel[] addUnits)
	{
		units.Add( addUnits );		
	}
	
	/// <summary>
	/// The player side always returns the first array and ignores areaIndex, matching the single
	/// array Build() adds; enemy sides hold one array per area.
	/// </summary>
	public GameUnitModel[] Units(int areaIndex)
	{
		if ( stand == GameUtility.UnitStand.Player )
		{
			return units[0];
		}
		return units[areaIndex];
	}
	
	public int UnitNum(int areaIndex)
	{
		return Units( areaIndex ).Length;
	}
	
	public bool IsStaticLeaderSkill
	{
		set	{ isStaticLeaderSkill = value; }
		get	{ return isStaticLeaderSkill; }
	}
	
	public void FlashStaticLeaderSkillIcon( int areaIndex )
	{
		var currentUnits = Units ( areaIndex );
		foreach ( var item in currentUnits )
		{
			if ( item.Leader )
			{
				item.IsLeaderSkillOn = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// The SkillType value indexes the two-element array directly, so it must cast to 0 or 1.
	/// </summary>
	public void SetUsedSkill( SkillType type )
	{
		usedSkills[ (int)type ] = true;
	}
	
	public bool IsUsedSkill( SkillType type )
	{
		return usedSkills[ (int)type ];
	}
	
	public void EnemyTurnEnd()
	{
		for ( int i = 0; i < 2; i++ )
		{
			usedSkills[ i ] = false;
		}
	}
	
	public void AreaReset()
	{
		foreach ( var unitList in units )
		{
			foreach( var unit in unitList )
			{
				unit.AreaReset();
			}
		}
		usedSkills = new bool[ 2 ];
	}
	
	private GameUtility.UnitStand stand;
	private List<GameUnitModel[]> units = new List<GameUnitModel[]>();
	private bool isStaticLeaderSkill;
	private bool[] usedSkills = new bool[ 2 ];
	
	/// <summary>
	/// ResumeSaveDisk writes this snapshot, not the live flags, so without a prior ResumeSave it
	/// writes all false.
	/// </summary>
	private bool[] resumeUsedSkills = new bool[ 2 ];
	private int averageMaxHp;
	public int AverageMaxHp { get { return averageMaxHp; } }
	
	private int leaderSkillInterval;
	private int resumeLeaderSkillInterval;
	public int LeaderSkillInterval 
	{
		// Negative values are stored as 0, so setting -2 leaves 0; the restoring constructor
		// assigns the field directly and skips this clamp.
		set { leaderSkillInterval = value; if ( leaderSkillInterval < 0 ) { leaderSkillInterval = 0; } }
		get	{ return leaderSkillInterval; }
	}
	
	public void ResumeSave(UnitRootController unitRoot)
	{
		// This copies the array contents, so later SetUsedSkill calls do not change what gets
		// written to disk.
		resumeUsedSkills = (bool[])usedSkills.Clone();
		resumeLeaderSkillInterval = leaderSkillInterval;
		foreach ( var unitList in units )
		{
			foreach( var unit in unitList )
			{
				var number = unitRoot.GetIndexFromUid( unit.Uid );
				unit.Save( number.col, number.row );
			}
		}
	}
	
	/// <summary>
	/// unitCount records units.Count, the number of arrays, and each uid goes under uid_i_j by
	/// array and position, the layout the stand constructor walks.
	/// </summary>
	public void ResumeSaveDisk()
	{
		var save = SaveManager.Instance;
		string local = stand == GameUtility.UnitStand.Player ? "_p" : "_e";
		
		var intDic = new Dictionary<string, int>();
		for ( int i = 0; i < resumeUsedSkills.Length; i++ )
		{
			intDic.Add( "usedSkills_" + i, resumeUsedSkills[i] ? 1 : 0 );
		}
		intDic.Add( "leaderSkillInterval", resumeLeaderSkillInterval );
		intDic.Add( "averageMaxHp", averageMaxHp );
		intDic.Add( "unitCount", units.Count );
		for ( int i = 0; i < units.Count; i++ )
		{
			var unitArray = units[i];
			for ( int j = 0; j < unitArray.Length; j++ )
			{
				var unit = unitArray[j];
				intDic.Add( "uid_" + i + "_" + j, unit.Uid );
			}
		}
		save.SaveDictionaryResume<string, int>( intDic, "intDic" + local );
		
		foreach ( var unitList in units )
		{
			foreach ( var unit in unitList )
			{
				unit.SaveDisk();
			}
		}
	}
	
	public static PlayerModel ResumeLoadDisk( GameUtility.UnitStand stand )
	{
		var playerModel = new PlayerModel( stand );
		
		return playerModel;
	}
	
	/// <summary>
	/// Skips deck slots below 1 but passes the slot index i, so units keep their deck positions and
	/// only a unit from slot 0 gets true as the last argument.
	/// </summary>
	public static PlayerModel Build()
	{
		var deck = UserManager.Instance.User.Deck;
		var activeDeck = deck.ActiveDeck;
		int count = activeDeck.Length;
		int averageMaxHp = 0;
		var gameUnits = new List<GameUnitModel>();
		for ( int i = 0; i < count; i++ )
		{
			if ( activeDeck[i] < 1 )
			{
				continue;
			}
			var userUnit = UserManager.Instance.User.GetUnit( activeDeck[i] );
			var gameUnit = new GameUnitModel( userUnit, i, i == 0 );
			averageMaxHp += gameUnit.MaxHp;
			gameUnits.Add( gameUnit );
		}
		// Integer average over the units actually added: max HP 1000, 1200 and 1300 give 3500 / 3
		// = 1166.
		averageMaxHp /= gameUnits.Count;
		var playerModel = new PlayerModel( GameUtility.UnitStand.Player, averageMaxHp );
		playerModel.AddUnits( gameUnits.ToArray() );
		
		return playerModel;
	}
	
	/// <summary>
	/// One array per area. Uids are 90000000 plus a counter that advances per enemy across all
	/// areas, so two areas of two enemies get 90000000 to 90000003, while index restarts at 0 in
	/// each area.
	/// </summary>
	public static PlayerModel Build(List<EnemyModel[]> enemyList)
	{
		var playerModel = new PlayerModel( GameUtility.UnitStand.Enemy, 0 );
		int areaIndex = 0;
		foreach ( var areaList in enemyList )
		{
			var gameUnits = new List<GameUnitModel>();
			int index = 0;
			foreach( var enemy in areaList )
			{
				// Skill level values below 1 are raised to 1, and every enemy passes false as the
				// last argument.
				var gameUnit = new GameUnitModel(	enemy.id,
				                                 	90000000 + areaIndex,
				                                 	enemy.lv,
				                                 	( enemy.slv < 1 ) ? 1 : enemy.slv,
				                                 	enemy.sub1Attr,
				                                 	enemy.sub2Attr,
				                                 	enemy.pos,
				                                 	index,
				                                 	enemy.award,
				                                 	enemy.aType,
				                                 	enemy.num,
				                                 	false );
				gameUnits.Add( gameUnit );
				++index;
				++areaIndex;
			}
			playerModel.AddUnits( gameUnits.ToArray() );
		}
		
		return playerModel;
	}
	
	/// <summary>
	/// Entries with id 0 are skipped but still advance index, so ids [5, 0, 7] give uids 90000000
	/// and 90000002 at positions 0 and 2; a unit gets true as the last argument only from slot 0.
	/// </summary>
	public static PlayerModel Build(EnemyModel[] enemyList)
	{
		var playerModel = new PlayerModel( GameUtility.UnitStand.Enemy, 0 );
		var gameUnits = new List<GameUnitModel>();
		int index = 0;
		foreach( var enemy in enemyList )
		{
			if ( enemy.id != 0 )
			{
				var gameUnit = new GameUnitModel(
					enemy.id,
					90000000 + index,
					enemy.lv,
					enemy.slv,
					enemy.sub1Attr,
					enemy.sub2Attr,
					index,
					index == 0 );
				gameUnits.Add( gameUnit );
			}
			++index;
		}
		playerModel.AddUnits( gameUnits.ToArray() );
		
		return playerModel;
	}
}
