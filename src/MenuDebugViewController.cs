/*
 * Satisfies IContentsHeaderView with empty ChangeMessage and TopMessage, so header touches
 * forwarded here have no effect.
 */
using UnityEngine;

/// <summary>
/// MenuDebugViewController
/// </summary>
public class MenuDebugViewController : UIViewController, IContentsHeaderView
{
    private const string TAG = "MenuDebugViewController";

	public GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

    public void ChangeMessage()
    {
    }

    public void TopMessage()
    {
    }
}
