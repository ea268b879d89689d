/*
 * Posts "acceptGuildInvitation" with the guild id from SetParams, written as a decimal string.
 * Decode checks only the reply code, and GetVals always returns null.
 */
using UnityEngine;
using System;

public class WWWGuildAcceptInvitationOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private long guildId;

	public WWWGuildAcceptInvitationOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", guildId.ToString() );

		StartRequest ("acceptGuildInvitation", form);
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

	public void SetParams (long _guildId)
	{
		guildId = _guildId;
	}
}
