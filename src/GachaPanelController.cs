/*
 * Runs a trace-the-points gesture. The player drags through the point objects in order, and a line
 * follows the finger between each pair. When the last point is reached, the panel parts play one
 * after another, the points flash, the panel hides and the SetUp callback fires. Touches arrive
 * through static BriterenInputManager events subscribed while enabled. Lifting or cancelling a
 * drag before finishing, or a pause event, resets the selection. Update drives three timed
 * animations that share animationTimer: the title pop, the flash growth and the flash fade.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// ドラゴンガチャの挙動コントロールを行います
/// </summary>
public class GachaPanelController : MonoBehaviour
{
    
    /// <summary>
    /// タイトル表示オブジェクト
    /// </summary>
    public GameObject titleRoot;
    public GameObject titleObj;
    private tk2dSprite titleSprite;

    public GameObject panelObj;
    public GameObject[] pointObjects;
    private GachaPointController[] points;
    /// <summary>
    /// lines[i] joins point i to point i+1, so lineObjects needs at least one entry fewer than
    /// pointObjects.
    /// </summary>
    public GameObject[] lineObjects;
    private GachaLineController[] lines;

    /// <summary>
    /// Objects carrying IGachaPanelParts; Awake queues them in this order and they play in sequence
    /// once the trace is complete.
    /// </summary>
    public GameObject[] partsObjects;

    public GameObject panelMaskObj;

    private Camera viewCamera;
    private tk2dCustomCameraAnchor cameraAnchor;

    /// <summary>
    /// Seconds the title rests between pops.
    /// </summary>
    private readonly float intervalTime = 0.6f;
    private readonly float titlePopAnimationTime = 0.3f;
    /// <summary>
    /// Flash scale at which the grow phase ends and the fade phase begins.
    /// </summary>
    private readonly float flashMaxSize = 10;
    private readonly float onFlashAnimationSpeed = 6.0f;
    private readonly float offFlashAnimationTime = 0.6f;

    public AudioClip chargeSE;
    public AudioClip photonSe;

    /// <summary>
    /// Number of points reached so far, which is also the index of the next point to reach.
    /// </summary>
    private int selectCount = 0;

    /// <summary>
    /// Set once the last point is reached; from then on touch handling and the title animation
    /// stop.
    /// </summary>
    private bool isFinish = false;

    private Action whenEnd = null;
    private bool isTitleAnimation = false;
    private bool isTitlePopAnimation = false;
    private float intervalTimer = 0;

    private bool isOnFlashAnimation = false;

    /// <summary>
    /// Shared by the title pop and both flash phases. Each phase zeroes it when it starts, and the
    /// title stops once isFinish is set, so they do not run together.
    /// </summary>
    private float animationTimer = 0;

    private bool isOffFlashAnimation = false;

    /// <summary>
    /// Re-entry guard for touch handling, cleared in finally blocks.
    /// </summary>
    private bool isTouching = false;

    /// <summary>
    /// True once a touch got past the early checks, so touch end knows there is progress to reset.
    /// </summary>
    private bool isMoving = false;

    private Queue<IGachaPanelParts> parts = new Queue<IGachaPanelParts>();

    /// <summary>
    /// Throttles PlayEffect; OffEffect clears it 0.02 seconds after each effect.
    /// </summary>
    private bool effectPlaying = false;

    static private readonly string TAG = "GachaPanelController";

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        this.titleSprite = this.titleObj.GetComponent<tk2dSprite>();

        // Components are cached in inspector order, so points[i] matches pointObjects[i] and
        // lines[i] matches lineObjects[i].
        this.points = new GachaPointController[this.pointObjects.Length];
        int index = 0;
        foreach (GameObject obj in this.pointObjects)
        {
            this.points[index] = obj.GetComponent<GachaPointController>();
            index++;
        }

        this.lines = new GachaLineController[this.lineObjects.Length];
        index = 0;
        foreach (GameObject obj in this.lineObjects)
        {
            this.lines[index] = obj.GetComponent<GachaLineController>();
            index++;
        }

        foreach (GameObject obj in this.partsObjects)
        {
            // The non-generic GetComponent with typeof looks up the component by interface type.
            this.parts.Enqueue(obj.GetComponent(typeof(IGachaPanelParts)) as IGachaPanelParts);
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        if (this.viewCamera == null)
        {
            // 親からカメラを捜す
            Transform parent = this.transform;
            // Walks up the hierarchy until a transform has a camera; parent becomes null once the
            // root is passed.
            while (parent && parent.camera == null)
            {
                parent = parent.parent;
            }
            if (parent && parent.camera != null)
            {
                this.viewCamera = parent.camera;
            }

            // カメラが見つからなかったら、tk2dのカメラを捜す
            if (viewCamera == null && tk2dCamera.inst)
            {
                // Fallbacks are tried in order: tk2dCamera, then tk2dCustomCamera, then
                // Camera.main; the first one found is kept.
                this.viewCamera = tk2dCamera.inst.mainCamera;
            }
            if (viewCamera == null && tk2dCustomCamera.inst)
            {
                this.viewCamera = tk2dCustomCamera.inst.mainCamera;
            }

            // 親から見つからなかったら、メインカメラを代わりに使う
            if (this.viewCamera == null)
            {
                this.viewCamera = Camera.main;
            }

            this.cameraAnchor = this.viewCamera.gameObject.GetComponentInChildren<tk2dCustomCameraAnchor>();
        }
        // The title pop starts at once, with both timers at zero.
        this.StartTitleAnimation();

        // パネルのマスクを初期設定
        tk2dSlicedSprite panelMask = this.panelMaskObj.GetComponent<tk2dSlicedSprite>();
        // The mask is sized to the full screen size reported by GameManager.
        panelMask.dimensions = GameManager.Instance.GetScreen();
    }

    /// <summary>
    /// セットアップ。 パネルを表示して、処理を解放する
    /// </summary>
    /// <param name="_whenEnd">終了時の処理</param>
    public void SetUp(Action _whenEnd)
    {
        // Kept until the fade phase starts, where it runs once and is then cleared.
        this.whenEnd = _whenEnd;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        float deltaTime = Time.deltaTime;

        // All three animations are called every frame; each one returns at once unless its own
        // flag is set.
        this.TitleAnimation(deltaTime);

        this.OnFlashAnimation(deltaTime);

        this.OffFlashAnimation(deltaTime);
    }

    /// <summary>
    /// Starts the title animation.
    /// </summary>
    private void StartTitleAnimation()
    {
        this.animationTimer = 0.0f;
        this.intervalTimer = 0.0f;
        this.isTitleAnimation = true;
    }

    /// <summary>
    /// Stops the title animation.
    /// </summary>
    private void StopTitleAnimation()
    {
        this.isTitleAnimation = false;
    }

    /// <summary>
    /// Titles the animation.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void TitleAnimation(float deltaTime)
    {
        // The title pulses only while its root is active and before the trace is finished.
        if (!this.isTitleAnimation ||
            !this.titleRoot.activeSelf ||
            this.isFinish)
            return;

        if (this.isTitlePopAnimation)
        {
            this.animationTimer += deltaTime;
            if (this.animationTimer < this.titlePopAnimationTime)
            {
                // Half a sine wave over titlePopAnimationTime. At 0.15 s of 0.3 s the sine is 1
                // and the title is at scale 1.1, and it falls back to 1 at the end.
                float sin = Mathf.Sin((180 * this.animationTimer / this.titlePopAnimationTime) * Mathf.PI / 180);
                float scale = Mathf.Lerp(1.0f, 1.1f, sin);
                this.titleSprite.scale = Vector3.one * scale;
            }
            else
            {
                this.titleSprite.scale = Vector3.one;
                this.intervalTimer = 0;
                this.animationTimer = 0;
                this.isTitlePopAnimation = false;
            }
        }
        else
        {
            // After a pop the title waits intervalTime (0.6 s) before the next one.
            this.intervalTimer += deltaTime;
            if (this.intervalTimer > this.intervalTime)
            {
                this.intervalTimer = 0.0f;
                this.animationTimer = 0.0f;
                this.isTitlePopAnimation = true;
            }
        }
    }

    /// <summary>
    /// Ons the flash animation.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void OnFlashAnimation(float deltaTime)
    {
        if (!this.isOnFlashAnimation)
            return;

        this.animationTimer += Time.deltaTime;
        // Scale grows as 2 to the power of 6t, starting at 1 when t = 0, and reaches flashMaxSize
        // 10 at about t = 0.55 s. Alpha is scale over 10, so it rises from 0.1 to 1.
        float pow = Mathf.Pow(2, (this.animationTimer * this.onFlashAnimationSpeed));
        float alpha = pow / this.flashMaxSize;

        if (pow < this.flashMaxSize)
        {
            // アニメーション
            this.SetFlash(pow, alpha);
        }
        else
        {
            // アニメーション終了時
            this.SetFlash(this.flashMaxSize, 1);
            this.animationTimer = 0.0f;
            this.isOnFlashAnimation = false;
            // The end of the growth phase hands over directly to the fade phase.
            this.StartOffFlash();
        }
    }

    /// <summary>
    /// Starts the off flash.
    /// </summary>
    private void StartOffFlash()
    {
        // Title, panel, mask and every point and line are hidden first; after that the fade only
        // drives the points through SetFlash.
        this.OffParts();

        // SE
        SoundManager.Instance.PlayOneShot(this.photonSe);

        // コールバックを返して、パネル一枚が完成したことを教える
        if (this.whenEnd != null)
        {
            // Cleared after running so the completion callback fires at most once.
            this.whenEnd();
            this.whenEnd = null;
        }
        this.animationTimer = 0.0f;
        this.isOffFlashAnimation = true;
    }

    /// <summary>
    /// Offs the flash animation.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void OffFlashAnimation(float deltaTime)
    {
        if (!this.isOffFlashAnimation)
            return;

        this.animationTimer += deltaTime;
        if (this.animationTimer < this.offFlashAnimationTime)
        {
            // アニメーション
            float sin = Mathf.Sin((90 * this.animationTimer / this.offFlashAnimationTime) * Mathf.PI / 180);
            // Alpha falls as 1 minus a quarter sine over 0.6 s (about 0.29 at 0.3 s) while scale
            // stays at flashMaxSize.
            this.SetFlash(this.flashMaxSize, 1.0f - sin);
        }
        else
        {
            // アニメーション終了時
            this.SetFlash(this.flashMaxSize, 0);
            this.isOffFlashAnimation = false;
        }
    }

    /// <summary>
    /// Sets the flash.
    /// </summary>
    /// <param name="scale">Scale.</param>
    /// <param name="alpha">Alpha.</param>
    private void SetFlash(float scale, float alpha)
    {
        // Every point receives the same scale and alpha.
        foreach (GachaPointController point in this.points)
        {
            point.SetFlash(scale, alpha);
        }
    }

    /// <summary>
    /// Offs the parts.
    /// </summary>
    private void OffParts()
    {
        this.titleRoot.SetActive(false);
        this.panelObj.SetActive(false);
        this.panelMaskObj.SetActive(false);

        foreach (IGachaPanelParts point in this.points)
        {
            point.Off();
        }

        foreach (IGachaPanelParts line in this.lines)
        {
            line.Off();
        }
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        // These are static events, so handlers are added on enable and removed on disable; a
        // disabled panel receives no touches.
        BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent += this.inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent += this.inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent -= this.inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent -= this.inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
    }

    private Vector3 convertWorldPosition(Vector3 pos)
    {
        return pos;
    }

    /// <summary>
    /// Inputs the touch down event.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void inputTouchDownEvent(Vector2 pos)
    {
        // Down and move share one handler, so pressing on the next point counts the same as
        // dragging onto it.
        this.TouchEvent(pos);
    }

    /// <summary>
    /// Inputs the touch move event.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void inputTouchMoveEvent(Vector2 pos)
    {
        this.TouchEvent(pos);
    }

    /// <summary>
    /// Touchs the event.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void TouchEvent(Vector3 pos)
    {
        // Ignored while another touch is being handled, while any dialog is showing, or after the
        // trace is finished.
        if (this.isTouching ||
            DialogManager.Instance.IsShowDialog ||
            this.isFinish)
            return;

        this.isTouching = true;
        try
        {
            this.StopTitleAnimation();

            Vector3 touchPos = this.convertWorldPosition(this.viewCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0)));
            // The touch effect plays before the point checks, so any accepted position shows it,
            // limited by the effectPlaying throttle.
            this.PlayEffect(touchPos);

            if (this.selectCount >= this.pointObjects.Length)
            {
                return;
            }

            // Set before the hit test, so lifting the finger after any accepted touch resets
            // progress.
            this.isMoving = true;

            // 点→点のライン
            if (this.selectCount > 0)
            {
                // Line selectCount-1 starts at the last reached point and stretches toward the
                // finger.
                GachaLineController setLine = this.lines[this.selectCount - 1];
                setLine.SetPoint(touchPos);
            }

            if (Vector2.Distance(this.pointObjects[this.selectCount].transform.position, touchPos) < 50)
            {
                GachaPointController point = this.points[this.selectCount];
                if (!point.IsTouch)
                {
                    point.IsTouch = true;

                    if (this.selectCount > 0)
                    {
                        GachaLineController finishLine = this.lines[this.selectCount - 1];
                        finishLine.FinishPoint();
                    }

                    this.selectCount++;
                }
            }

            // Reaching the last point locks out further touches and starts the parts sequence 0.1
            // s later. Invoke calls the method by name.
            if (this.selectCount >= this.pointObjects.Length)
            {
                this.isFinish = true;
                this.Invoke("OnMoveAction", 0.1f);
            }
        }
        finally
        {
            this.isTouching = false;
        }
    }

    /// <summary>
    /// Plaies the effect.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void PlayEffect(Vector3 pos)
    {
        if (this.effectPlaying)
            return;

        this.effectPlaying = true;

        // The effect is parented under the panel and moved to the panel's layer; its z is fixed at
        // -20 whatever the touch's z.
        GameObject fxKnot = MenuFactory.Instance.CreateEffect(OldHomeConst.MenuEffect.GachaTouch);
        fxKnot.transform.parent = this.gameObject.transform;
        GameUtility.ChangeLayersRecursively(fxKnot, this.gameObject.layer);

        fxKnot.transform.position = new Vector3(pos.x, pos.y, -20);

        this.Invoke("OffEffect", 0.02f);
    }

    /// <summary>
    /// Offs the effect.
    /// </summary>
    private void OffEffect()
    {
        this.effectPlaying = false;
    }

    private void OnMoveAction()
    {
        SoundManager.Instance.PlayOneShot(this.chargeSE);

        this.StartMoveAction();
    }

    private void StartMoveAction()
    {
        if (this.parts.Count > 0)
        {
            IGachaPanelParts model = this.parts.Dequeue();
            // Each part receives StartMoveAction as its end callback, so parts run strictly one
            // after another. The queue is filled only in Awake, so the sequence runs once.
            model.StartAction(this.StartMoveAction);
        }
        else
        {
            // When no parts are left, the points start to flash.
            this.StartFlash();
        }
    }

    private void StartFlash()
    {
        this.animationTimer = 0.0f;
        this.isOnFlashAnimation = true;
    }

    /// <summary>
    /// Inputs the touch up event.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void inputTouchUpEvent(Vector2 pos)
    {
        this.inputTouchEnd(pos);
    }

    /// <summary>
    /// Inputs the touch cancel event.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void inputTouchCancelEvent(Vector2 pos)
    {
        this.inputTouchEnd(pos);
    }

    /// <summary>
    /// Inputs the touch end.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void inputTouchEnd(Vector2 pos)
    {
        if (this.isTouching ||
            DialogManager.Instance.IsShowDialog ||
            this.isFinish)
            return;

        this.isTouching = true;
        try
        {
            // Lifting or cancelling a touch restarts the title pop.
            this.StartTitleAnimation();

            if (!this.isMoving)
                return;
            this.isMoving = false;

            // Runs only if a drag had begun. Reached points and lines are cleared, and tracing
            // restarts from the first point.
            this.Reset();
        }
        finally
        {
            this.isTouching = false;
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    private void Reset()
    {
        this.selectCount = 0;

        foreach (GachaPointController point in this.points)
        {
            point.Reset();
        }

        foreach (GachaLineController line in this.lines)
        {
            line.Reset();
        }
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    private void OnApplicationPause(bool pause)
    {
        // Unity sends this on both pause and resume; it clears the selection and lines but not
        // isFinish.
        this.Reset();
    }
}
