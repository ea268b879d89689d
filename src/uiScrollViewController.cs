/*
 * Drives a scrollable grid of cells seen through a separate list camera. Dragging moves the list
 * camera, and a release with enough recent speed starts a slowing inertia slide. Once idle, any
 * position past either end springs back with a sine ease. Cells are placed in rows or columns of
 * cellNum by their index in cellArray, and the far scroll limit comes from the cell count, so that
 * order sets both layout and bounds. Touches arrive through static BriterenInputManager events,
 * and dragging only begins once StartMoving runs through Invoke. Update runs the idle check before
 * the three animations each frame, and every bound is measured from the camera position captured
 * in Start.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIScrollViewController : UITouchController
{
    /// <summary>
    /// Must carry a Camera and a tk2dCustomCamera, which Awake reads; its local position is the
    /// scroll offset.
    /// </summary>
    public  GameObject  listCameraObject;
    private Camera      listCamera;
    private tk2dCustomCamera tk2dListCamera;

    public  GameObject  cellRoot;
    private UIScrollCellController targetCell;

    /// <summary>
    /// Its BoxCollider is both the touchable area and the visible size that bounds scrolling.
    /// </summary>
    public  GameObject  selectView;
    public  GameObject  selectCameraObject;
    private Camera      selectCamera;
    private BoxCollider selectViewcollider;

    public  GameObject  scrollBarObject;
    private UIScrollBarController scrollBar;

    /// <summary>
    /// Added to the y of every incoming touch position before it is used.
    /// </summary>
    public  float       touchOffset;
    /// <summary>
    /// Re-entrancy guard, set for the length of each touch handler and cleared in its finally
    /// block.
    /// </summary>
    private bool        isTouching;

    /// <summary>
    /// Holds the cell GameObjects; each entry's index is its grid slot.
    /// </summary>
    private ArrayList   cellArray = new ArrayList();
    /// <summary>
    /// Sum of this drag's per-move camera offsets, after edge damping but before the MaxOverLength
    /// clamp.
    /// </summary>
    private float       touchMovelen;
    private bool        isMoving;
    /// <summary>
    /// True between an accepted touch-down and StartMoving; it blocks further touch-downs in that
    /// gap.
    /// </summary>
    private bool        isWaitMoving;

    private Vector2     touchDownScreenPosition;
    private Vector3     touchDownWorldPosition;
    
    private float       startTime;

    public  bool        isVflick = true;
    public  int         cellNum = 4;
    public  Vector2     cellSize = Vector2.one;
    public  Vector3     offsetListCameraPosition = Vector3.zero;

    public  string      SelectCameraName = string.Empty;

    public  float       longSelectTime = 0.6f;

    public  float       VflickLength = 20f;
    public  float       HflickLength = 40f;
    public  double      HAngle = 35;

    /// <summary>
    /// Points sampled during a drag, newest on top; inputTouchEnd pops them to measure the flick.
    /// </summary>
    private Stack pointStack = new Stack();
    private float flickTime = 0.8f;
    private float inertiaSensitivity;
    private float inertiaMaxSpeed;
    private float inertiaMinSpeed;

    //トップにもどるアニメーション
    private Vector3 topListCameraPosition = Vector3.zero;
    private bool isReturnAnimation;
    private Vector3 startCameraPosition = Vector3.zero;
    private GameUtility.Dir returnDirection = GameUtility.Dir.None;
    private Vector3 startMovePosition = Vector3.zero;
    private float returnAnimationTimer;
    private float returnAnimationTime= 0.3f;  
    private float returnAnimationLength;

    //慣性アニメーション
    private bool isInertiaAnimation;

    private float inertiaFirstSpeed;

    /// <summary>
    /// Negative acceleration in the inertia displacement formula.
    /// </summary>
    private float inertiaFriction = -800f;

    private float inertiaAnimationTimer;
    private float inertiaDisplacement;
    private Vector3 startInertiaPosition = Vector3.zero;
    /// <summary>
    /// How far past either end a drag may pull the camera.
    /// </summary>
    private float MaxOverLength;
    /// <summary>
    /// Inertia stops once it carries the camera further than this past an end, leaving the
    /// spring-back to CheckReturnAnimation.
    /// </summary>
    public  float inertiaToReturnOffset = 100;

    private GameUtility.Dir inertiaDirection = GameUtility.Dir.None;

    //トップアニメーション
    private bool isTopAnimation;
    private float topAnimationTimer;
    private float topAnimationTime = 0.2f;//指定時間で戻る	
    private Vector3 startMoveToTopCameraPosition = Vector3.zero;
    private float topMoveLength;

    public float shortLockTime = 0.2f;

    /// <summary>
    /// Screen distance from the touch-down point after which the touched cell is flagged as
    /// scrolling.
    /// </summary>
    private float sensitivityLength;
    /// <summary>
    /// Fraction of each drag step applied while the result lies past an end.
    /// </summary>
    private float overMoveRate;


    /// <summary>
    /// Set at the end of Start; SetListCameraPosition does nothing until then.
    /// </summary>
    private bool isInitialization;

    /// <summary>
    /// Viewport rect as found in Start, kept so hand-side changes recompute from it instead of
    /// stacking offsets.
    /// </summary>
    private Rect defListCameraRect;
    private bool isLeftHand;


	/// <summary>
	/// Sets tuning defaults; inertiaSensitivity, inertiaMaxSpeed, inertiaMinSpeed, MaxOverLength,
	/// sensitivityLength and overMoveRate get their values only here.
	/// </summary>
	public UIScrollViewController()
	{
        isVflick = true;
        cellNum = 4;
        cellSize = Vector2.one;
        offsetListCameraPosition = Vector3.zero;

        SelectCameraName = string.Empty;

        longSelectTime = 0.6f;

        VflickLength = 20f;
        HflickLength = 40f;
        HAngle = 35;

        pointStack = new Stack();
        flickTime = 0.8f;
        inertiaSensitivity = 0.4f;
        inertiaMaxSpeed = 1600f;
        inertiaMinSpeed = 300f;
       
        topListCameraPosition = Vector3.zero;
        startCameraPosition = Vector3.zero;
        returnDirection = GameUtility.Dir.None;
        startMovePosition = Vector3.zero;
        returnAnimationTime = 0.3f;
       
        returnAnimationLength = 0.0f;
        inertiaFriction = -800f;
        startInertiaPosition = Vector3.zero;
        MaxOverLength = 200f;
        inertiaToReturnOffset = 100;

        inertiaDirection = GameUtility.Dir.None;

        isTopAnimation = false;
        topAnimationTimer = 0.0f;
        topAnimationTime = 0.2f;
        startMoveToTopCameraPosition = Vector3.zero;
        topMoveLength = 0.0f;   

        shortLockTime = 0.2f;
        
        sensitivityLength = 10f;
        overMoveRate = 0.3f;
    }

    private static string TAG = "UIScrollViewController";

    public Camera ListCamera
    {
        get { return listCamera; }
    }

    public ArrayList CellArray
    {
        get { return cellArray; }
    }

    public GameObject SelectCamera
    {
        set
        {
            selectCameraObject = value;
            SetSelectCamera();
        }
    }
    /// <summary>
    /// Destroys every cell object, then empties the list and resets scroll state through Clear.
    /// </summary>
    public void Initialize()
    {
        foreach (GameObject cell in cellArray){
            Destroy(cell);
        }
        Clear();
    }

    public void Clear()
    {
        cellArray.Clear();
        targetCell = null;
        isMoving = false;
        touchMovelen = 0.0f;

        // Jumps to the top without animation, which also stops inertia and cancels a return
        // animation.
        Top(false);
    }

    /// <summary>
    /// Chooses the camera used for touch rays. An assigned selectCameraObject always wins.
    /// Otherwise, only if none is chosen yet, it takes the nearest Camera on this object or an
    /// ancestor, then the tk2dCamera instance's main camera, then Camera.main. SelectCameraName
    /// follows the choice.
    /// </summary>
    private void SetSelectCamera()
    {
        if (selectCameraObject != null) 
        {
            selectCamera = selectCameraObject.GetComponent<Camera>();
            SelectCameraName = selectCameraObject.name;
        }
        else if (selectCamera == null) 
        {
            Transform camera = transform;

            while(camera && camera.GetComponent<Camera>() == null) 
            {
                camera = camera.parent;
            }
            
            if (camera && camera.GetComponent<Camera>() != null) 
            {
                selectCamera = camera.GetComponent<Camera>();
                SelectCameraName = camera.name;
            }

            if (selectCamera == null && tk2dCamera.inst) 
            {
                selectCamera = tk2dCamera.inst.mainCamera;
                SelectCameraName = "MainCamera";
            }

            if (selectCamera == null) 
            {
                selectCamera = Camera.main;
                SelectCameraName = "MainCamera";
            }
        }
    }

    /// <summary>
    /// Caches components from the assigned objects; listCameraObject and selectView must be set,
    /// while the scroll bar is optional.
    /// </summary>
    void Awake()
    {
        listCamera = listCameraObject.GetComponent<Camera>();
        tk2dListCamera = listCameraObject.GetComponent<tk2dCustomCamera>();

        selectViewcollider = selectView.GetComponent<BoxCollider>();

        if(scrollBarObject != null){
            scrollBar = scrollBarObject.GetComponent<UIScrollBarController>();
        }
    }
    void Start()
    {
        SetSelectCamera();
        // The rect is stored before SetListCameraRect changes it, because every later call derives
        // from this stored value.
        defListCameraRect = listCamera.rect;
        SetListCameraRect();
        
            // Every scroll bound, animation target and scroll bar offset is measured from this
            // starting local position.
            topListCameraPosition = listCameraObject.transform.localPosition;


        InitializedScrollBar();
        isInitialization = true;
    }
    /// <summary>
    /// Shifts the list camera's viewport by offsetListCameraPosition converted to viewport
    /// fractions, mirroring the x shift when GameManager reports left-hand mode. Example: offset x
    /// 100, screen.x 1000 and aspect 1 move the rect 0.1 right, or 0.1 left in left-hand mode.
    /// </summary>
    void SetListCameraRect(){
        float mul = GameManager.Instance.isLeftHand ? -1 : 1;

        float aspect = tk2dListCamera.forceResolution.x/tk2dListCamera.nativeResolutionWidth;
        float x = defListCameraRect.x + offsetListCameraPosition.x * mul / (tk2dListCamera.screen.x * aspect);
        float y = defListCameraRect.y + offsetListCameraPosition.y / (tk2dListCamera.screen.y * aspect);
        listCamera.rect = new Rect(x,y,defListCameraRect.width, defListCameraRect.height);
    }
    
    void Update()
    {
        // isLeftHand starts false, so a switch to left-hand mode is picked up here and the
        // viewport is recomputed.
        if(isLeftHand != GameManager.Instance.isLeftHand){
            isLeftHand = GameManager.Instance.isLeftHand;
            SetListCameraRect();
        }
        float deltaTime = Time.deltaTime;

        // Runs before the animations, so a return started this frame also moves this frame.
        CheckReturnAnimation();

        ReturnAnimation(deltaTime);
      
        InertiaAnimation(deltaTime);

        TopAnimation(deltaTime);


    }

    /// <summary>
    /// Eases the camera back to an end over returnAnimationTime along a quarter sine, fast at first
    /// and then slowing. returnAnimationLength is signed, so subtracting it moves toward the end
    /// from either side. Example: at 0.15 s of 0.3 s the angle is 45 degrees and about 71 percent
    /// of the distance is covered.
    /// </summary>
    void ReturnAnimation(float deltaTime)
    {
        if (!isReturnAnimation)
        {
            return;
        }
        returnAnimationTimer += deltaTime;

        if (returnAnimationTimer < returnAnimationTime){
            float angle = (90f * returnAnimationTimer / returnAnimationTime) * Mathf.Deg2Rad;

            float moveLength = Mathf.Sin(angle) * returnAnimationLength;
            if (isVflick)
            {
                SetListCameraPosition(new Vector3(startMovePosition.x, startMovePosition.y - moveLength, startMovePosition.z));
            }
            else
            {
                SetListCameraPosition(new Vector3(startMovePosition.x - moveLength, startMovePosition.y, startMovePosition.z));
            }
        }else{
            // Snaps exactly onto the end so the eased path leaves no remainder.
            SetListCameraPosition((returnDirection == GameUtility.Dir.Top)? topListCameraPosition : GetContentsBottomPosition());
            EndReturnAnimation();
        }
    }
    
    void EndReturnAnimation()
    {
        returnAnimationTimer = 0.0f;
        isReturnAnimation = false;
    }

    /// <summary>
    /// Slides the camera from startInertiaPosition by v·t + ½·a·t², with a = inertiaFriction, and
    /// stops once that distance starts to fall, at t = v/800. Example: a speed of 800 peaks after 1
    /// s at 400 units, and the 1600 cap peaks after 2 s at 1600.
    /// </summary>
    void InertiaAnimation(float deltaTime)
    {
        if (!isInertiaAnimation)
        {
            return;
        }

     
        inertiaAnimationTimer += deltaTime;

        float length = inertiaFirstSpeed * inertiaAnimationTimer + 0.5f * inertiaFriction * Mathf.Pow(inertiaAnimationTimer, 2);

        if (inertiaDisplacement > length)
        {
            EndInertiaAnimation();
            return;
        }
        inertiaDisplacement = length;

        // Top and Right flicks lower the camera's y and x respectively; Bottom and Left raise
        // them.
        if (isVflick)
        {
            if (inertiaDirection == GameUtility.Dir.Bottom)
            {
                length *= -1;
            }
            SetListCameraPosition(new Vector3(startInertiaPosition.x, startInertiaPosition.y - length, startInertiaPosition.z));
        }
        else
        {
            if (inertiaDirection == GameUtility.Dir.Right)
            {
                length *= -1;
            }
            SetListCameraPosition(new Vector3(startInertiaPosition.x + length, startInertiaPosition.y, startInertiaPosition.z));
        }

        // Each direction ends early once the camera runs more than inertiaToReturnOffset past the
        // end it is heading for; CheckReturnAnimation then springs it back on the next frame.
        Vector3 bottom= GetContentsBottomPosition();
        switch (inertiaDirection)
        {
            case GameUtility.Dir.Top:
                if (Mathf.Abs(listCameraObject.transform.localPosition.y - bottom.y) > inertiaToReturnOffset)
                {
                    if (listCameraObject.transform.localPosition.y < bottom.y)
                    {

                        EndInertiaAnimation();
                    }
                }
                break;
            case GameUtility.Dir.Bottom:
                if (Mathf.Abs(listCameraObject.transform.localPosition.y - topListCameraPosition.y) > inertiaToReturnOffset)
                {

                    if (listCameraObject.transform.localPosition.y > topListCameraPosition.y)
                    {

                        EndInertiaAnimation();
                    }
                }
                break;
            case GameUtility.Dir.Left:
                if (Mathf.Abs(listCameraObject.transform.localPosition.x - bottom.x) > inertiaToReturnOffset)
                {

                    if (listCameraObject.transform.localPosition.x > bottom.x)
                    {

                        EndInertiaAnimation();
                    }
                }
                break;
            case GameUtility.Dir.Right:
                if (Mathf.Abs(listCameraObject.transform.localPosition.x - topListCameraPosition.x) > inertiaToReturnOffset)
                {
                    if (listCameraObject.transform.localPosition.x < topListCameraPosition.x)
                    {

                        EndInertiaAnimation();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Moves the camera toward topListCameraPosition along the same quarter sine as
    /// ReturnAnimation, changing only y on the way. The last frame sets the whole top position,
    /// calls OffLock and clears the flag.
    /// </summary>
    void TopAnimation(float deltaTime)
    {
        if (!isTopAnimation)
        {
            return;
        }
        topAnimationTimer += deltaTime;

        if (topAnimationTimer < topAnimationTime)
        {
            float angle = (90f * topAnimationTimer / topAnimationTime);

            float moveLength = Mathf.Sin(angle * Mathf.Deg2Rad) * topMoveLength;

            SetListCameraPosition(new Vector3(startMoveToTopCameraPosition.x, startMoveToTopCameraPosition.y + moveLength, startMoveToTopCameraPosition.z));

        }
        else
        {
            SetListCameraPosition(topListCameraPosition);

            topAnimationTimer = 0.0f;
            OffLock();
            isTopAnimation =false;

        }
    }

    void EndInertiaAnimation()
    {
        inertiaDisplacement = 0;
        inertiaAnimationTimer = 0.0f;
        isInertiaAnimation = false;
    }
    /// <summary>
    /// Starts a spring-back only when no animation runs and no drag is active. Past the top means y
    /// above it in vertical mode but x below it in horizontal mode, and past the bottom is the
    /// mirror. The stored length is signed: y 50 above the top gives +50 and y 30 below the bottom
    /// gives -30, so ReturnAnimation's subtraction heads for the end either way.
    /// </summary>
    void CheckReturnAnimation()
    {

        if (isInertiaAnimation || isReturnAnimation || isTopAnimation || isMoving){
            return;
        }
        if (isVflick){
            if (listCameraObject.transform.localPosition.y > topListCameraPosition.y){
                isReturnAnimation = true;
                returnDirection = GameUtility.Dir.Top;
                startMovePosition = listCameraObject.transform.localPosition;
                returnAnimationTimer = 0;
                returnAnimationLength = listCameraObject.transform.localPosition.y - topListCameraPosition.y;
                return;
            }else{
                Vector3 bottom = GetContentsBottomPosition();
                if (listCameraObject.transform.localPosition.y < bottom.y)
                {

                    isReturnAnimation = true;
                    returnDirection = GameUtility.Dir.Bottom;
                    startMovePosition = listCameraObject.transform.localPosition;
                    returnAnimationTimer = 0;
                    returnAnimationLength = listCameraObject.transform.localPosition.y - bottom.y;
                    return;
                }
            }
        }
        else
        {
            if (listCameraObject.transform.localPosition.x < topListCameraPosition.x)
            {
                isReturnAnimation = true;
                returnDirection = GameUtility.Dir.Top;
                startMovePosition = listCameraObject.transform.localPosition;
                returnAnimationTimer = 0;
                returnAnimationLength = listCameraObject.transform.localPosition.x - topListCameraPosition.x;
                return;
            }
            else
            {
                Vector3 bottom = GetContentsBottomPosition();

                if (listCameraObject.transform.localPosition.x > bottom.x)
                {

                    isReturnAnimation = true;
                    returnDirection = GameUtility.Dir.Bottom;
                    startMovePosition = listCameraObject.transform.localPosition;
                    returnAnimationTimer = 0.0f;
                    returnAnimationLength = listCameraObject.transform.localPosition.x - bottom.x;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Builds and places the cell using the count before it is appended, so its index and grid slot
    /// equal its final position in cellArray.
    /// </summary>
    public void AddCell(UIScrollCellController cell){
        BuildCell(cell);
        ResetCellSize(cell,cellArray.Count);
        cellArray.Add(cell.gameObject);
        InitializedScrollBar();
    }

    /// <summary>
    /// Parents the cell under cellRoot and places it in the grid slot for index count. Vertical
    /// lists fill cellNum columns per row, and horizontal lists fill cellNum rows per column.
    /// Example with cellNum 4 and count 6: vertical gives column 2, row 1; horizontal gives column
    /// 1, row 2.
    /// </summary>
    public void ResetCellSize(UIScrollCellController cell,int count){

        // Puts the first column half a cell in from the left edge of the select view's collider
        // and the first row half a cell below the root.
        Vector2 margin = new Vector2(- selectViewcollider.size.x * 0.5f + cellSize.x * 0.5f, - cellSize.y * 0.5f);

        int x,y;
        if (isVflick){
            y = count / cellNum;
            x = count % cellNum;
        }else{
            y = count % cellNum;
            x = count / cellNum;
        }
            
        cell.transform.parent = cellRoot.transform;
        cell.transform.localPosition = new Vector3(margin.x + x * cellSize.x, margin.y -y * cellSize.y, 0.0f);

        InitializedScrollBar();
    }
    void InitializedScrollBar()
    {
        if(scrollBar != null){
            // Rows are rounded up, as in GetContentsBottomPosition.
            int rowNum = (cellArray.Count + cellNum - 1) / cellNum;
            float length = isVflick ? cellSize.y * rowNum : cellSize.x * rowNum;
            scrollBar.Initialize(selectViewcollider.size,length,isVflick);
        }
    }
    /// <summary>
    /// Stops inertia and any return, then either jumps to the top or starts TopAnimation under
    /// OnLock, which TopAnimation's final frame pairs with OffLock.
    /// </summary>
    public void Top(bool animated = true)
    {
        Stop();

        isReturnAnimation = false;
        returnAnimationTimer = 0.0f;

        if (animated)
        {
            OnLock();

            startMoveToTopCameraPosition = listCameraObject.transform.localPosition;

            topMoveLength = topListCameraPosition.y - startMoveToTopCameraPosition.y;

            topAnimationTimer = 0;

            isTopAnimation = true;
            

        }
        else
        {
            SetListCameraPosition(topListCameraPosition);
        }
       
    }

    public void Stop()
    {
        EndInertiaAnimation();
    }

    public bool AnimationPlaying()
    {
        return isReturnAnimation || isInertiaAnimation || isTopAnimation;
    }

    /// <summary>
    /// Returns how many whole rows or columns have scrolled past the top by truncating the distance
    /// from the top over the cell size. Example: 250 units with cellSize.y 100 gives 2. The
    /// distance is absolute, so overscroll past the top also counts.
    /// </summary>
    public int GetShowTopIndex(){

        float length = isVflick ? Mathf.Abs(listCameraObject.transform.localPosition.y - topListCameraPosition.y) : Mathf.Abs(listCameraObject.transform.localPosition.x - topListCameraPosition.x);

        int index = isVflick ? (int)(length / cellSize.y) : (int)(length / cellSize.x);
        index = index < 0 ? 0 : index;
        return index;
    }

    /// <summary>
    /// Hands the cell the list camera, the long-press time, its index and the callbacks that track
    /// the touched cell and decide whether a touch may select.
    /// </summary>
    void BuildCell(UIScrollCellController cell)
        {
        cell.Build(listCamera, longSelectTime, cellArray.Count, CellDownEvent, CellUpEvent, IsEnableSelect);
    }
      
    /// <summary>
    /// Derives the far scroll limit from the rounded-up row count. Contents shorter than the view
    /// can't scroll, so the limit is the top. Otherwise it lies content length minus view size plus
    /// 10 beyond the top, down in y or right in x. Example: 10 cells, cellNum 4, cellSize.y 100 and
    /// view height 200 give 3 rows, 300 units and a limit 110 below the top.
    /// </summary>
    Vector3 GetContentsBottomPosition(){
        int rowNum = cellArray.Count / cellNum;
        if (cellArray.Count % cellNum > 0){
            rowNum++;
        }
        float length = isVflick ? cellSize.y * rowNum : cellSize.x * rowNum;
        float padding = 10f;


        if (isVflick){
            if (length < selectViewcollider.size.y)
            {
                return topListCameraPosition;
            }
            else
            {
                return new Vector3(topListCameraPosition.x, topListCameraPosition.y - (length - selectViewcollider.size.y + padding), topListCameraPosition.z);
            }
        }
        else
        {
            if (length < selectViewcollider.size.x)
            {
                return topListCameraPosition;
            }
            else
            {
                return new Vector3(topListCameraPosition.x + (length - selectViewcollider.size.x + padding), topListCameraPosition.y, topListCameraPosition.z);
            }
        }
    }

    /// <summary>
    /// Remembers the pressed cell so a drag beyond sensitivityLength can flag it as scrolling;
    /// CellUpEvent forgets it.
    /// </summary>
    void CellDownEvent(UIScrollCellController cell)
    {
        cell.isScrolling = false;
        targetCell = cell;
    }

    void CellUpEvent(UIScrollCellController source)
    {
        targetCell = null;
    }

    /// <summary>
    /// Sets isLock and schedules OffLock by name after shortLockTime.
    /// </summary>
    private void OnShortLock() {
        isLock = true;
        this.Invoke("OffLock", shortLockTime);
    }

    /// <summary>
    /// Schedules the parameterless OffLock after delayTime.
    /// </summary>
    private void OffLock(float delayTime) {
        this.Invoke("OffLock", delayTime);
    }

    /// <summary>
    /// Subscribes to the static input events; OnDisable removes the same handlers so a disabled
    /// controller stops receiving touches.
    /// </summary>
    void OnEnable()
    {
        BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent += this.inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent += this.inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
    }

    void OnDisable()
    {
        BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent -= this.inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent -= this.inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
    }

    /// <summary>
    /// Returns the position unchanged; both touch handlers pass their world points through it.
    /// </summary>
    private Vector3 convertWorldPosition(Vector3 pos)
        {
        return pos;
        }

    /// <summary>
    /// Every camera move goes through here. Calls before Start completes are ignored, and the
    /// scroll bar gets the signed offset from the top along the scroll axis.
    /// </summary>
    void SetListCameraPosition(Vector3 pos)
    {
        if(!isInitialization){
            return;
        }

        if(scrollBar != null){
            float length = isVflick ? pos.y - topListCameraPosition.y : pos.x - topListCameraPosition.x;
            scrollBar.Move(length);
        }
        listCameraObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Given to each cell as its selection test. Returns false while locked, when IsTouchOK fails
    /// or during any animation. Otherwise it is true only if the offset touch ray hits the select
    /// view's collider with no other collider in front of it.
    /// </summary>
    private bool IsEnableSelect(Vector2 screenPos){
        if (isLock || !IsTouchOK()){
            return false;
        }

        if(AnimationPlaying()){
            return false;
        }

        Vector2 pos = new Vector2(screenPos.x, screenPos.y + this.touchOffset);

        Ray ray = selectCamera.ScreenPointToRay(pos);

        RaycastHit hit;
        // The second raycast stops just short of the view's hit, so any collider there means
        // something covers the list.
        if (selectViewcollider.Raycast(ray, out hit, 1e8f) && Physics.Raycast(ray, hit.distance - 0.01f) == false) {
            return true;
        } else {
            return false;
        }
    }
    
    /// <summary>
    /// Records the touch-down screen and world points, the time and the camera position. Only for a
    /// touch on the unobstructed select view does it defer StartMoving by 0.01 s through Invoke.
    /// The early return inside try still clears isTouching in finally.
    /// </summary>
    private void inputTouchDownEvent(Vector2 pos)
    {
        if (this.isTouching || isLock || isWaitMoving || !IsTouchOK()) {
            return;
        }
        this.isTouching = true;

        try {

            pos = new Vector2(pos.x, pos.y + this.touchOffset);

            touchDownScreenPosition = pos;

            Vector3 pos3d = (Vector3)touchDownScreenPosition;
            pos3d.z = 0;
                
            touchDownWorldPosition = convertWorldPosition(selectCamera.ScreenToWorldPoint(pos3d));

            startTime = Time.time;

            this.touchMovelen = 0.0f;


            startCameraPosition = listCameraObject.transform.localPosition;

            Ray ray = selectCamera.ScreenPointToRay(touchDownScreenPosition);

            RaycastHit hit;
            bool hitFlag = false;
            if (selectViewcollider.Raycast(ray, out hit, 1e8f) && Physics.Raycast(ray, hit.distance - 0.01f) == false) {
                hitFlag = true;
            }

            if (!hitFlag){
                return;
            }

            isWaitMoving = true;
            this.Invoke("StartMoving", 0.01f);
            
                
        } finally {
            this.isTouching = false;
        }
    }

    /// <summary>
    /// Begins the drag: cancels spring-back and inertia so the finger takes over, and seeds
    /// pointStack with the touch-down point as the first reference.
    /// </summary>
    void StartMoving()
    {

        EndReturnAnimation();
        EndInertiaAnimation();

        pointStack.Clear();
        pointStack.Push(new GameUtility.ST_POINT(touchDownWorldPosition, touchDownScreenPosition, startTime));
        isMoving = true;
        isWaitMoving = false;
    }

    /// <summary>
    /// Moves the camera against the finger by each world-space step since the previous sample.
    /// Steps that end past either end are damped, and the result is clamped within MaxOverLength of
    /// the ends.
    /// </summary>
    private void inputTouchMoveEvent(Vector2 pos)
    {
        if (isTouching || isLock){
            return;
        }

        isTouching = true;

        try{
            if (!isMoving){
                return;
            }
            pos = new Vector2(pos.x, pos.y + this.touchOffset);

            if (targetCell != null){
                Vector2 distance = pos - touchDownScreenPosition;
                if (distance.magnitude > sensitivityLength){
                    targetCell.isScrolling = true;
                }
            }
            
            Vector3 pos3d = (Vector3)pos;
            pos3d.z = 0;
                
            Vector3 worldPos = convertWorldPosition(selectCamera.ScreenToWorldPoint(pos3d));

            GameUtility.ST_POINT oldPos = (GameUtility.ST_POINT)pointStack.Peek();
            pointStack.Push(new GameUtility.ST_POINT(worldPos, pos, Time.time));

            // Negated so the camera moves opposite the finger and the contents follow it.
            float moveLength = isVflick ? worldPos.y - oldPos.worldPos.y : worldPos.x - oldPos.worldPos.x;
            moveLength *= -1;

            // A step whose result lies past an end is scaled by overMoveRate; for example, a 10
            // unit step past the top moves only 3.
            if (isVflick)
            {
                if (startCameraPosition.y + touchMovelen + moveLength > topListCameraPosition.y)
                {
                    moveLength *= overMoveRate;
                }
                else
                {
                    Vector3 bottom = GetContentsBottomPosition();
                    if (startCameraPosition.y + touchMovelen + moveLength < bottom.y)
                    {

                        moveLength *= overMoveRate;
                    }
                }
            }
            else
            {
                if (startCameraPosition.x + touchMovelen + moveLength < topListCameraPosition.x)
                {
                    moveLength *= overMoveRate;
                }
                else
                {
                    Vector3 bottom = GetContentsBottomPosition();
                    if (startCameraPosition.x + touchMovelen + moveLength > bottom.x)
                    {

                        moveLength *= overMoveRate;
                    }
                }
            }

            touchMovelen += moveLength;

            // The clamp changes only the position that is set; touchMovelen keeps the unclamped
            // sum.
            if (isVflick)
            {
                float y = startCameraPosition.y + touchMovelen;
                if (topListCameraPosition.y + MaxOverLength < y)
                    {
                    y = topListCameraPosition.y + MaxOverLength;
                    }
                else if (GetContentsBottomPosition().y - MaxOverLength > y)
                    {
                    y = GetContentsBottomPosition().y - MaxOverLength;
                    }

                SetListCameraPosition(new Vector3(startCameraPosition.x, y, startCameraPosition.z));
                    }
            else
                    {
                float x = startCameraPosition.x + touchMovelen;
                if (topListCameraPosition.x - MaxOverLength > x)
                {
                    x = topListCameraPosition.x - MaxOverLength;
                }
                else if (GetContentsBottomPosition().x + MaxOverLength < x)
                {
                    x = GetContentsBottomPosition().x + MaxOverLength;
                }
                    SetListCameraPosition(new Vector3(x, startCameraPosition.y, startCameraPosition.z));
                
                }
            }finally{
            this.isTouching = false;
            }
        }

    private void inputTouchUpEvent(Vector2 pos)
    {
        inputTouchEnd(pos);
    }

    /// <summary>
    /// Decides on release whether to start inertia from the drag samples; its finally ends the drag
    /// in every case, including each early return.
    /// </summary>
    private void inputTouchEnd(Vector2 pos)
    {
        
        if (this.isTouching || isLock)
        {
            return;
        }

        this.isTouching = true;

        try
        {
            if (!isMoving){
                return;
            }
            pos = new Vector2(pos.x, pos.y + this.touchOffset);

            GameUtility.ST_POINT bottomPos = GameUtility.ST_POINT.Zero();
            int inertiaFlag = 0;

            Vector2 distance = pos;

            // Pops samples from newest to oldest, comparing each with the newer point along the
            // axis. The walk stops at a sample older than flickTime, at the touch-down sample, or
            // at a change of direction. bottomPos ends as the oldest accepted sample; if its time
            // is still approximately zero, no sample was accepted and no inertia starts.
            while(pointStack.Count > 0){
                GameUtility.ST_POINT topPos = (GameUtility.ST_POINT)pointStack.Pop();
                
                if (Time.time - topPos.time > flickTime || pointStack.Count < 1){
                    if (Mathf.Approximately(bottomPos.time, 0f))
                    {
                        return;
                    }
                    break;
                }

                int newFlag = 0;
                if (isVflick){
                    if (distance.y - topPos.screenPos.y > 0f){
                        newFlag = 1;
                    }else if (distance.y - topPos.screenPos.y < 0f){
                        newFlag = -1;
                    }
                }else{
                    if (distance.x - topPos.screenPos.x > 0f){
                        newFlag = 1;
                    }else if (distance.x - topPos.screenPos.x < 0f){
                        newFlag = -1;
                    }
                }

                if (inertiaFlag != 0 && newFlag != inertiaFlag && newFlag != 0){
                    break;
                }
                
                if (newFlag != 0)
                {
                    inertiaFlag = newFlag;
                }
                bottomPos = topPos;
                distance = topPos.screenPos;
            }

            if (inertiaFlag == 0)
            {
                return;
            }

            // The flick must cover at least VflickLength (vertical) or HflickLength (horizontal)
            // screen units between bottomPos and the release.
            float length = isVflick ? Mathf.Abs(pos.y - bottomPos.screenPos.y) : Mathf.Abs(pos.x - bottomPos.screenPos.x) ;
            if (isVflick)
            {
                if (length < VflickLength)
                {
                    return;
                }
            }
            else if (length < HflickLength)
            {
                return;
            }

            GameUtility.Dir dir = GameUtility.Dir.None;

            // Upward or rightward finger movement gives a positive flag, which maps to Top or
            // Right.
            if (isVflick)
            {
                dir = (inertiaFlag > 0) ? GameUtility.Dir.Top : GameUtility.Dir.Bottom;
            }
            else
            {
                dir = (inertiaFlag > 0) ? GameUtility.Dir.Right : GameUtility.Dir.Left;
            }

            inertiaDirection = dir;

            
            // The starting speed is distance times inertiaSensitivity over elapsed time. Example:
            // 100 units in 0.1 s gives 400, which passes the 300 minimum; results above 1600 are
            // capped.
            float time = (Time.time - bottomPos.time);
            inertiaFirstSpeed = length * inertiaSensitivity/ time;

            if (inertiaFirstSpeed < inertiaMinSpeed)
            {
                return;
            }
            if (inertiaFirstSpeed > inertiaMaxSpeed)
            {
                inertiaFirstSpeed = inertiaMaxSpeed;
            }
            startInertiaPosition = listCameraObject.transform.localPosition;
            inertiaAnimationTimer = 0.0f;
            isInertiaAnimation = true;
            
            return;
        }
        finally
        {
            this.isTouching = false;
            isMoving = false;
            this.touchMovelen = 0.0f;
        }
    }

    private void inputTouchMoveDeltaEvent(Vector2 dpos)
        {
        // Do nothing
        }

    private void inputTouchCancelEvent(Vector2 pos)
    {
        inputTouchEnd(pos);
    }

    private void inputTouchPinchEvent(float dist)
        {
        // Do nothing
        }

    private void inputTouchFlickEvent(Vector2 pos)
        {
        }

    /// <summary>
    /// Stops inertia, reorders cellArray with the comparer and re-lays out every cell at its new
    /// index.
    /// </summary>
    public void Sort(IComparer sorter){
        Stop();

        cellArray.Sort(sorter);

        int count = 0;
        foreach (GameObject cell in cellArray)
        {
            this.ResetCellSize(cell.GetComponent<UIScrollCellController>(), count++);
        }
    }

    /// <summary>
    /// Keeps the first cell at index 0 and sorts the rest; an empty list is left alone.
    /// </summary>
    public void SortWithoutFirst(IComparer sorter){
        if(cellArray.Count == 0){
            return;
        }

        Stop();

        GameObject first = cellArray[0] as GameObject;
        cellArray.RemoveAt(0);

        cellArray.Sort(sorter);
        cellArray.Insert(0,first);

        int count = 0;
        foreach (GameObject cell in cellArray){
            this.ResetCellSize(cell.GetComponent<UIScrollCellController>(), count++);
        }
    }

    /// <summary>
    /// Sorts only count entries starting at index, but re-lays out every cell.
    /// </summary>
    public void SortRange(int index, int count, IComparer sorter){
        if(cellArray.Count == 0){
            return;
        }

        Stop();

        cellArray.Sort(index, count, sorter);

        int _count = 0;
        foreach (GameObject cell in cellArray)
        {
            this.ResetCellSize(cell.GetComponent<UIScrollCellController>(), _count++);
        }
    }

}
