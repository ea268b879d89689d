/*
 * Payloads for collecting exploration rewards, where each reward entry derives a Type and a Count
 * from whichever of its fields is set.
 */
using System;

public class ExploreAcquireRequestParams
{
	public int seq;
	public string hash;
}

public class WWWExploreAcquireResultModel : WWWModel
{
	public ExploreAcquireResultModel vals;
}

public class ExploreRewardModel
{
	public int coin;
	public int point;
	public int ticket;
	public AddUnitModel unit;

	/// <summary>
	/// Checks coin, point, then ticket, and the first positive one decides: coin 0 with point 30
	/// gives 400 even if ticket is also positive. With none positive it falls back to the unit's
	/// mid, so unit must be set then.
	/// </summary>
	public int Type
	{
		get
		{
			if ( 0 < coin ) { return 500; }
			if ( 0 < point ) { return 400; }
			if ( 0 < ticket ) { return 700; }
			return unit.mid;
		}
	}

	/// <summary>
	/// Follows the same order as Type so the two stay matched; in the unit case it returns the
	/// unit's muid, not a quantity.
	/// </summary>
	public int Count
	{
		get
		{
			if ( 0 < coin ) { return coin; }
			if ( 0 < point ) { return point; }
			if ( 0 < ticket ) { return ticket; }
			return unit.muid;
		}
	}
}

public class ExploreAcquireResultModel
{
	public int coin;
	public int point;
	public int bTicket;
	public int muid;
	public int lv;
	public int exp;
	public ExploreRewardModel[] explore;
}
