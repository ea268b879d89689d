/*
 * Turns raw Unity input into static events: touch or mouse gestures (down, move, delta, up, tap,
 * flick, pinch, back), controller buttons with hold-to-repeat, and Xperia Play touch-panel
 * contacts. Update polls one button source per frame, either the Xperia keys when a panel is
 * detected or else the joystick buttons and axes. It then runs touch or mouse handling, depending
 * on the platform chosen in Awake. A coroutine started in Start rechecks every 0.5 s whether a
 * joystick is connected and whether the Android configuration reports a panel, raising on/off
 * events only when either changes. The isDown, DownTime and WaitTime arrays, indexed by
 * ButtonType, are shared by both button paths, and presses that start on guiHitLayer colliders
 * seen by guiCameras raise no down event.
 */
using System;
using UnityEngine;
	
public class BriterenInputManager : MonoBehaviour
{

	#region TouchInfo
	/// <summary>
	/// Values compared with the Android Configuration.navigationHidden field in the polling
	/// coroutine; either one means no panel is present.
	/// </summary>
	private const int NAVIGATIONHIDDEN_UNDEFINED = 0;
	private const int NAVIGATIONHIDDEN_YES = 2;
	
	private static bool destroyFlag = false;
	
	private static BriterenInputManager instance;
	
	/// <summary>
	/// Screen position where a finger (index = fingerId) or the mouse (index 0) went down, used for
	/// tap and flick distances; sized 5 in Awake, though only ids 0 and 1 are stored.
	/// </summary>
	Vector2[] downPos;
	/// <summary>
	/// Time.time of finger 0's touch down, the start of the flick time window.
	/// </summary>
	float downTime;
	
	// ドラッグ量(前フレームからの変化量)
	Vector2 moveDelta;

	/// <summary>
	/// Tracked finger ids, -1 meaning none; only 0 or 1 are assigned, and a pinch needs both to be
	/// tracked.
	/// </summary>
	private int mainFingerId = -1;
	private int subFingerId = -1;

    /// <summary>
    /// Time of the last Android back event, so a held Escape fires at most once per 0.2 s.
    /// </summary>
    float lastTime = 0;

	bool mobilePlatform; 

	/// <summary>
	/// True between a left mouse press outside the GUI and its release; it gates the drag, tap and
	/// flick events.
	/// </summary>
	bool leftDown;
	/// <summary>
	/// Mouse position from the previous frame while dragging, the base for moveDelta and the mouse
	/// flick distance.
	/// </summary>
	Vector2 oldMovePos;

	bool isController = false;
	bool isXperia = false;

	/// <summary>
	/// Android Configuration object fetched in Awake; while it is null the coroutine skips panel
	/// detection.
	/// </summary>
	AndroidJavaObject currentConfig;

	public Camera[] guiCameras;
	public LayerMask guiHitLayer;

	/// <summary>
	/// A release within this many pixels of the down point is a tap; down at (100,100) and up at
	/// (120,130) is about 36 px apart, so with 40 it is a tap.
	/// </summary>
	public float tapRadiusPixel = 40f;	
	/// <summary>
	/// Minimum travel for a flick; with the defaults, a touch release between 40 and 50 px from the
	/// down point raises neither tap nor flick.
	/// </summary>
	public float flickRangePixel = 50f;
	
	/// <summary>
	/// Touch flicks must end within this many seconds of touch down; mouse flicks have no time
	/// check.
	/// </summary>
	public float flickCheckTime = 0.1f;

	public float mouseWheelSpeed = 100f;

	public static event Action<Vector2> inputTouchDownEvent;
	public static event Action<Vector2> inputTouchMoveEvent;
	public static event Action<Vector2> inputTouchMoveDeltaEvent;
	public static event Action<Vector2> inputTouchUpEvent;
	public static event Action<Vector2> inputTouchCancelEvent;
	public static event Action<Vector2> inputTouchTapEvent;
	public static event Action<float> inputTouchPinchEvent;
	public static event Action<Vector2> inputTouchFlickEvent;
	public static event Action inputBackButtonEvent;

	#endregion

	#region ControllerInfo
	// Default Type>	CIRCLE, X, SQUARE, TRIANGLE, START, SELECT, L, R, D-pad(UP, DOWN, LEFT, RIGHT)
	public enum ButtonType{
		/// <summary>
		/// Order matters: values index isDown, DownTime and WaitTime, the first eight also index
		/// ButtonString, all twelve index ButtonCode, and MAX sizes the arrays.
		/// </summary>
		CIRCLE,
		X,
		SQUARE,
		TRIANGLE,
		START,
		SELECT,
		L,
		R,
		UP,
		DOWN,
		LEFT,
		RIGHT,
		MAX,
	}
	
	// After the press threshold until the repeat
	private bool[] isDown = new bool[(int)ButtonType.MAX];
	/// <summary>
	/// Seconds a button has been held, counted up to DownWaitTime before repeats begin.
	/// </summary>
	private float[] DownTime = new float[(int)ButtonType.MAX];
	/// <summary>
	/// Seconds since the last repeat; each time it reaches RepeatWaitTime a repeat fires and it
	/// resets to 0.
	/// </summary>
	private float[] WaitTime = new float[(int)ButtonType.MAX];
	/// <summary>
	/// With the defaults, a held button raises down, starts repeating after about 0.5 s, then
	/// repeats about every 0.1 s, rounded to frame timing.
	/// </summary>
	public float DownWaitTime = 0.5f;
	public float RepeatWaitTime = 0.1f;
	/// <summary>
	/// Input Manager button names polled by UpdateController at ButtonType indices 0-7; the D-pad
	/// entries come from axes instead.
	/// </summary>
	private string[] ButtonString = new string[8] {
		"CIRCLE", "X", "SQUARE", "TRIANGLE", 
		"START", "SELECT", "L", "R" };
	public static event Action inputControllerOn;
	public static event Action inputControllerOff;
	public static event Action<ButtonType> inputControllerButtonDownEvent;
	public static event Action<ButtonType> inputControllerButtonRepeatEvent;
	public static event Action<ButtonType> inputControllerButtonUpEvent;

	#endregion

	#region XperiaPanelInfo
	public enum PanelType{
		LEFT,
		RIGHT
	}
	
	/// <summary>
	/// Side that panel fingers 0, 1 and 2 touched down on, so their move and up events keep that
	/// side even after crossing the split.
	/// </summary>
	private PanelType panelX1 = PanelType.LEFT;
	private PanelType panelX2 = PanelType.LEFT;
	private PanelType panelX3 = PanelType.LEFT;

	/// <summary>
	/// Keys polled by UpdateXperia, where entry i raises ButtonType i, so JoystickButton3 reports
	/// CIRCLE and the arrow keys report the D-pad.
	/// </summary>
	private KeyCode[] ButtonCode = new KeyCode[12] {
		KeyCode.JoystickButton3, KeyCode.JoystickButton0, KeyCode.JoystickButton1, KeyCode.JoystickButton2,
		KeyCode.Return, KeyCode.Pause, KeyCode.LeftShift, KeyCode.RightShift, 
		KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

	public static event Action inputXperiaPanelOn;
	public static event Action inputXperiaPanelOff;
	public static event Action<Vector2,PanelType> inputXperiaPanelDownEvent;
	public static event Action<Vector2,PanelType> inputXperiaPanelMoveEvent;
	public static event Action<Vector2,PanelType> inputXperiaPanelUpEvent;
	#endregion
	
	#region Property
	/// <summary>
	/// Returns the manager cached by Awake, or searches the scene once when nothing is cached.
	/// </summary>
	public static BriterenInputManager Instance{
		get {
			// Once destroyed, never searches again until a new manager wakes, so late callers
			// during teardown get null instead of a new lookup.
			if( destroyFlag ){
				return null;
			}
			if( instance == null ){
				instance = FindObjectOfType(typeof(BriterenInputManager)) as BriterenInputManager;
                if (instance == null)
                {
                    // A failed search is remembered, so later calls return null without repeating
                    // FindObjectOfType, until a new manager wakes.
                    destroyFlag = true;
                }
			}
			return instance;
		}
	}
	#endregion
	
	#region MonoBehaviour Methods
	/// <summary>
	/// Registers itself as the singleton, resets touch and button state, chooses touch or mouse
	/// handling by platform, and fetches the Android resources configuration for panel detection.
	/// </summary>
	void Awake()
	{
		instance = this;
		destroyFlag = false;
		downPos = new Vector2[5];
		downTime = 0;
		moveDelta = new Vector2();
		
		// Set the value to NG
		allResetTouchInfo();

		if( Application.platform == RuntimePlatform.Android || 
		    Application.platform == RuntimePlatform.IPhonePlayer){
			mobilePlatform = true;
		}
		else{
			mobilePlatform = false;
		}

		clearControllerInfo();

		// The UnityPlayer class wrapper is disposed in finally whether or not the Java calls
		// succeed; only the configuration object is kept.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		try{
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			currentConfig = activity.Call<AndroidJavaObject>("getResources").
								Call<AndroidJavaObject>("getConfiguration");
		}
		finally{
			unityPlayer.Dispose();
		}
		
	}

	void OnDestroy()
	{
		// Makes Instance return null from now on instead of searching the scene during teardown.
		destroyFlag = true;
		instance = null;
	}

	void Start()
	{
		StartCoroutine(updateIntervalControllerAndXperiaPlay());
	}
	
	/// <summary>
	/// The Xperia keys take priority over the generic controller, so only one path updates the
	/// shared button state in a frame.
	/// </summary>
	void Update()
	{
		//Xperia Play
		if( isXperia ) UpdateXperia();
		//Controller
		else if( isController ) UpdateController();

		// Mobile Device
		if( mobilePlatform ){
			UpdateMobile();
		}
		// PC
		else{
			UpdateMouse();
		}
	}

	/// <summary>
	/// Runs for the life of the component; a disconnect clears the button state so no repeat or
	/// held flag outlives the controller.
	/// </summary>
	System.Collections.IEnumerator updateIntervalControllerAndXperiaPlay(){
		while(true){
			bool isCon = Input.GetJoystickNames().Length > 0;
			if( isCon != isController ){
				if( !isCon ){
					clearControllerInfo();
					if( inputControllerOff != null ) inputControllerOff();
				}
				else{
					if( inputControllerOn != null ) inputControllerOn();
				}
				isController = isCon;
			}
			
			if(currentConfig != null){
				int nav = currentConfig.Get<int>("navigationHidden");
				bool isPanel = false;
				// A panel is assumed only when navigationHidden is neither of the two constants.
				if(nav == NAVIGATIONHIDDEN_YES || nav == NAVIGATIONHIDDEN_UNDEFINED){
					isPanel = false;
				}
				else{
					isPanel = true;
				}
				
				if( isPanel != isXperia ){
					isXperia = isPanel;
					if( isXperia ) {
						if( inputXperiaPanelOn != null ) inputXperiaPanelOn();
					}
					else {
						if( inputXperiaPanelOff != null ) inputXperiaPanelOff();
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	#endregion
	
	#region GuiCamera Methods
	/// <summary>
	/// Adds a camera at most once: it returns if the camera is already present, reuses the first
	/// null slot left by removeGuiCamera, or else grows the array by one; the scan stops at the
	/// first null slot.
	/// </summary>
	public void addGuiCamera(Camera cam)
	{
		int empty = -1;
		for(int i = 0; i < guiCameras.Length; i++)
		{
			if(guiCameras[i] == cam) return;
			if(guiCameras[i] == null)
			{
				empty = i;
				break;
			}
		}
		
		if(empty < 0)
		{
			Camera[] tmp = new Camera[guiCameras.Length + 1];
			for(int i = 0; i < guiCameras.Length; i++)
			{
				tmp[i] = guiCameras[i];
			}
			tmp[guiCameras.Length] = cam;
			guiCameras = tmp;
		}
		else
		{
			guiCameras[empty] = cam;
		}
	}
	
	/// <summary>
	/// Nulls the first matching slot instead of shrinking the array, so addGuiCamera can refill the
	/// gap and checkGUI skips the null entry.
	/// </summary>
	public void removeGuiCamera(Camera cam)
	{
		for(int i = 0; i < guiCameras.Length; i++)
		{
			if(guiCameras[i] == cam)
			{
				guiCameras[i] = null;
				return;
			}
		}
	}
	#endregion
	
	#region TouchHandle

	private void allResetTouchInfo()
	{
		mainFingerId = -1;
		subFingerId = -1;
		leftDown = false;
	}

	#endregion

	#region Xperia
	/// <summary>
	/// Reads the secondary touch surface: touches left of x 483 count as the LEFT panel and the
	/// rest as RIGHT; fingers with id 3 or more are skipped.
	/// </summary>
	void UpdateXperia()
	{
		if( AndroidInput.secondaryTouchEnabled ){
			int count = AndroidInput.touchCountSecondary;
			for(int i=0; i<count; i++)
			{
				Touch t = AndroidInput.GetSecondaryTouch(i);
				PanelType TouchType = PanelType.RIGHT;
				if( t.position.x < 483) TouchType = PanelType.LEFT;

				int fingerId = t.fingerId;
				
				if(fingerId >= 3) continue;
				
				// Begin the touch
				if(t.phase == TouchPhase.Began)
				{
					if( fingerId == 0 ) panelX1 = TouchType;
					if( fingerId == 1 ) panelX2 = TouchType;
					if( fingerId == 2 ) panelX3 = TouchType;
					if( inputXperiaPanelDownEvent != null ) inputXperiaPanelDownEvent(t.position,TouchType);
				}
				// Moving the touch
				else if(t.phase == TouchPhase.Moved)
				{
					if( fingerId == 0 ) TouchType = panelX1;				
					if( fingerId == 1 ) TouchType = panelX2;
					if( fingerId == 2 ) TouchType = panelX3;
					if( inputXperiaPanelMoveEvent != null ) inputXperiaPanelMoveEvent(t.position,TouchType);
				}
				// End the touch
				else if(t.phase == TouchPhase.Ended)
				{
					if( fingerId == 0 ) TouchType = panelX1;
					if( fingerId == 1 ) TouchType = panelX2;
					if( fingerId == 2 ) TouchType = panelX3;
					if( inputXperiaPanelUpEvent != null ) inputXperiaPanelUpEvent(t.position,TouchType);
				}
				
			}
		}
	
		// Up is checked after Down, so a key pressed and released in the same frame raises both
		// events and ends with cleared timers.
		for (int i = 0; i < ButtonCode.Length; i++) {
			if (Input.GetKeyDown (ButtonCode [i])) {
				if(inputControllerButtonDownEvent != null) inputControllerButtonDownEvent((ButtonType)i);
				isDown[i] = true;
			}
			if (Input.GetKeyUp (ButtonCode [i])) {
				if(inputControllerButtonUpEvent != null) inputControllerButtonUpEvent((ButtonType)i);
				isDown[i] = false;
				DownTime[i] = 0;
				WaitTime[i] = 0;
			}else if( isDown[i] ) {
				if(DownTime[i] < DownWaitTime) DownTime[i] += Time.deltaTime;
				else{
					WaitTime[i] += Time.deltaTime;
					if(WaitTime[i] >= RepeatWaitTime)
					{
						WaitTime[i] = 0;
						if(inputControllerButtonRepeatEvent != null) inputControllerButtonRepeatEvent((ButtonType)i);
					}
				}
			}
		}
	}
	#endregion
	
	#region Controller
	/// <summary>
	/// Polls the eight named buttons, then turns the Horizontal and Vertical axes into D-pad
	/// presses with the same repeat timing.
	/// </summary>
	void UpdateController()
	{
		// Stops at UP because indices 0-7 are named buttons; the D-pad is read from the axes
		// below.
		for(int i = 0; i < (int)ButtonType.UP; i++){

			// Input Down
			if(Input.GetButtonDown(ButtonString[i]))
			{
				isDown[i] = true;
				if(inputControllerButtonDownEvent != null) inputControllerButtonDownEvent((ButtonType)i);
			}
			// Input Up
			if(Input.GetButtonUp(ButtonString[i]))
			{
				isDown[i] = false;
				DownTime[i] = 0;
				WaitTime[i] = 0;
				if(inputControllerButtonUpEvent != null) inputControllerButtonUpEvent((ButtonType)i);
			}
			// Hold the button
			else if( isDown[i] )
			{
				if(DownTime[i] < DownWaitTime) DownTime[i] += Time.deltaTime;
				else
				{
					WaitTime[i] += Time.deltaTime;
					if(WaitTime[i] >= RepeatWaitTime)
					{
						WaitTime[i] = 0;
						if(inputControllerButtonRepeatEvent != null) inputControllerButtonRepeatEvent((ButtonType)i);
					}
				}
			}
		}
		
		// Axis Left & Right
		float x = Input.GetAxis("Horizontal");
		// Axis Up & Down
		float y = Input.GetAxis("Vertical");
		
		// Input Left
		if(x < 0) CheckUseTheFour(ButtonType.LEFT);
		else ClearUseTheFour(ButtonType.LEFT);
		// Input Right
		if(x > 0) CheckUseTheFour(ButtonType.RIGHT);
		else ClearUseTheFour(ButtonType.RIGHT);
		// Input Down
		if(y < 0) CheckUseTheFour(ButtonType.DOWN);
		else ClearUseTheFour(ButtonType.DOWN);
		// Input Up
		if(y > 0) CheckUseTheFour(ButtonType.UP);
		else ClearUseTheFour(ButtonType.UP);
	}
	
	/// <summary>
	/// Treats a held axis direction as a button: the first frame raises down, then DownTime and
	/// WaitTime drive repeats as for real buttons.
	/// </summary>
	void CheckUseTheFour(ButtonType Type)
	{
		if( !isDown[(int)Type] )
		{
			if(inputControllerButtonDownEvent != null) inputControllerButtonDownEvent(Type);
			isDown[(int)Type] = true;
		}
		else if( isDown[(int)Type] )
		{
			if(DownTime[(int)Type] < DownWaitTime) DownTime[(int)Type] += Time.deltaTime;
			else
			{
				WaitTime[(int)Type] += Time.deltaTime;
				if(WaitTime[(int)Type] >= RepeatWaitTime)
				{
					WaitTime[(int)Type] = 0;
					if(inputControllerButtonRepeatEvent != null) inputControllerButtonRepeatEvent(Type);
				}
			}
		}
	}
	
	/// <summary>
	/// Raises up only if the direction was down, so an idle axis produces no events each frame.
	/// </summary>
	void ClearUseTheFour(ButtonType Type)
	{
		if( isDown[(int)Type] )
		{
			if(inputControllerButtonUpEvent != null) inputControllerButtonUpEvent(Type);
			isDown[(int)Type] = false;
			DownTime[(int)Type] = 0;
			WaitTime[(int)Type] = 0;
		}
	}

	/// <summary>
	/// Resets every ButtonType entry, D-pad included, so no button stays down or mid-repeat.
	/// </summary>
	private void clearControllerInfo()
	{
		for (int i = 0; i < (int)ButtonType.MAX; i++) {
			isDown[i] = false;
			DownTime[i] = 0;
			WaitTime[i] = 0;
		}
	}

	#endregion

	#region MobileTouch
	/// <summary>
	/// Handles only fingers 0 and 1: finger 0 drives down, move, up, tap and flick, and moves while
	/// both are tracked become pinch events.
	/// </summary>
	void UpdateMobile()
	{
		int touchCount = Input.touchCount;
		
		// Not Touched
		if(touchCount == 0)
		{
			allResetTouchInfo();
			
			// Press the BackButton (Android Only)
			if(Application.platform == RuntimePlatform.Android)
			{
				if(Input.GetKey(KeyCode.Escape))
				{
					// A held Escape fires once, then again only after more than 0.2 s.
					if((lastTime + 0.2f) < Time.time)
					{
						lastTime = Time.time;
						if(inputBackButtonEvent != null) inputBackButtonEvent();
					}
				}
			}
		}
		// Touched
		else{
			
			for(int i=0; i<touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				int fingerId = t.fingerId;
				
				if(fingerId >= 2) continue;
				
				// Touch began
				if(t.phase == TouchPhase.Began && !checkGUI(t.position))
				{
					// A touch that begins on the GUI is not tracked, so its later move and end
					// raise no events.
					downPos[fingerId] = t.position;
					
					if(fingerId == 0) mainFingerId = fingerId;
					else subFingerId = fingerId;
					
					if(fingerId == 0)
					{
						downTime = Time.time;
						if( inputTouchDownEvent != null ) inputTouchDownEvent(t.position);
					}
				}
				// Touch moving
				else if(t.phase == TouchPhase.Moved)
				{
					// Double Touch
					if(mainFingerId >= 0 && subFingerId >= 0)
					{
						Vector2 p1 = Vector2.zero;
						Vector2 p2 = Vector2.zero;
						
						Vector2 d1 = Vector2.zero;
						Vector2 d2 = Vector2.zero;
						
						int count = 0;
						// Looks up both tracked fingers among this frame's touches; the pinch is
						// raised only if both are found.
						for(int j=0; j<touchCount; j++)
						{
							Touch tt = Input.GetTouch(j);
							if(mainFingerId == tt.fingerId)
							{
								p1 = tt.position;
								d1 = tt.deltaPosition;
								count++;
							}
							else if(subFingerId == tt.fingerId)
							{
								p2 = tt.position;
								d2 = tt.deltaPosition;
								count++;
							}
						}
						
						if(count == 2)
						{
							// Spacing change this frame, positive when spreading: fingers at (0,0)
							// and (100,0) that each moved 10 px apart give now 100, prev 80, dist
							// 20. It runs for each moved touch, so two moving fingers raise it
							// twice.
							float now = Vector2.Distance(p1, p2);
							float prev = Vector2.Distance(p1-d1, p2-d2);
							float dist = now - prev;
							if( inputTouchPinchEvent != null ) inputTouchPinchEvent(dist);
						}
					}
					// One Touch
					else if(fingerId == 0 && mainFingerId >= 0)
					{
						if( inputTouchMoveEvent != null ) inputTouchMoveEvent(t.position);
						if( inputTouchMoveDeltaEvent != null ) inputTouchMoveDeltaEvent(t.deltaPosition);
					}
				}
				// Touch end
				else if(t.phase == TouchPhase.Ended)
				{
					// Captured before the ids are cleared, so a finger 0 that began on the GUI
					// raises no up, tap or flick.
					bool wasTracked = mainFingerId >= 0;
					// Lifting finger 0 also drops the second finger, ending the pinch.
					if(fingerId == 0) {
						mainFingerId = -1;
						subFingerId = -1;
					}else{
						subFingerId = -1;
					}
					
					if(fingerId == 0 && wasTracked)
					{
						if( inputTouchUpEvent != null ) inputTouchUpEvent(t.position);
						
						float dist = Vector2.Distance(downPos[fingerId], t.position);

						
						// Tap is checked first; a flick also needs the release within
						// flickCheckTime of the down.
						if(dist <= tapRadiusPixel){
							if( inputTouchTapEvent != null ) inputTouchTapEvent(t.position);
						}
						else if(dist >= flickRangePixel)
						{
							if((Time.time - downTime) <= flickCheckTime)
							{								
								if( inputTouchFlickEvent != null ) inputTouchFlickEvent(t.position);
							}
						}
					}
				}
				// Forcible termination
				else if(t.phase == TouchPhase.Canceled)
				{
					// A cancelled touch clears tracking like an end but raises no tap or flick.
					if(fingerId == 0) {
						mainFingerId = -1;
						subFingerId = -1;
					}else{
						subFingerId = -1;
					}
					if(fingerId == 0 && inputTouchCancelEvent != null) inputTouchCancelEvent(t.position);
				}
			}
		}
	}
	#endregion

	#region MouseInput
	void UpdateMouse()
	{
		
		// Backspace raises the back event and skips all other mouse handling for that frame.
		if(Input.GetKeyDown(KeyCode.Backspace)){
			if(inputBackButtonEvent != null) inputBackButtonEvent();
			return;
		}
		
		// Press the Mouse left button
		if(Input.GetMouseButtonDown(0))
		{
			if( !checkGUI(Input.mousePosition) )
			{
				leftDown = true;
				
				// record the start point
				downPos[0] = Input.mousePosition;
				oldMovePos = Input.mousePosition;
				
				if( inputTouchDownEvent != null ) inputTouchDownEvent(Input.mousePosition);
			}
		}
		
		// Release the Mouse left button
		if(Input.GetMouseButtonUp(0) && leftDown)
		{
			leftDown = false;
			
			// Uses only the last frame's movement, since the drag block stores oldMovePos each
			// frame, so a fast release counts as a flick without any time check.
			float dist = Vector2.Distance(oldMovePos, Input.mousePosition);
			if(dist >= flickRangePixel)
			{
				if( inputTouchFlickEvent != null ) inputTouchFlickEvent(Input.mousePosition);
			}
			
			oldMovePos = Vector2.zero;
			
			if( inputTouchUpEvent != null ) inputTouchUpEvent(Input.mousePosition);
			
			dist = Vector2.Distance(downPos[0], Input.mousePosition);
			
			if(dist <= tapRadiusPixel){
				if( inputTouchTapEvent != null ) inputTouchTapEvent(Input.mousePosition);
			}
		}
		
		// When dragging
		if(leftDown)
		{
			// Very small movement is ignored, but oldMovePos is still updated below.
			float dist = Vector2.Distance(oldMovePos, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			if(dist >= 0.001f){
				if( inputTouchMoveEvent != null ) inputTouchMoveEvent(Input.mousePosition);
				
				moveDelta.x = Input.mousePosition.x - oldMovePos.x;
				moveDelta.y = Input.mousePosition.y - oldMovePos.y;
				if( inputTouchMoveDeltaEvent != null ) inputTouchMoveDeltaEvent(moveDelta);
			}
			oldMovePos = Input.mousePosition;
		}
		
		// The scroll wheel reuses the pinch event; an axis value of 0.1 becomes 10 with the
		// default speed of 100.
		float scrollDist = Input.GetAxis("Mouse ScrollWheel");
		if( Mathf.Abs( scrollDist ) > 0.01f){
			scrollDist *= mouseWheelSpeed;
			if( inputTouchPinchEvent != null ) inputTouchPinchEvent(scrollDist);
		}
	}
	
	#endregion

	
	#region GUI Hit Checker
	/// <summary>
	/// Casts a ray from each enabled, active GUI camera's near-plane point under the screen
	/// position along its forward axis; a hit on guiHitLayer means the press belongs to the GUI. An
	/// empty mask skips the check.
	/// </summary>
	bool checkGUI(Vector2 pos)
	{
		if(guiHitLayer.value == 0) return false;
		
		foreach(Camera cam in guiCameras)
		{
			if(cam && cam.gameObject.active && cam.enabled) 
			{
				Vector3 cPos = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, cam.nearClipPlane));
				if(Physics.Raycast(cPos, cam.transform.forward, cam.farClipPlane, guiHitLayer.value))
				{
					return true;
				}
			}
		}
		return false;
	}
	#endregion
}
