/*
 * Posts "extMonsterBox" with the form from GetFormWithCUS and no extra fields. Decode stores the
 * reply in jsonData and returns its code, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWExtMonsterBoxOperation : WWWOperation
{
	public WWWExtMonsterBoxResultModel jsonData;

	public WWWExtMonsterBoxOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		StartRequest ("extMonsterBox", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExtMonsterBoxResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
