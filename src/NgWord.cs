/// <summary>
/// NG word.
/// ユーザー名に使えない言葉
/// </summary>
public static class NgWord
{
	/// <summary>
	/// GameUtility.IsNgWord rejects a name equal to one of these.
	/// </summary>
	public static readonly string[] NG_WORDS = {
		"運営",
		"公式",
		"管理者",
		"GM",
		"admin",
	};
}
