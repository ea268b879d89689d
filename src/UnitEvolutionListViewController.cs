/*
 * Lists the user's units whose master data can evolve, using a shared common list view that this
 * class wires up with callbacks in Awake. The list is built by OnCreateUnits, sorted by the sort
 * type and comparer held in MenuManager, and each cell's favorite flag, label and disabled state
 * are refreshed through OnModified. When evolution results exist, the list is truncated before
 * being shown again. Touching a cell stores its uid in MenuManager.evolutionSelectedUserUnitId and
 * pushes the evolution view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitEvolutionListViewController : UIViewController
{
    private const string TAG = "UnitEvolutionListViewController";
    public GameObject anchor;

    public GameObject UnitEvolutionPrefab;

    private UnitCommonListViewDelegate commonListViewDelegate;
    /// <summary>
    /// The sort type lives in MenuManager, so it is shared with other unit lists rather than kept
    /// per view.
    /// </summary>
    private GameUtility.SortType sortType
    {
        get { return MenuManager.Instance.SortType; }
        set { MenuManager.Instance.SortType = value; }
    }
    private System.Collections.IComparer Sorter
    {
        get
        {
            return MenuManager.Instance.GetCommonUnitCellSorter();
        }
    }
    /// <summary>
    /// Orders units not in any deck before decked ones, and within each group by ascending level;
    /// for example, an undecked Lv 10 unit comes before a decked Lv 1 unit.
    /// </summary>
    private class MaterialSorter : IComparer<UnitModel>
    {
        private UserModel userModel;

        public MaterialSorter(UserModel userModel_)
        {
            userModel = userModel_;
        }

        public int Compare(UnitModel x, UnitModel y)
        {
            bool xd = userModel.IsDecked(x.Uid);
            bool yd = userModel.IsDecked(y.Uid);

            if (xd && yd) {
                return x.Lv - y.Lv;
            } else if (xd) {
                return 1;
            } else if (yd) {
                return -1;
            }
            return x.Lv - y.Lv;
        }
    }

    /// <summary>
    /// 破棄時に呼ばれるメソッドです。
    /// </summary>
    void OnDestroy()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // The common list view is created under anchor, and all list behavior is delegated to it
        // through the callbacks assigned below.
        GameObject menuListViewObj = MenuFactory.Instance.CreateUnitCommonListView(anchor);
        UnitCommonListViewController commonListViewController = menuListViewObj.GetComponent<UnitCommonListViewController>();
        commonListViewDelegate = new UnitCommonListViewDelegate(commonListViewController, sortType, Sorter);
        commonListViewDelegate.beforeInitialize = BeforeInitialize;
        commonListViewDelegate.onCreateHeader = OnCreateHeader;
        commonListViewDelegate.onDestroyUnit = DestroyUnit;
        commonListViewDelegate.onCellTouch = OnCellTouch;
        commonListViewDelegate.onCreateUnits = OnCreateUnits;
        commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
        commonListViewDelegate.onFinishHideAnimation = FinishHideAnimation;
        commonListViewDelegate.onSort = OnSort;
        // A favorite change can move a cell when sorting by favorites, so the list is resorted
        // after each modification in that mode.
        commonListViewDelegate.onModified = (GameObject obj) =>
        {
            OnModified(obj);
            if (MenuManager.Instance.IsFavSort)
            {
                commonListViewDelegate.ReSort();
            }
        };
        commonListViewDelegate.isAnimation = IsAnimation;
        // A cell counts as truncatable when its unit was the base or one of the materials of the
        // stored evolution request; cells without a CommonUnitCellController never are.
        commonListViewDelegate.canTruncate = (GameObject obj) =>
        {
            CommonUnitCellController unitCell = obj.GetComponent<CommonUnitCellController>();
            if (unitCell == null)
            {
                return false;
            }
            int uid = unitCell.unitModel.Uid;

            EvolutionRequestParams evolutionRequest = MenuManager.Instance.EvolutionRequest;

            if (evolutionRequest.baseUid == uid)
            {
                return true;
            }

            foreach (int materialUid in evolutionRequest.materialUids)
            {
                if (materialUid == uid)
                {
                    return true;
                }
            }

            return false;
        };
        // The lambdas above read menuFactory only when called, so assigning it at the end of Awake
        // is early enough.
        commonListViewDelegate.onRemoved = (GameObject obj) =>
        {
            menuFactory.DestroyCommonUnitCell(obj);
        };
        menuFactory = MenuFactory.Instance;
    }
    private void BeforeInitialize()
    {
        // A non-null evolution result leads to Truncate before the list is resorted and every cell
        // is refreshed.
        if (MenuManager.Instance.EvolutionResult != null)
        {
            commonListViewDelegate.Truncate();
        }

        commonListViewDelegate.Sort(sortType, Sorter);
        commonListViewDelegate.ForEach((GameObject obj) =>
        {
            OnModified(obj);
        });
    }
    private MenuFactory menuFactory;
    protected override void Start()
    {
        base.Start();
    } 
    private void OnCreateHeader(ContentsHeaderViewController headerView)
    {
        headerView.SetTilte("mmi_f_msk");
    }
    private void OnCreateUnits()
    {
        MasterManager masterManager = MasterManager.Instance;

        bool buildErrorProperty = true;
        // Only units whose master id can evolve are added; the list is sorted once after all cells
        // are added.
        foreach (DictionaryEntry pair in UserManager.Instance.User.UnitTable)
        {
            int uid = (int)pair.Key;
            UnitModel unitModel = (UnitModel)pair.Value;

            if (masterManager.IsUnitEvolutable(unitModel.Id))
            {
                GameObject item = BuildItem(uid, unitModel);
                if (item != null)
                {
                    buildErrorProperty = false;

                    commonListViewDelegate.AddList(item);
                }
            }
        }

        commonListViewDelegate.Sort(sortType, Sorter);
    }
    private GameObject BuildItem(int uid,
                               UnitModel model)
    {
        

        // The cell is always returned, even when its controller is missing; in that case only an
        // error is logged.
        GameObject obj = menuFactory.CreateCommonUnitCell();
        CommonUnitCellController unitCell = obj.GetComponent<CommonUnitCellController>();
        
        if (unitCell != null) {
            unitCell.Setup(model);
            OnModified(obj);
        } else {
            Debug.LogError("CommonUnitCellController not found");
        }

        return obj;
    }
    private void DestroyUnit(GameObject obj)
    {
        if (menuFactory != null)
        {
            menuFactory.DestroyCommonUnitCell(obj);
        }
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        // The list delegate drives showing and hiding, and calls FinishShowAnimation and
        // FinishHideAnimation when done.
        commonListViewDelegate.Initialize(animated);
    }
    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        commonListViewDelegate.Finish(animated);
    }
    /// <summary>
    /// 進化ビューを作ります。
    /// </summary>
    private void CreateEvolutionView()
    {
        GameObject obj = Instantiate(UnitEvolutionPrefab) as GameObject;
        UnitEvolutionViewController controller =
            obj.GetComponent<UnitEvolutionViewController>();
        navigation.PushViewController(controller);
    }
    // Message
    /// <summary>
    /// セルからのメッセージを受け取ります。
    /// </summary>
    /// <param name="obj">Object.</param>
    public void OnCellTouch(GameObject obj)
    {
        CommonUnitCellController selectedItem =
            obj.GetComponent<CommonUnitCellController>();

        // The cell blinks for 0.2 seconds and is deselected when the blink ends, while the
        // evolution view is pushed right away.
        selectedItem.Blink(
            0.2f,
            () => { selectedItem.Selected = false; } );
        // The evolution view reads the chosen unit from this MenuManager field.
        MenuManager.Instance.evolutionSelectedUserUnitId = selectedItem.unitModel.Uid;
        MenuManager.Instance.PlaySeDecide();
        CreateEvolutionView();
    }

    private void OnSort()
    {
        if (commonListViewDelegate != null)
        {
            DialogManager.Instance.ShowSortDialog(() =>
            {
                commonListViewDelegate.Sort(sortType, Sorter);
                // Labels depend on the sort type, so every cell is refreshed after a new sort is
                // chosen.
                commonListViewDelegate.ForEach(OnModified);
            }, true);
        }
    }
    private void OnModified(GameObject obj)
    {
        CommonUnitCellController controller = obj.GetComponent<CommonUnitCellController>();

        controller.Favorite = MenuManager.Instance.FavoriteUnitContains(
            controller.unitModel.Uid
        );
        GameUtility.SetUnitLabel(
            controller.Label,
            sortType,
            controller.unitModel
        );

        // A cell is disabled unless all three hold: the unit is at max level, its evolution model
        // is evolvable, and it passes the current filter; a max-level evolvable unit that is
        // filtered out is still disabled.
        controller.Disabled = !controller.unitModel.IsMaxLv || !CanEvolute(controller.unitModel.Id) || !GameUtility.IsFiltered(controller.unitModel, MenuManager.Instance.FilterFlag);
    }

    /// <summary>
    /// モバイルデバイスの戻るボタンが押された際の
    /// 挙動を実装します。
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        return commonListViewDelegate.BackMessage();
    }

    private bool CanEvolute(int baseUnitId)
    {
        // Reads the evolvable flag from the evolution model that MenuUtility returns for the unit
        // id.
        UnitEvolutionModel unitEvolutionModel = MenuUtility.GetUnitEvolutionModel(baseUnitId);

        return unitEvolutionModel.evolutable;
    }
}
