/*
 * Provides the unit picker used by the exploration screen. It fills a common list with a remove
 * entry followed by one cell per owned unit, and UnitCommonListViewDelegate calls back into this
 * class to build, sort, refresh and destroy those cells. Tapping the remove entry reports null
 * through WhenEnd, and tapping an eligible unit reports that unit; both then pop one view. Units
 * in a deck or already exploring shake instead. Sort type and comparer are read from MenuManager
 * each time rather than stored here.
 */
using System;
using System.Collections; // IComparer
using System.Collections.Generic;
using UnityEngine;

public class UnitSelectListViewController : UIViewController,
                                            IContentsHeaderView
{
    private const string TAG = "UnitSelectListViewController";

    public GameObject commonListViewPrefab;
    public GameObject anchor;

    private UnitCommonListViewDelegate commonListViewDelegate;
    /// <summary>
    /// Set by the creator before the push; it may be null, and every call checks for that.
    /// </summary>
    private Action<UnitModel> whenEnd;

    private MenuFactory menuFactory;

    public Action<UnitModel> WhenEnd {
        set {
            whenEnd = value;
        }
    }
    
    /// <summary>
    /// Reads and writes go straight to MenuManager.Instance.SortType.
    /// </summary>
    private GameUtility.SortType sortType {
        get {
            return (MenuManager.Instance.SortType);
        }
        set {
            MenuManager.Instance.SortType = value;
        }
    }

    private IComparer Sorter {
        get {
            return (MenuManager.Instance.GetUnitDeckEditItemSorter());
        }
    }

    /// <summary>
    /// The list object is created under anchor, and every list event is routed to this class
    /// through the delegate's callback fields.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        // リスト初期化
        GameObject list_view_obj = MenuFactory.Instance.CreateUnitCommonListView(anchor);
        UnitCommonListViewController listview = list_view_obj.GetComponent<UnitCommonListViewController>();
        commonListViewDelegate = new UnitCommonListViewDelegate(listview, sortType, Sorter);
        commonListViewDelegate.beforeInitialize = BeforeInitialize;
        commonListViewDelegate.onCreateHeader = OnCreateHeader;
        commonListViewDelegate.onCellTouch = delegate(GameObject obj) {
            UnitDeckEditItemController item = obj.GetComponent<UnitDeckEditItemController>();
            // The remove entry reports null, which the exploration screen treats as clearing its
            // unit.
            if(item.IsRemoveItem == true) {
                MenuManager.Instance.PlaySeDecide();
                if(whenEnd != null) {
                    whenEnd(null);
                }

                navigation.PopViewController(true /* animated */, 1);
            } else {
                // Decked or exploring units shake and keep the picker open.
                if(Explorable(item) == false) {
                    item.Shake();
                } else {
                    MenuManager.Instance.PlaySeDecide();
                    if(whenEnd != null) {
                        whenEnd(item.unitModel);
                    }
                    item.SelectedMark = true;

                    navigation.PopViewController(true /* animated */, 1);
                }
            }
        };
        commonListViewDelegate.onCreateUnits = OnCreateUnits;
        commonListViewDelegate.onDestroyUnit = DestroyUnit;
        commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
        commonListViewDelegate.onFinishHideAnimation = FinishHideAnimation;
        commonListViewDelegate.onSort = OnSort;
        commonListViewDelegate.onModified = OnModified;
        commonListViewDelegate.isAnimation = IsAnimation;

        menuFactory = MenuFactory.Instance;
    }

    private void BeforeInitialize()
    {
        // The sort range starts at 1, so the remove entry added first stays at the top.
        commonListViewDelegate.SortRange(1, UserManager.Instance.User.UnitCount, sortType, Sorter);
    }

    protected override void Start()
    {
        base.Start();
    }

    private void OnCreateHeader(ContentsHeaderViewController headerView)
    {
        // ヘッダー設定 
        headerView.SetTilte("mmt_f_tms");
    }

    /// <summary>
    /// The remove entry is added before any unit, which the SortRange start of 1 relies on. Each
    /// unit is marked as decked or exploring before OnModified applies its favorite flag, label and
    /// disabled state. Sorting happens last, after all cells exist.
    /// </summary>
    private void OnCreateUnits()
    {
        UserModel user = UserManager.Instance.User;
        MenuManager menu = MenuManager.Instance;

        // 解除ワード
        GameObject remove_obj = menuFactory.CreateUnitDeckRemoveItem();
        commonListViewDelegate.AddList(remove_obj);
        
        // ユニット
        foreach(DictionaryEntry entry in UserManager.Instance.User.UnitTable) {
            int key = (int)entry.Key;
            UnitModel value = (UnitModel)entry.Value;
            
            GameObject obj = CreateUnit((int)key, (UnitModel)value);
            if(obj != null) {
                commonListViewDelegate.AddList(obj);
            }

            bool own = user.IsDecked(value.Uid);
            UnitDeckEditItemController unit_cell = obj.GetComponent<UnitDeckEditItemController>();
            unit_cell.DeckedMark = own;
            unit_cell.ExploreMark = menu.IsExploring((int)key);
            unit_cell.ResetDeckedBlinker();
            
            OnModified(obj);
        }
        
        commonListViewDelegate.SortRange(1, UserManager.Instance.User.UnitCount, sortType, Sorter);
    }

    private void DestroyUnit(GameObject obj)
    {
        // Does nothing if Awake has not yet set menuFactory.
        if(menuFactory == null) {
            return;
        }
        UnitDeckEditItemController unit = obj.GetComponent<UnitDeckEditItemController>();
        // Each cell goes back through the factory method that matches its kind.
        if(unit.IsRemoveItem == true) {
           menuFactory.DestroyUnitDeckRemoveItem(obj);
        } else {
            menuFactory.DestroyUnitDeckItem(obj);
        }
    }

    private GameObject CreateUnit(int uid, UnitModel model)
    {
        GameObject obj = menuFactory.CreateUnitDeckItem();
        UnitDeckEditItemController cellController = obj.GetComponent<UnitDeckEditItemController>();
        // A missing controller is only logged, and the object is still returned.
        if(cellController != null) {
            cellController.Setup(model);
            GameUtility.SetUnitLabel(cellController.Label, sortType, model);
        } else {
            Debug.LogError("UnitDeckEditItemController not found");
        }

        return (obj);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        
        commonListViewDelegate.Initialize(animated);
    }
    
    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        commonListViewDelegate.Finish(animated);
    }

    private void OnSort()
    {
        if(commonListViewDelegate != null) {
            // Once the sort dialog closes, the list is re-sorted and OnModified runs on every cell
            // so labels follow the new sort type.
            DialogManager.Instance.ShowSortDialog(delegate() {
                commonListViewDelegate.SortRange(1, UserManager.Instance.User.UnitCount, sortType, Sorter);
                commonListViewDelegate.ForEach(OnModified);
            }, true );
        }
    }

    private void OnModified(GameObject obj)
    {
        UnitDeckEditItemController cellController = obj.GetComponent<UnitDeckEditItemController>();
        if(cellController == null) {
            return;
        }
        if(cellController.IsRemoveItem == true) {
            return;
        }

        cellController.Favorite = MenuManager.Instance.FavoriteUnitContains( cellController.unitModel.Uid );
        GameUtility.SetUnitLabel(cellController.Label, sortType, cellController.unitModel);
        
        // A cell is shown disabled when it is decked, exploring, or excluded by the current
        // FilterFlag.
        cellController.Disabled = cellController.DeckedMark || cellController.ExploreMark ||
            !GameUtility.IsFiltered(cellController.unitModel, MenuManager.Instance.FilterFlag);
    }

    public override bool BackMessage(bool goToTop=false)
    {
        return (commonListViewDelegate.BackMessage());
    }
    
    public void ChangeMessage()
    {
        if(IsAnimation() == true) {
            return;
        }
    }
    
    public void TopMessage()
    {
        if(IsAnimation() == true) {
            return;
        }
    }
    
    /// <summary>
    /// A unit can be chosen only if it is neither in a deck nor exploring.
    /// </summary>
    private bool Explorable(UnitDeckEditItemController unit_cell)
    {
        if(unit_cell.DeckedMark == true || unit_cell.ExploreMark == true) {
            return (false);
        }
        
        return (true);
    }
}
