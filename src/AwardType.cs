/// <summary>
/// Award type.
/// 討伐ボーナスの種別
/// </summary>
public enum AwardType
{
	/// <summary>
	/// Sent by the server as a number; 0 means the enemy drops nothing (GameUnitModel.HasAward).
	/// </summary>
	Coin = 1,
	Ticket,
	Pawn,
}
