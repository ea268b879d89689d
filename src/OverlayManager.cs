/*
 * Runs full-screen overlay views behind an animated mask wipe. FadeIn grows the border of the
 * mask's reverse-sliced sprite from 0 to endSize, FadeOut shrinks it back, and Update advances
 * both by frame time. A Show call stores a whenStart action and fades in; once covered, that
 * action pushes a view and fades out, after which StartPlay plays the top view with Close as its
 * finish callback. Close fades in with isIn false, which pops and destroys the view, calls
 * whenClose and fades out again, ending in Finish, which runs the popped view's callback. Views
 * form a stack where only the top one is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OverlayManager : MonoBehaviour
{
    private const string TAG = "OverlayManager";

    private const string PrefabPath = "Prefabs/Overlay/";

    public GameObject Anchor;
    public GameObject mask;
    /// <summary>
    /// Fetched in Awake, so the mask field must already be assigned by then.
    /// </summary>
    private tk2dReverseSlicedSprite maskSprite;
    private Dictionary<string, GameObject> loadPrefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Duration in seconds of each wipe.
    /// </summary>
    private float animationTime = 0.6f;
    private GameObject targetView;
    private Action whenStart = null;
    private Action whenClose = null;
    private Action hideCallback = null;
    /// <summary>
    /// Decides what happens when a fade ends: true leads toward showing a view, false toward
    /// removing one.
    /// </summary>
    private bool isIn;
    private bool isFadeInAnimation = false;
    private bool isFadeOutAnimation = false;
    /// <summary>
    /// Shared by both fades; each resets it to 0 when it starts and when it completes.
    /// </summary>
    private float animationTimer = 0f;
    /// <summary>
    /// Set by FadeIn to half the mask's square side.
    /// </summary>
    private int endSize = 0;

    private bool IsAnimation
    {
        get { return isFadeInAnimation || isFadeOutAnimation; }
    }

    private bool isPlaying = false;
    public bool Playing { get { return isPlaying; } }
    
    private Stack<OverlayView> viewStack = new Stack<OverlayView>();

    public Camera GetCamera()
    {
        return Anchor.transform.parent.camera;
    }

    private static OverlayManager instance;
    /// <summary>
    /// Looks for a root object named ManagerCollection, then instantiates a Resources prefab of
    /// that name, then creates an empty object, and reuses or adds the component on whichever it
    /// got.
    /// </summary>
    public static OverlayManager Instance
    {
        get
        {
            if (instance == null) 
            { 
                GameObject obj = GameObject.Find("/ManagerCollection");
                if (null == obj)
                {
                    UnityEngine.Object res = Resources.Load("ManagerCollection");
                    if (res)
                    {
                        obj = Instantiate(res) as GameObject;
                    }
                    if (null == obj)
                    {
                        obj = new GameObject("ManagerCollection");
                    }
                }
                if (obj)
                {
                    if(obj.GetComponent<OverlayManager>())
                    {
                        instance = obj.GetComponent<OverlayManager>();
                    }
                    else
                    {
                        instance = obj.AddComponent<OverlayManager>();
                    }
                }
            }
            return instance;
        }
    }

    public delegate void ClickedButtonAtIndex(int index);

    public delegate void DialogManagerHandler();

    public void OnApplicationQuit()
    {
        // Clears the static reference so the next access searches again.
        instance = null;
    }

    public void Dispose()
    {
        // Empties only the prefab cache; views already on the stack are left alone.
        loadPrefabs.Clear();
    }

    /// <summary>
    /// Pairs a view instance with the callback that Finish runs after that view is popped.
    /// </summary>
    class OverlayView
    {
        public Action hideCallback;
        public GameObject view;

        private OverlayView()
        {
        }

        public OverlayView(GameObject obj,Action callback)
        {
            view = obj;
            hideCallback = callback;
        }
    }

    void Awake()
    {
        maskSprite = mask.GetComponent<tk2dReverseSlicedSprite>();
        mask.SetActive(false);
    }

    void Start()
    {
    }

    public void ShowGachaCutin(Action whenEnd)
    {
        if (IsAnimation) return;
        isPlaying = true;
        // Runs once, when the fade-in has fully covered the screen.
        whenStart = () => {
            GameObject obj = GetView("GachaView");
            PushView(obj, whenEnd);
            FadeOut();
        };
        FadeIn(true);
    }

    public void ShowEvolutionResult(Action _whenClose, Action whenEnd)
    {
        if (IsAnimation) return;
        isPlaying = true;
        whenStart = () => {
            GameObject obj = GetView("UnitEvolutionResultView");
            PushView(obj, whenEnd);
            FadeOut();
        };
        whenClose = _whenClose;
        FadeIn(true);
    }

    public void ShowCompositionResult(Action _whenClose, Action whenEnd)
    {
        if (IsAnimation) return;
        isPlaying = true;
        whenStart = () => {
            GameObject obj = GetView("UnitCompositionResultView");
            PushView(obj, whenEnd);
            FadeOut();
        };
        whenClose = _whenClose;
        FadeIn(true);
    }

    public void ShowOverlay(Action<Action<GameObject>> start, Action whenEnd)
    {
        if (IsAnimation) return;
        isPlaying = true;
        whenStart = () => {
            if (null != start)
            {
                // The caller is handed a continuation. A null object means nothing is shown: isIn
                // becomes false, so the fade-out ends in Finish, which calls whenEnd without any
                // push.
                start(obj =>
                {
                    if (obj == null)
                    {
                        this.isIn = false;
                        this.hideCallback = whenEnd;
                        FadeOut();
                        return;
                    }
                    if (obj != null)
                        obj.transform.parent = this.Anchor.transform;
                    PushView(obj, whenEnd);
                    FadeOut();
                });
            }
        };
        FadeIn(true);
    }
    
    /// <summary>
    /// Shows the view at once, with no covering wipe first; when it finishes, DestroyView pops it
    /// and starts a fade-out.
    /// </summary>
    public void ShowOverlayImmediately(GameObject obj, Action whenEnd)
    {
        if (IsAnimation) return;
        isPlaying = true;

        if (obj != null)
            obj.transform.parent = this.Anchor.transform;

        PushView(obj, whenEnd);

        StartPlay(true);
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;

        // Both run every frame, and each returns at once unless its flag is set.
        this.FadeInAnimation(deltaTime);
        this.FadeOutAnimation(deltaTime);
    }

    private void FadeInAnimation(float deltaTime)
    {
        if (!this.isFadeInAnimation)
            return;

        this.animationTimer += deltaTime;
        if (this.animationTimer < this.animationTime)
        {
            // Eases progress through a quarter sine. For example, at 0.3 of 0.6 seconds t is sin
            // 45°, about 0.707, and SmoothStep gives about 0.79 of endSize.
            float t = Mathf.Sin(90f * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            int size = (int)Mathf.SmoothStep(0, this.endSize, t);
            this.maskSprite.SetBorderSize(size, size, size, size);
        }
        else
        {
            // Snaps to the exact end value, since the last frame's overshoot is never
            // interpolated.
            this.maskSprite.SetBorderSize(this.endSize, this.endSize, this.endSize, this.endSize);
            this.animationTimer = 0;
            this.isFadeInAnimation = false;
            // On an entering fade the covered screen gets its view; on a leaving fade the top view
            // is popped and a fade-out is started before whenClose runs.
            if (this.isIn)
            {
                if (this.whenStart != null)
                {
                    this.whenStart();
                    this.whenStart = null;
                }
            }
            else
            {
                this.DestroyView();

                if (this.whenClose != null)
                {
                    this.whenClose();
                    this.whenClose = null;
                }
            }
        }
    }

    private void FadeOutAnimation(float deltaTime)
    {
        if (!this.isFadeOutAnimation)
            return;

        this.animationTimer += deltaTime;
        if (this.animationTimer < this.animationTime)
        {
            float t = Mathf.Sin(90f * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            // Same easing, but the border shrinks from endSize back to 0.
            int size = (int)Mathf.SmoothStep(this.endSize, 0, t);
            this.maskSprite.SetBorderSize(size, size, size, size);
        }
        else
        {
            this.maskSprite.SetBorderSize(0, 0, 0, 0);
            // The mask is hidden once the screen is fully uncovered.
            this.mask.SetActive(false);
            this.animationTimer = 0;
            this.isFadeOutAnimation = false;
            // After an entering sequence the top view starts playing; after a leaving sequence the
            // cycle ends in Finish.
            if (this.isIn)
            {
                this.StartPlay();
            }
            else
            {
                this.Finish();
            }
        }
    }

    /// <summary>
    /// finishImmediately picks DestroyView, which skips the covering wipe, over Close. The top view
    /// must carry an IOverlayView component.
    /// </summary>
    private void StartPlay(bool finishImmediately = false)
    {
        if (viewStack.Count > 0)
        {
            OverlayView view = viewStack.Peek();
            if (finishImmediately)
            {
                ((IOverlayView)view.view.GetComponent(typeof(IOverlayView))).Play(DestroyView);
            }
            else
            {
                ((IOverlayView)view.view.GetComponent(typeof(IOverlayView))).Play(Close);
            }
        }
    }

    private void Close()
    {
        this.FadeIn(false);
    }

    private void DestroyView()
    {
        PopView();
        FadeOut();
    }

    private void Finish()
    {
        // isPlaying stays true while views remain below the one just popped.
        if (viewStack.Count < 1)
        {
            isPlaying = false;
        }
        if (hideCallback != null)
        {
            hideCallback();
            hideCallback = null;
        }
    }

    public void FadeIn(bool isIn)
    {
        if (!this.mask.activeSelf)
        {
            this.mask.SetActive(true);
        }
        this.isIn = isIn;
        // The sprite is made four times the longer screen side, so a border of half that size on
        // each side meets at the centre. For example, a 1136×640 screen gives 4544 and an endSize
        // of 2272.
        int size = (int)(Mathf.Max(GameManager.Instance.GetScreen().y, GameManager.Instance.GetScreen().x) * 4f);
        this.endSize = size / 2;
        this.maskSprite.dimensions = new Vector2(size, size);
        this.maskSprite.SetBorderSize(0, 0, 0, 0);
        this.animationTimer = 0f;
        this.isFadeInAnimation = true;
    }

    /// <summary>
    /// Leaves isIn and endSize untouched and relies on the values set by the last FadeIn.
    /// </summary>
    public void FadeOut()
    {   
        this.animationTimer = 0f;
        this.isFadeOutAnimation = true;
	}

    private GameObject GetView(string pName)
    {
        GameObject prefab = null;
        // Each prefab is loaded once per name from Resources under Prefabs/Overlay/ and then
        // reused from the dictionary.
        if(loadPrefabs.ContainsKey(pName)) 
        {
            prefab = loadPrefabs[pName];
        }
        else 
        {
            prefab = Resources.Load(PrefabPath + pName) as GameObject;
            loadPrefabs[pName] = prefab;
        }

        GameObject view;
        view = Instantiate(prefab) as GameObject;
        view.transform.parent = this.Anchor.transform;
        view.transform.localPosition = Vector3.zero;
        return view;
    }

    private void PushView(GameObject obj, Action callback)
    {
        if (viewStack.Count > 0)
        {
            OverlayView upperView = viewStack.Peek();
            upperView.view.SetActive(false);
        }
        // Each newer view sits one unit nearer on z. For example, with two views already stacked,
        // the third is placed at z -2.
        obj.transform.localPosition = new Vector3(0, 0, viewStack.Count * -1);
        viewStack.Push(new OverlayView(obj, callback));
    }

    private void PopView()
    {
        OverlayView view = viewStack.Pop();
        // Stored so that Finish can call it after the following fade-out completes.
        hideCallback = view.hideCallback;
        ((IOverlayView)view.view.GetComponent(typeof(IOverlayView))).Hided();
        Destroy(view.view);
        view = null;
		// Reactivates the view underneath, which PushView had hidden.
		if (viewStack.Count > 0)
		{
			view = viewStack.Peek();
			view.view.SetActive(true);
		}
    }
}
