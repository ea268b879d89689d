/// <summary>
/// Server reply to a nurture request, with new level, buff, experience values and remaining battle
/// points.
/// </summary>
public class WWWGuildNurtureResultModel : WWWModel
{
	public GuildNurtureResultModel vals;		// 値.
}

public class GuildNurtureResultModel
{
	public int lv;
	public int buff;
	public int nLv;
	public int exp;
	public int nowExp;
	public int nextExp;
	public int avblBPoint;	// 活動可能回数 （バトルポイント）
}
