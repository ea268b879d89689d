/// <summary>
/// Payloads for starting an exploration; the response's hash and endAt feed the slot state checks.
/// </summary>
public class ExploreGoRequestParams
{
	public int seq;
	public int hour;
	public int muid;
}

public class WWWExploreGoResultModel : WWWModel
{
	public ExploreGoResultModel vals;
}

public class ExploreGoResultModel
{
	public string hash;
	public string endAt;
}
