/*
 * Exploration slot state from the server with chained checks: a slot is exploring while its reward
 * is not taken and it has a hash, finished once endAt is at or before WWWManager's current time,
 * and in its bonus window for a further hour hours. Every check reparses endAt.
 */
using UnityEngine;
using System;

public class WWWExploreGetStateResultModel : WWWModel
{
	public ExploreGetStateResultModel vals;
}

public class ExploreGetStateResultModel
{
	public ExploreStateModel[] eTab;
}

public class ExploreStateModel
{
	public int seq;
	public int hour;
	public int muid;
	public string hash;
	public string beginAt;
	public string endAt;
	public int gFlg;

	public bool HasReceived
	{
		get { return gFlg != 0; }
	}

	public bool IsExploring
	{
		get
		{
			if ( HasReceived )
			{
				return false;
			}
			return !String.IsNullOrEmpty( hash );
		}
	}

	public bool HasFinished
	{
		get
		{
			if ( ! IsExploring )
			{
				return false;
			}

			var endTime	= GameUtility.ParseDate( endAt );
			var now		= WWWManager.Instance.Now;
			return endTime.Ticks <= now.Ticks;
		}
	}

	/// <summary>
	/// Returns a zero span both when not exploring and once the end has passed, so the result is
	/// never negative.
	/// </summary>
	public TimeSpan GetTimeLeft()
	{
		if ( ! IsExploring )
		{
			return new TimeSpan();
		}
		var endTime	= GameUtility.ParseDate( endAt );
		var now		= WWWManager.Instance.Now;
		if ( endTime.Ticks <= now.Ticks )
		{
			return new TimeSpan();
		}
		return endTime.Subtract( now );
	}

	/// <summary>
	/// Example: endAt 10:00, hour 3 and now 11:30 give true, and it stays true up to 13:00
	/// inclusive.
	/// </summary>
	public bool HasBonus
	{
		get
		{
			if ( ! HasFinished )
			{
				return false;
			}
			var endTime	= GameUtility.ParseDate( endAt );
			return WWWManager.Instance.Now.Ticks <= endTime.AddHours( hour ).Ticks;
		}
	}

	/// <summary>
	/// At exactly the bonus end this returns a zero span through Subtract; after that the early
	/// return gives zero too.
	/// </summary>
	public TimeSpan GetBonusTimeLeft()
	{
		if ( ! HasFinished )
		{
			return new TimeSpan();
		}

		var endTime	= GameUtility.ParseDate( endAt ).AddHours( hour );
		var now		= WWWManager.Instance.Now;
		if ( endTime.Ticks < now.Ticks )
		{
			return new TimeSpan();
		}
		return endTime.Subtract( now );
	}

}
