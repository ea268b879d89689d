/*
 * Runs the deck-editing screen, which shows a scrollable list of the user's units with a remove
 * cell at the top, and a row of deck slots for the deck chosen in MenuManager. Awake caches
 * components and wires each slot's fill and unlink callbacks. Start builds and sorts the list.
 * Initialize loads the deck into the slots and plays the show animation, and scrolling stays
 * locked until showedCallback. Taps on cells and slots share two pieces of selection state,
 * activeSlotIndex and selectedItem, and every placement is written straight into the user's
 * DeckModel. After each change, CheckUnitCost recomputes which cells are disabled against the
 * running cost total.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

#endregion

public class UnitDeckEditViewController : UIViewController
{
    #region definitions

    private const string TAG = "UnitDeckEditViewController";
    /// <summary>
    /// Sentinel for "no slot active". It is used for activeSlotIndex and also for the one-shot
    /// SelectedDeckSlot value handed over through MenuManager.
    /// </summary>
    private const int INVALID_SLOT = -1;
    /// <summary>
    /// Slot 0 is special: the remove cell cannot clear it, and DeckMessage refuses any swap that
    /// would leave it empty.
    /// </summary>
    private const int LEADER_SLOT = 0;
    private const float SpriteAppearProductionTime = 0.1f;
    private const float SpriteDisappearProductionTime = 0.1f;

    #endregion

    #region Serialize

    public GameObject sortButtonObj;
    private tk2dSprite sortButton;
    public GameObject ownedNumObj;
    private UIShadowTextController ownedNum;
    public GameObject costObj;
    private UIShadowTextController costLabel;
    /// <summary>
    /// InitializeDeck indexes deckSlots[i] for every i below DeckModel.DECK_NUM_MAX, so this array
    /// needs at least that many entries; a slot's index is also its deck position.
    /// </summary>
    public GameObject[] deckSlotsObj;
    private UnitDeckSlotController[] deckSlots;
    public GameObject alphaAnimationObj;
    private AlphaAnimationController alphaAnimation;

    #endregion

    #region Member

    // Unit詳細表示クラス
    UnitDetailViewDelegate unitDetailView;

    UnitModel[] decks = new UnitModel[4];

    /// <summary>
    /// The scroll view's first cell, which clears slots instead of placing a unit. SetActiveSlot
    /// disables it while the leader slot is active.
    /// </summary>
    private UnitDeckEditItemController removeItem;
    int activeSlotIndex = INVALID_SLOT;
    /// <summary>
    /// Maps a unit Uid to its list cell. It is filled by AddList and emptied on rebuild.
    /// InitializeDeck resolves deck uids through it, and its indexer throws KeyNotFoundException
    /// for a uid that was never added.
    /// </summary>
    Dictionary<int, UnitDeckEditItemController> referenceTable = new Dictionary<int, UnitDeckEditItemController>();

    /// <summary>
    /// A list cell picked while no slot is active; the next slot tap places this unit there.
    /// </summary>
    UnitDeckEditItemController selectedItem;

    /// <summary>
    /// The first enumerated unit that the user has not decked; the tutorial arrow points at it.
    /// </summary>
    GameObject tutorialSelectUnit = null;

    UIScrollViewController mScrollController;
    UISlideAnimController mSlideAnimController;

    int selectedCount;
    int ownedCount;
    /// <summary>
    /// Sum of the costs of the units in the slots. OnFill and OnUnlink keep it current, and it is
    /// compared against User.CostMax.
    /// </summary>
    int cost;

    // Do not use UI before this flag becomes true.
    bool isStarted = false;

    #endregion

    #region Property

    /// <summary>
    /// The sort choice lives on MenuManager rather than on this controller, so it is read fresh on
    /// every use.
    /// </summary>
    GameUtility.SortType sortType
    {
        get
        {
            return MenuManager.Instance.SortType;
        }
        set
        {
            MenuManager.Instance.SortType = value;
        }
    }
    #endregion
    #region Callback

    /// <summary>
    /// Resolves components from the serialized objects and clears each slot's unit and selection
    /// marks. Each slot gets OnFill and OnUnlink so that the cost total follows slot changes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();
        sortButton = sortButtonObj.GetComponent<tk2dSprite>();
        ownedNum = ownedNumObj.GetComponent<UIShadowTextController>();
        costLabel = costObj.GetComponent<UIShadowTextController>();
        deckSlots = new UnitDeckSlotController[deckSlotsObj.Length];
        for (int i=0;i<deckSlotsObj.Length;i++) {
            deckSlots[i] = deckSlotsObj[i].GetComponent<UnitDeckSlotController>();
            deckSlots[i].Unit = false;
            deckSlots[i].SelectedMark = false;
            deckSlots[i].OnFill = OnFill;
            deckSlots[i].OnUnlink = OnUnlink;
        }
        unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
        alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
    }

    /// <summary>
    /// isStarted is set before CreateUnits so that SetOwnedCount and SetCost actually write their
    /// labels. Slots start fully transparent, and the alpha animation then drives every slot's
    /// alpha together.
    /// </summary>
    protected override void Start()
    {
        isStarted = true;
        CreateUnits();
        mSlideAnimController.Hide(false);
        SetCost(0);
        SetOwnedCount(ownedCount);
        alphaAnimation.SetAlpha(0);
        alphaAnimation.OnUpdate = (alpha) =>
        {
            foreach (var slot in deckSlots)
            {
                slot.SetAlpha(alpha);
            }
        };
        base.Start();
    }

    /// <summary>
    /// The remove cell is added before any unit, and SortWithoutFirst leaves it in first place.
    /// Hashtable enumeration order is unspecified, so Sort is what actually orders the list.
    /// </summary>
    void CreateUnits()
    {
        tutorialSelectUnit = null;
        mScrollController.Initialize();
        AddRemoveItem();
        referenceTable.Clear();

        var user = UserManager.Instance.User;
        Hashtable unitModels = user.UnitTable;

        foreach (DictionaryEntry pair in unitModels) {
            UnitModel UserUnit_ = (UnitModel)pair.Value;
            UnitDeckEditItemController refer = AddList(UserUnit_);
            if (tutorialSelectUnit == null && !user.IsDecked(UserUnit_.Uid)) {
                tutorialSelectUnit = refer.gameObject;
            }
        }

        SetOwnedCount(unitModels.Count);
        Sort();
    }

    /// <summary>
    /// The remove cell is parented and registered with the scroll view the same way as a unit cell,
    /// with its targetObject set to this object.
    /// </summary>
    void AddRemoveItem()
    {
        var item = MenuFactory.Instance.CreateUnitDeckRemoveItem();
        var ctrl = item.GetComponent<UnitDeckEditItemController>();
        if (ctrl == null) {
            Debug.LogError("UnitDeckEditItemController not found");
        }

        removeItem = ctrl;

        item.transform.parent = gameObject.transform;
        var cell = item.GetComponent<UIScrollCellController>();
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate Uid, so each unit can be listed only once per rebuild.
    /// A unit that is out exploring gets ExploreMark, which makes IsDeckable reject it and
    /// CheckUnitCost disable it.
    /// </summary>
    UnitDeckEditItemController AddList(UnitModel model)
    {
        var item = MenuFactory.Instance.CreateUnitDeckItem();
        var ctrl = item.GetComponent<UnitDeckEditItemController>();
        ctrl.Setup(model);
        referenceTable.Add(model.Uid, ctrl);

        if (MenuManager.Instance.IsExploring(model.Uid)) {
            ctrl.ExploreMark = true;
        }

        item.transform.parent = gameObject.transform;
        var cell = item.GetComponent<UIScrollCellController>();
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);

        return ctrl;
    }

    #endregion

    #region overrides

    /// <summary>
    /// Scrolling and DeckedBlinker stay off for the whole show animation and are switched back on
    /// in showedCallback. The deck is loaded before the cell selection is cleared.
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        mScrollController.OnLock();
        DeckedBlinker.Disabled = true;

        InitializeDeck();
        ClearSelectedCell();

        alphaAnimation.StartAppear();
        mSlideAnimController.Show(animated, showedCallback);
    }

    /// <summary>
    /// Scrolling is stopped and locked while the view hides; hidedCallBack unlocks it.
    /// </summary>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        mScrollController.Stop();
		mScrollController.OnLock();
        alphaAnimation.StartDisappear();
        unitDetailView.Close();
        mSlideAnimController.Hide(animated, hidedCallBack);
    }

    /// <summary>
    /// The first completed show marks tutorial step 403 as finished. If step 404 is still pending,
    /// a dialog appears and its close points an arrow at tutorialSelectUnit.
    /// </summary>
    private void showedCallback()
    {
        var gameMan = GameManager.Instance;
        if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit403)) {
            gameMan.FinishTutorial(GameUtility.TutorialState.DeckEdit403);
        }
        if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit404)) {
            DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_DECK_EDIT404, GameUtility.TutorialPosition.Middle, () => {
                gameMan.CreateTutorialArrow(GameUtility.Dir.Bottom, tutorialSelectUnit.transform);
            });
        }

        DeckedBlinker.Disabled = false;
        mScrollController.OffLock();
        FinishShowAnimation();
    }

    private void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    #endregion



    #region Static

    private class _SortInfo
    {
        public GameUtility.SortType type;
        public System.Collections.IComparer sorter;
        public _SortInfo(GameUtility.SortType _type, System.Collections.IComparer _sorter)
        {
            type = _type;
            sorter = _sorter;
        }

        public string SpriteName
        {
            get { return GameUtility.GetSortSpriteName(type); }
        }
    }

    #endregion


    /// <summary>
    /// Reads the selectedDeckIndex row of Decks into the slots. SelectedDeckSlot is consumed here:
    /// for example, a value of 2 marks slot 2 active and resets the stored value to -1, so
    /// reopening the screen does not reselect it. CheckUnitCost runs last, once every slot and the
    /// cost total are set.
    /// </summary>
    void InitializeDeck()
    {
        var userMan = UserManager.Instance;
        DeckModel deckModel = userMan.User.Deck;
        int selectIndex = MenuManager.Instance.selectedDeckIndex;
        int activeSlot = MenuManager.Instance.SelectedDeckSlot;
        MenuManager.Instance.SelectedDeckSlot = INVALID_SLOT;

        for (int i = 0; i < DeckModel.DECK_NUM_MAX; i++) {
            int uid = deckModel.Decks[selectIndex, i];
            if (uid != GameUtility.INVALID_UID) {
                var refer = referenceTable[uid];
                if (refer == null) {
                    Debug.LogError("UnitDeckEditItemController not found: " + uid);
                }
                // The uid is written back unchanged into the deck, and the slot now references the
                // cell.
                SetDeckUnit(deckSlots[i], refer);

                GameUtility.SetUnitLabel(deckSlots[i].Label, sortType, refer.unitModel);

            } else {
                deckSlots[i].Clear();
            }
            if (activeSlot == i) {
                SetActiveSlot(i);
            }
        }

        CheckUnitCost();
    }

    /// <summary>
    /// Scrolls the list to the top, ignoring the request while animating or while the detail view
    /// is open.
    /// </summary>
    public void TopMessage()
    {
        if (IsAnimation()) {
            return;
        }
        if (unitDetailView.isOpen) {
            return;
        }
        mScrollController.Top(true);
    }

    bool deckSelected()
    {
        return (activeSlotIndex != INVALID_SLOT);
    }

    /// <summary>
    /// Handles a tap on slot index. Tapping the active slot deselects it. If another slot is
    /// active, the two slots swap units. If a list cell is selected, it is placed into the tapped
    /// slot. Otherwise the tapped slot becomes active. Input is ignored during animation, the
    /// detail view, or a tutorial.
    /// </summary>
    public void DeckMessage(int index)
    {
        if (IsAnimation()) {
            return;
        }
        if (unitDetailView.isOpen) {
            return;
        }
        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }
        if (index == activeSlotIndex) {
            if (deckSelected()) {
                SetActiveSlot(INVALID_SLOT);
            }
            return;
        }

        if (deckSelected()) {
            var newSlot = GetSlot(index);
            var oldSlot = GetSlot(activeSlotIndex);

            // Leader guard. If the active leader is filled and the tapped slot is empty, the tap
            // is refused. The mirrored case, an empty active slot and a filled leader, is refused
            // too.
            if (activeSlotIndex == LEADER_SLOT) {
                if (oldSlot.Filled) {
                    if (!newSlot.Filled) {
                        return;
                    }
                }
            } else if (index == LEADER_SLOT) {
                if (newSlot.Filled) {
                    if (!oldSlot.Filled) {
                        return;
                    }
                }
            }

            // With two empty slots there is nothing to swap, so the selection simply moves to the
            // tapped slot.
            if (!newSlot.Filled && !oldSlot.Filled) {
                SetActiveSlot(index);
            } else {
                // Both references are read before either write, so the two units trade places.
                var tmpRef = oldSlot.Reference;
                SetDeckUnit(oldSlot, newSlot.Reference);
                SetDeckUnit(newSlot, tmpRef);
                SetActiveSlot(INVALID_SLOT);

                MenuManager.Instance.PlaySeDecide();
            }
            return;
        }

        if (selectedItem != null) {
            var newSlot = GetSlot(index);
            UnrefSlot(newSlot);
            SetDeckUnit(newSlot, selectedItem);
            SetActiveSlot(INVALID_SLOT);
            ClearSelectedCell();

            MenuManager.Instance.PlaySeDecide();
        } else {
            SetActiveSlot(index);
        }
    }

    // DeckMessage - DeckMessage3
    // Button Clickに報告上げるために数の分だけ定義（Slotを動的に増やす未来もありえるため）
    public void DeckMessage0()
    {
        DeckMessage(0);
    }

    public void DeckMessage1()
    {
        DeckMessage(1);
    }

    public void DeckMessage2()
    {
        DeckMessage(2);
    }

    public void DeckMessage3()
    {
        DeckMessage(3);
    }

    /// <summary>
    /// Handles a tap on a list cell. During tutorial step 404 only tutorialSelectUnit is accepted
    /// and completes the step; any other tutorial tap is dropped. Any tap that changes nothing
    /// makes the cell shake.
    /// </summary>
    public void RecievedCellMessage(GameObject obj)
    {
        if (IsAnimation()) {
            return;
        }
        if (unitDetailView.isOpen) {
            return;
        }

        var gameMan = GameManager.Instance;
        if (gameMan.IsPlayTutorial) {
            if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit404)) {
                if (obj != tutorialSelectUnit) {
                    return;
                }
                gameMan.FinishTutorial(GameUtility.TutorialState.DeckEdit404);
                DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_DECK_EDIT406, GameUtility.TutorialPosition.Middle, ()=>{
                    DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_DECK_EDIT407, GameUtility.TutorialPosition.Middle, ()=>{
                        gameMan.FinishTutorial(GameUtility.TutorialState.DeckEdit404_2);
                    });
                    gameMan.OffBackLock();
                });
            } else {
                return;
            }
        }

        var ctrl = obj.GetComponent<UnitDeckEditItemController>();
        if (ctrl == null) {
            return;
        }

        bool ok = false;
        UnitDeckSlotController slot = null;

        // The target slot is the active one. With no active slot, a unit cell targets the first
        // empty slot, so a deckable unit goes straight in instead of being selected.
        if (deckSelected()) {
            slot = deckSlots[activeSlotIndex];
        } else {
            if (!ctrl.IsRemoveItem) {
                foreach (var s in deckSlots) {
                    if (s.Unit == false) {
                        slot = s;
                        break;
                    }
                }
            }
        }


        if (slot != null) {
            if (ctrl.IsRemoveItem) {
                // The remove cell clears the target unless it is the leader. The cancel sound
                // plays only if a unit was actually there.
                if (slot.slot != LEADER_SLOT) {
                    if (slot.Reference != null) {
                        MenuManager.Instance.PlaySeCancel();
                    }
                    UnlinkSlot(slot);
                    SetActiveSlot(INVALID_SLOT);
                    ok = true;
                }
            } else if (IsDeckable(ctrl)) {
                UnrefSlot(slot);
                SetDeckUnit(slot, ctrl);
                SetActiveSlot(INVALID_SLOT);
                ok = true;
                MenuManager.Instance.PlaySeDecide();
            }

        } else {
            if (ctrl.IsRemoveItem) {
                if (selectedItem != null) {
                    ClearSelectedCell();
                    ok = true;
                } else {
                    // Scans from the last slot down to slot 1, clearing the first filled slot it
                    // finds. For example, with slots 0, 1 and 2 filled, slot 2 is cleared; the
                    // leader is never reached.
                    for (int i = deckSlots.Length - 1; LEADER_SLOT < i; --i) {
                        var deckSlot = deckSlots[i];
                        if (deckSlot.Unit) {
                            UnlinkSlot(deckSlot);
                            SetActiveSlot(INVALID_SLOT);
                            ok = true;
                            MenuManager.Instance.PlaySeCancel();
                            break;
                        }
                    }
                }
            } else {
                // A second tap on the selected cell deselects it. A non-deckable cell also clears
                // any previous selection.
                if (ctrl.SelectedMark) {
                    ClearSelectedCell();
                    ok = true;
                } else {
                    if (IsDeckable(ctrl)) {
                        SetSelectedCell(ctrl);
                        ok = true;
                    } else {
                        // do not set ok.
                        ClearSelectedCell();
                    }
                }
            }
        }

        if (!ok) {
            Debug.Log("Invalid Action");
            ctrl.Shake();
        }
    }

    /// <summary>
    /// A long press opens unit details. On close, the cell's favorite flag and label are refreshed,
    /// along with the label of the slot holding that unit. The list is resorted when favorites
    /// drive the sort.
    /// </summary>
    public void RecievedCellLongMessage(GameObject obj)
    {
        if (this.IsAnimation()) {
            return;
        }
        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        var ctrl = obj.GetComponent<UnitDeckEditItemController>();
        if (ctrl != null) {
            unitDetailView.Open(ctrl.unitModel, ()=>{
                ctrl.Favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
                GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.unitModel);

                for (int i = 0; i < DeckModel.DECK_NUM_MAX; ++i) {
                    var slot = GetSlot(i);
                    if (slot.Reference == ctrl) {
                        GameUtility.SetUnitLabel(slot.Label, sortType, ctrl.unitModel);
                        break;
                    }
                }
                if (MenuManager.Instance.IsFavSort) {
                    Sort();
                }
            });
        }
    }

    /// <summary>
    /// Same as the cell long press, but starts from a filled slot; tapping an empty slot does
    /// nothing.
    /// </summary>
    public void RecievedDeckLongMessage(GameObject obj)
    {
        if (this.IsAnimation()) {
            return;
        }
        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        var ctrl = obj.GetComponent<UnitDeckSlotController>();
        if ((ctrl != null) && (ctrl.Reference != null)) {
            unitDetailView.Open(ctrl.Reference.unitModel,()=>{
                var refer = ctrl.Reference;
                GameUtility.SetUnitLabel(ctrl.Label, sortType, refer.unitModel);
                refer.Favorite = MenuManager.Instance.FavoriteUnitContains(refer.unitModel.Uid);
                GameUtility.SetUnitLabel(refer.Label, sortType, refer.unitModel);

                if (MenuManager.Instance.IsFavSort) {
                    Sort();
                }
            });
        }
    }

    /// <summary>
    /// Moves the selection mark from the old slot to the new one. The active slot changes the
    /// replaceCost used by CheckUnitCost, so the cost check runs again.
    /// </summary>
    void SetActiveSlot(int index)
    {
        if (activeSlotIndex != INVALID_SLOT) {
            deckSlots[activeSlotIndex].SelectedMark = false;
        }

        if (index != INVALID_SLOT) {
            deckSlots[index].SelectedMark = true;
        }
        activeSlotIndex = index;

        removeItem.Disabled = (activeSlotIndex == LEADER_SLOT);
        CheckUnitCost();
    }

    UnitDeckSlotController GetSlot(int index)
    {
        return deckSlots[index];
    }

    /// <summary>
    /// Back is routed only to the detail view, and goToTop is ignored.
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        return unitDetailView.BackMessage();
    }

    public void SortMessage()
    {
        if (IsAnimation()) {
            return;
        }
        if (unitDetailView.isOpen) {
            return;
        }

        DialogManager.Instance.ShowSortDialog(Sort, true);
    }

    /// <summary>
    /// Updates the sort button sprite, reorders every cell except the first, then rewrites cell and
    /// slot labels because their content depends on sortType.
    /// </summary>
    void Sort()
    {
        // update showing string
        sortButton.spriteId = sortButton.GetSpriteIdByName(GameUtility.GetSortSpriteName(sortType));

        // sort
        mScrollController.SortWithoutFirst(MenuManager.Instance.GetUnitDeckEditItemSorter());

        // update slot
        foreach (GameObject cell in mScrollController.CellArray) {
            UnitDeckEditItemController ctrl = cell.GetComponent<UnitDeckEditItemController>();
            if (ctrl.IsRemoveItem) {
                continue;
            }

            GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.unitModel);
        }
        foreach (var slot in deckSlots) {
            if (slot.Reference != null) {
                GameUtility.SetUnitLabel(slot.Label, sortType, slot.Reference.unitModel);
            }
        }
        CheckUnitCost();
    }

    // Callback from replaced slot.
    void OnFill(UnitDeckSlotController ctrl)
    {
        cost += ctrl.Reference.unitModel.Cost;
        SetCost(cost);

        GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.Reference.unitModel);
    }

    // Callback from replaced slot.
    void OnUnlink(UnitDeckSlotController ctrl)
    {
        cost -= ctrl.Reference.unitModel.Cost;
        SetCost(cost);
    }

    void SetOwnedCount(int ownedCount_)
    {
        ownedCount = ownedCount_;

        if (isStarted) {
            // Shown as "owned/max", using the user's unit limit.
            ownedNum.Text = string.Format("{0}/{1}", ownedCount, UserManager.Instance.GetMonMax());
        }
    }

    void SetCost(int cost_)
    {
        cost = cost_;

        if (isStarted) {
            // Shown as "cost/CostMax", for example "12/30".
            costLabel.Text = string.Format("{0}/{1}", cost_, UserManager.Instance.User.CostMax);
        }
    }

    /// <summary>
    /// Updates the slot view, then stores the unit's uid at the slot's position in the selected
    /// deck; a null item stores uid 0.
    /// </summary>
    void SetDeckUnit(UnitDeckSlotController slot, UnitDeckEditItemController item)
    {
        slot.SetUnit(item);

        var deck = UserManager.Instance.User.Deck;
        int selectedDeck = MenuManager.Instance.selectedDeckIndex;
        int uid = 0;
        if (item != null) {
            uid = item.unitModel.Uid;
        }
        deck.SetDeck(selectedDeck, slot.slot, uid);
    }

    /// <summary>
    /// Unlink and Unreference are different slot operations, but both versions store INVALID_UID in
    /// the deck.
    /// </summary>
    void UnlinkSlot(UnitDeckSlotController slot)
    {
        slot.Unlink();

        var deck = UserManager.Instance.User.Deck;
        int selectedDeck = MenuManager.Instance.selectedDeckIndex;
        deck.SetDeck(selectedDeck, slot.slot, GameUtility.INVALID_UID);
    }

    void UnrefSlot(UnitDeckSlotController slot)
    {
        slot.Unreference();
        var deck = UserManager.Instance.User.Deck;
        int selectedDeck = MenuManager.Instance.selectedDeckIndex;
        deck.SetDeck(selectedDeck, slot.slot, GameUtility.INVALID_UID);
    }

    /// <summary>
    /// Only one cell carries the selection mark at a time: the previous one is unmarked first.
    /// </summary>
    void SetSelectedCell(UnitDeckEditItemController item)
    {
        if (selectedItem != null) {
            selectedItem.SelectedMark = false;
        }

        selectedItem = item;
        item.SelectedMark = true;
    }

    void ClearSelectedCell()
    {
        if (selectedItem != null && selectedItem.SelectedMark) {
            selectedItem.SelectedMark = false;
        }
        selectedItem = null;
    }

    /// <summary>
    /// A cell is disabled when adding it would push the total past CostMax, after subtracting the
    /// active slot's unit, which would be replaced. Example: CostMax 30, cost 25, the active slot
    /// holds a 6-cost unit, and the candidate costs 10. That gives 29, which is within the limit.
    /// With no active slot it would be 35 and disabled. Within the limit, a cell is still disabled
    /// if it is decked, exploring, or excluded by the filter.
    /// </summary>
    void CheckUnitCost()
    {
        int replaceCost = 0;
        if (activeSlotIndex != INVALID_SLOT) {
            var item = deckSlots[activeSlotIndex].Reference;
            if (item != null) {
                replaceCost = item.unitModel.Cost;
            }
        }

        int maxCost = UserManager.Instance.User.CostMax;
        foreach (GameObject cell in mScrollController.CellArray) {
            UnitDeckEditItemController ctrl = cell.GetComponent<UnitDeckEditItemController>();
            if (ctrl.IsRemoveItem) {
                continue;
            }
            if (maxCost < cost - replaceCost + ctrl.unitModel.Cost) {
                ctrl.Disabled = true;
            } else {
                ctrl.Disabled = ctrl.DeckedMark || ctrl.ExploreMark || !GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);
            }
        }
    }

    /// <summary>
    /// Applies the same replace-aware cost rule as CheckUnitCost and rejects decked or exploring
    /// units, but ignores the filter.
    /// </summary>
    bool IsDeckable(UnitDeckEditItemController ctrl)
    {
        if (ctrl.DeckedMark || ctrl.ExploreMark) {
            return false;
        }

        int replaceCost = 0;
        if (activeSlotIndex != INVALID_SLOT) {
            var item = deckSlots[activeSlotIndex].Reference;
            if (item != null) {
                replaceCost = item.unitModel.Cost;
            }
        }
        int maxCost = UserManager.Instance.User.CostMax;
        
        if (maxCost < cost - replaceCost + ctrl.unitModel.Cost){
            return false;
        }
        return true;
    }
}
