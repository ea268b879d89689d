/// <summary>
/// Math utility.
/// </summary>
public static class MathUtil
{
	public const float Deg2Rad = (float)System.Math.PI / 180f;
}
