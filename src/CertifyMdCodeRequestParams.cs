public class CertifyMdCodeRequestParams
{
	public int userId;		// ユーザーID.
	/// <summary>
	/// Transfer code checked for this user before the move.
	/// </summary>
	public string mCode;	// 引き継ぎコード.
}
