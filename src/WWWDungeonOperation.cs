/*
 * Requests dungeon data for one dungeon type, sent as a code after GetCUS and a slash; Special,
 * for example, gives GetCUS() + "/1".
 */
using UnityEngine;
using System;

public class WWWDungeonOperation : WWWOperation
{
	public WWWDungeonModel jsonData;

	private string type = "999";

	public WWWDungeonOperation ()
	{
	}

	public WWWDungeonOperation Build( GameUtility.DungeonType dType )
	{
		// Normal, Special and Guerrilla map to "0", "1" and "2". Any other value, or skipping
		// Build, leaves "999". Build returns this, so it can be chained before the request starts.
		switch (dType)
		{
		case GameUtility.DungeonType.Normal:
			type = "0";
			break;

		case GameUtility.DungeonType.Special:
			type = "1";
			break;

		case GameUtility.DungeonType.Guerrilla:
			type = "2";
			break;

		default:
			type = "999";
			break;
		}

		return this;
	}

	public override void Routine()
	{
		StartRequest ("getDungeonData", GetCUS () + "/" + type);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWDungeonModel> (json);
		return jsonData.code;
	}
	
	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
