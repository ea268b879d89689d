/// <summary>
/// ギルドメンバーのモデル.
/// </summary>
public class GuildMemberModel
{
	public long		gid;		// ギルドの ID.
	public long		uid;		// ユーザーID.
	public int		mflg;		// マスターフラグ.
	public string	name;		// ユーザー名.
	public int		lv;			// レベル.
	public GameUtility.Attr	attr;		// 属性.
	public int		lMid;		// リーダーキャラ.
	public int		lMonLv;		// リーダーキャラの Lv.
	public int		lMonSlv;	// リーダーキャラの SLv.
	public int		sub1Mid;	// サポートキャラ１.
	public int		sub1Lv;		// サポートキャラ１の Lv.
	public int		sub1Slv;	// サポートキャラ１の SLv.
	public int		sub2Mid;	// サポートキャラ２.
	public int		sub2Lv;		// サポートキャラ２の Lv.
	public int		sub2Slv;	// サポートキャラ２の SLv.
	public int		sub3Mid;	// サポートキャラ３.
	public int		sub3Lv;		// サポートキャラ３の Lv.
	public int		sub3Slv;	// サポートキャラ３の SLv.
	public int		rgeBPoint;	// 再生力
	public int		dailyBPoint;// 本日のバトルポイント.
	public long		accessedAt;	// 最終アクセス日時。.

	/// <summary>
	/// Any nonzero mflg counts as master.
	/// </summary>
	public bool IsMaster
	{
		get { return this.mflg != 0; }
	}
}
