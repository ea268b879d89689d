/*
 * Fetches "getAllMaster" with GetCUS, with Timeout set to 60 before StartRequest; no other
 * operation here sets Timeout. Decode parses the reply into jsonData and returns its code, and
 * GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWAllMasterOperation : WWWOperation
{
	public WWWAllMasterModel jsonData;

	public WWWAllMasterOperation ()
	{
	}

	public override void Routine()
	{
		Timeout = 60f;
		StartRequest ("getAllMaster", GetCUS ());
	}

	protected override WWW_ERROR_CODE Decode (string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWAllMasterModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
