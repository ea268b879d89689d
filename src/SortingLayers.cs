/// <summary>
/// Sorting layers.
/// ソーティングレイヤーの名前
/// </summary>
public enum SortingLayers
{
	/// <summary>
	/// The member name is the layer name (ToString), so renaming one changes the layer it gives.
	/// </summary>
	Dialog,
}
