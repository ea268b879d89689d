/*
 * Stores begin and end as strings; BeginAt and EndAt parse them through GameUtility.ParseDate on
 * every read.
 */
using System;

public sealed class RewardRgeModel
{
	public string beginAt;

	public string endAt;

	public DateTime BeginAt
	{
		get
		{
			return GameUtility.ParseDate(beginAt);
		}
	}

	public DateTime EndAt
	{
		get
		{
			return GameUtility.ParseDate(endAt);
		}
	}
}
