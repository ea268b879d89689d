/// <summary>
/// Game input type.
/// 入力ロックの対象
/// </summary>
public enum GameInputType
{
	/// <summary>
	/// Bit flags: GameInputController tests each with &amp;, and All locks both.
	/// </summary>
	Main	= 1,	// 盤面
	Gui		= 2,	// GUI
	All		= Main | Gui,
}
