/// <summary>
/// Wraps a UserMailModel with a read flag. For mail types 2 to 4, BonusUnitCount and GetBonusCount
/// deserialize msg into MailClassRewardData on every call. Types 5 to 7 use bonusId and cnt
/// directly, and BonusUnitCount reports one unit only when bonusId exceeds 10000. Every other type
/// yields 0. GetHash folds hasRead into the mail's own hash as mailHash * 23 + 1 or + 0, so marking
/// a mail read changes its hash.
/// </summary>
public class MailModel
{
	public UserMailModel mail;

	public bool hasRead;

	public int hash;

	public bool IsReward
	{
		get
		{
			return mail.type == 2 || mail.type == 3 || mail.type == 4;
		}
	}

	public bool IsBonus
	{
		get
		{
			return mail.type == 5 || mail.type == 6 || mail.type == 7;
		}
	}

	public bool HasBonus
	{
		get
		{
			return mail.HasBonus;
		}
	}

	public bool HasReceived
	{
		get
		{
			return mail.HasReceived;
		}
	}

	public bool Expired
	{
		get
		{
			return mail.Expired;
		}
	}

	public int BonusUnitCount
	{
		get
		{
			if (IsReward)
			{
				MailClassRewardData mailClassRewardData = JSONSerializer.Deserialize<MailClassRewardData>(mail.msg);
				return mailClassRewardData.BonusUnitCount;
			}
			if (IsBonus && 10000 < mail.bonusId)
			{
				return 1;
			}
			return 0;
		}
	}

	public int GetBonusCount(GameUtility.LoginBonusType type)
	{
		if (IsReward)
		{
			MailClassRewardData mailClassRewardData = JSONSerializer.Deserialize<MailClassRewardData>(mail.msg);
			return mailClassRewardData.GetBonusCount(GameUtility.BonusTypeToRewardType(type));
		}
		if (IsBonus && mail.bonusId == (int)type)
		{
			return mail.cnt;
		}
		return 0;
	}

	public int GetHash()
	{
		int num = mail.GetHash();
		return num * 23 + (hasRead ? 1 : 0);
	}
}
