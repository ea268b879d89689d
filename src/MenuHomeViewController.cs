/*
 * Hosts the home tab: a team view, a dungeon map, and a navigation stack that goes from the
 * dungeon list into one dungeon's floor list. Initialize runs the chained login checks and the
 * tutorial step. It builds the team view and map on the first visit and only refreshes the deck on
 * later visits. It pushes the dungeon list when the stack is empty. The hierarchy field tracks
 * which level is on top: CreateFloorListView sets it to Floor and zooms the map in, while
 * BackMessage and Finish move it back and zoom out.
 */
using UnityEngine;

public class MenuHomeViewController : UIViewController
{
	private const string TAG = "MenuHomeViewController";

	public GameObject TeamViewPrefab;
	public GameObject TeamViewRoot;

	public GameObject NavigationObject;
	public GameObject DungeonMapPrefab;
	public GameObject MapRoot;

	private DungeonMapViewController map;
	private TeamViewController teamViewController;


	private ViewHierarchy hierarchy;

	private UnitDetailViewDelegate unitDetailViewDelegate;

	protected override void Awake()
	{
		navigation = NavigationObject.GetComponent<UINavigationController>();
		
		unitDetailViewDelegate = new UnitDetailViewDelegate (gameObject.transform);

		// Before tutorial step DeckEdit400 is finished, the user's deck is overwritten through
		// SetDeck with fixed arguments.
		if (GameManager.Instance.IsPlayTutorial && !GameManager.Instance.IsFinishTutorial(GameUtility.TutorialState.DeckEdit400)) {
			UserManager ins = UserManager.Instance;
			DeckModel deck = ins.User.Deck;
			deck.SetDeck(0, 2, 0);
		}
	}


	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		CheckLoginBonus(null);
		CheckTutorial();

		// ダンジョン選択中にフッターでホームに戻ってきたときに一番最初にスクロールリストに戻ってしまうように追加
		if (teamViewController != null) {
			teamViewController.RefreshDeck();
		} else {
			CreateTeamView();
			CreateMap();
		}
		// When views are already stacked (returning from another tab), they are re-initialized in
		// place rather than pushing a new dungeon list.
		if (navigation.Count > 0) {
			navigation.Initialize(arg, animated, FinishShowAnimation);
		} else {
			GameObject obj = MenuFactory.Instance.CreateDungeonListView();
			DungeonListController view = obj.GetComponent<DungeonListController>();
			// Selecting a dungeon in the list calls CreateFloorListView with that dungeon's id.
			view.AttachHandler(CreateFloorListView);
			navigation.PushViewController(view, arg, Vector3.zero, animated, FinishShowAnimation);
		}
	}

	private void CheckLoginBonus(System.Action whenEnd)
	{
		// Each check starts only after the previous one reports completion. Initialize passes
		// null, so nothing runs after the box-limit check.
		MenuManager.Instance.CheckUpdate(() => {
			MenuManager.Instance.CheckMailTutorial(() => {
				MenuManager.Instance.CheckBPFeverTutorial(() => {
					MenuManager.Instance.CheckSlateReceivable(() => {
						CheckUnitBoxLimit(whenEnd);
					});
				});
			});
		}, true);
	}

	private void CheckTutorial()
	{
		// Outside the tutorial, tabs and the back button are left as they are.
		if (!GameManager.Instance.IsPlayTutorial) return;
		GameManager gameMan = GameManager.Instance;
		gameMan.OnTabLockAll();
		gameMan.OnBackLock();
		gameMan.FinishTutorialIf(GameUtility.TutorialState.DeckEdit409, GameUtility.TutorialState.DeckEdit408);
		if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit400)) {
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_DECK_EDIT400, GameUtility.TutorialPosition.Middle, () => {
				gameMan.FinishTutorial(GameUtility.TutorialState.DeckEdit401);
				gameMan.OffTabLock(GameUtility.TabType.Monster);
			});
		} else if (gameMan.IsFinishTutorial(GameUtility.TutorialState.DeckEdit411)) {
			if (!gameMan.IsFinishTutorial(GameUtility.TutorialState.Gacha601)) {
				DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GACHA600, GameUtility.TutorialPosition.Middle, () => {
					gameMan.FinishTutorial(GameUtility.TutorialState.Gacha601);
					gameMan.OffTabLock(GameUtility.TabType.Gacha);
				});
			} else if (gameMan.IsFinishTutorial(GameUtility.TutorialState.GachaRun)) {
				gameMan.CreateTabArrow(GameUtility.TabType.Gacha);
				gameMan.OffTabLock(GameUtility.TabType.Gacha);
			}
		}
	}

	private void CheckUnitBoxLimit(System.Action whenEnd)
	{
		int current = UserManager.Instance.User.UnitCount;
		int limit = UserManager.Instance.User.MonMax;
		
		// If a user holds 105 units against a limit of 100, the dialog receives 5. In that case
		// whenEnd is not invoked.
		if (current > limit) {
			DialogManager.Instance.ShowUnitBoxLimitDialog(current - limit, UnitBoxLimitType.Dungeon);
		} else if (whenEnd != null) {
			whenEnd.Invoke();
		}
	}
	
	protected override void Finish(bool animated)
	{
		// Leaving the tab zooms the map out and resets the level to the dungeon list. It also
		// stops the team view before the navigation stack hides.
		map.OffZoom(animated);
		hierarchy = ViewHierarchy.Dungeon;
		if (teamViewController != null) {
			teamViewController.Finish();
		}

		//UIDetailViewが開いていたら、強制的に閉じる
		unitDetailViewDelegate.Close ();

		if (navigation != null) {
			navigation.Finish(animated, FinishHideAnimation);
		} else {
			FinishHideAnimation();
		}
	}
	
	/// <summary>
	/// チームビュー作成
	/// </summary>
	private void CreateTeamView()
	{
		GameObject obj = Instantiate(TeamViewPrefab) as GameObject;
		obj.transform.parent = TeamViewRoot.transform;
		obj.transform.localPosition = Vector3.zero;
		teamViewController = obj.GetComponent<TeamViewController>();

		if (teamViewController != null) {
			teamViewController.SetUnitDetailViewDelegate (unitDetailViewDelegate);
		}
	}

	/// <summary>
	/// ダンジョンマップ作成
	/// </summary>
	private void CreateMap()
	{
		GameObject obj = Instantiate(DungeonMapPrefab) as GameObject;
		obj.transform.parent = MapRoot.transform;
		obj.transform.localPosition = Vector3.zero;

		map = obj.GetComponent<DungeonMapViewController>();
	}

	/// <summary>
	/// ダンジョン選択画面作成
	/// </summary>
	private void CreateFloorListView(int dungeonId)
	{
		DungeonMasterModel model = MasterManager.Instance.GetDungeon(dungeonId);
		// The map zooms to the dungeon's stored position before the floor list is pushed.
		map.OnZoom(new Vector2(model.posX, model.posY));
		GameObject obj = MenuFactory.Instance.CreateFloorListView(dungeonId);
		FloorListController view = obj.GetComponent<FloorListController>();
		hierarchy = ViewHierarchy.Floor;
		navigation.PushViewController(view);
	}

	public override bool BackMessage(bool goToTop)
	{
		// Returns true when back should leave this tab, meaning the stack is empty or the dungeon
		// list was on top. It returns false without popping if the top view or the detail view
		// refuses.
		UIViewController view = navigation.PeekViewController();
		if (view == null) return true;
		if (!view.BackMessage(false)) return false;

		//UIDatailViewDelegateが開いていたら閉じる。開閉中だったら、何もしない
		if (!unitDetailViewDelegate.BackMessage ()) 
			return false;

		if (hierarchy == ViewHierarchy.Floor) {
			map.OffZoom();
		}
		bool isEnd = (hierarchy == ViewHierarchy.Dungeon);

		if (goToTop) {
			navigation.PopToRootViewController();
			hierarchy = ViewHierarchy.Dungeon;
		} else {
			navigation.PopViewController();
			// Stepping back from Floor gives Dungeon. Stepping back from Dungeon would go below
			// the first member, so the level is clamped there.
			hierarchy--;
			if (hierarchy < ViewHierarchy.Dungeon) {
				hierarchy = ViewHierarchy.Dungeon;
			}
		}
		return isEnd;
	}

	/// <summary>
	/// Member order matters, because BackMessage decrements the value and compares it against
	/// Dungeon.
	/// </summary>
	private enum ViewHierarchy
	{
		Dungeon,
		Floor
	}
}
