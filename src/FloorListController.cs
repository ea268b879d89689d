/*
 * Lists the floors of one dungeon as scroll cells and starts a run when one is tapped. Build
 * stores the dungeon id, and Start reads it to create the header and either the tutorial list or
 * the normal list. Initialize and Finish lock the scroll view while the slide animations run, and
 * the animation callbacks unlock it. A tapped cell has its stamina cost checked. If the user is
 * short, a recovery flow runs first, using dialogs and a server request. After that, the
 * break-dungeon confirmation appears, and choosing index 1 moves to the game scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorListController : UIViewController,IContentsHeaderView 
{
	private const string TAG = "FloorListController";
	public delegate void SelectFloorHandler(int floorId);

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	private int dungeonId;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	
	/// <summary>
	/// Dungeon ids above 1100000 take their visible floors from the special-floor list rather than
	/// the normal one.
	/// </summary>
	private bool IsSpecial { get { return dungeonId > 1100000; } }
	
	protected override void Awake()
	{
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}
	
	/// <summary>
	/// Must be called before Start runs, since Start builds the cells from this id.
	/// </summary>
	public void Build(int dungeonId)
	{
		this.dungeonId = dungeonId;
	}
	
	protected override void Start()
	{
		CreateHeader();
		if (GameManager.Instance.IsTutorial()) {
			CreateTutorialFloor();
		} else {
			CreateFloor();
		}
		
		// Hides the cells at once, without animation, so the list stays hidden until Initialize
		// slides it in.
		mSlideAnimController.Hide(0, false);
		base.Start();
	}
	
	// ---- Create Method
	/// <summary>
	/// ヘッダ作成
	/// </summary>
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mhf_f_fs");
	}

	/// <summary>
	/// フロア作成
	/// </summary>
	private void CreateFloor()
	{	
		// The scroll controller is reset before any cell is added.
		mScrollController.Initialize();
		if (GameManager.Instance.ShowAllDungeon) {
			DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
			
			// Sorts a copy so the master data's floor order is left untouched. The comparison is
			// reversed, so ids 1, 3, 2 end up as 3, 2, 1.
			List<FloorMasterModel> floors = new List<FloorMasterModel> (dungeon.floors);
			floors.Sort((FloorMasterModel m1, FloorMasterModel m2) => {
				return m2.id.CompareTo(m1.id);
			});
			
			foreach (FloorMasterModel floor in floors) {
				AddList(floor.id);
			}
		} else 
		{
		
			// These ids are added in the order the user manager returns them; no sorting happens
			// on this path.
			int[] floorIdList = (IsSpecial)
						? UserManager.Instance.GetShowSpecialFloors(dungeonId)
						: UserManager.Instance.GetShowNormalFloors(dungeonId);

			foreach(int floorId in floorIdList)
			{
				AddList(floorId);
			}
		}
		// Runs after every cell is added, so the slide animation covers the whole list.
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}


	/// <summary>
	/// (チュートリアル用)フロア作成
	/// </summary>
	private void CreateTutorialFloor()
	{	
		mScrollController.Initialize();
		
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		
		List<FloorMasterModel> floors = new List<FloorMasterModel>(dungeon.floors);
		floors.Sort((FloorMasterModel m1, FloorMasterModel m2) => {
			return m2.id.CompareTo(m1.id);
		});

		foreach (FloorMasterModel floor in floors) {
			GameObject obj = AddList(floor.id);
			// Floors with ids below 2000002 show as cleared and stay locked. SetTutorialClear sets
			// the cell's tutorial flag, so LateUpdate keeps the cell disabled on later frames as
			// well.
			if (floor.id < 2000002) {
				obj.GetComponent<FloorCellController>().SetTutorialClear();
				obj.GetComponent<UIScrollCellController>().Disabled = true;
			}
		}


		mSlideAnimController.SetCell(mScrollController.CellArray);
	}
	
	/// <summary>
	/// List追加
	/// </summary>
	/// <param name='floorId'>Floor identifier.</param>
	private GameObject AddList(int floorId)
	{
		// Makes this list the cell's target and registers the cell with the scroll controller. The
		// object is returned so callers such as the tutorial path can adjust the cell further.
		GameObject obj = MenuFactory.Instance.CreateFloorCell(floorId, dungeonId);
		obj.transform.parent = gameObject.transform;
		
		UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
		return obj;
	}
	
	// ---- Animation Method
	protected override void Initialize(int arg, bool animated)
	{
		// The lock stays on until showedCallback runs when the show animation ends.
		mScrollController.OnLock();
		
		headerView.Show(animated);
		mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);			
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		// Scrolling is stopped and locked before hiding, and hidedCallBack releases the lock.
		mScrollController.Stop();
		mScrollController.OnLock();
		headerView.Hide(animated);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	private void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
		GameManager gameMan = GameManager.Instance;
		// The arrow only appears between tutorial steps DeckEdit400 and DeckEdit411. It points at
		// the first cell added, which on the sorted paths is the highest floor id.
		if (gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit400) && !gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit411)) {
			GameObject target = mScrollController.CellArray[0] as GameObject;
			gameMan.CreateTutorialArrow(GameUtility.Dir.Bottom, target.transform, new Vector3(0.0f, -40.0f, -2.0f), false);
		}
	}

	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}
	
	// ---- Message
	/// <summary>
	/// Cell選択（プレイ画面に遷移）
	/// </summary>
	/// <param name='obj'>Object.</param>
	public void RecievedCellMessage(GameObject obj)
	{
		// Taps are ignored while a show or hide animation is running.
		if (IsAnimation()) return;
		MenuManager.Instance.PlaySeDecide();
		FloorCellController cell = obj.GetComponent<FloorCellController>();
		// The cost includes any active stamina bonus. When stamina is short, the break-and-confirm
		// steps become the continuation that runs after a successful recovery.
		if (UserManager.Instance.GetStamina() < cell.GetStaminaCost()) {
			ShowStaminaRecoverDialog(() => {
				GamePlayManager.Instance.BreakDungeon(dungeonId, cell.Id);
				DialogManager.Instance.ShowBreakDungeonDialog(SelectedIndex, true);
			});
		} else {
			GamePlayManager.Instance.BreakDungeon(dungeonId, cell.Id);
			DialogManager.Instance.ShowBreakDungeonDialog(SelectedIndex, true);
		}
	}

	private void SelectedIndex(int index)
	{
		// Only index 1 continues to the game, after the dialog finishes hiding. Any other index
		// just closes the dialog.
		if (index == 1) {
			DialogManager.Instance.Hide(GoToGame);
		} else {
			DialogManager.Instance.Hide();
		}
	}

	private void GoToGame()
	{
		// チュートリアル確認
		GameManager gameMan = GameManager.Instance;
		// Entering a dungeon completes tutorial step DeckEdit411 if it is still open.
		if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit411)) {
			gameMan.FinishTutorial(GameUtility.TutorialState.DeckEdit411);
		}
		gameMan.LastSelectedDungId = dungeonId;
		// The callback takes an error argument. It flags the dungeon menu for refresh and switches
		// to the Home tab.
		SceneManager.Instance.GoToGame((error) => {
			MenuManager.Instance.NeedDungeonRefresh = true;
			GotoHomeView();
		});
	}

	private void GotoHomeView()
	{
		// If the tagged tab object or its controller is missing, nothing happens.
		GameObject menuTab = GameObject.FindGameObjectWithTag("MenuTab");
		if (menuTab != null) {
			UITabController tabCon =  menuTab.GetComponent<UITabController>();
			if (tabCon != null) {
				tabCon.GoToTab(GameUtility.TabType.Home, 0);
			}
		}
	}
	
	/// チェンジ押したときの処理
	/// <summary>
	/// Changes the message.
	/// </summary>
	public void ChangeMessage()
	{
		if (IsAnimation()) return;
	}
	
	/// TOP 押したとき
	/// <summary>
	/// Tops the message.
	/// </summary>
	public void TopMessage()
	{
		// Scrolls to the top unless an animation is running.
		if (IsAnimation()) return;
		mScrollController.Top();
	}

	private void RequestRecoverStamina(bool useDrug, System.Action whenRecover)
	{
		// Declared as null first so the lambda can refer to itself when the retry dialog calls it.
		// The first call passes retry as false, and later calls pass true.
		System.Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			MenuManager.Instance.RequestRecoverStamina(useDrug, () => {
				DialogManager.Instance.Hide(whenRecover);
			}, (errorCode) => {
				DialogManager.Instance.Hide(() => {
					// Lack of stones, lack of drugs and full stamina each clear the request state
					// and show a one-button message without retrying. Any other error code offers
					// a retry.
					if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfMstone) {
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_MSTONE, StringUtility.YES, null, true);
					} else if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfDrug) {
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_DRUG, StringUtility.YES, null, true);
					} else if (errorCode == WWW_ERROR_CODE.RecoverStaminaFull) {
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.STAMINA_RECOVER_ERROR_FULL, StringUtility.YES, null, true);
					} else {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => { 
							attempt(true); 
						},null,true);
					}
				});
			},retry);
		};
		attempt(false);
	}



	private void ShowStaminaRecoverDialog(System.Action whenRecover)
	{
		// The explanation is filled with the stone cost and the user's drug count.
		string content = string.Format(StringUtility.STAMINA_RECOVER_EXPLAIN,
		                               GameUtility.COST_RECOVER_STAMINA_STONE,
		                               UserManager.Instance.GetStaDrugInView());
		DialogManager.Instance.Show3ButtonDialog(StringUtility.ERROR_LACK_OF_STAMINA,
		                                         content,
		                                         StringUtility.BACK,
		                                         StringUtility.DRUG_NAME, 
		                                         StringUtility.STONE_NAME, 
		                                         true, UserManager.Instance.StaDrugConsumable(), 
		                                         true,
		                                         null, () => {
			RequestRecoverStamina(true, whenRecover);
		}, () => {
			// The stone balance is checked locally before any request. If it is short, a yes/no
			// dialog offers the shop instead.
			if (UserManager.Instance.StoneConsumable(GameUtility.COST_RECOVER_STAMINA_STONE)) {
				RequestRecoverStamina(false, whenRecover);
			} else {
				DialogManager.Instance.ShowYesNoDialog(StringUtility.DIALOG_LACK_OF_MSTONE_TITLE,
				                                       StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN,
				                                       StringUtility.PURCHASE_MSTONE_YES,
				                                       StringUtility.NO, () => {
					GotoShopView();
				}, null, true);
			}
		});
	}

	private void GotoShopView()
	{
		// Same lookup as GotoHomeView, but it selects the Shop tab.
		GameObject menuTab = GameObject.FindGameObjectWithTag("MenuTab");
		if (menuTab != null) {
			UITabController tabCon =  menuTab.GetComponent<UITabController>();
			if (tabCon != null) {
				tabCon.GoToTab(GameUtility.TabType.Shop, 0);
			}
		}
	}




}
