/*
 * Fetches "getClassRewardData" with GetCUS. Decode stores the parsed reply in jsonData and returns
 * its code, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWClassGetRewardOperation : WWWOperation
{
	public WWWClassRewardResultModel jsonData;

	public WWWClassGetRewardOperation ()
	{
	}

	public override void Routine()
	{
		StartRequest ("getClassRewardData", GetCUS ());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWClassRewardResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
