/*
 * Bonus response: each entry has begin and end text, a weekday, a dungeon id, a bonus type and an
 * arg.
 */
using System;
using LitJson;
using UnityEngine;

public class WWWBonusModel : WWWModel
{
	public BonusModelList vals;
}

public class BonusModelList
{
	public BonusModel[] bonuses;
}

public sealed class BonusModel
{
	public string beginAt;
	public GameUtility.Week dwDay;
	public string endAt;
	public int dungId;
	public GameUtility.BonusType type;
	public int arg;

	/// <summary>
	/// Parses the text again on every read; nothing is cached.
	/// </summary>
	public DateTime BeginAt { get { return GameUtility.ParseDate(beginAt); } }
	public DateTime EndAt { get { return GameUtility.ParseDate(endAt); } }
}
