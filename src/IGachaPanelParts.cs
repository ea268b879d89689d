/// <summary>
/// Gacha panel parts.
/// ガチャパネルの点と線
/// </summary>
public interface IGachaPanelParts
{
	// Plays the part's action, then calls whenEnd
	void StartAction(System.Action whenEnd);

	// Turns the part off
	void Off();
}
