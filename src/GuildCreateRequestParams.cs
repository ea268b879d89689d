/// <summary>
/// Request parameters for creating a guild; the reply's vals return the new gid.
/// </summary>
public class GuildCreateRequestParams
{
	public string name;		// ギルド名.
}

public class WWWGuildCreateResultModel :WWWModel
{
	public GuildCreateResultModel vals;
}

public class GuildCreateResultModel
{
	public int		gid;		// ギルドID.
}
