/*
 * Builds and shows the scrollable list of dungeon cells and passes a tapped dungeon's id to the
 * handler given through AttachHandler. Initialize rebuilds the cells only when the mode changes
 * between tutorial and normal or a refresh was requested, then locks input and slides the cells
 * and header in; the show and hide callbacks release the lock. ChangeMessage switches between the
 * normal and special lists through a hide, rebuild and show sequence, and the chosen type lives in
 * a static field, so it carries over to later instances. During the tutorial, tutorial progress
 * limits the cells, the taps and list switching.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonListController : UIViewController,IContentsHeaderView {

    const string TAG = "DungeonListController";
    public delegate void SelectDungeonHandler(int dungeonId);
    
    public GameObject headerPrefab;                     // ヘッダー
    ContentsHeaderViewController headerView;            // ヘッダー
    UIScrollViewController mScrollController;
    UISlideAnimController mSlideAnimController;
    /// <summary>
    /// -1 means nothing is built yet, 0 the tutorial list and 1 the normal or special list;
    /// Initialize rebuilds only when the wanted value differs from this.
    /// </summary>
    int loadType = -1;
    /// <summary>
    /// Only the non-showAll path of CreateDungeon fills this; showedCallback searches it for the
    /// last selected dungeon.
    /// </summary>
    int[] dungeonList = null;
    SelectDungeonHandler selectDungeonHandler = null;
    /// <summary>
    /// This is static, so the last chosen list type stays across screens and instances.
    /// </summary>
    static GameUtility.DungeonType mDungeonType = GameUtility.DungeonType.Normal;

    public void AttachHandler(SelectDungeonHandler m)
    {
        selectDungeonHandler = m;
    }

    void OnDestroy()
    {
        // Drops the handler so the destroyed list no longer holds it.
        selectDungeonHandler = null;
    }

    protected override void Awake()
    {
        base.Awake();
        
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();
    }

    protected override void Start()
    {
        CreateHeader();
        base.Start();
     }

    void CreateHeader()
    {
        // ヘッダー生成
        GameObject obj = Instantiate(headerPrefab) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        headerView = obj.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this,ContentsHeaderViewController.ChangeType.Slide);
        ChangeHeaderTitle();
        ChangeButtonSprite();
    }

    void CreateDungeon()
    {
        // Called before any cells are added, on every rebuild.
        mScrollController.Initialize();
        // 表示調整フラグ
        // trueなら全て表示
        bool showAll = GameManager.Instance.ShowAllDungeon;
       if(showAll)
        {
            List<DungeonMasterModel> list = MasterManager.Instance.GetDungeonList(mDungeonType);
            // Sorting a copy leaves the list returned by MasterManager in its own order; cells are
            // added from the highest seq to the lowest.
            List<DungeonMasterModel> list2 = new List<DungeonMasterModel>(list);
            list2.Sort(delegate(DungeonMasterModel m1,DungeonMasterModel m2)
            {
                return m2.seq.CompareTo(m1.seq);
            });
            foreach(var model in list2)
            {
                AddList(model.id);
            }
        }
        else
        {
            // 好ましくないですが、小細工です
            dungeonList = (mDungeonType == GameUtility.DungeonType.Normal) ? UserManager.Instance.GetShowNormalDungeons() : UserManager.Instance.GetShowSpecialDungeons();
            // Ids are added in the order UserManager returns them for the current mDungeonType.
            foreach(var id in dungeonList)
            {
                AddList(id);
            }
        }
        // スライド表示の処理を追加
        mSlideAnimController.SetCell(mScrollController.CellArray);
    }

    void CreateTutorialDungeon()
    {
        mScrollController.Initialize();

        // 全表示ではなくテーブルにあるデータごとにマスター情報から呼び出す
        List<DungeonMasterModel> list = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Tutorial);
        foreach(var model in list)
        {
            // Tutorial cells always come from the Tutorial type, whatever mDungeonType holds, and
            // their NEW marker is hidden.
            GameObject obj = AddList(model.id);
            DungeonCellController cell = obj.GetComponent<DungeonCellController>();
            cell.SetTutorial();
        }

        mSlideAnimController.SetCell(mScrollController.CellArray);
    }

    GameObject AddList(int id)
    {   
        GameObject obj = MenuFactory.Instance.CreateDungeonCell(id);
        obj.transform.parent = gameObject.transform;
        // コールバック用に指定しておく
        UIScrollCellController cellController = obj.GetComponent<UIScrollCellController>();
        // AddCell registers each cell in the order this method is called, which is the order of
        // the loops above.
        cellController.targetObject = gameObject;
        // 登録作業
        mScrollController.AddCell(cellController);
        return obj;
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        // A pending refresh resets loadType so the branches below rebuild even when the mode is
        // unchanged; the flag is cleared so the next Initialize does not rebuild again.
        if(MenuManager.Instance.NeedDungeonRefresh)
        {
            MenuManager.Instance.NeedDungeonRefresh = false;
            loadType = -1;
        }

        if(GameManager.Instance.IsPlayTutorial)
        {
            if(loadType != 0)
            {
                loadType = 0;
                CreateTutorialDungeon();
                // New cells are first put into their hidden state without animation, so the Show
                // below slides them in from there.
                mSlideAnimController.Hide( 0, false, null );
            }
        }
        else
        {
            if(loadType != 1)
            {
                loadType = 1;
                CreateDungeon();
                mSlideAnimController.Hide( 0, false, null );
            }
        }
        // インシャライズはlockを掛けておき、初期化後にロックを解除(タップエリアが0設定になっているなど)
        mScrollController.OnLock();
        headerView.Show(animated);
        // Shows from the current top visible index; showedCallback releases the lock set above.
        mSlideAnimController.Show( mScrollController.GetShowTopIndex(), animated, showedCallback );
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        // Scrolling is stopped before the cells slide out, and hidedCallBack releases the lock
        // afterwards.
        mScrollController.Stop();
        // ロックでInputを制御するため、フィニッシュ以降スライド系のアニメーションをさせる前でもロックさせておく
        mScrollController.OnLock();
        if(headerView != null)
        {
            headerView.Hide(animated);
        }
        mSlideAnimController.Hide( mScrollController.GetShowTopIndex(), animated, hidedCallBack );
    }

    void showedCallback()
    {
        mScrollController.OffLock();
        FinishShowAnimation();
        GameManager manager = GameManager.Instance;
        if( manager.IsPlayTutorial )
        {
            // 最初のダンジョンに指差しを追加
            bool showFlag = manager.IsFinishTutorial(GameUtility.TutorialState.DeckEdit400);
            showFlag = showFlag && !manager.IsFinishTutorial(GameUtility.TutorialState.DeckEdit411);
            if(showFlag)
            {
                GameObject obj = mScrollController.CellArray[0] as GameObject;
                manager.CreateTutorialArrow(GameUtility.Dir.Bottom,obj.transform,false);
            }
        }

        // チェック用(アイテム選択画面から)
        int lastDungeon = GameManager.Instance.LastSelectedDungId;
        // A dungeon chosen earlier is reopened once: the id is cleared at once, then passed on
        // only if dungeonList holds it and it is not cleared.
        if(lastDungeon != 0)
        {
            GameManager.Instance.LastSelectedDungId = 0;
            if(dungeonList != null)
            {
                foreach(var dungeonId in dungeonList)
                {
                    if(dungeonId == lastDungeon)
                    {
                        // クリア済みのダンジョンは反応させない
                        if(!UserManager.Instance.IsClearDungeon(dungeonId))
                        {
                            // selectDungeonHandler is called with no null check, so AttachHandler
                            // must have set it before the list is shown or tapped.
                            selectDungeonHandler(dungeonId);
                        }
                        break;
                    }
                }
            }
        }
    }

    void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    public void RecievedCellMessage(GameObject obj)
    {
        // Taps are ignored while IsAnimation reports true.
        if(IsAnimation()){return;}

        GameManager manager = GameManager.Instance;
        if(manager.IsPlayTutorial)
        {
            // ダンジョンとパーティ編成のチュートリアルの直後だったら
            if(!manager.IsFinishTutorial(GameUtility.TutorialState.DeckEdit402))
            {
                // In the tutorial a tap goes through only after DeckEdit402 is finished and before
                // BreakDungeon2 is finished.
                return;
            }
            // 召喚チュートリアルの後にはダンジョンへ
            if(manager.IsFinishTutorial(GameUtility.TutorialState.BreakDungeon2))
            {
                return;
            }
        }
        MenuManager.Instance.PlaySeDecide();
        DungeonCellController cell = obj.GetComponent<DungeonCellController>();
        selectDungeonHandler(cell.Id);
    }

    public void RecievedCellLongMessage(GameObject obj)
    {
        if(IsAnimation()){return;}
        
    }

    public void ChangeMessage()
    {
        if(IsAnimation()){return;}
        // The change button does nothing during the tutorial.
        if(GameManager.Instance.IsPlayTutorial)// チュートリアル中には無効
        {
            return;
        }
        MenuManager.Instance.PlaySeDecide();
        ChangeList();
    }

    public void TopMessage()
    {
        if(IsAnimation()){return;}
        mScrollController.Top(true);
    }
    
#region ChangeList
    /// <summary>
    /// Input stays locked from here until ChangeListShowCallBack, across the hide, rebuild and
    /// show.
    /// </summary>
    void ChangeList()
    {
        mScrollController.Stop();
        if(headerView != null)
        {
            headerView.Hide(true);
        }
        mSlideAnimController.Hide( mScrollController.GetShowTopIndex(), true, ChangeListHideCallBack);
        mScrollController.OnLock();
    }

    void ChangeListHideCallBack()
    {
        // Normal becomes Special, and any other value becomes Normal.
        if(mDungeonType == GameUtility.DungeonType.Normal)
        {
            mDungeonType = GameUtility.DungeonType.Special;
        }
        else
        {
            mDungeonType = GameUtility.DungeonType.Normal;
        }
        CreateDungeon();
        ChangeHeaderTitle();
        ChangeButtonSprite();

        headerView.Show(true);
        // Rebuilt cells are set hidden without animation, so the Show that follows slides them in.
        mSlideAnimController.Hide( mScrollController.GetShowTopIndex(), false, null );
        mSlideAnimController.Show( mScrollController.GetShowTopIndex(), true, ChangeListShowCallBack );
    }

    void ChangeListShowCallBack()
    {
        mScrollController.OffLock();
    }

    void ChangeHeaderTitle()
    {
        // Normal gets "mhd_f_nd" and every other type gets "mhd_f_ed".
        if(mDungeonType == GameUtility.DungeonType.Normal)
        {
            headerView.SetTilte("mhd_f_nd");
        }
        else
        {
            headerView.SetTilte("mhd_f_ed");
        }
    }
   
    void ChangeButtonSprite()
    {
        // Special is tested here, so every type other than Special gets "mhd_b_event".
        if(mDungeonType == GameUtility.DungeonType.Special)
        {
            headerView.SetChangeButtonSprite("mhd_b_nomal");
        }
        else
        {
            headerView.SetChangeButtonSprite("mhd_b_event");
        }
    }
#endregion

#region RefreshList
    void RefreshList()
    {
        // Hides, rebuilds, then shows from index 0 instead of the previous top;
        // ChangeListShowCallBack releases the scroll lock.
        mSlideAnimController.Hide( mScrollController.GetShowTopIndex(), true, ()=>
        {
            CreateDungeon();
            mSlideAnimController.Hide( mScrollController.GetShowTopIndex(), false, null );
            mSlideAnimController.Show( 0, true, ChangeListShowCallBack );
        });
    }
#endregion
}
