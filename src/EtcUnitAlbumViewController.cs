/*
 * Shows an album grid of normal-size units from the master list, where each cell reflects the
 * user's book status for that unit, and a tap opens a detail view. Awake instantiates the list
 * prefab under the anchor and finds its scroll and slide controllers. The first Initialize builds
 * the header and the cells. Initialize locks scrolling and starts a coroutine that waits two
 * frames, then animates the header, list and cells in and unlocks scrolling when done. Finish
 * closes the detail view, stops and locks the scroll and animates out, and OnDestroy hands every
 * cell back to MenuFactory.
 */
using UnityEngine;
using System.Collections;

public class EtcUnitAlbumViewController : UIViewController, IContentsHeaderView {
	
	private const string TAG = "EtcUnitAlbumViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	public GameObject simpleListViewPrefab;
	public GameObject anchor;
	private SimpleListViewController simpleListView;
	
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	
	/// <summary>
	/// Detail panel for a tapped unit; while it is open, cell taps and TopMessage are ignored, and
	/// the back action goes to it.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;
	
	/// <summary>
	/// Cached in Awake so DestroyUnit can release cells during OnDestroy; DestroyUnit does nothing
	/// if it is null.
	/// </summary>
	private MenuFactory menuFactory;
	
	private bool isInitialized;
	
	#region CreateParts
	
	protected override void Awake() {
		base.Awake();
		
		GameObject obj = Instantiate(simpleListViewPrefab) as GameObject;
		obj.transform.parent = anchor.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		
		simpleListView = obj.GetComponent<SimpleListViewController>();
		simpleListView.SetupSimple();
		
		mScrollController = obj.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponentInChildren<UISlideAnimController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		
		menuFactory = MenuFactory.Instance;
	}
	
	void OnDestroy() {
		// Each cell in the scroll controller is returned to the factory instead of being left to
		// Unity's destruction.
		foreach(GameObject cell in mScrollController.CellArray) {
			DestroyUnit(cell);
		}
	}
	
	private void Init() {
		CreateHeader();
		CreateList();
	}
	
	private void CreateHeader() {
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this);
		headerView.SetTilte("mem_f_msz");
		headerView.SetOffset(-50f, 290f);
	}

	private void CreateList() {
		mScrollController.cellSize = new Vector2(107.0f, 107.0f);
		mScrollController.cellNum = 4;
		mScrollController.Initialize();
		
		foreach(UnitMasterModel model in MasterManager.Instance.UnitList) {
			// boss 除外
			if (model.size != GameUtility.Size.Normal) {
				continue;
			}
			GameObject unitObj = CreateUnit(model);
			UIScrollCellController uiScrollCell = unitObj.GetComponent<UIScrollCellController>();
			// This name is the method invoked on targetObject when the cell is selected, so it has
			// to match RecievedCellMessage exactly as spelled.
			uiScrollCell.selectMessage = "RecievedCellMessage";
			AddList(uiScrollCell);
		}
	
		// The cells start hidden so that ShowSlideAnim can slide them in.
		mSlideAnimController.Hide(false, null);
	}
	
	private void AddList(UIScrollCellController cell) {
		// Reparenting the cell and setting targetObject to this object routes its selectMessage to
		// this controller.
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}
	
	#endregion

	#region SequenceMethod
	
	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		if (!isInitialized) {
			Init();
			isInitialized = true;
		}
		// The list stays at alpha 0 until StartAppear runs in ShowSlideAnim.
		simpleListView.SetAlpha(0f);
		
		// Scrolling stays locked until the slide-in completes and its callback calls OffLock.
		mScrollController.OnLock();
		// Coroutines start only on an active object, so on an inactive one the slide-in and
		// FinishShowAnimation do not run from here.
		if (gameObject.activeInHierarchy) {
			StartCoroutine("ShowSlideAnim");
		}
		
	}
	
	IEnumerator ShowSlideAnim() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
			
		
		headerView.Show(true);
		simpleListView.StartAppear();
		mSlideAnimController.Show(true, () => {
			mScrollController.OffLock();
			FinishShowAnimation();
		});
	}


	
	protected override void Finish(bool animated) {
		base.Finish(animated);
		// Before Init has run there is no header, list or detail view to close, so the hide is
		// reported finished at once.
		if (!isInitialized) {
			FinishHideAnimation();
			return;
		}
		
		unitDetailView.Close();
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if (headerView != null) {
			headerView.Hide(animated);
		}
		
		simpleListView.StartDisappear();
		mSlideAnimController.Hide(animated, () => {
			FinishHideAnimation();
		});
	}

	#endregion
	
	#region OverrideMethods
	
	public override bool BackMessage(bool goToTop = false) {
		// Back handling is delegated entirely to the detail view, and its return value is passed
		// straight back.
		return unitDetailView.BackMessage();  
	}
	
	private void RecievedCellMessage(GameObject obj) {
		
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		
		CommonUnitCellController cell = obj.GetComponent<CommonUnitCellController>();
		// Cells without a master model are ignored when tapped.
		if (cell != null && cell.unitMasterModel != null) {
			unitDetailView.OpenMaster(cell.unitMasterModel);
		}
	}
	
	#endregion
	
	#region DBLogic
	/// <summary>
	/// A long press behaves the same as a tap.
	/// </summary>
	private void RecievedCellLongMessage(GameObject obj) {
		RecievedCellMessage(obj);
	}
	
	#region CommonUnitCell Method
	
	private GameObject CreateUnit(UnitMasterModel model) {
		GameObject obj = MenuFactory.Instance.CreateCommonUnitCell();
		CommonUnitCellController controller = obj.GetComponent<CommonUnitCellController>();
		if (controller != null) {
			GameUtility.BookStatus stat = UserManager.Instance.GetBookStatus(model.id);
			// Status None shows an unknown placeholder. Any other status shows the unit, and
			// Checked also disables the cell. In every case the label shows the sequence number,
			// for example seq 12 gives "No.12".
			if (stat == GameUtility.BookStatus.None) {
				controller.SetupUnknown();
			}
			else {
				controller.SetupMaster(model, true);
				if (stat == GameUtility.BookStatus.Checked) {
					controller.Disabled = true;
				}
			}
			controller.Label.text = string.Format("No.{0}", model.seq);
			controller.Label.Commit();
		}
		
		return obj;
	}

	private void DestroyUnit(GameObject obj) {
		if (menuFactory != null) {
			menuFactory.DestroyCommonUnitCell(obj);
		}
	}
	#endregion
	#endregion
		
	#region IContentsHeaderView implementation
	
	public void ChangeMessage() {

	}
	
	public void TopMessage() {
		if (IsAnimation()) { 
			return;
		}
		
		if (unitDetailView.isOpen) {
			return;
		}
		// Scrolls the list back to the top, but only when no animation is running and the detail
		// view is closed.
		mScrollController.Top(true);
	}
	
	#endregion 
}
