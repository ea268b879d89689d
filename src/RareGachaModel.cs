/// <summary>
/// Holds only an array of GachaBonusModel bonus entries.
/// </summary>
public sealed class RareGachaModel
{
	public GachaBonusModel[] bonuses;
}
