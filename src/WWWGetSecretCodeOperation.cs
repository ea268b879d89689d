/*
 * Posts "getSecretCode" with only the GetFormWithCUS form, and unlike the other operations here it
 * derives from WWWSessionOperation. Decode stores the reply, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWGetSecretCodeOperation : WWWSessionOperation
{
	public WWWSecretCodeResultModel jsonData;

	public WWWGetSecretCodeOperation ()
	{
	}

	public override void Routine ()
	{
		WWWForm form = GetFormWithCUS ();
		StartRequest ("getSecretCode", form);
	}

	protected override WWW_ERROR_CODE Decode (string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWSecretCodeResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
