/// <summary>
/// Five schedule slots, each an int array as sent.
/// </summary>
public sealed class GScheduleModel
{
	public int[] S1;

	public int[] S2;

	public int[] S3;

	public int[] S4;

	public int[] S5;
}
