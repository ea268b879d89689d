/*
 * Shows the player's unit box as a scrolling list. Awake creates a shared list view under the
 * anchor, wraps it in UnitCommonListViewDelegate and sets every callback it uses. The delegate
 * calls back to fill the list with one cell per owned unit plus empty placeholder items up to the
 * box limit, to destroy them, and to refresh a cell after it is touched, sorted or modified. Sort
 * type and comparer are read from MenuManager. Sorting covers only the first UnitCount entries,
 * which keeps the empty placeholders at the end.
 */
using UnityEngine;
using System.Collections;

public class UnitBoxListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "UnitBoxListViewController";

	public GameObject anchor;

	public GameObject ownedCountLabelObj;
	UIShadowTextController ownedCountLabel;

	AlphaAnimationController alphaAnimation;

	UnitCommonListViewDelegate commonListViewDelegate;

	CommonUnitCellController selectedItem = null;

	MenuFactory menuFactory;

	/// <summary>
	/// Reads and writes MenuManager's sort type instead of a local field, so any other code reading
	/// MenuManager.Instance.SortType sees changes made here.
	/// </summary>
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
		// After the detail view closes, the touched cell is refreshed. Under favorite sort its
		// favorite flag may have changed, so the owned range is sorted again.
		commonListViewDelegate.onCellTouch = (gameObject) => {
			ctrl.OpenUnitDetailView(gameObject, () => {
				OnModified (gameObject);
				if (MenuManager.Instance.IsFavSort) {
					// ソートをかけなおす
					commonListViewDelegate.ReSortRange (0, UserManager.Instance.User.UnitCount);
				}
			});
		};
		commonListViewDelegate.onCreateUnits = OnCreateUnits;
		commonListViewDelegate.onDestroyUnit = DestroyUnit;
		commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
		commonListViewDelegate.onFinishHideAnimation = delegate() {
			FinishHideAnimation();
			if (selectedItem != null) {
				selectedItem.Selected = false;
			}
		};
		commonListViewDelegate.onSort = OnSort;
		commonListViewDelegate.onModified = (gameObject) => {
			OnModified(gameObject);
			if ( MenuManager.Instance.IsFavSort ) {
				// ソートをかけなおす
				commonListViewDelegate.ReSortRange(0, UserManager.Instance.User.UnitCount);
			}
		};

		commonListViewDelegate.isAnimation = IsAnimation;

		ownedCountLabel = ownedCountLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = this.GetComponent<AlphaAnimationController> ();

		menuFactory = MenuFactory.Instance;
	}

	void BeforeInitialize()
	{
		// Sorts the owned range, then refreshes favorite, label and disabled state on every entry
		// before the list is shown; OnModified skips empty placeholders.
		commonListViewDelegate.SortRange (0, UserManager.Instance.User.UnitCount, sortType, Sorter);
		commonListViewDelegate.ForEach((obj) => {
			OnModified(obj);
		});
	}

	protected override void Start ()
	{
		base.Start ();
		// Starts fully transparent so that StartAppear in Initialize fades the view in.
		alphaAnimation.SetAlpha (0);
	}

	void OnCreateHeader (ContentsHeaderViewController headerView)
	{
		headerView.SetTilte ("mmb_f_mbx");
	}
	
	void OnCreateUnits ()
	{
		// count includes every table entry, even one whose cell came back null, so the padding
		// below is based on the size of the table.
		int count = 0;
		foreach (System.Collections.DictionaryEntry pair in UserManager.Instance.User.UnitTable) {
			++count;
			var uid = (int)pair.Key;
			var model = (UnitModel)pair.Value;
			var obj = CreateUnit (uid, model);
			if (obj != null) {
				commonListViewDelegate.AddList (obj);
			}
		}

		// Pads with empty items up to the box limit: for example, 30 owned units and a limit of 50
		// add 20 items. If owned units exceed the limit, the loop does not run.
		for (int i = 0; i < UserManager.Instance.GetMonMax() - count; i ++) {
			var obj = menuFactory.CreateUnitEmptyItem();
			commonListViewDelegate.AddList(obj);
		}
		commonListViewDelegate.SortRange (0, UserManager.Instance.User.UnitCount, sortType, Sorter);
	}

	/// <summary>
	/// Unit cells and placeholders go to different MenuFactory destroy calls, told apart by whether
	/// a CommonUnitCellController is present.
	/// </summary>
	void DestroyUnit(GameObject obj) {
		if (menuFactory == null) {
			return;
		}
		var cell = obj.GetComponent<CommonUnitCellController>();
		if (cell != null) {
			menuFactory.DestroyCommonUnitCell(obj);
		} else {
			menuFactory.DestroyUnitEmptyItem(obj);
		}
	}
	
	GameObject CreateUnit (int uid, UnitModel model)
	{
		GameObject obj = menuFactory.CreateCommonUnitCell ();
		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if (ctrl != null) {
			ctrl.Setup(model);

			GameUtility.SetUnitLabel(ctrl.Label, sortType, model);

		}
		else {
			Debug.LogError("CommonUnitCellController not found");
		}
		
		return obj;
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize (arg, animated);
		
		commonListViewDelegate.Initialize(animated);
		alphaAnimation.StartAppear (0.2f);

		UserManager userManager = UserManager.Instance;
		// Shows owned count over the limit, for example 30/50.
		ownedCountLabel.Text = string.Format("{0}/{1}", userManager.User.UnitCount, userManager.GetMonMax());
	}
	
	protected override void Finish (bool animated)
	{
		base.Finish (animated);
		
		commonListViewDelegate.Finish(animated);
		
		alphaAnimation.StartDisappear(null);
	}

	void OnSort()
	{
		if (commonListViewDelegate != null) {
			DialogManager.Instance.ShowSortDialog(() => {
				commonListViewDelegate.SortRange (0, UserManager.Instance.User.UnitCount, sortType, Sorter);
				commonListViewDelegate.ForEach (OnModified);
			});
		}
	}

	void OnModified(GameObject obj) {
		var item = obj.GetComponent<CommonUnitCellController>();
		if (item == null) {
			// empty item
			return;
		}
		item.Favorite = MenuManager.Instance.FavoriteUnitContains(item.unitModel.Uid);

		GameUtility.SetUnitLabel(item.Label, sortType, item.unitModel);
		
		// A cell is disabled when its unit does not pass the current filter flags.
		item.Disabled = (!GameUtility.IsFiltered (item.unitModel, MenuManager.Instance.FilterFlag));
	}
	
	public override bool BackMessage(bool goToTop = false)
	{
		return commonListViewDelegate.BackMessage ();
	}
	
	public void ChangeMessage()
	{
		if (IsAnimation()) {
			return;
		}
	}
	
	public void TopMessage()
	{
		if (IsAnimation()) {
			return;
		}
	}
}
