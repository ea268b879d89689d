/*
 * Sends a quitDungeon request with the current dungeon, floor, hash, area and active deck, all
 * read from the managers when Routine runs; Decode keeps only the result code.
 */
using System.Text;
using System.Timers;
/// <summary>
/// Quit dungeon operation.
/// </summary>
public class WWWQuitDungeonOperation : WWWSessionOperation {
	public WWWModel jsonData;

	public override void Routine() {
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		string hash = GamePlayManager.Instance.Hash;
        // The area is sent one-based, so index 0 goes out as 1.
        int area = GamePlayManager.Instance.AreaIndex + 1;
        DeckModel deckModel = UserManager.Instance.User.Deck;
				
		// デッキ情報
		System.Text.StringBuilder deckBuilder = new System.Text.StringBuilder(1024);
		// The deck is sent as a bracketed comma list: entries 5, 7 and 9 become [5,7,9], and an
		// empty deck gives [].
		deckBuilder.Append("[");
		for (int i = 0; i < deckModel.ActiveDeck.Length; i++)
		{
			if (i != 0) { deckBuilder.Append(","); }
			deckBuilder.Append(deckModel.ActiveDeck[i].ToString());
		}
		deckBuilder.Append("]");
		
		UnityEngine.WWWForm form = GetFormWithCUS();
		form.AddField("dung", dungeonId);
		form.AddField("floor", floorId);
		form.AddField("hash", hash);
		form.AddField("deck", deckBuilder.ToString());
        form.AddField("area", area);
		
		StartRequest("quitDungeon", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWModel>(json);
		return jsonData.code;
	}
}
