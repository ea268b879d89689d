/*
 * Posts "acceptGuildRequest" with gid, ruid and mailId from the parameters given to SetParams,
 * each sent as a string via ToString. SetParams must come before Routine. Decode keeps the reply
 * in jsonData, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWGuildAcceptOperation : WWWOperation
{
	public WWWGuildRequestResultModel jsonData;
	
	private GuildAcceptRequestParams parameters;
	
	public WWWGuildAcceptOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "gid", parameters.gid.ToString() );
		form.AddField( "ruid", parameters.ruid.ToString() );
		form.AddField( "mailId", parameters.mailId.ToString() );
		
		StartRequest ("acceptGuildRequest", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWGuildRequestResultModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
	
	public void SetParams (GuildAcceptRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
