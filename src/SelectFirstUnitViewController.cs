/*
 * Runs the starter-unit picker. Three units sit in left, centre and right slots, and the player
 * rotates them with arrow buttons, a horizontal flick or a tap on a side unit, then confirms the
 * centre unit. Touches arrive through static input-manager events and are ignored while isLock is
 * set; the lock is held during rotations and the confirm dialog. A rotation hides the background
 * panels and moves all three units. When the centre unit's move ends, the slot references are
 * swapped, the backgrounds reopen and the info panel shows the new centre unit. Confirming opens a
 * yes/no dialog, and a yes passes the attribute to the callback given to SetUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectFirstUnitViewController : MonoBehaviour
{
	/** 背景 */
	public GameObject[] bgObjs;

	/** 3位置のUnit */
	public GameObject centerUnitObj;
	public GameObject leftUnitObj;
	public GameObject rightUnitObj;
	public Camera targetCamera;

	/** ボタン */
	public GameObject OkButtonObj;
	private tk2dUIButton okButton;

	/** 情報枠の属性 */
	public GameObject AttrObj;
	private tk2dSprite attrSprite;
	public GameObject nameObj;
	private UIShadowTextController nameText;
	public GameObject lvObj;
	private UIShadowTextController lvText;
	public GameObject costObj;
	private UIShadowTextController costText;
	public GameObject hpObj;
	private UIShadowTextController hpText;
	public GameObject atkObj;
	private UIShadowTextController atkText;
	public GameObject skillObj;
	private UIShadowTextController skillText;
	public GameObject skillTurnObj;
	private UIShadowTextController skillTurnText;
	public GameObject skillExpObj;
	private tk2dTextMesh skillExpText;
	public GameObject lSkillObj;
	private UIShadowTextController lSkillText;
	public GameObject lSkillExpObj;
	private tk2dTextMesh lSkillExpText;

	/** 立ち絵は左右に移動する */
	public GameObject unitAnimObj;
	private AttackArrowsController attackArrows;
	private GameObject unitAnim;

	/** 矢印 */
	public GameObject leftArrowObj;
	private tk2dUIButton leftArrowBtn;
	public GameObject rihtArrowObj;
	private tk2dUIButton rightArrowBtn;

	/** フリック検知用 */
	public Camera viewCamera;
	/// <summary>
	/// A flick must cover at least flickLength in x within flickSpeed seconds. A tap must end
	/// within tapSpeed seconds and within tapLength of where it began.
	/// </summary>
	public float flickSpeed = 0.3f;
	public float flickLength = 40f;
	public float tapSpeed = 0.2f;
	public float tapLength = 10f;
	public GameObject barObj;
	/// <summary>
	/// Holds the touch samples of the current gesture with the newest on top, so a flick is
	/// measured backwards from the most recent samples.
	/// </summary>
	private Stack<TouchData> touchStack = new Stack<TouchData>();
	private bool isTouching;
	private bool isLock;
	private SelectFirstUnitController tapUnit;
	private TouchData firstData;

	private System.Action<GameUtility.Attr> whenEnd;

	/** ビジュアル状態 */
	private float animationTime = 0.3f;
	private bool isChangeAnimation;
	private float animationTimer;
	
	/** 矢印の動き */
	private float arrowIntervalTime = 0.8f;
	private bool isArrowInterval = true;
	private float arrowAnimationTimer;
	private float arrowAnimationTime = 0.2f;
	private float arrowMoveLen = 10f;
	private bool arrowDisable;
	/// <summary>
	/// Setting this also disables or enables both arrow buttons, keeping the flag and the buttons
	/// in step.
	/// </summary>
	private bool ArrowDisable {
		get { return arrowDisable; }
		set {
			arrowDisable = value;
			leftArrowBtn.Disable = value;
			rightArrowBtn.Disable = value;
		}
	}

	/** モデル */
	private UnitModel[] models;
	private int[] ids;

	void Awake() {
		okButton = OkButtonObj.GetComponent<tk2dUIButton>();
		attrSprite = AttrObj.GetComponent<tk2dSprite>();
		nameText = nameObj.GetComponent<UIShadowTextController>();
		lvText = lvObj.GetComponent<UIShadowTextController>();
		costText = costObj.GetComponent<UIShadowTextController>();
		hpText = hpObj.GetComponent<UIShadowTextController>();
		atkText = atkObj.GetComponent<UIShadowTextController>();
		skillText = skillObj.GetComponent<UIShadowTextController>();
		skillTurnText = skillTurnObj.GetComponent<UIShadowTextController>();
		lSkillText = lSkillObj.GetComponent<UIShadowTextController>();
		skillExpText = skillExpObj.GetComponent<tk2dTextMesh>();
		lSkillExpText = lSkillExpObj.GetComponent<tk2dTextMesh>();
		leftArrowBtn = leftArrowObj.GetComponent<tk2dUIButton>();
		rightArrowBtn = rihtArrowObj.GetComponent<tk2dUIButton>();
		attackArrows = unitAnimObj.GetComponentInChildren<AttackArrowsController>();
	}

	public void SetUp(System.Action<GameUtility.Attr> _whenEnd){
		whenEnd = _whenEnd;
	}

	void Start() {
		ids = new int[]{
			3000001,
			3000004,
			3000007,
		};

		// Models follow the order of ids, so both arrays are indexed by an attribute's integer
		// value.
		models = new UnitModel[ids.Length];
		for (int i=0; i < ids.Length; ++i) {
			int id = ids[i];
			models[i] = UnitModel.GetUnitModel(id, i, 1, 1, 0, 0, 0);
		}

		// The info panel starts on the Fire unit.
		SetUnit(GameUtility.Attr.Fire);
	}
	
	// Update is called once per frame
	void Update()
	{
		float dt = Time.deltaTime;
		ChangeAnimation(dt);
		ArrowAnimation(dt);
	}

	private void ChangeAnimation(float deltaTime)
	{
		if (isChangeAnimation) {
			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				// A sine over half a turn rises from 0 to 1 and back, so the bar tilts to -7
				// degrees at mid-animation and returns; at 0.15 of 0.3 seconds t is 1 and the
				// angle is -7.
				float t = Mathf.Sin((float)(animationTimer/animationTime) * 180 * Mathf.Deg2Rad);
				float angleZ = Mathf.Lerp(0f, -7f, t);
				barObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angleZ));
			} else {
				barObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				animationTimer = 0f;
				isChangeAnimation = false;
			}
		}
	}

	private void ArrowAnimation(float deltaTime)
	{
		// While the arrows are disabled or a dialog is open, the cycle pauses only in its waiting
		// phase; a bounce already under way plays to its end.
		if (ArrowDisable || DialogManager.Instance.IsShowDialog) {
			if (isArrowInterval) {
				return;
			}
		}

		arrowAnimationTimer += deltaTime;

		// Each cycle waits arrowIntervalTime seconds, then pushes both arrows outward and back
		// over arrowAnimationTime; at 0.1 of 0.2 seconds len is 10, so the left arrow sits at x
		// -10 and the right at 10.
		if (isArrowInterval) {
			if (arrowAnimationTimer > arrowIntervalTime) {
				arrowAnimationTimer = 0f;
				isArrowInterval = false;
			}
		} else {
			if (arrowAnimationTimer < arrowAnimationTime) {
				float t = Mathf.Sin((float)(arrowAnimationTimer/arrowAnimationTime) * 180 * Mathf.Deg2Rad);
				float len = Mathf.Lerp(0f, arrowMoveLen, t);
				leftArrowObj.transform.localPosition = new Vector3(-len, 0, 0);
				rihtArrowObj.transform.localPosition = new Vector3(len, 0, 0);
			} else {
				leftArrowObj.transform.localPosition = Vector3.one;
				rihtArrowObj.transform.localPosition = Vector3.one;
				arrowAnimationTimer = 0f;
				isArrowInterval = true;
			}
		}
	}
	
	private void SetUnit(GameUtility.Attr attr)
	{
		UnitModel model = models[(int)attr];
		nameText.Text = model.Name;
		attrSprite.spriteId = attrSprite.GetSpriteIdByName(GameUtility.AttrFileName(attr));
		// Lv1直指定
		lvText.Text = "Lv" + 1;
		costText.Text = model.Cost.ToString();
		hpText.Text = model.Hp.ToString();
		atkText.Text = string.Format(StringUtility.ATK_CNT_FORMAT, model.Atk, model.AtkCnt);
		// Lv1直指定
		skillText.Text = model.SkillName + " " + "Lv" + 1;
		skillTurnText.Text = "ターン" + model.SkillTurn.ToString();
		skillExpText.text = model.SkillComment;
		skillExpText.Commit();
		lSkillText.Text = model.LSkillName;
		lSkillExpText.text = model.LSkillComment;
		lSkillExpText.Commit();
		attackArrows.Setup(model);

		if (unitAnim != null) {
			UnitFactory.Instance.DestroyUnitAnim(unitAnim);
		}
		// The new character animation replaces the one destroyed just above, so only one stays
		// under unitAnimObj.
		unitAnim = UnitFactory.Instance.CreateUnitAnim((int)ids[(int)attr], true, unitAnimObj, 1f);
	}

	private void OkMessage(int index)
	{
		// Reads whichever controller now fills the centre slot, because ChangeFinish swaps which
		// object this field refers to.
		SelectFirstUnitController unit = centerUnitObj.GetComponent<SelectFirstUnitController>();
		SelectUnit(unit.Attr);
	}

	private void SelectUnit(GameUtility.Attr attr)
	{
		UnitModel model = models[(int)attr];

		// Input stays locked while the dialog is open. Only the no answer unlocks it; the yes
		// answer leaves it locked and hands the attribute to whenEnd.
		OnLock();
		DialogManager.Instance.ShowSelectUnitDialog(model.Id,
		                                            string.Format(StringUtility.TUTORIAL_SELECT_UNIT_MESSAGE, model.Name),
		                                            StringUtility.YES,
		                                            StringUtility.NO,
		                                            () => {
			whenEnd(attr);
		},
			                                        () => {
			OffLock();
		},
			                                        false);
	}

	/// <summary>
	/// Index 0 rotates with isLeft true, and any other index rotates with isLeft false.
	/// </summary>
	private void selectedArrow(int index)
	{
		if (index == 0) {
			OnChange(true);
		} else {
			OnChange(false);
		}
	}

	public void OnLock()
	{
		isLock = true;
	}
	
	private void OnShortLock()
	{
		isLock = true;
		// Locks input for 0.2 seconds; the lock is released by a delayed call to OffLock by name.
		Invoke("OffLock", 0.2f);
	}
	
	public void OffLock()
	{
		isLock = false;
	}

	private void OffLock(float delayTime)
	{
		Invoke("OffLock", delayTime);
	}

	private void OnEnable() {
		// Subscribing here and unsubscribing in OnDisable keep the static events from calling this
		// view while it is inactive.
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
	}
	
	private void OnDisable() {
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
	}

	private Vector3 convertWorldPosition(Vector3 pos)
	{
		return pos;
	}

	private void inputTouchDownEvent(Vector2 pos) {
		// isTouching guards against re-entry while a handler runs, and the finally block always
		// clears it.
		if (isTouching || isLock) {
			return;
		}
		isTouching = true;
		try {
			// The hit test uses the current mouse position. A hit on a unit's collider records
			// that unit as the tap candidate.
			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000f)) {
				// Unitに当たっていたらここで記録
				tapUnit = hit.collider.gameObject.GetComponent<SelectFirstUnitController>();
			} else {
				tapUnit = null;
			}

			// Each new gesture starts from an empty sample stack, and firstData keeps its start
			// point for the tap test.
			touchStack.Clear();
			TouchData data = new TouchData(pos, Time.time);
			firstData = data;
			touchStack.Push(data);
		} finally {
			isTouching = false;
		}
	}
	
	private void inputTouchMoveEvent(Vector2 pos) {
		if (isTouching || isLock) {
			return;
		}
		isTouching = true;
		try {
			TouchData data = new TouchData(pos, Time.time);
			touchStack.Push(data);
		} finally {
			isTouching = false;
		}
	}

	private void inputTouchUpEvent(Vector2 pos) {
		inputTouchEnd(pos);
	}

	private void inputTouchCancelEvent(Vector2 pos) {
		inputTouchEnd(pos);
	}

	private void inputTouchEnd(Vector2 pos) {
		if (isTouching || isLock) {
			return;
		}
		isTouching = true;
		try {
			Vector2 endPos = pos;
			// A tap is a short press on a unit that stays within tapLength. A unit more than 100
			// left of centre (the left slot is at -216) rotates with isLeft false, one more than
			// 100 right rotates with isLeft true, and the centre unit is offered for selection.
			// The early return still runs the finally block.
			float endTime = Time.time;
			// Tapの判定
			// 時間差
			if (((endTime - firstData.time) < tapSpeed) && (tapUnit != null)) {
				float dist = Vector2.Distance(endPos, firstData.pos);
				if (dist < tapLength) {
					SoundManager.Instance.PlayOK();
					if (tapUnit.gameObject.transform.localPosition.x < -100) {
						OnChange(false);
					} else if (tapUnit.gameObject.transform.localPosition.x > 100) {
						OnChange(true);
					} else {
						SelectUnit(tapUnit.Attr);
					}
					return;
				}
			}
			
			// Samples are checked newest first, and the search stops at the first one older than
			// flickSpeed; mostly vertical or too short moves are skipped. Example: a sample at x
			// 300, taken 0.2 seconds before an end at x 240 with little vertical change, gives
			// xDist 60, which is over 40, so OnChange(true) runs because the finger moved left.
			while (touchStack.Count > 0) {
				// 始点を取り出す
				TouchData touchData = touchStack.Pop();
				// 速度
				if (endTime - touchData.time > flickSpeed) {
					return;
				}
				float yDist = Mathf.Abs(endPos.y - touchData.pos.y);
				float xDist = Mathf.Abs(endPos.x - touchData.pos.x);
				if (yDist > xDist) {
					continue;
				}
				// 距離
				if (xDist < flickLength) {
					continue;
				}
				// 左右フリック判定
				OnChange(endPos.x < touchData.pos.x);
				break;
			}
		} finally {
			// Every gesture end, whether tap, flick or neither, clears the samples and the tap
			// candidate.
			touchStack.Clear();
			tapUnit = null;
			isTouching = false;
		}
	}

	private struct TouchData
	{
		public Vector2 pos;
		public float time;
		public TouchData(Vector2 _pos, float _time)
		{
			pos = _pos;
			time = _time;
		}
	}

	/// <summary>
	/// Input is locked and the OK and arrow buttons are disabled for the whole rotation;
	/// ChangeFinish turns the buttons back on.
	/// </summary>
	private void OnChange(bool isLeft)
	{
		OnLock();
		okButton.Disable = true;
		ArrowDisable = true;

		foreach(GameObject bgObj in bgObjs) {
			SelectFirstUnitBgController bgCntrl = bgObj.GetComponent<SelectFirstUnitBgController>();
			bgCntrl.Hide();
		}

		// 選択したほうの属性
		SelectFirstUnitController.Dir[,] dirs = new SelectFirstUnitController.Dir[,] { 
			{ SelectFirstUnitController.Dir.Right, SelectFirstUnitController.Dir.Center, SelectFirstUnitController.Dir.Left },
			{ SelectFirstUnitController.Dir.Center, SelectFirstUnitController.Dir.Left, SelectFirstUnitController.Dir.Right },
		};

		// Columns are left, right and centre unit. Row 0 (isLeft) sends left to Right, right to
		// Center and centre to Left; row 1 sends left to Center, right to Left and centre to
		// Right.
		int lOrR = isLeft ? 0 : 1;

		SelectFirstUnitController leftUnit = leftUnitObj.GetComponent<SelectFirstUnitController>();
		leftUnit.OnChange(dirs[lOrR,0], null);

		SelectFirstUnitController rightUnit = rightUnitObj.GetComponent<SelectFirstUnitController>();
		rightUnit.OnChange(dirs[lOrR,1], null);

		SelectFirstUnitController centerUnit = centerUnitObj.GetComponent<SelectFirstUnitController>();
		// Only the centre unit gets a completion callback. All three units use the same move
		// duration, so ChangeFinish runs as the rotation ends.
		centerUnit.OnChange(dirs[lOrR,2], () => {
			ChangeFinish(isLeft);
		});

		animationTimer = 0f;
		isChangeAnimation = true;
	}

	private void ChangeFinish(bool isLeft)
	{
		// 位置を再設定
		if (isLeft) {
			// The slot references rotate to match the moves made in OnChange: with isLeft, the old
			// right unit becomes centre, the old left becomes right and the old centre becomes
			// left.
			GameObject tempObj = centerUnitObj;
			centerUnitObj = rightUnitObj;
			rightUnitObj = leftUnitObj;
			leftUnitObj = tempObj;
		} else {
			GameObject tempObj = centerUnitObj;
			centerUnitObj = leftUnitObj;
			leftUnitObj = rightUnitObj;
			rightUnitObj = tempObj;
		}

		// bgObjs entries pair with this order, so background 0 belongs to the centre slot, and the
		// info panel is refreshed only for that slot.
		GameObject[] units = new GameObject[] {centerUnitObj, leftUnitObj, rightUnitObj};
		for(int i=0; i < bgObjs.Length; ++i) {
			GameObject bgObj = bgObjs[i];
			SelectFirstUnitBgController bgCntrl = bgObj.GetComponent<SelectFirstUnitBgController>();
			SelectFirstUnitController unitCntrl = units[i].GetComponent<SelectFirstUnitController>();
			bgCntrl.Show(unitCntrl.Attr, true);
			if (i == 0) {
				SetUnit(unitCntrl.Attr);
			}
		}

		okButton.Disable = false;
		ArrowDisable = false;

		// Input unlocks 0.2 seconds later, which matches the length of a background's open
		// animation.
		Invoke("OffLock", 0.2f);
	}
}
