/// <summary>
/// Rank up bonus.
/// </summary>
public enum RankUpBonusType
{
	/// <summary>
	/// These numbers are fixed bonus IDs rather than ordinals, so they must not be renumbered.
	/// </summary>
	Stamina = 6001,
	Cost = 6002,
}
