/// <summary>
/// Server response whose vals carry the resulting total mstone count.
/// </summary>
public class WWWReceiveGiftResultModel : WWWModel
{
	public ReceiveGiftResultModel vals;		// 値.
}

public class ReceiveGiftResultModel
{
	public int mstone;			// 魔法石の総数.
}
