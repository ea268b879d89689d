/// <summary>
/// Server response whose vals hold the array of guild member records.
/// </summary>
public class WWWGuildGetMembersResultModel : WWWModel
{
	public GuildGetMembersResultModel vals;		// 値.
}

public class GuildGetMembersResultModel
{
	public GuildMemberModel[] users;
}
