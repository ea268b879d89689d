/// <summary>
/// ガチャ回す.
/// </summary>
public class GachaRunRequestParams
{
	public int		osType;		// OS種別.
	public int		gachaType;	// ガチャ種別.
	/// <summary>
	/// Draw count for one request; the result's units array holds what was gained.
	/// </summary>
	public int		gCnt;		// 回数.
	public int		mstone;		// 魔法石消費数.
	public int		point;		// ガチャポイント消費数.
}

/// <summary>
/// ガチャ回す.
/// </summary>
public class WWWGachaRunResultModel : WWWModel
{
	public GachaRunResultModel vals;	// 値.
}

/// <summary>
/// ガチャ実行結果結果.
/// </summary>
public class GachaRunResultModel
{
	public int					point;		// ガチャポイント.
	public int					mstone;		// 魔宝石.
	public AddUnitModel[]		units;
}
