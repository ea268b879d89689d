// Stand-in for the device web-view plug-in: opens nothing, logs the URL it was asked to open.
public class BriterenWebViewHelper
{
	public void Show(string url) { UnityEngine.Debug.Log("BriterenWebViewHelper.Show: " + url); }
}
