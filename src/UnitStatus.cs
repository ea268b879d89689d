/// <summary>
/// Unit status.
/// ユニットの状態フラグ
/// </summary>
/// <remarks>
/// Bits of the same Status int that holds the BuffType bits, tested with &amp; against that int,
/// so they are int constants placed above every BuffType bit.
/// </remarks>
public static class UnitStatus
{
	public const int HIDE			= 1 << 20;	// 非表示
	public const int FORCE_LARGE	= 1 << 22;	// 強制ラージ化
}
