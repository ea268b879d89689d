public class GuildAcceptRequestParams
{
	/// <summary>
	/// Accepting a join request needs the guild, the applicant and the mail that carried the
	/// request.
	/// </summary>
	public long gid;		// ギルドID.
	public long ruid;		// 申請者のユーザーID.
	public long mailId;		// メールID.
}
