public class GuildCancelInviteRequestParams
{
	public long gid;		// ギルドID.
	/// <summary>
	/// Identifies whose invitation is withdrawn; mailId names the invitation mail.
	/// </summary>
	public long ruid;		// 誘いをキャンセルするユーザーのユーザーID.
	public long mailId;		// メールID.
}
