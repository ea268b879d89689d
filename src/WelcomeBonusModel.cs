/// <summary>
/// One bonus entry by days and rarity; IsUnit is true when bonusType is 30000 or more.
/// </summary>
public sealed class WelcomeBonusModel
{
	public int days;

	public int rarity;

	public int bonusType;

	public int cnt;

	public bool IsUnit
	{
		get
		{
			return 30000 <= bonusType;
		}
	}
}
