/*
 * Posts "changeName" with the name given to SetParams, or an empty string if SetParams was never
 * called. While the tutorial plays, it also adds tutorial = -1. Decode checks only the code, and
 * GetVals always returns null.
 */
using UnityEngine;
using System;

public class WWWChangeNameOperation : WWWOperation
{
	public WWWModel jsonData;

	private string name = string.Empty;

	public WWWChangeNameOperation ()
	{
	}

	public override void Routine ()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField ("name", name);

		if( GameManager.Instance.IsPlayTutorial )
		{
			form.AddField ("tutorial", (int)-1);
		}

		StartRequest ("changeName", form);
	}
	
	protected override WWW_ERROR_CODE Decode (string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals()
	{
		return null;
	}

	public void SetParams (string _name)
	{
		name = _name;
	}
}
