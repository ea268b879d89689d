/// <summary>
/// Server response whose vals hold simple member records.
/// </summary>
public class WWWGuildRequestResultModel : WWWModel
{
	public GuildRequestResultModel vals;		// 値.
}

public class GuildRequestResultModel
{
	public GuildSimpleMemberListModel[] members;
}
