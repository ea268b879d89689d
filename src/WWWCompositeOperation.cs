/*
 * Posts "synthesisUnit" with the base unit uid and the material uids from the parameters given to
 * SetParams. SetParams must come before Routine, which reads parameters directly.
 */
using UnityEngine;
using System;

public class WWWCompositeOperation : WWWOperation
{
	public WWWCompositeResultModel jsonData;

	private CompositeRequestParams parameters;

	public WWWCompositeOperation ()
	{
	}

	public override void Routine()
	{
		int baseUid = parameters.baseUid;
		// The material uids go through MenuUtility.MkString with bracket and comma arguments.
		string materialUids = MenuUtility.MkString<int> (parameters.materialUids, "[", ",", "]");

		WWWForm form = GetFormWithCUS ();
		form.AddField ("base", baseUid);
		form.AddField ("muids", materialUids);

		StartRequest ("synthesisUnit", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWCompositeResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (CompositeRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
