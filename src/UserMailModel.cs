/// <summary>
/// Mail record fields plus derived flags: HasBonus means bonusId is above 0, HasReceived means
/// offered is nonzero, and Expired means offered equals 2. Setting Expired to false leaves offered
/// unchanged. GetHash starts from 157 and folds in each value with the multiplier 17; the strings
/// go in through MenuUtility.GetHash. Because offered is left out, receiving a mail does not change
/// its hash, and a null title, msg or createdAt throws.
/// </summary>
public class UserMailModel
{
	public int id;

	public int type;

	public int sUid;

	public string title;

	public string msg;

	public int bonusId;

	public int cnt;

	public int offered;

	public string createdAt;

	public bool HasBonus
	{
		get
		{
			return 0 < bonusId;
		}
	}

	public bool HasReceived
	{
		get
		{
			return offered != 0;
		}
	}

	public bool Expired
	{
		get
		{
			return offered == 2;
		}
		set
		{
			if (value)
			{
				offered = 2;
			}
		}
	}

	public int GetHash()
	{
		int num = 17;
		int num2 = 157;
		num2 = num2 * num + id;
		num2 = num2 * num + type;
		num2 = num2 * num + sUid;
		num2 = num2 * num + MenuUtility.GetHash(title.ToCharArray());
		num2 = num2 * num + MenuUtility.GetHash(msg.ToCharArray());
		num2 = num2 * num + bonusId;
		num2 = num2 * num + cnt;
		return num2 * num + MenuUtility.GetHash(createdAt.ToCharArray());
	}
}
