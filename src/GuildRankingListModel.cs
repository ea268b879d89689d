public class GuildRankingListModel
{
	public long		id;			// ユーザID
	public int		lv;			// ユーザのレベル
	public int		rank;		// ギルドランキング順位
	public int		uLMid;		// ユーザのリーダーキャラ
	public string	name;		// ユーザの名前
	public int		point;		// ギルドポイント
	/// <summary>
	/// Change in guild points, shown next to point.
	/// </summary>
	public int		dPoint;		// ギルドポイントの差分データ
}
