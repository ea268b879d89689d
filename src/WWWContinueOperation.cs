/*
 * Posts the doContinue request for the current dungeon and floor. It sends the dungeon hash and a
 * continue hash, the MD5 of that hash joined with the current time, and saves the continue hash
 * before posting.
 */
using UnityEngine;

//
// コンティニュー用の通信
//
public class WWWContinueOperation : WWWSessionOperation
{
    public WWWModel jsonData;

    public WWWContinueOperation(){}

    public override void Routine()
    {
        int dungeon_id = GamePlayManager.Instance.DungeonId;
        int floor_id = GamePlayManager.Instance.FloorId;

        // Mixing in the current time gives a different hash for calls made at different times.
        string str_cont_hash =
            GameUtility.MD5(GamePlayManager.Instance.Hash + WWWManager.Instance.Now.ToString());

        // コンティニューハッシュを保存する
        SaveManager.Instance.SaveContinueHash(str_cont_hash);
        
        var form = GetFormWithCUS();

        form.AddField("dung", dungeon_id);
        form.AddField("floor", floor_id);
        form.AddField("dHash", GamePlayManager.Instance.Hash);
        form.AddField("hash", str_cont_hash );
        
        StartRequest("doContinue", form);
    }

    protected override WWW_ERROR_CODE Decode(string json)
    {
        jsonData = JSONSerializer.Deserialize<WWWModel>(json);

        return jsonData.code;
    }
}
