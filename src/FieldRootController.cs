/*
 * Manages the game board as two panels of cells, one for the area in play and one for the next
 * area, and slides them sideways when play moves on to a new area. The front of the panel queue
 * supplies the grid that GetField and the highlight helpers use. GoNextArea removes objects, the
 * slate and items, then Update runs either a stepped slide or, for the last area, one long slide.
 * When the slide ends the queue is rotated and the caller's callback runs. The class also places
 * random field objects, weighted field items and the slate on free cells, checks that units can
 * still move, and restores these from saved play data on resume. BuildFields has to run before
 * anything that reads the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FieldRootController : GameMainSubController
{
	// マス目群（2次元配列で管理）.
	private	GameObject[,] fields;
	
    /// <summary>
    /// Holds two panels after BuildFields. The front one is the area in play and the second is the
    /// one that slides in next; MovedSetPanelPosition rotates them after each move.
    /// </summary>
    private Queue<FieldPanel> fieldPanelQue = new Queue<FieldPanel>();
    public delegate void FieldRootHandler();
    /// <summary>
    /// Set by GoNextArea and invoked when either area animation finishes. It is not cleared
    /// afterwards, so it stays in place until the next GoNextArea replaces it.
    /// </summary>
    private FieldRootHandler finishNextAreaAnimation;
    public AudioClip moveSE;

	// 次エリアに行く際のアニメーション
	private bool isAreaMoveAnimation;
	/// <summary>
	/// Shared by both area animations. Each one resets it to zero before it starts, and the stepped
	/// move also resets it between a slide and a pause.
	/// </summary>
	private float areaMoveAnimationTimer;
	private readonly float areaMoveAnimationTime = 0.3f;			
    /// <summary>
    /// One cell pitch. A normal area move slides FIELD_ROW of these, one step at a time.
    /// </summary>
    private readonly float areaMoveLength = GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET;
    private readonly float areaMoveIntervalTime = 0.2f;	
	/// <summary>
	/// Distance already applied in the current slide, so each frame moves the panels by the
	/// difference rather than by the total.
	/// </summary>
	private float beforeMoveLength;
	/// <summary>
	/// True while a step is sliding and false during the pause between steps.
	/// </summary>
	private bool areaMoveCounter;
	/// <summary>
	/// Steps finished in the current move; the move ends when this reaches FIELD_ROW.
	/// </summary>
	private int areaMoveCount;
	
	// 最終エリアメッセージを出す際の演出
	private readonly float lastAreaMoveAnimationTime = 2.4f;
	/// <summary>
	/// Set instead of isAreaMoveAnimation when moving into the last area, which covers the whole
	/// panel width in one 2.4 second ease.
	/// </summary>
	private	bool isLastAreaMoveAnimation;
	
	// 移動可能範囲切り替え用ヘルパー
	private	MoveRangeHelper moveRange;

    /// <summary>
    /// GetFieldItemPos stops adding items once this many are on the board.
    /// </summary>
    private const int FIELD_ITEM_MAX_NUM = 1;	// 一度に出現するアイテム数
    /// <summary>
    /// Indexed by board column and row, not by panel. It is allocated on the first CreateFieldItem,
    /// so null means no item has been placed yet.
    /// </summary>
    private FieldItemController[,] fieldItems;
    /// <summary>
    /// Item created by CreateFieldItem but not yet shown; ShowFieldItem shows it and then clears
    /// this.
    /// </summary>
    private FieldItemController currentFieldItem;
    
    // スレート切り替え用情報
	private GameUtility.Number2 slateIndex = GameUtility.Number2.Empty;
    private FieldController slateField;

    private static string TAG = "FieldRootController";

    protected override void Awake() {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start () {
		base.Start();
    }

    /// <summary>
    /// Creates panel 0 at the origin and panel 1 one panel width to the left, each filled with
    /// cells at gameMain.FieldDefaultPos. It then points fields at panel 0's grid. Until this runs,
    /// GetField returns null.
    /// </summary>
    public void BuildFields()
    {
        FieldPanel curentPanel = new FieldPanel(gameObject, 0, gameMain.FieldDefaultPos);
        fieldPanelQue.Enqueue(curentPanel);

        FieldPanel nextPanel = new FieldPanel(gameObject, 1, gameMain.FieldDefaultPos);
        fieldPanelQue.Enqueue(nextPanel);

        fields = curentPanel.fields;
    }
    // Update is called once per frame
	void Update()
	{
		float dt = Time.deltaTime;
		
		// GoNextAreaMove turns on only one of the two animations at a time, and they share the
		// timer and beforeMoveLength.
		AreaMoveAnimation(dt);
		LastAreaMoveAnimation(dt);
	}

    // エリア移動アニメーション
    private void AreaMoveAnimation(float deltaTime) {
		if(!isAreaMoveAnimation) return;

		areaMoveAnimationTimer += deltaTime;
		// Alternates between slides and pauses: each slide eases one cell pitch over 0.3 seconds,
		// then 0.2 seconds pass before the next slide.
		if(areaMoveCounter) {//エリア移動中
			if(areaMoveAnimationTimer < areaMoveAnimationTime) {
				// Ease-out on a quarter sine wave. At half of areaMoveAnimationTime the angle is
				// 45 degrees, so amount is about 0.707 of areaMoveLength, and near the end it
				// approaches the full pitch. Only the change since the previous frame is added, so
				// both panels move by the same amount in positive x.
				float amount = Mathf.Sin( 90 * areaMoveAnimationTimer / areaMoveAnimationTime * Mathf.Deg2Rad ) * areaMoveLength;
				float diff = amount - beforeMoveLength;
				beforeMoveLength = amount;
                foreach (FieldPanel panel in fieldPanelQue)
                {
                    Vector3 pos = panel.panel.transform.localPosition;
                    panel.panel.transform.localPosition = new Vector3(pos.x + diff, pos.y, pos.z);
                }
            }
            else {//移動区間を進み終わった
				// The frame that crosses the step time adds no movement; the exact final positions
				// come from MovedSetPanelPosition at the end of the whole move.
				areaMoveCount++;
				// After FIELD_ROW steps the panels have moved one full panel width, which is the
				// gap SetPosition leaves between the two panels.
				if(areaMoveCount == GameUtility.FIELD_ROW) {//移動終了
                    MovedSetPanelPosition();
					
					areaMoveAnimationTimer = 0f;
					isAreaMoveAnimation = false;
                    if (finishNextAreaAnimation != null) {
                        finishNextAreaAnimation();
                    }
                }
                else {//移動途中
					areaMoveAnimationTimer = 0f;
					areaMoveCounter = false;
				}
			}
		}
		else {//エリア移動間
			// When the pause is over, the move sound plays and the units are told to start their
			// next step. The slide then resumes with a fresh distance and timer. The first step's
			// sound and start come from GoNextAreaMove instead.
			if(areaMoveAnimationTimer > areaMoveIntervalTime) {
                SoundManager.Instance.PlayOneShot(moveSE);
                gameMain.UnitRoot.StartAreaMove();
				areaMoveCounter = true;
				beforeMoveLength = 0f;
				areaMoveAnimationTimer = 0f;
			}
		}
	}
	
	// 最終エリア移動アニメーション
	private void LastAreaMoveAnimation(float deltaTime) {
		if(!isLastAreaMoveAnimation) return;
		
		areaMoveAnimationTimer += deltaTime;
		if(areaMoveAnimationTimer < lastAreaMoveAnimationTime) {
			// Same quarter-sine ease, but the full width of FIELD_ROW pitches is covered in one
			// 2.4 second slide. For example, at 1.2 seconds the panels have moved about 0.707 of
			// that width.
			float amount = Mathf.Sin( 90 * areaMoveAnimationTimer / lastAreaMoveAnimationTime * Mathf.Deg2Rad ) * (areaMoveLength * GameUtility.FIELD_ROW);
			float diff = amount - beforeMoveLength;
			beforeMoveLength = amount;
            foreach (FieldPanel panel in fieldPanelQue)
            {
                Vector3 pos = panel.panel.transform.localPosition;
                panel.panel.transform.localPosition = new Vector3(pos.x + diff, pos.y, pos.z);
            }
        }
        else {
            MovedSetPanelPosition();
			
			areaMoveAnimationTimer = 0f;
			isLastAreaMoveAnimation = false;
            if (finishNextAreaAnimation != null) {
                finishNextAreaAnimation();
            }
        }
	}

    // 次フィールド完成
    private void MovedSetPanelPosition()
    {
        // Moves the old current panel to the back; with two panels this swaps them. The panel that
        // slid in becomes index 0 at x 0, and the old one goes back one width to the left, ready
        // to serve as the next area. fields is then pointed at the new front grid, which every
        // GetField caller relies on.
        FieldPanel oldPanel = fieldPanelQue.Dequeue();
        fieldPanelQue.Enqueue(oldPanel);
        int index = 0;
        foreach (FieldPanel panel in fieldPanelQue)
        {
            panel.SetPosition(index);
            if (index == 0)
            {
                fields = panel.fields;
            }
            index++;
        }
    }

    // 作りかけフィールド系復帰
    public void ResumeFieldItem() {
        // Saved ids are indexed [col, row], and ids of zero or less mean no item. Each item is
        // shown right after it is created, because ShowFieldItem only shows the item created most
        // recently.
        int[,] prevFieldItemList = GamePlayManager.Instance.ResumeFieldItem;
        for(int col = 0; col < GameUtility.FIELD_COL; col++) {
            for(int row =0; row < GameUtility.FIELD_ROW; row++) {
                int id = prevFieldItemList[col, row];
                if(id <= 0) continue;
                CreateFieldItem(id, col, row);
				ShowFieldItem();
            }
        }
    }
    public void ResumeFieldObject() {
        int[,] prevFieldObjectList = GamePlayManager.Instance.ResumeFieldObject;
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                // Saved values are cast to FieldObject and None cells are skipped. Objects are
                // attached to the current grid's cells, then all of them are shown without
                // animation after the loop.
                GameUtility.FieldObject id = (GameUtility.FieldObject)prevFieldObjectList[col, row];
                if (id == GameUtility.FieldObject.None) continue;

                GameObject field = GetField(col, row);
                FieldController fieldController = field.GetComponent<FieldController>();
                fieldController.SetFieldObject(GameFactory.Instance.CreateFieldObj(id));
            }
        }
		ShowFieldObject(false);
    }
    public void ResumeSlate()
    {
        GameUtility.Number2 slatePos = GamePlayManager.Instance.ResumeSlateIndex;
        // Restores a slate only when the saved index is not Empty, placing it on the current grid
        // as a continued slate.
        if (slatePos.IsEmpty) return;

        GameObject field = GetField(slatePos.col, slatePos.row);
        slateField = field.GetComponent<FieldController>();
        slateField.SetSlate(true);
        slateIndex = slatePos;
    }

    /// <summary>
    /// Built on first use, so gameMain.UnitRoot has to be available by then.
    /// </summary>
    public MoveRangeHelper MoveRange
    {
        get
        {
            if (moveRange == null)
            {
                moveRange = MoveRangeHelper.Build(gameMain.UnitRoot, this);
            }
            return moveRange;
        }
    }

    /// <summary>
    /// Returns false as soon as any unit in the list would be unable to move after an object is
    /// placed at fCol,fRow. When canMove is false, that cell is marked CanNotMove in the unit's map
    /// before MoveRange is asked; when it is true, the map is used as returned.
    /// </summary>
    private bool CanMove(List<UnitController> units, int fCol, int fRow, bool canMove)
    {
        bool canUnitMove = true;
        foreach (var unit in units)
        {
            MoveRangeHelper.ObjType[,] map = MoveRange.GetFieldMap(unit.Uid, unit.Stand);
            if (!canMove)
            {
                map[fCol, fRow] = MoveRangeHelper.ObjType.CanNotMove;
            }
            GameUtility.Number2 unitIndex = gameMain.UnitRoot.GetIndexFromUid(unit.Uid);
            if (!MoveRange.CanMove(unit, unitIndex.col, unitIndex.row, map))
            {
                canUnitMove = false;
                break;
            }
        }
        return canUnitMove;
    }
    /// <summary>
    /// A candidate cell for a field object: its controller plus its board position, so SetFieldObj
    /// can test movement by index.
    /// </summary>
    private struct StFieldData
    {
        public FieldController field;
        public int col;
        public int row;
        public StFieldData(FieldController _field, int _col, int _row) { 
            field = _field;
            col = _col;
            row = _row;
        }
    }
    // 指定位置の候補マスを作る
    private List<StFieldData> GetFields(int pos)
    {
        // Reads the front panel directly, which is the same grid that fields points at.
        FieldPanel cur = fieldPanelQue.ToArray()[0];
        List<StFieldData> fields = new List<StFieldData>();
        // Each mask is indexed [col, row] and chosen by the area's pos value, 0 to 3. block1
        // allows every cell; the others allow only the cells marked true.
        bool[,] block1 = {{true, true, true, true},		// ブロック１	
                          {true, true, true, true},		
		                  {true, true, true, true},
		                  {true, true, true, true}};
        bool[,] block2 = {{false, false, false, false},	    // ブロック２
                          {false,  true,  true, false},	
		                  {false,  true,  true, false},
		                  {false, false, false, false}};
        bool[,] block3 = {{false,  false, true, false},	    // ブロック３
                          {false,  true,  true, false},	
		                  {false,  true,  true, false},
		                  {false,  true, false, false}};
        bool[,] block4 = {{false, true, true, false},	    // ブロック４
                          {false, true, true, false},	
		                  {false, true, true, false},
		                  {false, true, true, false}};
        bool[][,] blocks = {block1, block2, block3, block4};
        bool[,] fieldBlock = blocks[pos];
        
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            // A cell is kept only if the mask allows it and it has no unit, field item or slate.
            if (!fieldBlock[col, row]) continue;                        // ブロック外
            if (gameMain.UnitRoot.GetUnit(col, row) != null) continue;  // ユニットいる
            if (ExistFieldItem(col, row)) continue;                     // フィールドアイテムある
            FieldController field = cur.fields[col, row].GetComponent<FieldController>();
            if (field.Slate != null) continue;                          // スレートある
            fields.Add(new StFieldData(field, col, row));
        }

        return fields;
    }
    public void SetFieldObj()
    {
        // Objects are placed only outside battle and the tutorial, and only when the area defines
        // an objects entry.
        if (GamePlayManager.Instance.IsBattle || GameManager.Instance.IsPlayTutorial) return;

        AreaMasterModel area = GamePlayManager.Instance.Area;
        FieldObjModel mod = area.objects;
        if (mod == null) return;

        List<StFieldData> fields = GetFields(mod.pos);
        // Random.Range on ints excludes the upper bound, so adding one makes max inclusive: min 1
        // and max 3 give 1, 2 or 3 objects.
        int num = Random.Range(mod.min, mod.max + 1);
        // loop advances only when an object is placed, but every pass removes its candidate. The
        // loop therefore ends when enough objects are placed or when candidates run out.
        for (int loop = 0; loop < num && fields.Count > 0; )
        {
            int fieldsIndex = Random.Range(0, fields.Count);
            StFieldData data = fields[fieldsIndex];
            // 候補削除
            fields.RemoveAt(fieldsIndex);
            // 発生後もフィールドは移動可能
            List<UnitController> playerUnits = gameMain.UnitRoot.GetPlayerUnits();
            // A cell is skipped if placing this kind of object there would leave any player unit,
            // or any enemy unit, unable to move.
            if (!CanMove(playerUnits, data.col, data.row, FieldObjController.ChkCanMove(mod.objId))) continue;
            List<UnitController> enemyUnits = gameMain.UnitRoot.GetEnemyUnits();
            if (!CanMove(enemyUnits, data.col, data.row, FieldObjController.ChkCanMove(mod.objId))) continue;
            
            // 生成
            GameObject obj = GameFactory.Instance.CreateFieldObj(mod.objId);
            data.field.SetFieldObject(obj);
            ++loop;
        }
    }
	/// <summary>
	/// Does nothing in battle or the tutorial, matching SetFieldObj.
	/// </summary>
	public void ShowFieldObject(bool animated)
    {
        if (GamePlayManager.Instance.IsBattle || GameManager.Instance.IsPlayTutorial) return;

        for(int col = 0; col < GameUtility.FIELD_COL;col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            GameObject field = GetField(col, row);
            FieldController fieldController = field.GetComponent<FieldController>();
            fieldController.ShowFieldObject(animated);
        }
    }

    /// <summary>
    /// Returns whether any object was removed; GoNextArea uses this to wait 0.3 seconds for the
    /// removal.
    /// </summary>
    public bool RemoveFieldObj(bool animated)
    {
        if (GamePlayManager.Instance.IsBattle || GameManager.Instance.IsPlayTutorial) return false;

        FieldPanel cur = fieldPanelQue.ToArray()[0];
        bool isExist = false;
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            GameObject field = cur.fields[col, row];
            FieldController fieldController = field.GetComponent<FieldController>();
            if (fieldController.FieldObj != null)
            {
                fieldController.RemoveFieldObj(animated);
                isExist = true;
            }
        }
        return isExist;
    }

    public FieldItemController[,] FieldItems { get { return fieldItems; } }

    /// <summary>
    /// Clears the pending item first, so a later ShowFieldItem does nothing when no item is
    /// created. No items appear in the last area or when the floor has no item list.
    /// </summary>
    public void SetFieldItem(bool isFirstTurn, bool isLastArea) {
        currentFieldItem = null;
        if(isLastArea) return;

        FloorMasterModel floor = GamePlayManager.Instance.FloorModel;
        FieldItemModel[] fieldItemList = floor.fieldItems;
        if(fieldItemList == null) return;
        // On the first turn of a floor with fItemFlg above zero, an item is guaranteed. Otherwise
        // Random.Range(0, 100) gives 0 to 99, so fItemProb 30 means a 30 percent chance.
        if (!isFirstTurn || floor.fItemFlg <= 0)
        {
            int rand = Random.Range(0, 100);
            if (rand >= floor.fItemProb) return;
        }

        GameUtility.Number2 pos = GetFieldItemPos(floor, isFirstTurn);
        if (pos.IsEmpty) return;

        int id = GetFieldItemId(fieldItemList);
        // The new item stays pending in currentFieldItem until ShowFieldItem is called.
        CreateFieldItem(id, pos.col, pos.row);
    }

	public void ShowFieldItem() {
        if(currentFieldItem == null)  return;
        currentFieldItem.Show();
        currentFieldItem = null;
    }

    private GameUtility.Number2 GetFieldItemPos(FloorMasterModel floor, bool isFirstTurn)
    {
        // First-turn placement uses two fixed tables of four (col, row) pairs. fItemPos picks the
        // table, and 0 means a random choice of 1 or 2. The pair is returned directly, without the
        // free-cell search and item count below.
        if (isFirstTurn && floor.fItemFlg > 0)
        {
            int[,] enableCols = { { 0, 3 }, { 0, 2 }, { 1, 2 }, { 2, 2 } };
            int[,] enableRows = { { 1, 1 }, { 2, 1 }, { 3, 1 }, { 3, 0 } };
            
            int pattern = floor.fItemPos;
            if(pattern == 0) pattern = Random.Range(1, 3);

            if(pattern == 1) {
                int rand = Random.Range(0, 4);
                int col = enableCols[rand, 0];
                int row = enableCols[rand, 1];
                return new GameUtility.Number2( col, row);
            }
            else {
                int rand = Random.Range(0, 4);
                int col = enableRows[rand, 0];
                int row = enableRows[rand, 1];
                return new GameUtility.Number2( col, row);
            }
        }

        // Otherwise this counts the items already on the board and collects cells with no item,
        // unit, object or slate. With FIELD_ITEM_MAX_NUM at 1, a single existing item makes this
        // return Empty.
        int count = 0;
        List<GameUtility.Number2> enableFields = new List<GameUtility.Number2>();
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            if (fieldItems != null && fieldItems[col, row] != null) ++count;
            else if (gameMain.UnitRoot.GetUnit(col, row) == null) {
                GameObject field = GetField(col, row);
                FieldController fieldController = field.GetComponent<FieldController>();
                if (fieldController.FieldObj == null && fieldController.Slate == null) {
                    enableFields.Add(new GameUtility.Number2( col, row));
                }
            }
        }
        if (count >= FIELD_ITEM_MAX_NUM || enableFields.Count < 1) return GameUtility.Number2.Empty;
        return enableFields[Random.Range(0, enableFields.Count)];
    }
    /// <summary>
    /// The item is parented to the root rather than to a panel, at FiledDefaultPos for that cell
    /// with z -0.5, whereas cells sit at z 0.
    /// </summary>
    private void CreateFieldItem(int id, int col, int row) {
        if (fieldItems == null)
            fieldItems = new FieldItemController[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];

        GameObject obj = GameFactory.Instance.CreateFieldItem(id);
        obj.transform.parent = gameObject.transform;
        Vector2 pos = FiledDefaultPos[col, row];
        obj.transform.localPosition = new Vector3(pos.x, pos.y, -0.5f);

        FieldItemController item = obj.GetComponent<FieldItemController>();
        fieldItems[col, row] = item;
        currentFieldItem = item;
    }
    /// <summary>
    /// Weighted pick using running totals. For example, weights 50, 30 and 20 give [50, 80, 100]; a
    /// roll of 65 fails 50, passes 80 and returns the second id. If the totals fall short of 100
    /// and the roll is above them, the last entry is returned. The array is expected to be
    /// non-empty.
    /// </summary>
    private int GetFieldItemId(FieldItemModel[] fItems) {
        int listLength = fItems.Length;
        int[] prob = new int[listLength];
        int index = 0;
        int stack = 0;
        foreach(FieldItemModel item in fItems) {
            stack += item.fItemProb;
            prob[index] = stack;
            index++;
        }
        int rand = Random.Range(0, 100);
        index = 0;
        foreach(int num in prob) {
            if(rand < num) {
                return fItems[index].fItemId;
            }
            index++;
        }
        return fItems[index - 1].fItemId;
    }
    public bool ExistFieldItem(int col, int row) {
        if (fieldItems == null) return false;

        FieldItemController item = fieldItems[col, row];
        return item != null;
    }
    /// <summary>
    /// Picks up an item: returns its id, hides it with animation and clears the cell. Returns 0
    /// only when the grid was never allocated; otherwise it expects an item in that cell, as
    /// ExistFieldItem reports.
    /// </summary>
    public int GetFieldItem(int col, int row) {
        if (fieldItems == null) return 0;

        FieldItemController item = fieldItems[col, row];
        int id = item.Id;
        item.Hide(true);
        fieldItems[col, row] = null;

        return id;
    }
    /// <summary>
    /// Hides and clears every item and returns whether any existed; GoNextArea waits 0.5 seconds
    /// when one did.
    /// </summary>
    private bool LostFieldItems(bool animated) {
        bool exist = false;
        for(int col = 0; col < GameUtility.FIELD_COL;col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            if (!ExistFieldItem(col, row)) continue;

            FieldItemController item = fieldItems[col, row];
            item.Hide(animated);
            fieldItems[col, row] = null;
            exist = true;
        }
        return exist;
    }
	
	public GameUtility.Number2 SlateIndex { get {return slateIndex; } }
    // スレートセット
    public void SetSlate()
    {
        SetSlateExec(false);
    }
    
    // 継続時のスレート復帰
    public void SetSlate4Continue()
    {
        // On continue, an existing slate is removed without animation and placed again on a new
        // random cell. If no slate existed, none is added.
        bool isLost = LostSlate(false);         // 復帰するスレートがあるかも
        if (isLost) SetSlateExec(true);
    }
    
    // スレート配置実行
    private void SetSlateExec(bool isContinue)
    {
        if (!isContinue)
        {
            // Normal placement is skipped in the last area or when GamePlayManager.ShowSlate()
            // returns false.
            if (GamePlayManager.Instance.IsLastArea || !GamePlayManager.Instance.ShowSlate()) return;
        }

        GameUtility.Number2 pos = GetSlatePos();
        if(pos.IsEmpty) return;

        // In the first area, or on continue, the slate goes on the current grid. Otherwise it goes
        // on the matching cell of the second panel, the area about to slide in. The cell is still
        // chosen by checking units on the current board.
        GameObject field = (GamePlayManager.Instance.IsFirstArea || isContinue) ? GetField(pos.col, pos.row) : GetNextField(pos.col, pos.row);
        slateField = field.GetComponent<FieldController>();
        slateField.SetSlate( isContinue);
        slateIndex = pos;
    }
	
    // スレート位置決定
	private GameUtility.Number2 GetSlatePos()
    {
        List<GameUtility.Number2> enableFields = new List<GameUtility.Number2>();
        for(int col = 0; col < GameUtility.FIELD_COL;col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            if (gameMain.UnitRoot.GetUnit(col, row) != null) continue;
            // Field items rule out a cell only in the first area.
            if (GamePlayManager.Instance.IsFirstArea && ExistFieldItem(col, row)) continue;
            enableFields.Add(new GameUtility.Number2(col, row));
        }
        if (enableFields.Count < 1) return GameUtility.Number2.Empty;
        return enableFields[Random.Range(0, enableFields.Count)];
    }
	
	// スレートが存在するか
    public bool ExistSlate()
    {
        return (slateField != null);
    }
    
    // 指定位置にスレートがあるか
    public bool ExistSlate(int col, int row)
    {
        // Needs both a stored index and a live slate field to report a match.
        if ((slateIndex.IsEmpty) || (slateField == null)) return false;
        return (col == slateIndex.col && row == slateIndex.row);
}

	// スレート表示	演出用呼び出し
	public void ShowSlate(float delayTime = 0f)
    {
		// Calls ShowSlateExec by name after delayTime seconds. slateField must still be set when
		// that call happens, because ShowSlateExec uses it directly.
		Invoke("ShowSlateExec", delayTime);
    }
	
	private void ShowSlateExec()
	{
		slateField.ShowSlate();
    }
    
    // スレート取得
	public void GetSlate(GameUtility.UnitStand stand)
    {
        // Tells GamePlayManager about the pickup before the field handles it, then clears
        // slateField and slateIndex so both ExistSlate overloads report false.
        if (slateField == null) return;
        GamePlayManager.Instance.GetSlate(stand);
        slateField.GetSlate( stand);
        slateField = null;
        slateIndex = GameUtility.Number2.Empty;
    }
	
	// スレート除去
	private bool LostSlate(bool animated)
    {
        // Returns whether a slate was removed; GoNextArea and SetSlate4Continue both rely on this
        // result.
        if (slateField == null) return false;
        slateField.RemoveSlate( animated);
        slateField = null;
        slateIndex = GameUtility.Number2.Empty;
        return true;
    }
	
	// 移動範囲用
	//--------------------------------------------------------

	public void ShowSkillRange(int col, int row)
    {
        // These highlight helpers all go through GetField, so they do nothing for indices outside
        // the grid or before BuildFields.
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OnSkillRange();
    }

    public void HideSkillRange(int col, int row)
    {
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OffSkillRange();
    }

	public void ShowMoveRange(int col, int row, GameUtility.UnitStand stand)
	{
		GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
		fieldController.OnMoveRange(stand, true);
    }
	
	public void ShowNotMoveRange(int col, int row, GameUtility.UnitStand stand)
	{
		GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
		fieldController.OnMoveRange(stand, false);
    }
	
	public void HideMoveRange(int col, int row)
    {
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OffMoveRange();
    }
	
	/// <summary>
	/// Clears the move highlight on every cell of the current grid.
	/// </summary>
	public void HideMoveRange()
    {
        for(int col = 0; col < GameUtility.FIELD_COL; col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            GameObject field = GetField(col, row);
            if(field == null) continue;
            FieldController fieldController = field.GetComponent<FieldController>();
            fieldController.OffMoveRange();
        }
    }
    public void OnCurrent(int col, int row, bool animated)
    {
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OnCurrent(animated);
    }
    public void OffCurrent(int col, int row)
    {
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OffCurrent();
    }
    public void OffCurrent()
    {
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            GameObject field = GetField(col, row);
            if (field == null) continue;
            FieldController fieldController = field.GetComponent<FieldController>();
            fieldController.OffCurrent();
        }
    }
    public void OnStaticCurrent(int col, int row)
    {
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OnStaticCurrent();
    }
    public void OffStaticCurrent(int col, int row)
    {
        GameObject field = GetField(col, row);
        if (field == null) return;
        FieldController fieldController = field.GetComponent<FieldController>();
        fieldController.OffStaticCurrent();
    }
    public void OffStaticCurrent()
    {
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        for (int row = 0; row < GameUtility.FIELD_ROW; row++)
        {
            GameObject field = GetField(col, row);
            if (field == null) continue;
            FieldController fieldController = field.GetComponent<FieldController>();
            fieldController.OffStaticCurrent();
        }
    }

	// 指定位置のマスを取得
	public GameObject GetField(int col, int row)
    {
        // Returns null for indices outside the grid or before BuildFields. The grid is the front
        // panel's, and it is replaced after each move.
        if (fields == null || col < 0 || col >= GameUtility.FIELD_COL || row < 0 || row >= GameUtility.FIELD_ROW) return null;
        return fields[col, row];
    }
    private GameObject GetNextField(int col, int row)
    {
        if (col < 0 || col >= GameUtility.FIELD_COL || row < 0 || row >= GameUtility.FIELD_ROW) return null;
        // Second panel in the queue, which is the next area.
        FieldPanel next = fieldPanelQue.ToArray()[1];
        return next.fields[col, row];
    }

    public float GoNextArea(FieldRootHandler callback)
    {
        // The callback is stored before the animation starts. The delay is 0.3 seconds if objects
        // were removed and 0.5 seconds if a slate or items were lost, with later checks taking
        // over; objects plus items therefore give 0.5. The delay is returned so the caller can
        // time its own work.
        finishNextAreaAnimation = callback;
        float delayTime = 0f;
        if (RemoveFieldObj(true)) delayTime = 0.3f;
        if (LostSlate(true)) delayTime = 0.5f;
        if (LostFieldItems(true)) delayTime = 0.5f;

        StartCoroutine(GoNextAreaMove(delayTime));
        return delayTime;
    }
    
    IEnumerator GoNextAreaMove(float delayTime)
    {
        // Waits for the removal animations before any panel moves.
        yield return new WaitForSeconds( delayTime);
        if (GamePlayManager.Instance.IsLastArea)
        {
            // Last area: one long slide with no pauses, and no move sound is played here.
            gameMain.StartLastAreaMove();
            beforeMoveLength = 0f;
            areaMoveAnimationTimer = 0f;
            isLastAreaMoveAnimation = true;
        }
        else
        {
            gameMain.StartAreaMove();
            // Starts in the sliding state with zero steps done; the first step's sound plays here,
            // and later steps' sounds play in the pause branch.
            areaMoveCounter = true;
            areaMoveCount = 0;
            beforeMoveLength = 0f;
            areaMoveAnimationTimer = 0f;
            isAreaMoveAnimation = true;
            SoundManager.Instance.PlayOneShot(moveSE);
        }
    }

    // コンティニュー
    public void DoContinue()
    {
        // Clears highlights, objects and items without animation; the slate is handled separately
        // by SetSlate4Continue.
        OffCurrent();
        RemoveFieldObj( false);
        LostFieldItems(false);
    }

    /// <summary>
    /// One area's grid of cells under its own "Panel" object, so the whole area moves when the
    /// panel moves.
    /// </summary>
    private class FieldPanel
    {
        public GameObject panel;
        public GameObject[,] fields;
        public FieldPanel(GameObject root, int index, Vector2[,] fieldPos)
        {
            panel = new GameObject("Panel");
            fields = new GameObject[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
            panel.transform.parent = root.transform;
            // The panel is placed before its cells are added; each cell sits at its fieldPos
            // coordinates, local to the panel, with z 0.
            SetPosition(index);
            for (int col = 0; col < GameUtility.FIELD_COL; col++)
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                Vector2 pos = fieldPos[col, row];
                GameObject field = GameFactory.Instance.CreateField();
                field.transform.parent = panel.transform;
                field.transform.localPosition = new Vector3(pos.x, pos.y, 0);
                fields[col, row] = field;
            }
        }
        public void SetPosition(int index)
        {
            if (panel == null) return;
            // A panel is FIELD_ROW cell pitches wide. Index 0 sits at x 0 and index 1 one width to
            // the left, so the positive-x slide brings index 1 to the origin.
            float xPos = (GameUtility.FIELD_SIZE + GameUtility.FIELD_OFFSET) * GameUtility.FIELD_ROW;
            panel.transform.localPosition = new Vector3(-xPos * index, 0f, 0f);
        }
        public void Remove()
        {
            for (int col = 0; col < GameUtility.FIELD_COL; col++)
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                // Cells go back through the factory before the panel itself is destroyed; both
                // references are then nulled, so a later SetPosition does nothing.
                GameFactory.Instance.DestroyField(fields[col, row]);
            }
            fields = null;

            GameFactory.Instance.DestroyObject(panel);
            panel = null;
        }
    }
}


/// <summary>
/// Base for items placed by FieldRootController; subclasses supply Show and Hide. Id and Aim read
/// the model, so Build has to run first.
/// </summary>
public abstract class FieldItemController : MonoBehaviour
{
    protected FieldItemMasterModel model;
    public int Id { get { return model.id; } }
    public FieldItemAim Aim { get { return model.aim; } }

    public void Build(FieldItemMasterModel model)
    {
        this.model = model;
        // The object is deactivated, so a new item stays invisible until Show is called.
        gameObject.SetActive(false);
    }

    public void Dispose()
    {
        // After Dispose, reading Id or Aim fails because the model is gone.
        this.model = null;
    }

    public abstract void Show();
    public abstract void Hide( bool animated);
}
