// Stand-in for 2D Toolkit's camera, its resolution overrides and the camera anchor: keep their values, lay nothing out.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera inst;
	public Camera mainCamera;

	void Awake()
	{
		mainCamera = GetComponent<Camera>();
		inst = this;
	}
}

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode { None, FitWidth, FitHeight, FitVisible }
	public enum FitMode { Constant, Center }

	public int width, height;
	public float scale = 1.0f;
	public AutoScaleMode autoScaleMode = AutoScaleMode.None;
	public FitMode fitMode = FitMode.Constant;
	public Vector2 offsetPixels = new Vector2(0, 0);

	/// <summary>True for the screen size this override is for.</summary>
	public bool Match(int pixelWidth, int pixelHeight) { return pixelWidth == width && pixelHeight == height; }
}

public class tk2dCustomCameraAnchor : MonoBehaviour
{
	public Vector2 offset = new Vector2(0, 0);
	public tk2dCustomCamera tk2dCamera;
}
