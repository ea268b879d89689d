/*
 * Posts "cancelUserInvite" with gid, ruid and mailId from the parameters given to SetParams, each
 * converted with ToString; SetParams must come first. Decode checks only the reply code, and
 * GetVals always returns null.
 */
using UnityEngine;
using System;

public class WWWGuildCancelInviteOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private GuildCancelInviteRequestParams parameters;
	
	public WWWGuildCancelInviteOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", parameters.gid.ToString() );
		form.AddField( "ruid", parameters.ruid.ToString() );
		form.AddField( "mailId", parameters.mailId.ToString() );
		
		StartRequest ("cancelUserInvite", form);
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
	
	public void SetParams (GuildCancelInviteRequestParams _parameters)
	{
		parameters = _parameters;
	}
}
