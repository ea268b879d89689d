/*
 * Posts "cancelGuildRequest" with only ruid, as a string, from the parameters given to SetParams
 * before Routine. Decode checks only the reply code, and GetVals always returns null.
 */
using UnityEngine;
using System;

public class WWWGuildCancelRequestOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private GuildCancelRequestRequestParams parameters;
	
	public WWWGuildCancelRequestOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "ruid", parameters.ruid.ToString() );
		
		StartRequest ("cancelGuildRequest", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return null;
	}
	
	public void SetParams (GuildCancelRequestRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
