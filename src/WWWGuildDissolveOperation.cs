/*
 * Posts "dissolveGuild" with gid, as a string, from the parameters given to SetParams before
 * Routine. Decode checks only the reply code, and GetVals always returns null.
 */
using UnityEngine;
using System;

public class WWWGuildDissolveOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private GuildDissolveRequestParams parameters;
	
	public WWWGuildDissolveOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", parameters.gid.ToString() );
		
		StartRequest ("dissolveGuild", form);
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
	
	public void SetParams (GuildDissolveRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
