/*
 * Sizes the status bar sprite to the screen width and the device status bar offset height, or
 * hides the object when the offset is below 1.
 */
using UnityEngine;

public class StatusBarController : MonoBehaviour
{

    tk2dSlicedSprite statusBar;

    public StatusBarController()
    {

    }

    void Awake()
    {
        statusBar = gameObject.GetComponentInChildren<tk2dSlicedSprite>();
    }

    void Start()
    {

        // The cast truncates, so an offset of 0.5 becomes 0 and the bar is hidden.
        int len = (int)UIDeviceStatusBarHelper.Offset;

        if (len < 1)
        {
            gameObject.SetActive(false);
            return;
        }

        Vector2 size =GameManager.Instance.GetScreen();

        statusBar.dimensions = new Vector2(size.x, len);

    }

}
