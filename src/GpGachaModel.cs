/// <summary>
/// Holds an id together with an array of GachaBonusModel bonus entries.
/// </summary>
public sealed class GpGachaModel
{
	public int id;

	public GachaBonusModel[] bonuses;
}
