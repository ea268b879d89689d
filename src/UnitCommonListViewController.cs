/*
 * Shared screen for unit lists. It provides a header, a scrolling cell list, slide and alpha
 * animations and a unit detail popup, and hands behaviour specific to each list to a
 * UnitCommonListViewDelegate. Setup stores the delegate and sort state, so it must come before
 * Initialize for the delegate callbacks to fire. Initialize builds the header and cells once. Each
 * show then locks scrolling and disables DeckedBlinker until the slide-in ends. Cell taps and long
 * presses reach this object as messages, are refused during animation or while the detail is open,
 * and are otherwise passed to the delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ユニット関係のリストで共通する物
public class UnitCommonListViewController : MonoBehaviour, IContentsHeaderView
{
    // ===========================================================
    // Constants
    // ===========================================================
    private const string TAG = "UnitCommonListViewController";

    // ===========================================================
    // Fields
    // ===========================================================
    /// <summary>
    /// ヘッダープレハブ
    /// </summary>
    public GameObject headerPrefab;

    /// <summary>
    /// ヘッダー
    /// </summary>
    private ContentsHeaderViewController headerView;
    
    /// <summary>
    /// ユニット詳細
    /// </summary>
    private UnitDetailViewDelegate unitDetailView;

    /// <summary>
    /// 移譲先
    /// </summary>
    private UnitCommonListViewDelegate delegator;

    // コンポーネントへのアクセス
    private UIScrollViewController mScrollController;
    private UISlideAnimController mSlideAnimController;

    /// <summary>
    /// 透明度のアニメーション。SE関係は移譲先に引き渡す
    /// </summary>
    public GameObject alphaAnimationObj;
    private AlphaAnimationController alphaAnimation;

    // ソート
    private GameUtility.SortType sortType;
    /// <summary>
    /// Kept so that ReSort and ReSortRange can reapply the last ordering.
    /// </summary>
    private System.Collections.IComparer comparer;

    private GameObject headerObject;
    /// <summary>
    /// Makes sure the header and cells are built only on the first Initialize.
    /// </summary>
    private bool isInitialized = false;

    // ===========================================================
    // MonoBehaviour methods
    // ===========================================================
    void Awake()
    {
        // コンポーネントの取得
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();

        // The detail popup is created against this object's transform.
        unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);
                
        alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        // With a delegate set, the alpha is restored and each remaining cell is handed to the
        // delegate's OnDestroyUnit.
        if (delegator != null)
        {
            mSlideAnimController.SetAlpha(1.0f);
            foreach (GameObject child in mScrollController.CellArray)
            {
                delegator.OnDestroyUnit(child);
            }
        }
    }

    // ===========================================================
    // Methods
    // ===========================================================
    /// <summary>
    /// ヘッダーを作成する
    /// </summary>
    private void CreateHeader()
    {
        // A header that already exists is reused.
        if (headerObject != null)
        {
            return;
        }
        headerObject = Instantiate(headerPrefab) as GameObject;
        headerObject.transform.parent = gameObject.transform;
        headerObject.transform.localPosition = Vector3.zero;

        headerView = headerObject.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this, ContentsHeaderViewController.ChangeType.Static);
        headerView.SetOffset(-50.0f, 290.0f);

        if (delegator != null)
        {
            delegator.OnCreateHeader(headerView);
        }
    }

    private void CreateUnits()
    {
        // The scroll list is reset before the delegate adds its cells, which is expected to happen
        // through AddList.
        mScrollController.Initialize();

        if (delegator != null)
        {
            delegator.OnCreateUnits();
        }
    }

    /// <summary>
    /// リストの要素を追加
    /// </summary>
    /// <param name="obj"></param>
    public void AddList(GameObject obj)
    {
        // Reparents the cell and points its select message at RecievedCellMessage on this object.
        // The object must carry a UIScrollCellController.
        obj.transform.parent = gameObject.transform;
        UIScrollCellController scrollCell = obj.GetComponent<UIScrollCellController>();
        scrollCell.targetObject = gameObject;
        scrollCell.selectMessage = "RecievedCellMessage";
        mScrollController.AddCell(scrollCell);
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="animated"></param>
    public void Initialize(bool animated)
    {
        if (!isInitialized)
        {
            gameObject.SetActive(true);
            CreateHeader();
            CreateUnits();

            // Snaps to hidden so the Show below slides in from the hidden state.
            mSlideAnimController.Hide(false, null);

            isInitialized = true;
        }

        if (delegator != null)
        {
            delegator.BeforeInitialize();
        }

        // Scrolling stays locked until showedCallback unlocks it.
        mScrollController.OnLock();

        headerView.Show(animated);
        // Every DeckedBlinker instance shows at full opacity and size during the slide-in, and
        // showedCallback turns blinking back on.
        DeckedBlinker.Disabled = true;

        mSlideAnimController.Show(animated, showedCallback);
        alphaAnimation.StartAppear(null);
    }

    public void Finish(bool animated)
    {
        // Scrolling is stopped and locked, and the detail is closed. hidedCallBack unlocks
        // scrolling once the hide finishes.
        mScrollController.Stop();
        mScrollController.OnLock();

        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        unitDetailView.Close();
        alphaAnimation.StartDisappear(null);
        mSlideAnimController.Hide(animated, hidedCallBack);
    }

    public void Truncate()
    {
        if (delegator == null) return;

        mSlideAnimController.SetAlpha(1.0f);

        // The list is cloned because Clear empties it. Each cell is either passed to OnRemoved or
        // added back through AddList, so kept cells keep their order. For example, cells A, B, C
        // with B truncatable leave A, C.
        var list = mScrollController.CellArray.Clone() as ArrayList;
        mScrollController.Clear();
        foreach (GameObject child in list)
        {
            if (delegator.CanTruncate(child))
            {
                delegator.OnRemoved(child);
            }
            else
            {
                AddList(child);
            }
        }

        // Returns to the hidden state instantly after the alpha reset above.
        mSlideAnimController.Hide(false, null);
    }

    /// <summary>
    /// アニメーション終了後のコールバック
    /// </summary>
    private void showedCallback()
    {
        DeckedBlinker.Disabled = false;
        mScrollController.OffLock();
        if (delegator != null) delegator.OnFinishShowAnimation();
    }

    /// <summary>
    /// アニメーション終了後のコールバック
    /// </summary>
    private void hidedCallBack()
    {
        mScrollController.OffLock();
        if (delegator != null) delegator.OnFinishHideAnimation();
    }

    public void RecievedCellMessage(GameObject obj)
    {
        // Taps are ignored during delegate animation and while the detail popup is open.
        if (delegator != null && delegator.IsAnimation())
        {
            return;
        }
        if (unitDetailView.isOpen)
        {
            return;
        }
        
        if (delegator != null) delegator.OnCellTouch(obj);
    }

    public void RecievedCellLongMessage(GameObject obj)
    {
        if (delegator != null && delegator.IsAnimation())
        {
            return;
        }

        // A long press opens the detail popup, and the delegate's OnModified receives the cell
        // once the popup closes.
        OpenUnitDetailView(obj, () =>
        {
            if (delegator != null)
            {
                delegator.OnModified(obj);
            } 
        });
    }

    public void OpenUnitDetailView(GameObject obj, Action whenClosed)
    {

        if (delegator != null && delegator.IsAnimation())
        {
            return;
        }

        if (unitDetailView.isOpen)
        {
            return;
        }

        // Two cell kinds are recognised. A deck-edit removal item, or any other object, opens
        // nothing, and whenClosed is then never called.
        CommonUnitCellController unit = obj.GetComponent<CommonUnitCellController>();
        if (unit != null)
        {
            unitDetailView.Open(unit.unitModel, whenClosed);
            return;
        }
        UnitDeckEditItemController deckCell = obj.GetComponent<UnitDeckEditItemController>();
        if (deckCell != null && !deckCell.IsRemoveItem)
        {
            unitDetailView.Open(deckCell.unitModel, whenClosed);
            return;
        }
    }

    public void ChangeMessage()
    {
        if (delegator != null && delegator.IsAnimation())
        {
            return;
        }
        if (unitDetailView.isOpen)
        {
            return;
        }
        MenuManager.Instance.PlaySeDecide();
        // Unlike the guards above, this call needs a delegate set by Setup.
        delegator.OnSort();
    }

    public void TopMessage()
    {
        if (delegator != null && delegator.IsAnimation())
        {
            return;
        }
        if (unitDetailView.isOpen)
        {
            return;
        }

        mScrollController.Top(true);
    }


    /// <summary>
    /// 一覧をソートする。
    /// </summary>
    /// <param name="_sortType"></param>
    /// <param name="_comparer"></param>
    public void Sort(GameUtility.SortType _sortType, System.Collections.IComparer _comparer)
    {
        // The type and comparer are stored for ReSort, and the header's change button sprite is
        // updated to match the sort type.
        sortType = _sortType;
        comparer = _comparer;
        Sort(GameUtility.GetSortSpriteName(sortType), this.comparer);
    }

    public void SortRange(int _index, int count, GameUtility.SortType _sortType, System.Collections.IComparer _comparer)
    {
        sortType = _sortType;
        comparer = _comparer;
        // Only count cells starting at _index are reordered.
        SortRange(GameUtility.GetSortSpriteName(sortType), _index, count, comparer);
    }

    public void ReSort()
    {
        Sort(GameUtility.GetSortSpriteName(sortType), comparer);
    }

    public void ReSortRange(int _index, int count)
    {
        SortRange(GameUtility.GetSortSpriteName(sortType), _index, count, comparer);
    }

    /// <summary>
    /// トップに戻る
    /// </summary>
    public void Top(bool animated)
    {
        mScrollController.Top(animated);
    }

    private void Sort(string spriteName, System.Collections.IComparer sorter)
    {
        mScrollController.Sort(sorter);
        headerView.SetChangeButtonSprite(spriteName);
    }

    private void SortRange(string spriteName, int _index, int count, System.Collections.IComparer sorter)
    {
        mScrollController.SortRange(_index, count, sorter);
        headerView.SetChangeButtonSprite(spriteName);
    }

    /// <summary>
    /// バックメッセージへの反応。
    /// </summary>
    /// <returns></returns>
    public bool BackMessage()
    {
        // Back is decided entirely by the detail popup.
        return unitDetailView.BackMessage();
    }

    public void Setup(UnitCommonListViewDelegate _delegator, GameUtility.SortType _sortType, System.Collections.IComparer _comparer)
    {
        delegator = _delegator;
        sortType = _sortType;
        // Only stores the sort state. Nothing is sorted until Sort or ReSort is called.
        comparer = _comparer;
    }

    public void ForEach(System.Action<GameObject> action)
    {
        if (action == null)
        {
            return;
        }

        // Runs over the cells currently in the scroll list. A null action does nothing.
        foreach (GameObject child in mScrollController.CellArray)
        {
            action(child);
        }
    }

}
