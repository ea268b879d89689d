/// <summary>
/// Server response whose vals hold the guild list entries found.
/// </summary>
public class WWWGuildSearchResultModel : WWWModel
{
	public GuildSearchResultModel vals;		// 値.
}

public class GuildSearchResultModel
{
	public GuildListModel[] guilds;
}
