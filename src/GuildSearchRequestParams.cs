public class GuildSearchRequestParams
{
	public int type;		// 検索する場合は1, 更新する場合は0.
	/// <summary>
	/// Meaning depends on type: a search text or a date triple.
	/// </summary>
	public string prm;		// 検索する文字列、又は、更新する場合は（最終年数,最終月,最終日）.
}
