/*
 * Posts "changeGuildName" with the guild id as a string and the name, both set by SetParams; the
 * name is empty if SetParams is never called. Decode checks only the code, and GetVals returns
 * null.
 */
using UnityEngine;
using System;

public class WWWGuildChangeNameOperation : WWWOperation
{
	public WWWModel jsonData;
	
	private long guildId;
	private string guildName = string.Empty;
	
	public WWWGuildChangeNameOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", guildId.ToString() );
		form.AddField( "name", guildName );
		
		StartRequest ("changeGuildName", form);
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
	
	public void SetParams (long _guildId, string _guildName)
	{
		guildId = _guildId;
		guildName = _guildName;
	}
}
