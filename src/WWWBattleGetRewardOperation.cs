/*
 * Fetches "getBattleRewardData" with GetCUS. Decode stores the parsed reply in jsonData and
 * returns its code, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWBattleGetRewardOperation : WWWOperation
{
	public WWWBattleRewardResultModel jsonData;

	public WWWBattleGetRewardOperation ()
	{
	}

	public override void Routine()
	{
		StartRequest ("getBattleRewardData", GetCUS ());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBattleRewardResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
