/*
 * Per-unit battle option master data: each id maps to option entries that hold two alternative
 * attack slots and two 3x3 movement tables. The indexed accessors pick slot 0 or 1, and MvRge
 * builds both movement grids on first use and caches them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WWWLUnitOptModel : WWWModel
{
	public WWWLUnitOptAdapter vals;
}

public class WWWLUnitOptAdapter
{
	public LUnitOptMasterModel[] units;
}

public sealed class LUnitOptMasterModel : MasterModel
{
	public int id;
	public LUnitOptModel[] data;
}

public sealed class LUnitOptModel
{
	public int flg;			//レーダーサーチフラグ
	public int flgPrm1;		//レーダーサーチ属性	フラグが1の時有効
	public int skill1;		//代替通常攻撃スキルのID	0ならデフォルトの「こうげき」になる
	public int prob1;		//出現確率
	public string cmd1;		//播放motion
	public int skill2;		//代替通常攻撃スキルのID	0ならデフォルトの「こうげき」になる
	public int prob2;		//出現確率
	public string cmd2;		//播放motion
	
	//移動抽選テーブル
	//0,1,2 の表現
	public int mvRge1TL;
	public int mvRge1T;
	public int mvRge1TR;
	public int mvRge1L;
	public int mvRge1R;
	public int mvRge1BL;
	public int mvRge1B;
	public int mvRge1BR;
	public int mvRge2TL;
	public int mvRge2T;
	public int mvRge2TR;
	public int mvRge2L;
	public int mvRge2R;
	public int mvRge2BL;
	public int mvRge2B;
	public int mvRge2BR;
	private List<int[,]> mvRge;//使用する時に使用
	
	/// <summary>
	/// Index 0 returns the first slot and any other index, negative included, returns the second;
	/// Prob and Cmd follow the same rule.
	/// </summary>
	public int Skill( int index )
	{
		switch ( index )
		{
		case 0:
			return skill1;
		default:
			return skill2;
		}
	}
	
	public int Prob( int index )
	{
		switch ( index )
		{
		case 0:
			return prob1;
		default:
			return prob2;
		}
	}
	
		public string Cmd( int index )
	{
		switch ( index )
		{
		case 0:
			return cmd1;
		default:
			return cmd2;
		}
	}
	
	/// <summary>
	/// Builds both grids once, so later changes to the fields are not reflected. A stored 2 becomes
	/// GameUtility.MOVE_RANGE_MAX, other values pass through, and the centre cell is always 0. An
	/// index other than 0 or 1 makes the List indexer throw ArgumentOutOfRangeException.
	/// </summary>
	public int[,] MvRge( int index )
	{
		if ( mvRge == null )
		{
			mvRge = new List<int[,]>();
			// Rows run top, middle, bottom and columns left, centre, right, following the TL to BR
			// suffixes, so mvRge1T = 2 puts MOVE_RANGE_MAX at [0,1].
			int[,] move1 = new int[,] { { mvRge1TL == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1TL, mvRge1T == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1T, mvRge1TR == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1TR },
				{ mvRge1L == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1L, 0, mvRge1R == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1R },
				{ mvRge1BL == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1BL, mvRge1B == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1B, mvRge1BR == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge1BR } };
			mvRge.Add( move1 );
			int[,] move2 = new int[,] { { mvRge2TL == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2TL, mvRge2T == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2T, mvRge2TR == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2TR },
				{ mvRge2L == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2L, 0, mvRge2R == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2R },
				{ mvRge2BL == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2BL, mvRge2B == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2B, mvRge2BR == 2 ? GameUtility.MOVE_RANGE_MAX : mvRge2BR } };
			mvRge.Add( move2 );
		}
		return mvRge[index];
	}
}
