public class GuildGetRankingRequestParams
{
	public long guildId;	// ギルドID.
	public int page;		// ページ番号.
}
