/// <summary>
/// Field item aim.
/// フィールドアイテムの適用先
/// </summary>
public enum FieldItemAim
{
	/// <summary>
	/// Sent by the server as a number and used as an index into the six field item prefabs, the
	/// offset tables of FieldItemUnitController and the name table of FieldItemController_old.
	/// </summary>
	Attack,
	Def,
	Mov,
	Critical,
	Dodge,
	Recovery,
}
