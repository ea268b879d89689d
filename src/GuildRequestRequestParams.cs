/// <summary>
/// Request parameters that name, by gid, the guild being requested.
/// </summary>
public class GuildRequestRequestParams
{
	public long gid;		// ギルドID.
}
