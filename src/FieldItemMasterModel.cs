/// <summary>
/// フィールドアイテムの詳細.
/// </summary>
public class WWWFieldItemModel : WWWModel
{
	public WWWFieldItemAdapter vals;			// 値.
}

/// <summary>
/// フィールドアイテムの詳細。
/// QUEST_SEL
/// </summary>
public class WWWFieldItemAdapter
{
	public FieldItemMasterModel[] fieldItems;	// フィールドアイテム情報.
}

/// <summary>
/// フィールドアイテムの詳細。
/// MasterFieldItemInfoModel
/// </summary>
public class FieldItemMasterModel
{
	/// <summary>
	/// Parsed from the field item list in the response under vals.fieldItems.
	/// </summary>
	public int				id;		// フィールドアイテムを使用できる連番.
	public int				term;	// ターン数.
	public FieldItemType	type;	// フィールドアイテム種別.
	public int				val;	// 倍率.
	public FieldItemAim		aim;	// 適用キャラ種別.
}
