/*
 * Fetches "getExploreState" with GetCUS. Decode replaces a missing vals with a new
 * ExploreGetStateResultModel, so GetVals returns a non-null value even when the reply carries no
 * vals.
 */
using UnityEngine;
using System;

public class WWWExploreGetStateOperation : WWWOperation
{
	public WWWExploreGetStateResultModel jsonData;
	
	private GuildNurtureRequestParams parameters;

	public WWWExploreGetStateOperation ()
	{
	}

	public override void Routine()
	{
		StartRequest ("getExploreState", GetCUS ());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExploreGetStateResultModel> (json);

		if( jsonData.vals == null )
		{
			jsonData.vals = new ExploreGetStateResultModel();
		}
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
