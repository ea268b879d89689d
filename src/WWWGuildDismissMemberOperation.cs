/*
 * Posts "dismissGuildMember" with the guild id as "gid" and the user id as "duid", both set by
 * SetParams and sent as decimal strings. Decode checks only the reply code, and GetVals always
 * returns null.
 */
using UnityEngine;
using System;

public class WWWGuildDismissMemberOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private long guildId;
	private long userId;
	
	public WWWGuildDismissMemberOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", guildId.ToString() );
		form.AddField( "duid", userId.ToString() );
		
		StartRequest ("dismissGuildMember", form);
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
	
	public void SetParams (long _guildId, long _userId)
	{
		guildId = _guildId;
		userId = _userId;
	}
}
