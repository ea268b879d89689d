/*
 * Fetches "getFieldItemData" with GetCUS. Decode stores the parsed reply in jsonData and returns
 * its code, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWFieldItemOperation : WWWOperation
{
	public WWWFieldItemModel jsonData;
	
	public WWWFieldItemOperation ()
	{
	}
	
	public override void Routine()
	{
		StartRequest ("getFieldItemData", GetCUS ());
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWFieldItemModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
