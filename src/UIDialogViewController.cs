/*
 * Animates a pop-up dialog open and closed, and lets the device back key press the dialog's back
 * buttons. Show or Hide sets a mode that Update advances each frame. A show grows the object from
 * zero on a sine curve over 0.2 seconds, then restores the saved scale and raises ShowedEvent. A
 * hide shrinks it on a cosine curve, then sets it to zero, calls Remove and raises HidEvent. While
 * no animation runs, Escape fires the active back-key buttons once per press. SelectedIndex, set
 * through ReceivedMessage, raises SelectedEvent.
 */
using UnityEngine;

public abstract class UIDialogViewController : MonoBehaviour
{
    /// <summary>
    /// none means no animation is running; show and hide name the animation Update is playing.
    /// </summary>
    private enum VisibleType
    {
        none = 0,
        show = 1,
        hide = 2
    }
    private	VisibleType visibleType = VisibleType.none;

    public delegate void DialogHandlerDelegate (UIDialogViewController source);
    public event DialogHandlerDelegate ShowedEvent;
    public event DialogHandlerDelegate SelectedEvent;
    public event DialogHandlerDelegate HidEvent;

    /// <summary>
    /// Filled by Initialize from the scene scale and put back when a show animation ends.
    /// </summary>
    private Vector3 defaultScale = Vector3.one;
    private readonly float visibleAnimationTime = 0.2f;
    private float visibleAnimationTimer;
    public GameObject[] backKeys;
    private int selectedIndex;
    public int SelectedIndex
    {
        get
        {
            return selectedIndex;
        }
        set
        {
            // SelectedEvent fires on every assignment, even when the value does not change.
            selectedIndex = value;
            if (SelectedEvent != null)
            {
                SelectedEvent(this);
            }
        } 
    }

    public void Dispose ()
    {
        ShowedEvent = null;
        SelectedEvent = null;
        HidEvent = null;
    }
    
    private bool _init;

    /// <summary>
    /// Runs once. It saves the authored scale, then collapses the object so it stays invisible
    /// until Show animates it. Both Start and Show call it because Show may arrive before Start.
    /// </summary>
    void Initialize ()
    {
        if (_init)
        {
            return;
        }
        defaultScale = gameObject.transform.localScale;
        gameObject.transform.localScale = Vector3.zero;
        _init = true;
    }

    protected virtual void Start ()
    {
        Initialize();    
    }
    
    /// <summary>
    /// The first flag keeps a held Escape counting as one press; the second blocks presses until
    /// UnLockAndroidReturnKey runs.
    /// </summary>
    bool  isTouchAndroidReturnKey; 
    bool  isAndroidReturnKeyLock;
    void  LockAndroidReturnKey( float unlockTime = 0.3f )
    {
        isAndroidReturnKeyLock = true;
        // Invoke finds the method by its name string, so renaming UnLockAndroidReturnKey would
        // leave the lock set.
        Invoke( "UnLockAndroidReturnKey", unlockTime );
    }
    void  UnLockAndroidReturnKey()
    {
        isAndroidReturnKeyLock = false;
    }
    
    protected virtual void Update () {
        if( Input.GetKey( KeyCode.Escape ) )
        {
            if( isTouchAndroidReturnKey ){ return; }
            // This is set before the lock and animation checks, so a press swallowed by them does
            // not fire later while the key is still held.
            isTouchAndroidReturnKey  = true;
            
            if( isAndroidReturnKeyLock ){ return; }
            
            if( backKeys == null )
            {
                return;
            }

            if( visibleType != VisibleType.none )
            {
                return;
            }

            foreach (GameObject backKey in backKeys)
            {
                if ( backKey == null || !backKey.activeSelf)
                {
                    continue;
                }
                tk2dUIButton backButton = backKey.GetComponentInChildren<tk2dUIButton>();
                if (backButton != null)
                {
                    backButton.CallMessage();
                }
            }
            // The lock starts only after the buttons fire, giving 0.3 seconds before the next
            // press counts.
            LockAndroidReturnKey();
        }
        else
        {
            isTouchAndroidReturnKey  = false;
        }
        
        if (visibleType == VisibleType.none)
        {
            return;
        }
        visibleAnimationTimer += Time.deltaTime;
        if (visibleAnimationTimer < visibleAnimationTime)
        {
            // The timer maps to 0–90 degrees. For example, 0.1 of 0.2 seconds gives 45 degrees, so
            // the scale is 0.707 for both show and hide. The curve runs 0–1 regardless of
            // defaultScale, which is applied only at the end.
            float scale = 90 * visibleAnimationTimer / visibleAnimationTime * Mathf.Deg2Rad;
            float targetScale = visibleType == VisibleType.show ?
                                Mathf.Sin(scale): Mathf.Cos(scale);
            gameObject.transform.localScale = new Vector3(targetScale, targetScale, 1);
        }
        else
        {
            visibleAnimationTimer = 0;
            if (visibleType == VisibleType.show)
            {
                visibleType = VisibleType.none;
                gameObject.transform.localScale = defaultScale;
                if (ShowedEvent != null)
                {
                    ShowedEvent(this);
                }
            }
            else
            {
                visibleType = VisibleType.none;
                gameObject.transform.localScale = Vector3.zero;
                // Remove runs before HidEvent. Unity's Destroy takes effect at the end of the
                // frame, so handlers still get a live source.
                Remove();
                if (HidEvent != null)
                {
                    HidEvent(this);
                }
            }
        }
    }

    protected virtual void Remove()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// A repeat Show is ignored. A Show during a hide restarts the timer and grows from the start
    /// of the curve.
    /// </summary>
    public virtual void Show()
    {
        if (visibleType == VisibleType.show)
        {
            return;
        }
        
        Initialize();
        visibleAnimationTimer = 0;
        visibleType = VisibleType.show;
    }
        
    public virtual void Hide()
    {
        if (visibleType == VisibleType.hide)
        {
            return;
        }
        visibleAnimationTimer = 0;
        visibleType = VisibleType.hide;
    }

    public virtual void ReceivedMessage(int index)
    {
        SelectedIndex = index;
    }
}
