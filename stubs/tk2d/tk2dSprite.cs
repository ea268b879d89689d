// Stand-in for 2D Toolkit's sprite components (plain, sliced, clipped, reverse sliced): draw nothing, keep what is set on them.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(1, 1);
	public Anchor anchor = Anchor.LowerCenter;
	public float borderLeft, borderRight, borderTop, borderBottom;
}

public class tk2dReverseSlicedSprite : tk2dSlicedSprite
{
	public void SetBorderSize(float left, float bottom, float right, float top)
	{
		borderLeft = left; borderBottom = bottom; borderRight = right; borderTop = top;
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect = new Rect(0, 0, 1, 1);
}
