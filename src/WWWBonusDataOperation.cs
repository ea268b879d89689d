/*
 * Fetches "getLimitedBonusData" with GetCUS. Decode stores the parsed reply in jsonData, and
 * GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWBonusDataOperation : WWWOperation
{
	public WWWBonusModel jsonData;
	
	public WWWBonusDataOperation ()
	{
	}
	
	public override void Routine()
	{
		StartRequest ("getLimitedBonusData", GetCUS ());
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBonusModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
