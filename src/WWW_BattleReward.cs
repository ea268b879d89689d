/*
 * Battle reward response: a list of entries, each with minLv and maxLv.
 */
using LitJson;
using UnityEngine;

public class WWWBattleRewardResultModel : WWWModel
{
	public BattleRewardResultModel vals;
}

/// <summary>
/// Five fixed reward slots, each a type, an id and a count numbered 1 to 5.
/// </summary>
public class BattleRewardData
{
	public int minLv;
	public int maxLv;
	public int re1Type;
	public int re1Id;
	public int re1Cnt;
	public int re2Type;
	public int re2Id;
	public int re2Cnt;
	public int re3Type;
	public int re3Id;
	public int re3Cnt;
	public int re4Type;
	public int re4Id;
	public int re4Cnt;
	public int re5Type;
	public int re5Id;
	public int re5Cnt;
}

public class BattleRewardResultModel
{
	public BattleRewardData[] rewards;
}
