/*
 * Manages the battle GUI layer. It creates the player and enemy unit-view roots from prefabs on
 * demand and parents them under the bottom and top roots. It passes show, continue, highlight and
 * tutorial requests to each root's UnitViewRootController. It also follows GameManager's
 * handedness setting by swapping which anchor holds the attribute map and the menu button, and
 * passes input locks on to every UITouchController beneath it. Calls aimed at the player views
 * return quietly until CreateUnitView has built them.
 */
using UnityEngine;

public class GameGuiController : MonoBehaviour {
    public GameObject UnitViewsPrefab;
    private GameObject unitViews;

    public GameObject EnemyUnitViewsPrefab;
    private GameObject enemyUnitViews;
    
    public GameObject topRoot;
    public GameObject bottomRoot;

    private bool allUnits = false;
    
    private bool createSelectUnitAnimated = false;
    
    public GameObject LeftAnchor;
    public GameObject RightAnchor;
    public GameObject AttrMap;
    public GameObject MenuBtn;
    /// <summary>
    /// Starts false, so Update reparents only once GameManager's value differs from it; until then
    /// the placement set in the scene stays.
    /// </summary>
    private bool isLeftHand = false;
    
    // Use this for initialization
    void Start () {
    }
    
    /// <summary>
    /// Destroys only the player unit views and leaves the enemy root in place; the next
    /// CreateUnitView instantiates a fresh player root.
    /// </summary>
    public void Reset() {
        if(unitViews != null) {
            Destroy(unitViews);
            unitViews = null;
        }
    }

    private static readonly string TAG = "GameGuiController";

    private bool isLocked = false;

    // Update is called once per frame
    void Update () {
        // Polls every frame but reparents only on a change; zeroing localPosition after each
        // reparent snaps the element onto its new anchor.
        if(isLeftHand != GameManager.Instance.isLeftHand) {
            isLeftHand = GameManager.Instance.isLeftHand;
            if(isLeftHand) {
                AttrMap.transform.parent = RightAnchor.transform;
                AttrMap.transform.localPosition = Vector3.zero;

                MenuBtn.transform.parent = LeftAnchor.transform;
                MenuBtn.transform.localPosition = Vector3.zero;
            } else {
                AttrMap.transform.parent = LeftAnchor.transform;
                AttrMap.transform.localPosition = Vector3.zero;

                MenuBtn.transform.parent = RightAnchor.transform;
                MenuBtn.transform.localPosition = Vector3.zero;
            }
        }
    }
    
        
    public void Continue() {
        if(unitViews != null) {
            UnitViewRootController rootController = unitViews.GetComponent<UnitViewRootController>();
            rootController.Continue();
        }
    }
    
    public void CreateUnitView(bool animated) {

        // Reactivates a root that UnitViewRootController.Hide deactivated, so a hidden root is
        // reused rather than instantiated again.
        if(unitViews != null && !unitViews.activeSelf) {
            unitViews.SetActive(true);
        }
        
        if(unitViews == null) {
            unitViews = Instantiate(UnitViewsPrefab) as GameObject;
            unitViews.transform.parent = bottomRoot.transform;
            unitViews.transform.localPosition = Vector3.zero;
        }

        UnitViewRootController rootController = unitViews.GetComponent<UnitViewRootController>();
        // Show only records the request; the root applies it in its own Start or next Update.
        rootController.Show(animated);
    }
    
    public void CreateEnemyUnitView(bool animated) {
        if(enemyUnitViews != null && !enemyUnitViews.activeSelf) {
            enemyUnitViews.SetActive(true);
        }
        
        if(enemyUnitViews == null) {
            enemyUnitViews = Instantiate(EnemyUnitViewsPrefab) as GameObject;
            // Same steps as CreateUnitView, but the enemy root hangs under topRoot and Reset does
            // not destroy it.
            enemyUnitViews.transform.parent = topRoot.transform;
            enemyUnitViews.transform.localPosition = Vector3.zero;
        }
        
        UnitViewRootController rootController = enemyUnitViews.GetComponent<UnitViewRootController>();
        rootController.Show(animated);
    }

    
    public void ActiveUnitView(int uid) {
        // Uids below 1 are ignored, as are calls made before the player views exist.
        if(uid < 1 || unitViews == null) {
            return;
        }

        UnitViewRootController rootController = unitViews.GetComponent<UnitViewRootController>();
        if(rootController != null) {
            rootController.ActiveView(uid);
        }
    }

    public void InactiveUnitView() {
        if(unitViews == null) {
            return;
        }
        
        UnitViewRootController rootController = unitViews.GetComponent<UnitViewRootController>();
        if(rootController != null) {
            rootController.InactiveView();
        }
    }

    public bool IsLocked {
        get {
            return isLocked;
        }
    }
    /// <summary>
    /// Sets the flag read through IsLocked and passes the lock to each UITouchController under this
    /// object; GetComponentsInChildren skips inactive objects by default, so controllers that are
    /// inactive at this moment are not told.
    /// </summary>
    public void OnLock() {
        isLocked = true;
    
        UITouchController[] touchs = gameObject.GetComponentsInChildren<UITouchController>();
        
        foreach(UITouchController touch in touchs) {
            touch.OnLock();
        }
    }

    public void OffLock() {
        // A single flag, not a count: one OffLock clears however many OnLock calls came before it.
        isLocked = false;
    
        UITouchController[] touchs = gameObject.GetComponentsInChildren<UITouchController>();
        
        foreach(UITouchController touch in touchs) {
            touch.OffLock();
        }
    }
    
    public void ShowTutorialSkillReadyArrow() {
        if(unitViews == null) {
            return;
        }
        
        UnitViewRootController rootController = unitViews.GetComponent<UnitViewRootController>();
        rootController.ShowTutorialSkillReadyArrow();
    }

    public void ShowTutorialSkillLeaderArrow() {
        if(unitViews == null) {
            return;
        }
        
        UnitViewRootController rootController = unitViews.GetComponent<UnitViewRootController>();
        rootController.ShowTutorialSkillLeaderArrow();
    }
    

    public GameObject debugTextObj;
    private tk2dTextMesh debugText;

    public void ShowDebugText(string text) {
        // Fetches and caches the tk2dTextMesh on first use; Commit makes tk2d rebuild the mesh
        // with the new text.
        if(debugText == null) debugText = debugTextObj.GetComponent<tk2dTextMesh>();
        
        debugText.text = text;
        debugText.Commit();
    }
}
