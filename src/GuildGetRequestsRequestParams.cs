/// <summary>
/// Request parameters that name, by gid, the guild whose requests are fetched.
/// </summary>
public class GuildGetRequestsRequestParams
{
	public long gid;		// ギルドID.
}
