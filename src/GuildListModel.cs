public class GuildListModel
{
	public long		gid;		// ギルドID.
	public string	gName;		// ギルド名.
	public int		gLv;		// ギルドレベル.
	public int		gCnt;		// 現在の所属人数.
	public int		gMaxCnt;	// ギルド最大所属人数.
	public long		gCreatedAt;	// ギルド設立日時.
	/// <summary>
	/// Master identity is denormalised into each listing row.
	/// </summary>
	public long		uid;		// ギルドマスターのユーザーID.
	public string	uName;		// ギルドマスターのユーザー名.
	public int		uLMid;		// ギルドマスターのリーダーキャラID.
}

public class GuildSimpleMemberListModel
{
	/// <summary>
	/// Reduced member row; the user id field is named id here, not uid.
	/// </summary>
	public long		id;			// ユーザーID.
	public string	name;		// ユーザー名.
	public int		lv;			// レベル.
	public int		lMid;		// リーダーキャラ.
	public int		attr;		// リーダーキャラの属性.
	public int		rgeBPoint;	// リーダーキャラの再生力.
	public int		dailyBPoint;// 本日のバトルポイント.
	public long		accessedAt;	// 最終アクセス日時。.
}
