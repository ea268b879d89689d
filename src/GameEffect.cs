/// <summary>
/// Game effect.
/// バトル中のエフェクトの種類
/// </summary>
public enum GameEffect
{
	/// <summary>
	/// Used as an index into GameFactory.effectPrefab, so the prefab array follows this order.
	/// </summary>
	ShowUnit,
	Skill,
	Recovery,
	Combo,
	Critical,
	LeaderSkillActive,
	GetFieldItem,
	LargeUnitModeChange,
	LargeUnitModeReturn,
}
