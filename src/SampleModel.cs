/*
 * Serializable flat record of usage, capacity and forecast figures with their peak periods, update
 * strings and a year, month, day and hour stamp.
 */
using UnityEngine;

[System.Serializable]
public class SampleModel
{
	public bool saving;
	public int hour;
	public int forecast_peak_period;
	public string capacity_updated;
	public string forecast_peak_updated;
	public int month;
	public string usage_updated;
	public string entryfor;
	public int capacity_peak_period;
	public int forecast_peak_usage;
	public int year;
	public int usage;
	public int capacity;
	public int forecast;
	public int day;
	
}
