/// <summary>
/// Server response whose vals carry mCv and mData for a device move.
/// </summary>
public class WWWMoveDeviceResultModel : WWWModel
{
	public MoveDeviceResultModel vals;// 値.
}

public class MoveDeviceResultModel
{
	public int mCv;
	public string mData;
}
