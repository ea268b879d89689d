/// <summary>
/// Rule for one weekday (gid), with hours and a schedule.
/// </summary>
public sealed class GRuleModel
{
	public GameUtility.Week gid;

	public int hours;

	public GScheduleModel schedule;
}
