/// <summary>
/// Server response whose vals hold simple member records found by the search.
/// </summary>
public class WWWGuildSearchMemberResultModel : WWWModel
{
	public GuildSearchMemberResultModel vals;		// 値.
}

public class GuildSearchMemberResultModel
{
	public GuildSimpleMemberListModel[] users;
}
