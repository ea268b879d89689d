/// <summary>
/// Payloads for selling units by uid; the response gives the coins gained.
/// </summary>
public class SellRequestParams
{
	public int[] uids;
}

public class WWWSellResultModel : WWWModel
{
	public SellResultModel vals;
}

public class SellResultModel
{
	public long coin;	//獲得コイン数
}
