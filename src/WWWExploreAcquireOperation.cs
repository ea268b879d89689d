/*
 * Posts "acquireExplore" with the seq and hash from the parameters given to SetParams, which must
 * be called before Routine. Decode stores the parsed reply in jsonData, and GetVals returns its
 * vals.
 */
using UnityEngine;
using System;

public class WWWExploreAcquireOperation : WWWOperation
{
	public WWWExploreAcquireResultModel jsonData;
	
	private ExploreAcquireRequestParams parameters;

	public WWWExploreAcquireOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "seq", parameters.seq );
		form.AddField( "hash", parameters.hash );

		StartRequest ("acquireExplore", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExploreAcquireResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (ExploreAcquireRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
