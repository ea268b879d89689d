/// <summary>
/// Request parameters for paging guild members; ToString joins them with a comma, so start 0 and
/// count 20 give "0,20".
/// </summary>
public class GuildGetMembersRequestParams
{
	public int start;		// 始点.
	public int count;		// 数.

	public string ToString()
	{
		System.Text.StringBuilder str = new System.Text.StringBuilder();
		str.Append(this.start);
		str.Append(",");
		str.Append(this.count);
		return str.ToString();
	}


}
