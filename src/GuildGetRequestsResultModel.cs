public class WWWGuildGetRequestsResultModel : WWWModel
{
	public GuildGetRequestsResultModel vals;		// 値.
}

public class GuildRequestMemberModel
{
	public int		uid;		// ユーザーID.
	public string	name;		// ユーザー名.
	public int		lv;			// レベル.
	public int		lMid;		// リーダーキャラ.
	public int		attr;		// リーダーキャラの属性.
	public int		rgeBPoint;	// リーダーキャラの再生力.
	public long		mailId;		// メールID.
	public int		dailyBPoint;// 本日のバトルポイント.
	/// <summary>
	/// Kept as a long number rather than a date string.
	/// </summary>
	public long		accessedAt;	// 最終アクセス日時。.
}

public class GuildGetRequestsResultModel
{
	/// <summary>
	/// Pending applicants; each carries the mailId needed to accept them.
	/// </summary>
	public GuildRequestMemberModel[] users;
}
