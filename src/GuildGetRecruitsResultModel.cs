/// <summary>
/// Server response whose vals hold the requesting-member records for recruits.
/// </summary>
public class WWWGuildGetRecruitsResultModel : WWWModel
{
	public GuildGetRecruitsResultModel vals;		// 値.
}

public class GuildGetRecruitsResultModel
{
	public GuildRequestMemberModel[] users;
}
