using System;

/// <summary>
/// 友達システムのダミーユーザレスポンス.
/// </summary>
[Serializable]
public class WWWFriendDummyModel : WWWModel
{
	public string vals;
}

/// <summary>
/// 友達システムの友達申請レスポンス.
/// </summary>
[Serializable]
public class FriendApplyMasterModel
{
	public int errorCode;
}

/// <summary>
/// 友達システムの友達リプライレスポンス.
/// </summary>
[Serializable]
public class FriendReplyMasterModel
{
	public int errorCode;
}


/// <summary>
/// 友達システムのレスポンス.
/// </summary>
[Serializable]
public class WWWFriendModel : WWWModel
{
	/// <summary>
	/// Payload of the friend response, holding the user's own state plus the friends array.
	/// </summary>
	public FriendMasterModel vals;
}

/// <summary>
/// 友達システムのマスター.
/// </summary>
[Serializable]
public class FriendMasterModel : MasterModel
{
	public string lmsg;   // ログインメッセージ（日付なし）
	public string nlmsgd; // 新規ログインメッセージ（日付用）
	public string nlmsg;  // 新規ログインメッセージ

	public int cmail;     // 新着メール申請数
	public int lmail;     // 新着メールログイン数

	public int dver;      // 定義マスターバージョン
	public int mver;      // マスターデータバージョン
	public int sver;      // セーブデータバージョン
	public int ssver;     // サーバーキャッシュ削除

	public int mmon;	// 現在使用中のキャラのID

	public FriendCharacters[] umons;   // キャラクタ
	public FriendDecks[] decks;		// デッキ番号

	public string name;		// 名前
	public int lv;			// レベル

	/// <summary>
	/// Read as Unix time, so a value of zero means the epoch rather than no limit.
	/// </summary>
	public int camp;		// 活動限界時間(Unixタイム)
	public int mcost;		// キャラ容量上限値

	public int sta;			// スタミナ
	public int msta;		// スタミナ上限値
	public string tsta;		// スタミナ調整用

	public int mstone;		// 魔宝石
	public long coin;		// コイン

	public int fpoint;		// フレンドポイント
	public int giftflg;		// プレゼントの有無

	public int mfriend; 	  // フレンド数上限

	public FriendModel[] friends; // フレンド情報

	public int	lvexp;					// 現在の経験値(累積)
	public int	nlvexp;					// 次のレベルの累積値
}

/// <summary>
/// 友達情報のモデル.
/// </summary>
[Serializable]
public class FriendModel
{
	public int uid;		// id
	public string name;		// プレイヤー名
	public int lv;			// プレイヤーレベル

	public int mon;			// サポートキャラ見た目ID
	public int mlv;			// サポートキャラレベル
	public int mslv;		// サポートキャラスーパー覚醒レベル
	public int msslv;		// サポートキャラ超スーパー覚醒レベル
	public int camp;		// サポートキャラ属性

	public string acctime;		// アクセスタイム

	public int friCnt;		// フレンド数
	public int friMax;		// フレンド上限数
}

/// <summary>
/// 友達のデッキのキャラID送信用フォーマット.
/// </summary>
[Serializable]
public class FriendCharacters
{
	public int sid;	//所持キャラシリアルID
	public int mid;	//キャラID

	public int exp;	//キャラ経験値

	public int lv;	//キャラレベル
	public int slv;	//キャラ超進化レベル
	public int sslv; //キャラ超超進化
	public int attr;	//捕獲時の属性
}

/// <summary>
/// 友達のデッキ用フォーマット.
/// </summary>
[Serializable]
public class FriendDecks
{
	public int[]	seq_00;
}
