/*
 * Posts "getMdCode", adding mData only when SetParams supplied a non-empty string. Decode parses
 * the reply into a local model just to read its code, so GetVals returns null.
 */
using UnityEngine;
using System;

public class WWWGetMdCodeOperation : WWWOperation
{
	private string mData;

	public WWWGetMdCodeOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		if (!string.IsNullOrEmpty (mData)) {
			form.AddField ("mData", mData);
		}

		StartRequest ("getMdCode", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{

		WWWModel jsonData = JSONSerializer.Deserialize<WWWModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return null;
	}

	public void SetParams (string _mData)
	{
		mData = _mData;
	}
}
