/*
 * Posts "breakDungeonRes" with the dungeon id, floor and resume hash that Build copies from
 * GamePlayManager. Build returns the operation for chaining and must be called first, because
 * Routine sends only the copied values.
 */
using UnityEngine;
using System;

public class WWWBreakDungeonResOperation : WWWOperation
{
	public WWWBreakDungeonModel jsonData;
	
	private int dung;
	private int floor;
	private string hash;
	
	public WWWBreakDungeonResOperation ()
	{
	}
	
	public WWWOperation Build ()
	{
		dung = GamePlayManager.Instance.DungeonId;
		floor = GamePlayManager.Instance.FloorId;
		hash = GamePlayManager.Instance.ResumeHash;
		
		return this;
	}
	
	public override void Routine()
	{
		WWWForm form = GetFormWithCUS();
		form.AddField("dung", dung);
		form.AddField("floor", floor);
		form.AddField("hash", hash);
		StartRequest ("breakDungeonRes", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBreakDungeonModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
