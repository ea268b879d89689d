/// <summary>
/// Request parameters that carry only the ruid of a guild request being cancelled.
/// </summary>
public class GuildCancelRequestRequestParams
{
	public long ruid;		// 申請を取り消すユーザーのID.
}
