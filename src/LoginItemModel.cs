/// <summary>
/// Holds up to three bonus type/count pairs. Count returns the highest slot with a nonzero count,
/// so cnt1=5, cnt2=0, cnt3=2 gives 3.
/// </summary>
public sealed class LoginItemModel
{
	public int days;

	public int bonusType1;

	public int cnt1;

	public int bonusType2;

	public int cnt2;

	public int bonusType3;

	public int cnt3;

	public int Count
	{
		get
		{
			if (cnt3 != 0)
			{
				return 3;
			}
			if (cnt2 != 0)
			{
				return 2;
			}
			if (cnt1 != 0)
			{
				return 1;
			}
			return 0;
		}
	}
}
