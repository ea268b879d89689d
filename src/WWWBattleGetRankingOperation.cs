/*
 * Requests one page of the battle ranking. The page comes from SetParams, defaults to 0, and
 * follows GetCUS and a slash, so page 2 gives GetCUS() + "/2".
 */
using UnityEngine;
using System;

public class WWWBattleGetRankingOperation : WWWOperation
{
	public WWWBattleGetRankingResultModel jsonData;
	
	private int page;

	public WWWBattleGetRankingOperation ()
	{
	}

	public override void Routine()
	{
		StartRequest ("getBattleRanking", GetCUS() + "/" + page.ToString());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBattleGetRankingResultModel> (json);

		// A missing vals or ranking is replaced with an empty result and fixed paging values, so
		// GetVals never returns null after Decode.
		if( jsonData.vals == null )
		{
			jsonData.vals = new BattleGetRankingResultModel();
		}

		if( jsonData.vals.ranking == null )
		{
			jsonData.vals.ranking = new RankingUserModel[0];
			jsonData.vals.per = 1;
			jsonData.vals.total = 2;
			jsonData.vals.sPage = 1;
		}

		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (int _page)
	{
		page = _page;
	}
}
