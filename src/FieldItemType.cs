/// <summary>
/// Field item type.
/// フィールドアイテムの効果の掛け方
/// </summary>
public enum FieldItemType
{
	/// <summary>
	/// Sent by the server as a number: Add adds val, Mul multiplies by val percent, Over replaces the
	/// value with val.
	/// </summary>
	Add,
	Mul,
	Over,
}
