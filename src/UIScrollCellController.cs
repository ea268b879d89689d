using UnityEngine;
using System.Collections;

public class UIScrollCellController : UITouchController
{
    static string TAG = "UIScrollCellController";
    event System.Action<UIScrollCellController> ButtonDownEvent;
    event System.Action<UIScrollCellController> ButtonUpEvent;

    /// <summary>
    /// Method names sent to targetObject by SendMessage; an empty string sends nothing.
    /// </summary>
    public string selectMessage = string.Empty;
    public string longSelectMessage = string.Empty;
    private float longSelectTime = 1f;
    public Camera viewCamera;
    private BoxCollider cellCollider;
    public GameObject targetObject;
    /// <summary>
    /// Update calls this without a null check, so Build must run before the first click.
    /// </summary>
    private System.Func<Vector2, bool> IsEnableSelect;
    private float startTime;

    [HideInInspector]
    public bool isScrolling = false;

    private int index;
    public int Index
    {
        get
        {
            return index;
        }
    }

    private bool disabled;
    public bool Disabled
    {
        get
        {
            return disabled;
        }
        set
        {
            disabled = value;
        }
    }

    public void Build(Camera camera, float time, int index, System.Action<UIScrollCellController> whenDown, System.Action<UIScrollCellController> whenUp, System.Func<Vector2, bool> selectEvent)
    {
        viewCamera = camera;
        longSelectTime = time;

        this.index = index;
        this.ButtonDownEvent = whenDown;
        this.ButtonUpEvent = whenUp;
        this.IsEnableSelect = selectEvent;
        tk2dUIButton[] tk2dButton = this.gameObject.GetComponentsInChildren<tk2dUIButton>();
        if (tk2dButton != null)
        {
            foreach (tk2dUIButton button in tk2dButton)
            {
                button.viewCamera = camera;
                button.IsEnableSelect = selectEvent;
            }
        }
        UITouchCellController[] cellController = this.gameObject.GetComponentsInChildren<UITouchCellController>();
        if (cellController != null)
        {
            foreach (UITouchCellController controller in cellController)
            {
                controller.viewCamera = camera;
                controller.IsEnableSelect = selectEvent;
            }
        }
    }

    void OnEnable()
    {
        // Unity stops a disabled object's coroutines mid-press, so the flag is reset here or the
        // cell would ignore clicks.
        buttonDown = false;
    }

    void Start()
    {
        cellCollider = gameObject.GetComponentInChildren<BoxCollider>();
        if (cellCollider == null)
        {
            Debug.LogError("BoxCollider not found: " + gameObject.name);
        }
    }

    IEnumerator coHandleButtonPress()
    {
        buttonDown = true;
        bool buttonPressed = true;

        startTime = Time.time;

        if (ButtonDownEvent != null)
        {
            ButtonDownEvent(this);
        }

        while (Input.GetMouseButton(0))
        {
            Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            bool colliderHit = cellCollider.Raycast(ray, out hitInfo, 1e8f);

            // Leaving the collider cancels the press, so a later release sends nothing.
            if (buttonPressed && colliderHit == false)
            {
                if (ButtonUpEvent != null)
                {
                    ButtonUpEvent(this);
                }
                buttonPressed = false;
            }

            // Fires while the button is still held. Example: with time 1, holding 1.2 seconds
            // sends longSelectMessage, and the release then does nothing.
            if (buttonPressed && Time.time - startTime > longSelectTime)
            {
                if (!isScrolling && targetObject != null && longSelectMessage.Length > 0)
                {
                    PlayTypeSE();
                    targetObject.SendMessage(longSelectMessage, gameObject);
                }

                if (ButtonUpEvent != null)
                {
                    ButtonUpEvent(this);
                }
                buttonPressed = false;
            }

            // Waits one frame between checks of the held button.
            yield return 0;
        }

        if (buttonPressed)
        {
            if (!isScrolling && targetObject != null && selectMessage.Length > 0)
            {
                PlayTypeSE();
                targetObject.SendMessage(selectMessage, gameObject);
            }

            if (ButtonUpEvent != null)
            {
                ButtonUpEvent(this);
            }
        }
        buttonDown = false;
    }

    void Update()
    {
        if (Disabled)
        {
            return;
        }
        if (IsTouchOK() == false)
        {
            return;
        }

        // buttonDown keeps a second coroutine from starting during a press.
        if (buttonDown == false && Input.GetMouseButtonDown(0))
        {
            if (IsEnableSelect(Input.mousePosition) == false)
            {
                return;
            }

            Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            // The second ray stops 0.01 short of the cell hit. Any collider closer to the camera
            // blocks the press, while the cell's own collider is not counted.
            if (cellCollider.Raycast(ray, out hitInfo, 1e8f) && !Physics.Raycast(ray, hitInfo.distance - 0.01f))
            {
                StartCoroutine(coHandleButtonPress());
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }
    }
}
