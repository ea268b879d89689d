/*
 * Timed bonus entry whose begin and end strings go through GameUtility.ParseDate on every property
 * read.
 */
using System;

public class SynBonusModel
{
	public int type;
	public int args;
	public string beginAt;
	public string endAt;

	public DateTime BeginAt { get { return GameUtility.ParseDate( beginAt );} }
	public DateTime EndAt { get { return GameUtility.ParseDate( endAt );} }
}
