/*
 * Reports a finished fight. Routine reads the hash, buid and battle result from GamePlayManager at
 * send time, casts the result to int for "rslt", and posts all three to "finishFight".
 */
using UnityEngine;
using System;

public class WWWFinishFightOperation : WWWOperation
{
	public WWWBattleResultModel jsonData;

	public WWWFinishFightOperation ()
	{
	}

	public override void Routine()
	{
		string hash = GamePlayManager.Instance.Hash;
		int buid = GamePlayManager.Instance.Buid;
		int rslt = (int)GamePlayManager.Instance.BattleResult;

		WWWForm form = GetFormWithCUS ();
		form.AddField ("hash", hash);
		form.AddField ("buid", buid);
		form.AddField ("rslt", rslt);

		StartRequest ("finishFight", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBattleResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
