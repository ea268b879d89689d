/// <summary>
/// ギルドユーザー情報のサーバーレスポンス.
/// </summary>
public class WWWGuildUserResultModel : WWWModel
{
	public GuildUserResultModel vals;		// 値.
}

/// <summary>
/// ギルドユーザーのモデル.
/// </summary>
public class GuildUserModel
{
	public int		avblBPoint;	// 活動可能回数 （エネルギー）
	public int		rgeBPoint;	// 再生力.
	/// <summary>
	/// Negative values mark failures, not battle outcomes.
	/// </summary>
	public int		bClass;		// バトルの結果 （-2:利用規約への違反, -1:取得失敗, 0:敗北, 1:勝利）.
	public int		bRank;		// 連勝数.
	/// <summary>
	/// Bit flags, so test with masks rather than equality.
	/// </summary>
	public int		guildSt;	// GUILD_STATUS_WAIT:0x1, GUILD_STATUS_JOINING:0x2, GUILD_STATUS_NOT_JOIN:0x0.

	/// <summary>
	/// バトルの結果を格納.
	/// </summary>
	public void SetBattleResult(int bClass, int avblBPoint, int rgeBPoint)
	{
		this.bClass = bClass;
		this.avblBPoint = avblBPoint;
		this.rgeBPoint = rgeBPoint;
	}
}


/// <summary>
/// ギルドユーザー情報のモデル.
/// </summary>
public class GuildUserResultModel
{
	public GuildUserModel user;
	public GuildModel guild;

	/// <summary>
	/// ギルドに居るか.
	/// </summary>
	public bool HasJoined
	{
		get
		{
			// A set joining bit counts as not joined even when the guild id is nonzero; a null
			// user or guild throws.
			if ((this.user.guildSt & GameUtility.GuildStatusJoining) != 0)
			{
				return false;
			}

			return this.guild.HasJoined;
		}
	}
}
