/// <summary>
/// Holds a dungeon id together with its LoadUserFloorModel floor records.
/// </summary>
public sealed class LoadUserDungeonModel
{
	public int dungId;

	public LoadUserFloorModel[] floors;
}
