/// <summary>
/// Response wrapper for a slate reward claim, carrying integer amounts for several currencies and
/// items plus an AddUnitModel.
/// </summary>
public class WWWReceiveSlateRewardResultModel : WWWModel
{
	public ReceiveSlateRewardResultModel vals;
}

public class ReceiveSlateRewardResultModel
{
	public int slate;
	public int coin;
	public int point;
	public int mstone;
	public int bTicket;
	public int staDrug;
	public int monMax;
	public AddUnitModel unit;
}
