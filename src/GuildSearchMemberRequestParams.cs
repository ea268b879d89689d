public class GuildSearchMemberRequestParams
{
	public long gid;		// ギルドID.
	/// <summary>
	/// Code for the sort or filter key; prm carries its argument.
	/// </summary>
	public int type;		// 検索を行う種別：1:リーダーキャラ,2:バトルポイント,3:最終アクセス日時
	public long prm;		// 検索を行う種別2進数 1:リーダーキャラ=0,2:バトルポイント＝0,3:最終アクセス日時＝1
}
