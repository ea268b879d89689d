/// <summary>
/// Request parameters that name, by gid, the guild to dissolve.
/// </summary>
public class GuildDissolveRequestParams
{
	public long gid;		// ギルドID.
}
