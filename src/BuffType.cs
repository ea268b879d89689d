/// <summary>
/// Buff type.
/// 状態変化の種別
/// </summary>
/// <remarks>
/// Each value is one bit, so a unit's Status and LeaderStatus hold several at once, the skill
/// master's prm1 is a mask of them and the leader skill master sends them as numbers (type1 to 3).
/// GameUtility.GetBuffTypeIndex gives the bit position, which indexes the 17-slot status arrays.
/// Bits 0 to 11 follow UnitStatusIconController's twelve icons (the up and down pairs, Counter at
/// 64 as the reflect test reads it, STOCK_ATTACK at 256, Paralysis at 512 as the AI reads it, the
/// two regens sharing one icon). Poison, the thirteenth skill buff, comes next; the rest are set
/// by leader skills only, and DodgeUp, one past the 17 slots, shares slot 0 through
/// GetBuffTypeIndex.
/// </remarks>
public enum BuffType
{
	AtkUp			= 1 << 0,
	AtkDown			= 1 << 1,
	DefUp			= 1 << 2,
	DefDown			= 1 << 3,
	CriticalUp		= 1 << 4,
	CriticalDown	= 1 << 5,
	Counter			= 1 << 6,	// 反撃
	Invincible		= 1 << 7,	// 無敵
	STOCK_ATTACK	= 1 << 8,
	Paralysis		= 1 << 9,	// 麻痺
	RegeneA			= 1 << 10,	// 固定値回復
	RegeneB			= 1 << 11,	// 割合回復
	Poison			= 1 << 12,	// 毒
	CriticalVal		= 1 << 13,	// 会心ダメージ倍率
	Combo			= 1 << 14,	// コンボ倍率
	AddAtk			= 1 << 15,	// 追撃
	DefAttr			= 1 << 16,	// 属性ダメージ軽減
	DodgeUp			= 1 << 17,	// 回避率UP

	/// <summary>
	/// The number of bits that the status arrays cover, not a buff.
	/// </summary>
	NUM				= 17,
}
