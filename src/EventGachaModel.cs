/// <summary>
/// Event gacha id with its period, as date strings from the server.
/// </summary>
public sealed class EventGachaModel
{
	public int id;

	public string beginAt;

	public string endAt;
}
