/// <summary>
/// Request parameters carrying user id, code and hash for moving a device.
/// </summary>
public class MoveDeviceRequestParams
{
	public int userId;		// ユーザーID.
	public string mCode;	// 引き継ぎコード.
	public string hash;
}
