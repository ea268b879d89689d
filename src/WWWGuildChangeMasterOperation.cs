/*
 * Posts "changeGuildMaster" with the guild id as "gid" and the user id as "cuid", both set
 * together by SetParams and sent as decimal strings. Decode checks only the reply code, and
 * GetVals always returns null.
 */
using UnityEngine;
using System;

public class WWWGuildChangeMasterOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private long guildId;
	private long userId;
	
	public WWWGuildChangeMasterOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", guildId.ToString() );
		form.AddField( "cuid", userId.ToString() );
		
		StartRequest ("changeGuildMaster", form);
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
