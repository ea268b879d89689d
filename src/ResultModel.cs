/// <summary>
/// ダンジョン退場時送信.
/// </summary>
public class WWWBreakDungeonModel : WWWModel
{
	public BreakDungeonModel vals;		// 値.
}


/// <summary>
/// ダンジョン退場時送信.
/// </summary>
public class BreakDungeonModel
{
	/// <summary>
	/// Per the field note, the first three characters hold the exit command and the remaining
	/// seventeen a timestamp in thirty-minute steps.
	/// </summary>
	public string				hash;			// ハッシュ値 (退場命令(前半3桁)＋TimeStamp30分単位(17桁))
	public GameUtility.BonusType		bType;			// ボーナス付与種別 （0=Non, 1=スタミナ継続付与）.
	/// <summary>
	/// Read according to bType; unused when bType is Non.
	/// </summary>
	public int					bArgs;			// ボーナス付与引数（h, m）.

	// 行動力回復サーバー補正用.
	public string				staRecTime;		// 行動力回復サーバー補正用フィールド.

	/// <summary>
	/// Replaces the client's dungeon data after leaving, so its floor table is rebuilt on first
	/// access.
	/// </summary>
	public DungeonMasterModel	dungeon;		// 更新しましたダンジョンデータ.
}


/// <summary>
/// リザルト情報.
/// </summary>
public class WWWResultModel : WWWModel
{
	public ResultModel vals;		// 値.
}

/// <summary>
/// リザルト情報の実体.
/// </summary>
public class ResultModel
{
	public int					bpBonusFlg;		// バトルポイントボーナスフラグ.
	public string				bpBonusEnd;		// バトルポイントボーナス終了日時.
	public int					gainLv;			// 上昇したレベル.
	public ResultBonus[]		bonuses;		// ボーナス.
	public int					gainExp;		// 獲得経験値.
	public int					gainCoin;		// 獲得コイン.
	public int					gainSlate;		// 獲得石版.
	public int					gainMstone;		// 獲得魔法石.
	public int					gainBTicket;	// 獲得バトルチケット.
	public int					lv;				// レベル.
	public int					exp;			// 経験値.
	public long					coin;			// コイン.
	public int					slate;			// 石版.
	public int					mstone;			// 魔法石.
	public int					bTicket;		// バトルチケット.
	public int					staMax;			// スタミナ上限値.
	public int					costMax;		// コスト上限値.
	/// <summary>
	/// Array of experience values, one entry per element the result screen shows.
	/// </summary>
	public int[]				upExp;			// 経験値.
	public int					nDungId;		// 次のダンジョンID.
	public int					nFid;			// 次のフロアID.
	public AddUnitModel[]		units;			// キャラ.
}

/// <summary>
/// リザルトのボーナス.
/// </summary>
public class ResultBonus
{
	public RankUpBonusType		bonusId;		// ボーナス種別.
	public int					cnt;			// 数.
}
