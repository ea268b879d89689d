/*
 * Drives the team screen, where decks sit side by side 500 units apart under one root and a
 * horizontal flick switches the active deck. Touch down inside the collider starts recording
 * timestamped positions, moves add to the stack, and touch end searches recent points for a long
 * enough sideways swipe. OnChange locks input and picks a slide to the neighbouring deck or, at
 * either end, a short bounce. Update runs it frame by frame, and ChangeFinish updates
 * ActiveDeckIndex, redraws and unlocks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// チーム編成画面制御
/// </summary>
public class TeamViewController : UITouchController
{
    #region struct
    
    /// <summary>
    /// One touch sample: screen position and the Time.time it was taken.
    /// </summary>
    struct TouchData
    {
        public Vector2 pos;
        public float   time;
        public TouchData(Vector2 _pos, float _time)
        {
            pos = _pos;
            time = _time;
        }
    }

    #endregion

    #region variable

    public GameObject deckRoot;
    public GameObject[] Decks;
    private TeamDeckViewController[] decks;

    public GameObject teamDecoObj;
    private TeamDecoController teamDeco;

    private BoxCollider touchRange;
    private Camera viewCamera;

    private static readonly string TAG = "TeamViewController";

    const float deckOffset = 500f;

    /// <summary>
    /// Duration per AnimState, indexed by the enum value: 0.3 s for slides, 0.2 s for bounces.
    /// </summary>
    readonly float[] animTime = new float[]{0.0f, 0.3f, 0.3f, 0.2f, 0.2f};
    float animationTimer ;
    float animationTime ;
    enum AnimState
    {
        None,
        Left,
        Right,
        StopLeft,
        StopRight,
    }
    AnimState animState;

    float startPosX;
    float endPosX;

    public float flickSpeed  = 0.3f;
    public float flickLength = 40.0f;
    /// <summary>
    /// Newest sample on top, so touch end checks from the latest point backwards.
    /// </summary>
    Stack<TouchData> touchStack = new Stack<TouchData>();

    private bool isTouching;
    /// <summary>
    /// Set only when the touch began inside the collider; moves are ignored otherwise.
    /// </summary>
    private bool isMoving;

    #endregion
  
    void Awake()
    {
        decks = new TeamDeckViewController[Decks.Length];
        int index = 0;
        foreach (GameObject obj in Decks)
        {
            decks[index++] = obj.GetComponent<TeamDeckViewController >();
        }
        teamDeco = teamDecoObj.GetComponent<TeamDecoController>();
        touchRange = gameObject.GetComponent<BoxCollider>();
    }

    //デッキ表示操作
    public void SetUnitDetailViewDelegate(UnitDetailViewDelegate dele)
    {
        foreach (TeamDeckViewController deck in decks)
        {
            deck.SetUnitDetailViewDelegate(dele);
        }
    }


    void Start()
    {
        //カメラ検索
        if (viewCamera == null)
        {
            // Walks up the parents for a camera, then falls back to the tk2d cameras and finally
            // Camera.main.
            Transform t = transform;
            while (t && t.camera == null) {
                t = t.parent;
            }
            if (t && t.camera != null) {
                viewCamera = t.camera;
            }
    
            if (viewCamera == null && tk2dCamera.inst) {
                viewCamera = tk2dCamera.inst.mainCamera;
            }
    
            if (viewCamera == null && tk2dCustomCamera.inst) {
                viewCamera = tk2dCustomCamera.inst.mainCamera;
            }
    
            if (viewCamera == null) {
                viewCamera = Camera.main;
            }
        }


        RefreshDeck();
    }

    /// <summary>
    /// デッキ情報をもとに表示を更新
    /// </summary>
    public void RefreshDeck()
    {
        UserManager userManager = UserManager.Instance;

        // ユーザー情報
        DeckModel deck = userManager.User.Deck;
        // Deck n sits at x = -500 n, so index 2 puts the root at -1000.
        deckRoot.transform.localPosition = new Vector3(-deckOffset * deck.ActiveDeckIndex, 0, 0);
 
        foreach (TeamDeckViewController deck2 in decks)
        {
            deck2.RefreshDeck();
        }

        teamDeco.RefreshDeck();
    }

    // 終了処理
    public void Finish()
    {
        // Abandons any running slide without changing the deck index and releases the lock.
        animationTimer = 0f;
        animState = AnimState.None;
        OffLock();
    }

    #region Animation Functions
    // Update is called once per frame
    void Update()
    {
        if (animState == AnimState.None){
            return;
        }
        // Duration and step function are both picked by the enum's integer value, so both tables
        // must follow AnimState's order.
        animationTime = animTime [(int)animState];
        animationTimer += Time.deltaTime;
        Action [] funcTable = new Action []{
            null,
            MoveAnim,
            MoveAnim,
            StopAnim,
            StopAnim,
        };
        {
            Action func = funcTable[(int)animState];
            if (func != null){
                func();
            }
        }
    }

    // 移動アニメ
    void MoveAnim(){
        if (animationTimer < animationTime) {
            // SmoothStep eases between the ends; halfway through a slide from 0 to -500 gives
            // -250.
            float tm = Mathf.SmoothStep (startPosX, endPosX,  (animationTimer/animationTime));
            deckRoot.transform.localPosition = new Vector3 (tm,0,0);
        } else {
            ChangeFinish();
        }
    }

    void StopAnim()
    {
        if (animationTimer < animationTime) {
            // 180/180 is integer 1, so rad is pi; the sine rises to 1 at half time and back to 0,
            // so the root moves out to endPosX and returns.
            const float rad = 180 / 180 * Mathf.PI;
            float s = Mathf.Sin (rad * (animationTimer / animationTime));
            float tm = Mathf.Lerp (startPosX, endPosX, s);
            deckRoot.transform.localPosition = new Vector3 (tm, 0, 0);
        } else {
            ChangeFinish ();
        }
    }

    #endregion

    #region EventRecieve
    void OnEnable()
    {
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
    }
    void OnDisable()
    {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
    }

    private void inputTouchDownEvent(Vector2 pos)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
	    {
		    return ;
	    }

        isTouching = true;
        try{
            Ray ray = viewCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f));
            RaycastHit raycastHit;
            // Only touches hitting this object's box collider start a gesture, and each one resets
            // the stack.
            if (touchRange.Raycast(ray, out raycastHit, 1e8f)){
                touchStack.Clear();
                TouchData data = new TouchData(pos, Time.time);
                touchStack.Push(data);
                isMoving = true;
            }
        }finally{
            isTouching = false;
        }
    }
    private void inputTouchMoveEvent(Vector2 pos)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
	    {
		    return ;
	    }

        isTouching = true;
        try{
            if (!isMoving){
                return;
            }
            TouchData data = new TouchData(pos, Time.time);
            touchStack.Push(data);
        }finally{
            isTouching = false;
        }
    }
    private void inputTouchUpEvent(Vector2 pos)
    {
        inputTouchEnd(pos);
    }
    private void inputTouchCancelEvent(Vector2 pos)
    {
        inputTouchEnd(pos);
    }
    private void inputTouchEnd(Vector2 pos)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
	    {
		    return ;
	    }

        isTouching = true;
        try{
            Vector2 endPos = pos;
            float endTime = Time.time;

            // 移動開始で積んだものを順に評価し、フリック判定
            while (touchStack.Count > 0)
            {
                TouchData data = touchStack.Pop();
                // Samples pop newest first; once one is older than flickSpeed every deeper one is
                // too, so the loop stops.
                if ((endTime - data.time) > flickSpeed)
                {
                    // 判定タイム外の物は未処理(すぐにループを打ち切る)
                    break;
                }
                float l = Mathf.Abs(endPos.y - data.pos.y);
                float m = Mathf.Abs(endPos.x - data.pos.x);
                
                // Needs more horizontal than vertical travel and at least flickLength; with the
                // default 40, 60 across and 20 down flicks, 30 across does not.
                if (m < l || m < flickLength)
                {
                    // 横移動でないor短くて無視
                    continue;
                }
                
                // フリック方向を決定しデッキ表示切替
                bool isMoveLeft = (endPos.x < data.pos.x);
                // A leftward finger move shows the next deck, the higher index.
                OnChange(isMoveLeft);
                break;
            }
        }finally{
            // Runs whether or not a flick was found, so the next touch starts fresh.
            touchStack.Clear();
            isTouching = false;
            isMoving = false;
        }
    }

    #endregion

    private void OnChange(bool isLeft)
    {
        // Input stays locked until ChangeFinish or Finish releases it.
        OnLock();
        if (isLeft)
        {
			// At the last deck a left flick only bounces 40 units out and back; the index stays.
			if(UserManager.Instance.User.deck.ActiveDeckIndex >= DeckModel.DECK_NUM_MAX - 1)
			{
				animState = AnimState.StopLeft;
				startPosX = UserManager.Instance.User.deck.ActiveDeckIndex * -deckOffset;
				endPosX = startPosX - 40f;
			}
			else
			{
				animState = AnimState.Left;
				startPosX = UserManager.Instance.User.deck.ActiveDeckIndex * -deckOffset;
				endPosX = startPosX - deckOffset;
			}
        }
        else
        {
			// At deck 0 a right flick bounces instead of sliding.
			if(UserManager.Instance.User.deck.ActiveDeckIndex < 1)
			{
				animState = AnimState.StopRight;
				startPosX = UserManager.Instance.User.deck.ActiveDeckIndex * -deckOffset;
				endPosX = startPosX + 40f;
			}
			else
			{
				animState = AnimState.Right;
				startPosX = UserManager.Instance.User.deck.ActiveDeckIndex * -deckOffset;
				endPosX = startPosX + deckOffset;
			}
        }
        animationTimer = 0f;
    }

    private void ChangeFinish()
    {
        // Index change per AnimState: Left +1, Right -1, bounces 0; read before the state is reset
        // below.
        int[] table = new int[]{ 0, +1, -1, 0, 0};
		UserManager.Instance.User.deck.ActiveDeckIndex += table[(int)animState];

        RefreshDeck();
        animationTimer = 0f;
        animState = AnimState.None;
        OffLock();
    }

    private void ChangeMessage(int index)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
	    {
		    return ;
	    }
        
        // Index 0 acts like a left flick, to the next deck; any other index like a right flick.
        OnChange(index == 0);
    }
}
