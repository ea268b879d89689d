/*
 * Ranking response: vals holds the listed users and the counts shown in the field comments.
 */
using UnityEngine;
using LitJson;

public class WWWBattleGetRankingResultModel : WWWModel
{
	public BattleGetRankingResultModel vals;
}

public class BattleGetRankingResultModel
{
	public int totFlg;
	public RankingUserModel[] ranking;
	public int per;	//圏内人数
	public int total; //全体人数
	public int sPage;
}

public class RankingUserModel
{
	public int id;
	public string name;
	public int lv;
	public int rank;
	public int lMid;
	public int attr;
	public int rgeBPoint;
	public int dPoint;
}
