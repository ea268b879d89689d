/*
 * Wraps a tk2dUIButton found among the object's children as a tab that switches on and off. It
 * also exposes an optional NotificationController taken from a separately assigned object.
 */
using UnityEngine;



public class UITabButtonController : MonoBehaviour
{
    public GameObject notificationObj;
    private NotificationController notification;
    private tk2dUIButton button;

    private Vector3 defaultPos;

    public UITabButtonController()
    {
    }

    private static string TAG = "UITabButtonController";

    public NotificationController Notification
    {
        get
        {
            return notification;
        }
    }

	// Use this for initialization
    
    void Awake()
    {
        button = gameObject.GetComponentInChildren<tk2dUIButton>();

        // Captured before any On call, so Off can restore it.
        defaultPos = gameObject.transform.localPosition;

        if (notificationObj != null)
        {
            notification = notificationObj.GetComponent<NotificationController>();
        }
    }
    void Start()
    {


    }
	
	// Update is called once per frame

    void Update()
    {
    }
        
    public bool IsOn
    {
        get
        {
            // Reports the child button's Pressed state.
            return button.Pressed;
        }
    }
    public void On()
    {
        button.On();
        // Keeps x and y from defaultPos and sets z to -1.
        gameObject.transform.localPosition = new Vector3(defaultPos.x, defaultPos.y, -1);
    }
    public void Off()
    {

        button.Off();
        gameObject.transform.localPosition = defaultPos;
    }

    public void Disable(bool on){
        button.Disable = on;
    }
}
