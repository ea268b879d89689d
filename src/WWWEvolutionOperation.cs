/*
 * Posts "evolveUnit" with the base uid, the material uids and the resulting unit id, all from the
 * parameters given to SetParams. SetParams must run before Routine. Decode keeps the reply in
 * jsonData.
 */
using UnityEngine;
using System;

public class WWWEvolutionOperation : WWWOperation
{
	public WWWEvolutionResultModel jsonData;

	private EvolutionRequestParams parameters;

	public WWWEvolutionOperation ()
	{
	}

	public override void Routine()
	{
		int baseUid = parameters.baseUid;
		// The material uids are written by MenuUtility.MkString with bracket and comma arguments.
		string materialUids = MenuUtility.MkString<int> (parameters.materialUids, "[", ",", "]");
		int resultUnitId = parameters.resultUnitId;

		WWWForm form = GetFormWithCUS ();
		form.AddField ("base", baseUid);
		form.AddField ("muids", materialUids);
		form.AddField ("evo", resultUnitId);

		StartRequest ("evolveUnit", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWEvolutionResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (EvolutionRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
