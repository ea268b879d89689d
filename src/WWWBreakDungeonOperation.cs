/*
 * Reports a broken dungeon run. Build snapshots the dungeon id, the floor, a timestamp from
 * WWWManager.Instance.Now and the active deck, and Routine posts those snapshot values, so Build
 * must run first.
 */
using UnityEngine;
using System;

public class WWWBreakDungeonOperation : WWWOperation
{
	public WWWBreakDungeonModel jsonData;

	private int dung;
	private int floor;
	private string time;
	private string deck;

	public WWWBreakDungeonOperation ()
	{
	}

	public WWWOperation Build ()
	{
		dung = GamePlayManager.Instance.DungeonId;
		floor = GamePlayManager.Instance.FloorId;
		DateTime now = WWWManager.Instance.Now;
		// Gives fifteen digits: a two-digit year, then month, day, hour, minute and second, then
		// milliseconds.
		time = now.ToString("yyMMddHHmmssfff");

		DeckModel deckModel = UserManager.Instance.User.Deck;
		int[] tmp = deckModel.ActiveDeck;
		// The deck goes through MenuUtility.MkString with bracket and comma arguments.
		deck = MenuUtility.MkString<int>(tmp, "[",",","]");

		return this;
	}

	public override void Routine()
	{
		WWWForm form = GetFormWithCUS ();
		form.AddField ("dung", dung);
		form.AddField ("floor", floor);
		form.AddField ("time", time);
		form.AddField ("deck", deck);

		// During the tutorial, floor 2000001 adds tutorial 300 and floor 2000002 adds 500; any
		// other floor adds no tutorial field.
		if( GameManager.Instance.IsPlayTutorial )
		{
			switch( floor )
			{
			case 2000001:	form.AddField ("tutorial", (int)300);	break;
			case 2000002:	form.AddField ("tutorial", (int)500);	break;
			}
		}

		StartRequest ("breakDungeon", form);
	}

	protected override WWW_ERROR_CODE Decode (string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBreakDungeonModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}
}
