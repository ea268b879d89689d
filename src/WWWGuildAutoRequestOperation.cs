/*
 * Posts "autoGuildRequest" with the guild id, read from GuildManager at send time, and "auto" as 1
 * or 0 from the flag set by SetParams. The flag defaults to false, which sends 0.
 */
using UnityEngine;
using System;

public class WWWGuildAutoRequestOperation : WWWOperation
{
	public WWWGuildCreateResultModel jsonData;
	
	private bool isAuto;
	
	public WWWGuildAutoRequestOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", GuildManager.Instance.GuildId.ToString() );
		form.AddField( "auto", isAuto ? 1 : 0 );
		
		StartRequest ("autoGuildRequest", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWGuildCreateResultModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
	
	public void SetParams (bool _isAuto)
	{
		isAuto = _isAuto;
	}
}
