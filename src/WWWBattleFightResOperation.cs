/*
 * Posts "battleFightRes" with the battle's buid and resume hash. Build copies both from
 * GamePlayManager and returns the operation for chaining, so Routine sends the values from Build
 * time and Build must come first.
 */
using UnityEngine;
using System;

public class WWWBattleFightResOperation : WWWOperation
{
	public WWWBattleFightModel jsonData;

	private int buid;
	private string hash;

	public WWWBattleFightResOperation ()
	{
	}

	public WWWOperation Build ()
	{
		buid = GamePlayManager.Instance.Buid;
		hash = GamePlayManager.Instance.ResumeHash;

		return this;
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS();
		form.AddField("buid", buid);
		form.AddField("hash", hash);
		StartRequest ("battleFightRes", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBattleFightModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals()
	{
		return jsonData.vals;
	}
}
