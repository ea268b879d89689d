/// <summary>
/// Status type.
/// ユニットの状態異常フラグ
/// </summary>
/// <remarks>
/// A bit of the unit's Status int, tested with &amp; against that int, so it is an int constant
/// placed above every BuffType and UnitStatus bit.
/// </remarks>
public static class StatusType
{
	public const int Blind = 1 << 23;	// 暗闇
}
