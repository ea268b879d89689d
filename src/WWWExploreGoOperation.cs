/*
 * Posts "goExplore" with seq, hour and muid from the parameters given to SetParams, which must run
 * before Routine. Decode stores the parsed reply in jsonData, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWExploreGoOperation : WWWOperation
{
	public WWWExploreGoResultModel jsonData;
	
	private ExploreGoRequestParams parameters;

	public WWWExploreGoOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "seq", parameters.seq );
		form.AddField( "hour", parameters.hour );
		form.AddField( "muid", parameters.muid );

		StartRequest ("goExplore", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExploreGoResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (ExploreGoRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
