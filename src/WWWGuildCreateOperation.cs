/*
 * Posts "createGuild" with the name from the parameters given to SetParams, which must run before
 * Routine. Decode stores the parsed reply in jsonData, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWGuildCreateOperation : WWWOperation
{
	public WWWGuildCreateResultModel jsonData;
	
	private GuildCreateRequestParams parameters;
	
	public WWWGuildCreateOperation ()
	{
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField( "name", parameters.name );
		
		StartRequest ("createGuild", form);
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
	
	public void SetParams (GuildCreateRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
