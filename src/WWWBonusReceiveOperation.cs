/*
 * Posts "receiveNoticeBonus" with a "mid" field taken from the mail id given to SetParams; if
 * SetParams is never called, mid stays 0. Decode stores the reply, and GetVals returns its vals.
 */
using UnityEngine;
using System;

public class WWWBonusReceiveOperation : WWWOperation
{
	public WWWBonusReceiveResultModel jsonData;

	private int mid;

	public WWWBonusReceiveOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField ("mid", mid);
		StartRequest ("receiveNoticeBonus", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBonusReceiveResultModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals()
	{
		return jsonData.vals;
	}

	public void SetParams (int mailId)
	{
		mid = mailId;
	}
}
