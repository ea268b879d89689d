/*
 * Carries a DateTime and a limit; GetTime turns the time into a string with GameUtility.ParseDate.
 */
using System;

public class UserGetMailsRequestParams
{
	public DateTime time;

	public int limit;

	public string GetTime()
	{
		return GameUtility.ParseDate(time);
	}
}
