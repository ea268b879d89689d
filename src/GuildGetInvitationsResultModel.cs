/// <summary>
/// Server response whose vals hold the guild entries returned for invitations.
/// </summary>
public class WWWGuildGetInvitationsResultModel : WWWModel
{
	public GuildGetInvitationsResultModel vals;		// 値.
}

public class GuildGetInvitationsResultModel
{
	public GuildListModel[] guilds;
}
