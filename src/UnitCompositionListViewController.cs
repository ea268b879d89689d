/*
 * Lists the player's owned units so one can be picked for composition. Awake builds a shared list
 * view and UnitCommonListViewDelegate and registers the callbacks. Unlike the box list, it holds
 * only real unit cells with no empty placeholders, so sorting covers the whole list. Touching a
 * cell records the unit's Uid in MenuManager and pushes a new UnitCompositionViewController
 * instance onto the navigation stack. When a composition result exists, BeforeInitialize calls
 * Truncate, with canTruncate and onRemoved supplying the test and the cleanup for cells whose
 * units are gone from the user's unit table.
 */
using UnityEngine;

//! キャラセルリストビュー
public class UnitCompositionListViewController : UIViewController
{
	private const string TAG = "UnitCompositionListViewController";

	//! ウインドウ位置調整アンカー
	public GameObject anchor;
	
	//! キャラセルＰｒｅｆａｂ
	public GameObject UnitCompositionPrefab;
		
	public GameObject ownedCountLabelObj;
	UIShadowTextController ownedCountLabel;
	
	AlphaAnimationController alphaAnimation;
	
	//! 共通リストデリゲート
	UnitCommonListViewDelegate commonListViewDelegate;


	CommonUnitCellController selectedItem = null;
	
	MenuFactory menuFactory;
	
	GameUtility.SortType sortType {
		get { return MenuManager.Instance.SortType; }
		set { MenuManager.Instance.SortType = value; }
	}
	System.Collections.IComparer Sorter {
		get { return MenuManager.Instance.GetCommonUnitCellSorter(); }
	}

	protected override void Awake()
	{
		base.Awake ();
		
		var obj = MenuFactory.Instance.CreateUnitCommonListView (anchor);
		var ctrl = obj.GetComponent<UnitCommonListViewController>();
		
		commonListViewDelegate = new UnitCommonListViewDelegate (ctrl, sortType, Sorter);
		commonListViewDelegate.beforeInitialize = BeforeInitialize;
		commonListViewDelegate.onCreateHeader = OnCreateHeader;
		commonListViewDelegate.onCellTouch = OnCellTouch;
		commonListViewDelegate.onCreateUnits = OnCreateUnits;
		commonListViewDelegate.onDestroyUnit = DestroyCell;
		commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
		commonListViewDelegate.onFinishHideAnimation = delegate() {
			FinishHideAnimation();
			if (selectedItem != null) {
				selectedItem.Selected = false;
			}
		};
		commonListViewDelegate.onSort = OnSort;
		// Under favorite sort, a changed favorite flag can move the cell, so the whole list is
		// sorted again.
		commonListViewDelegate.onModified = delegate(GameObject modifiedObj) {
			OnModified(modifiedObj);
			if ( MenuManager.Instance.IsFavSort ) {
				// ソートをかけなおす
				commonListViewDelegate.ReSort();
			}
		};
				
		// A cell may be removed only when its unit's Uid is missing from UnitTable; objects
		// without a cell controller are kept. The check scans the whole table for each cell, so
		// the cost grows with list size times table size.
		commonListViewDelegate.canTruncate = (GameObject cellObj) => {
			CommonUnitCellController item = cellObj.GetComponent<CommonUnitCellController>();
			if (item == null) {
				return false;
			}

			foreach (System.Collections.DictionaryEntry pair in UserManager.Instance.User.UnitTable) {
				var uid = (int)pair.Key;
				if (item.unitModel.Uid == uid) {
					return false;
				}
			}
			
			return true;
		};
		
		commonListViewDelegate.onRemoved = (GameObject removedObj) => {
			MenuFactory.Instance.DestroyCommonUnitCell(removedObj);
		};

		commonListViewDelegate.isAnimation = IsAnimation;

		ownedCountLabel = ownedCountLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = this.GetComponent<AlphaAnimationController> ();

		menuFactory = MenuFactory.Instance;
	}

	void BeforeInitialize()
	{
		// Truncation runs only when MenuManager holds a composition result. Either way the list is
		// sorted again and every cell refreshed, so favorite, label and filter state match the
		// current settings.
		var result = MenuManager.Instance.CompositeResult;
		if (result != null) {
			commonListViewDelegate.Truncate ();
		}

		commonListViewDelegate.Sort (sortType, Sorter);
		commonListViewDelegate.ForEach (OnModified);
	}
	
	protected override void Start ()
	{
		base.Start ();
		alphaAnimation.SetAlpha (0);
	}
	
	void OnCreateHeader (ContentsHeaderViewController headerView)
	{
		headerView.SetTilte ("mmk_f_mkk");
	}
	
	void OnCreateUnits ()
	{
		foreach (System.Collections.DictionaryEntry pair in UserManager.Instance.User.UnitTable) {
			var model = (UnitModel)pair.Value;
			GameObject obj = CreateCell (model);
			if (obj != null) {
				commonListViewDelegate.AddList (obj);
			}
		}

		// Sorts once after all cells are added instead of on each insertion.
		commonListViewDelegate.Sort (sortType, Sorter);
	}
	
	GameObject CreateCell (UnitModel model)
	{
		GameObject obj = menuFactory.CreateCommonUnitCell ();
		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if (ctrl != null) {
			ctrl.Setup(model);

			//枠をつける
			OnModified(obj);
		}
		else {
			Debug.LogError("CommonUnitCellController not found");
		}
		
		return obj;
	}
	
	void DestroyCell (GameObject obj)
	{
		if (menuFactory != null) {
			menuFactory.DestroyCommonUnitCell(obj);
		}
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize (arg, animated);
		
		UserManager userManager = UserManager.Instance;
		// UnitCount is read each time the view is initialized, so the count reflects the unit
		// table at that moment.
		ownedCountLabel.Text = string.Format("{0}/{1}", userManager.User.UnitCount, userManager.GetMonMax());
		alphaAnimation.StartAppear (0.2f);
		
		commonListViewDelegate.Initialize(animated);
	}
	
	protected override void Finish (bool animated)
	{
		base.Finish (animated);
		
		alphaAnimation.StartDisappear(null);
		commonListViewDelegate.Finish(animated);
	}
	
	void CreateConpositionView()
	{
		// A fresh instance is made on each touch and deactivated before it is pushed.
		GameObject uce = Instantiate(UnitCompositionPrefab) as GameObject;
		UnitCompositionViewController ctrl = uce.GetComponent<UnitCompositionViewController>();	
		uce.SetActive(false);
		navigation.PushViewController(ctrl, Vector3.zero, true);
	}
	
	void OnCellTouch(GameObject obj)
	{
		// selectedItem is kept in a field so that the Blink callback and onFinishHideAnimation can
		// clear its selection.
		selectedItem = obj.GetComponent<CommonUnitCellController>();
        if (selectedItem != null)
        {
			selectedItem.Blink(0.2f, () => {
				selectedItem.Selected = false;
			});
			
			// The Uid is stored before the composition view is instantiated, so it is already set
			// while that view is being created.
			MenuManager.Instance.compositionSelectedUserUnitId = selectedItem.unitModel.Uid;
			CreateConpositionView ();
			
			MenuManager.Instance.PlaySeDecide ();
		}
		else {
			Debug.LogError("UnitCommonListViewController not found");
		}
	}

	void OnSort()
	{
		if (commonListViewDelegate != null) {
			DialogManager.Instance.ShowSortDialog(() => {
				commonListViewDelegate.Sort (sortType, Sorter);
				commonListViewDelegate.ForEach (OnModified);
			});
		}
	}

	void OnModified(GameObject obj) {
		// Assumes obj carries a CommonUnitCellController; OnCreateUnits adds only such cells.
		var item = obj.GetComponent<CommonUnitCellController>();
		item.Favorite = MenuManager.Instance.FavoriteUnitContains(item.unitModel.Uid);

		GameUtility.SetUnitLabel(item.Label, sortType, item.unitModel);
		
		item.Disabled = (!GameUtility.IsFiltered (item.unitModel, MenuManager.Instance.FilterFlag));
	}

	public override bool BackMessage(bool goToTop = false)
	{
		return commonListViewDelegate.BackMessage ();
	}
}
