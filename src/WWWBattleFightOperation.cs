/*
 * Sends the battleFight request: Build stores the buid, a millisecond timestamp, the active deck
 * and the ticket, and Routine then posts them, so Build must run first. Decode keeps the parsed
 * model that GetVals reads.
 */
using UnityEngine;

//
// 戦闘システム用の通信
//
public class WWWBattleFightOperation : WWWOperation
{
    public WWWBattleFightModel jsonData;

    public WWWBattleFightOperation(){}

    public WWWOperation Build(int _bTicket)
    {
        buid = GamePlayManager.Instance.Buid;

        var time = WWWManager.Instance.Now;
        // Fixed-width fifteen digits, from the two-digit year through milliseconds.
        this.time = time.ToString("yyMMddHHmmssfff");

		DeckModel deck_model = UserManager.Instance.User.Deck;
        int[] active_decks = deck_model.ActiveDeck;
        
		//選択された役割のデッキ
		deck = MenuUtility.MkString( active_decks, "[", ",", "]" );
		
        bTicket     = _bTicket;
        // Returns itself so Build can be chained straight into starting the request.
        return this;
    }

    public override void Routine()
    {
        var form = GetFormWithCUS();
        
        form.AddField("buid", buid);
        form.AddField("time", time);
        form.AddField("deck", deck);
        form.AddField("bTicket", bTicket);
        
        StartRequest("battleFight", form);
    }

    protected override WWW_ERROR_CODE Decode(string json)
    {
        jsonData = JSONSerializer.Deserialize<WWWBattleFightModel>(json);

        return jsonData.code;
    }

    public override object GetVals()
    {
        return jsonData.vals;
    }

    int buid = 0;
    private string time;
    private string deck;
    private int bTicket = 0;
}
