/// <summary>
/// MasterDataType.cs
/// Defines the type of MasterData.
/// </summary>
/// マスターデータの種類
public enum MasterDataType
{
	/// <summary>
	/// Values are implicit ordinals, so new kinds go before Num to keep the existing indices.
	/// </summary>
	NDungeon,	///< ノーマルダンジョン.
	SDungeon,	///< スペシャルダンジョン.
	GDungeon,	///< 組合ダンジョン.
	FItem,		///< フレンドアイテム.
	Unit,		///< キャラクタ.
	LUnitOpt,	///< 新キャラクタ.
	Skill,		///< スキル.
	LeaderSkill,///< リーダースキル.
    LargeSkill, ///< ラージスキル.
	SlateReward,///< せがれーの報酬.
	Asset,		///< アセット.
	/// <summary>
	/// Num is the number of kinds and is used for sizing, not as a data type.
	/// </summary>
	Num,		///< 数.
}
