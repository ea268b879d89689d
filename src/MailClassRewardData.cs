/// <summary>
/// Five reward slots, each made of a type, an id and a count; MailModel fills it from a mail's JSON
/// body. Count is the highest slot whose count is nonzero, not the number of filled slots, so
/// counts 4, 0, 1, 0, 0 give 3. BonusUnitCount counts the slots whose type is 1 and ignores their
/// counts. GetBonusCount sums the counts of every slot whose type equals the given reward type's
/// int value, so two matching slots with counts 2 and 3 give 5.
/// </summary>
public class MailClassRewardData
{
	public int re1Type;

	public int re1Id;

	public int re1Cnt;

	public int re2Type;

	public int re2Id;

	public int re2Cnt;

	public int re3Type;

	public int re3Id;

	public int re3Cnt;

	public int re4Type;

	public int re4Id;

	public int re4Cnt;

	public int re5Type;

	public int re5Id;

	public int re5Cnt;

	private static bool IsUnit(int type)
	{
		return type == 1;
	}

	public int Count
	{
		get
		{
			if (re5Cnt != 0)
			{
				return 5;
			}
			if (re4Cnt != 0)
			{
				return 4;
			}
			if (re3Cnt != 0)
			{
				return 3;
			}
			if (re2Cnt != 0)
			{
				return 2;
			}
			if (re1Cnt != 0)
			{
				return 1;
			}
			return 0;
		}
	}

	public int BonusUnitCount
	{
		get
		{
			int num = 0;
			if (IsUnit(re1Type))
			{
				num++;
			}
			if (IsUnit(re2Type))
			{
				num++;
			}
			if (IsUnit(re3Type))
			{
				num++;
			}
			if (IsUnit(re4Type))
			{
				num++;
			}
			if (IsUnit(re5Type))
			{
				num++;
			}
			return num;
		}
	}

	public int GetBonusCount(GameUtility.RewardType _type)
	{
		int num = 0;
		int num2 = (int)_type;
		if (re1Type == num2)
		{
			num += re1Cnt;
		}
		if (re2Type == num2)
		{
			num += re2Cnt;
		}
		if (re3Type == num2)
		{
			num += re3Cnt;
		}
		if (re4Type == num2)
		{
			num += re4Cnt;
		}
		if (re5Type == num2)
		{
			num += re5Cnt;
		}
		return num;
	}
}
