public class GuildNurtureRequestParams
{
	public long gid;		// ギルドID.
	public int type;		// 育成タイプ
	public int point;		// 育成ポイント
}
