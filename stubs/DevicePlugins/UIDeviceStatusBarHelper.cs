// Stand-in for the device status-bar plug-in: there is no status bar here, so its height is 0.
public static class UIDeviceStatusBarHelper
{
	/// <summary>The status bar's height in pixels.</summary>
	public static float Offset { get { return 0f; } }

	public static void ShowStatusBar() { }
}
