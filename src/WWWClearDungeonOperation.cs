/*
 * Reports a cleared dungeon. Routine reads the dungeon id, floor, hash, total slate and active
 * deck from the managers at send time, not from a Build step, and posts them to "clearDungeon".
 */
using UnityEngine;
using System;
using System.Text;

public class WWWClearDungeonOperation : WWWOperation
{
	public WWWResultModel jsonData;

	public WWWClearDungeonOperation ()
	{
	}

	public override void Routine()
	{
		int dung = GamePlayManager.Instance.DungeonId;
		int floor = GamePlayManager.Instance.FloorId;
		string hash = GamePlayManager.Instance.Hash;
		DeckModel deckModel = UserManager.Instance.User.Deck;

		// Writes the deck as a bracketed comma list: a deck of 10, 20 and 30 gives "[10,20,30]",
		// and an empty deck gives "[]".
		StringBuilder sb = new StringBuilder (1024);
		sb.Append ("[");
		for (int i = 0; i < deckModel.ActiveDeck.Length; i++) {
			if( i != 0 )
			{
				sb.Append (",");
			}
			sb.Append (deckModel.ActiveDeck [i].ToString());
		}
		sb.Append ("]");


		WWWForm form = GetFormWithCUS ();
		form.AddField ("dung", dung);
		form.AddField ("floor", floor);
		form.AddField ("hash", hash);
		form.AddField ("deck", sb.ToString());
		form.AddField ("slate", GamePlayManager.Instance.TotalSlate);

		// During the tutorial, the BreakDungeon1 state sends 400 and every other state sends 600.
		if( GameManager.Instance.IsPlayTutorial )
		{
			GameUtility.TutorialState tutorialState = GameManager.Instance.GetTutorialState();
			if (tutorialState == GameUtility.TutorialState.BreakDungeon1) {
				form.AddField ("tutorial", (int)400);
			} else {
				form.AddField ("tutorial", (int)600);
			}
		}

		StartRequest ("clearDungeon", form);
	}

	protected override WWW_ERROR_CODE Decode (string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

}
