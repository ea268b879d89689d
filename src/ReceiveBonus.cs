/// <summary>
/// ボーナス受け取り通信結果.
/// </summary>
public class WWWBonusReceiveResultModel : WWWModel
{
	public BonusReceiveResultModel vals;		// 値.
}

/// <summary>
/// ボーナスの実体.
/// </summary>
public class BonusReceiveResultModel
{
	public int					coin;	// コイン.
	public int					point;	// ガチャポイント.
	public int					mstone;		// 魔法石.
	public int					bTicket;	// バトルチケット
	/// <summary>
	/// Count of recovery items granted with this bonus.
	/// </summary>
	public int					staDrug;	// 支給された回復薬の数
	public AddUnitModel[]		units;		// キャラ.
}
