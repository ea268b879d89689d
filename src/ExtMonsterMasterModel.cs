/// <summary>
/// 拡張モンスター.
/// </summary>
public class WWWExtMonsterBoxResultModel : WWWModel
{
	/// <summary>
	/// Response wrapper; the payload sits under vals like the other WWW models.
	/// </summary>
	public ExtMonsterBoxResultModel vals;
}

/// <summary>
/// 拡張モンスター.
/// </summary>
public class ExtMonsterBoxResultModel
{
	// ユーザーの限界キャラ所持数.
	public int monMax;
}
