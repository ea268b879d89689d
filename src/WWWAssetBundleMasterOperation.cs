/*
 * Fetches "getAssetVer" with GetCUS. Decode parses the reply into jsonData and returns its code.
 * GetVals returns its vals, so Decode must have run first.
 */
using UnityEngine;
using System;

public class WWWAssetBundleMasterOperation : WWWOperation
{
	public WWWAssetBundleModel jsonData;

	public WWWAssetBundleMasterOperation ()
	{
	}

	public override void Routine()
	{
		StartRequest ("getAssetVer", GetCUS());
	}

	protected override WWW_ERROR_CODE Decode (string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWAssetBundleModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
