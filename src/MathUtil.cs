/// <summary>
/// Math utility.
/// </summary>
public static class MathUtil
{
	public const float Deg2Rad = UnityEngine.Mathf.Deg2Rad;
}
