/// <summary>
/// Gacha bonus price valid between beginAt and endAt.
/// </summary>
public sealed class GachaBonusModel
{
	public string beginAt;

	public string endAt;

	public int price;
}
