/// <summary>
/// Game text.
/// バトル中に出す文字の種類
/// </summary>
public enum GameText
{
	/// <summary>
	/// Used as an index into GameFactory.textPrefab, so the prefab array follows this order.
	/// </summary>
	Damage,
	Critical,
	Combo,
	Counter,
	Dodge,
	Recovery,
	UnitAtk,
	CollectSkill,
}
