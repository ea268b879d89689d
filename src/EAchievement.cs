/// <summary>
/// Achievement.
/// 業績の番号
/// </summary>
public enum EAchievement
{
	/// <summary>
	/// GooglePlayGamesManager.GetAchievementID maps each number to the achievement id of the same
	/// number, so First is 1.
	/// </summary>
	First = 1,
	Three,
	CoinInsert,
	Skip,
	Week,
	MaxLevel,
	Walkinglegend,
	ThousandSteps,
	TenThousandSteps,
	ThirtySteps,
	SixtyThousandSteps,
	HundThousandSteps,
	EightyThousandSteps,
	MillionSteps,
	ThreeMillionSteps,
	TenMillionSteps,
	TweentyMillionSteps,
	FiffMillionSteps,
	FiffMillionStepsBig,
}
