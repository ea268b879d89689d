public class WWWGuildGetRankingResultModel : WWWModel
{
	public GuildGetRankingResultModel vals;		// 値.
}

public class GuildGetRankingResultModel
{
	/// <summary>
	/// Per its own note, nonzero only for the overall ranking.
	/// </summary>
	public int					totFlg;		// 全体（CIG450, そうでないモノは0)
	public GuildRankingListModel[]	ranking;	// ギルドランキング
	public int					per;		// 配信数
	public int					total;		// 全体の件数
	/// <summary>
	/// Page holding the requesting user, within total rows split by per.
	/// </summary>
	public int					sPage;		// 自分の居るページ番号
}
