/*
 * Fetches "getBattleUsers" with GetCUS. Decode stores the parsed reply in jsonData and returns its
 * code, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWBattleGetUsersOperation : WWWOperation
{
	public WWWBattleGetUsersResultModel jsonData;

	public WWWBattleGetUsersOperation ()
	{
	}

	public override void Routine()
	{
		StartRequest ("getBattleUsers", GetCUS ());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBattleGetUsersResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
