/// <summary>
/// Holds a floor id together with two integer values, breaked and cleared.
/// </summary>
public sealed class LoadUserFloorModel
{
	public int fid;

	public int breaked;

	public int cleared;
}
