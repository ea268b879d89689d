/// <summary>
/// ログイン情報のサーバーレスポンス.
/// </summary>
public class WWWLoginModel : WWWModel
{
	public LoginModel vals;		// 値.
}


/// <summary>
/// ログイン情報のモデル.
/// </summary>
public class LoginModel
{
	public int		uid;	// ユーザー固有ID
	public string	sid;	// sessionID
	public string	time;	// 時刻
	/// <summary>
	/// Flag for successful title retrieval.
	/// </summary>
	public int		stg2;	// Success to Get Title

	public GameUtility.TutorialState	tutorial;	// チュートリアルの状態
}
