/*
 * Runs a gacha draw: Routine posts the OS type, gacha type, count, mstone and point from the
 * parameters given to SetParams. While the tutorial plays, it also adds tutorial = 700. Decode
 * keeps the reply in jsonData, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWGachaRunOperation : WWWOperation
{
	public WWWGachaRunResultModel jsonData;

	private GachaRunRequestParams parameters;

	public WWWGachaRunOperation ()
	{
	}

	public override void Routine()
	{

		WWWForm form = GetFormWithCUS ();
		form.AddField ("oType", parameters.osType);
		form.AddField ("gType", parameters.gachaType);
		form.AddField ("gCnt", parameters.gCnt);
		form.AddField ("mstone", parameters.mstone);
		form.AddField ("point", parameters.point);

		if( GameManager.Instance.IsPlayTutorial )
		{
			form.AddField ("tutorial", (int)700);
		}

		StartRequest ("runGacha", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWGachaRunResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (GachaRunRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
