/*
 * Slate reward master table from the server; each row pairs a slate count with a reward type code
 * and an amount.
 */
using UnityEngine;

public class WWWSlateRewardModel : WWWModel
{
	public WWWSlateRewardAdapter vals;
}

public class WWWSlateRewardAdapter
{
	public SlateRewardMasterModel[] slateRewards;
}

public class SlateRewardMasterModel
{
	public int id;
	public int sCnt;	//スレート数
	public int reType;	//報酬種別コード
	public int reCnt;	//報酬数値
}
