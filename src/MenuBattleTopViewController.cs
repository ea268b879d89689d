/*
 * Runs the battle menu's top screen. It shows the active deck, earned BP, class, rank and battle
 * period, and pushes the matching, ranking or reward view onto the navigation stack when their
 * buttons send messages. Start builds the header and hands slidePrefabs to the slide animator.
 * Initialize fills the labels and slides the buttons in, and its show callback runs a five-step
 * tutorial when the battle tutorial flag is not cleared, followed by a battle reward notice. While
 * isTutorial is set, Update and the button and long-press handlers return early, and GameManager
 * locks tabs and back.
 */
using UnityEngine;
using System.Text;

#region Battle TopView
/** @class MenuBattleTopViewController
 *
 */
public class MenuBattleTopViewController : UIViewController
{
	private new const string TAG = "MenuBattleTopViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	public GameObject battleMatchingObj;
	private tk2dSprite battleMatching;
	
	public GameObject battleRankingObj;
	private tk2dSprite battleRanking;
	
	public GameObject[] unitsObj;
	private UnitPropertyController[] unitProperties;
	
	public GameObject[] slidePrefabs;
	
	public GameObject earnedBpLabelObj;
	private UIShadowTextController earnedBpLabel;
	
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;
	
	public GameObject rankSpriteObj;
	private tk2dSprite rankSprite;

	public GameObject termLabelObj;
	private UIShadowTextController termLabel;
	
	public GameObject rankingButtonObj;
	private tk2dUIButton rankingButton;
	private tk2dSprite rankingButtonSprite;

	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;
	
	UISlideAnimController mSlideAnimController;
	
	UnitDetailViewDelegate unitDetailView;
	
	/// <summary>
	/// Set by Tutorial1 and cleared only when the last tutorial dialog closes.
	/// </summary>
	bool isTutorial;
	bool IsTutorial { get { return isTutorial; } }
	/// <summary>
	/// Kept in a field because the steps are chained through Invoke by method name, which passes no
	/// arguments, so Tutorial5 reads the callback from here.
	/// </summary>
	System.Action whenBattleTutorialEnd;
	
	protected override void Awake()
	{
		base.Awake();
		
		battleMatching = battleMatchingObj.GetComponent<tk2dSprite>();
		battleRanking = battleRankingObj.GetComponent<tk2dSprite>();

		mSlideAnimController = GetComponent<UISlideAnimController>();
		
		// The detail view is opened by a long press, closed in Finish, and given back presses
		// first.
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		
		// Parallel to unitsObj, so index i of one array matches index i of the other. Initialize
		// fills DeckModel.DECK_SLOT_NUM_MAX slots, so at least that many objects must be assigned.
		unitProperties = new UnitPropertyController[unitsObj.Length];
		for (int i = 0; i < unitProperties.Length; ++i)
		{
			unitProperties[i] = unitsObj[i].GetComponent<UnitPropertyController>();
		}
		
		earnedBpLabel = earnedBpLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		rankSprite = rankSpriteObj.GetComponent<tk2dSprite>();
		termLabel = termLabelObj.GetComponent<UIShadowTextController>();
		rankingButton = rankingButtonObj.GetComponent<tk2dUIButton>();
		rankingButtonSprite = rankingButtonObj.GetComponent<tk2dSprite>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();

	}
	
	protected override void Start()
	{
		base.Start();
		
		CreateHeader();
		SetButtons();
		mSlideAnimController.Hide();

		// The overlay starts fully transparent until Initialize calls StartAppear.
		alphaAnimation.SetAlpha(0);
	}
	
	protected override void Update()
	{
		if(IsAnimation()) return;
		if(IsTutorial) return;
				
		UpdatePeriod();
	}
	
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		headerView
		= obj.GetComponent<ContentsHeaderViewController>();

		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);

		headerView.SetOffset(-50.0f, 290.0f);
		headerView.SetTilte("mbb_f_rbt");
	}
	
	private void SetButtons()
	{
		mSlideAnimController.SetCell(slidePrefabs);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		bool isVsTicketDone = false;

		if (isVsTicketDone) {
			battleMatching.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			battleRanking.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		} else {
			battleMatching.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			battleRanking.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		headerView.Show(animated);
		
		// 従士表示.
		UserManager UmInstance = UserManager.Instance;
		DeckModel deck = UmInstance.User.Deck;
		int[,] decks = deck.Decks;
		// Each slot reads its uid from the active deck's row. GameUtility.INVALID_UID hides the
		// slot; any other uid is looked up in the user's units and shown.
		for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i)
		{
			int uid = decks [deck.ActiveDeckIndex, i];
			if (uid == GameUtility.INVALID_UID) {
				unitsObj[i].SetActive(false);
			} else {
				unitsObj[i].SetActive(true);
				UnitModel model = UserManager.Instance.User.GetUnit(uid);
				unitProperties [i].Setup(model);
			}
		}

		// 獲得名声表示.
		GuildUserModel gum = GuildManager.Instance.User;
		earnedBpLabel.Text = gum.rgeBPoint.ToString() + StringUtility.BP_NAME;
		
		// 所属クラス表示.
		rankSprite.spriteId = rankSprite.GetSpriteIdByName(GameUtility.GetClassSpriteName(gum.bClass));
		
		// 順位表示.
		if (gum.bRank != 0) {
			rankLabel.Text = gum.bRank.ToString() + StringUtility.RANK_UNIT;
		} else {
			rankLabel.Text = StringUtility.RANKING_NOT_YET;
		}
		
		// Called here as well as in Update, so the period text is right before the first frame in
		// which Update runs.
		UpdatePeriod();

		alphaAnimation.StartAppear(null);
		
		mSlideAnimController.Show(0, animated, showedCallback);
	}
	
    /// <summary>
    /// Month, day and hour are not padded and minutes take two digits, so 5 March at 9:07 becomes
    /// "3", TIME_MONTH, "5", TIME_DAY, "9:07".
    /// </summary>
    string TimeFormat(System.DateTime dt)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(dt.Month);
		sb.Append(StringUtility.TIME_MONTH);
		sb.Append(dt.Day);
		sb.Append(StringUtility.TIME_DAY);
		sb.Append(dt.Hour);
		sb.Append(":");
		sb.Append(string.Format("{0:D2}", dt.Minute));
		return sb.ToString();
	}

	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if (headerView != null) {
			headerView.Hide(animated);
		}
		
		// Closes any open unit detail view, so it does not stay open after the screen is left.
		unitDetailView.Close();

		alphaAnimation.StartDisappear(null);

		// Hides from index 0, the same index Show uses.
		mSlideAnimController.Hide(0, animated, hidedCallBack);
	}
	
	void showedCallback()
	{
		FinishShowAnimation();

		// The reward notice waits until the tutorial has ended or was already cleared.
		// HasBattleBonus is reset before the dialog, so the notice appears once; closing it runs
		// the mail check, which then hides the dialog.
		CheckBattleTutorial(delegate {
			if (GameManager.Instance.HasBattleBonus) {
				GameManager.Instance.HasBattleBonus = false;
				DialogManager.Instance.ShowSimpleDialog(StringUtility.RANKING_BATTLE_REWARD_GET, StringUtility.YES, delegate() {
					MenuManager.Instance.CheckMail(delegate() {
											DialogManager.Instance.Hide();
										}, true, true);
				}, true);
			}
		});
	}
	
	void hidedCallBack()
	{
		FinishHideAnimation();
	}

	/// <summary>
	/// Inside the battle period it shows the begin-to-end text and enables the ranking button in
	/// white. Outside it, no reward data or a passed start time shows BATTLE_TERM_EMPTY, and a
	/// start still to come shows the coming period. In both of those cases the button is disabled
	/// and greyed to 0.4.
	/// </summary>
	void UpdatePeriod()
	{
		WWWManager mgr = WWWManager.Instance;
		RewardRgeModel rwt = UserManager.Instance.User.RewardRge;
		if (UserManager.Instance.IsBattlePeriod()) {
			termLabel.Text = string.Format(StringUtility.BATTLE_TERM_FORMAT, TimeFormat(rwt.BeginAt), TimeFormat(rwt.EndAt));
			rankingButton.Disable = false;
			rankingButtonSprite.color = Color.white;
		} else {
			if (rwt == null) {
				termLabel.Text = StringUtility.BATTLE_TERM_EMPTY;
			} else {
				// Compares ticks against WWWManager's Now, so an upcoming period is shown only
				// before its BeginAt.
				if (mgr.Now.Ticks < rwt.BeginAt.Ticks) {
					termLabel.Text = string.Format(StringUtility.BATTLE_TERM_FORMAT, TimeFormat(rwt.BeginAt), TimeFormat(rwt.EndAt));
				} else {
					termLabel.Text = StringUtility.BATTLE_TERM_EMPTY;
				}
			}
			rankingButton.Disable = true;
			rankingButtonSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		}
	}

	void RankingBattleMessage(int index)
	{
		if(IsAnimation()) return;

		if(IsTutorial) return;

        // VSチケット確認
		if(!UserManager.Instance.VsTicketConsumable(1)) {
			DialogManager.Instance.ShowOkDialog(StringUtility.VS_CONSUMABLE_ERR_TITLE, StringUtility.VS_CONSUMABLE_ERR_MESSAGE, StringUtility.YES, null, true);
			return;
		}
		CreateMatchingView();
	}

	void RankingMessage(int index)
	{
		if(IsAnimation()) return;

		if(IsTutorial) return;

		CreateRankingView();
	}
	
	void RewardMessage(int index)
	{
		if(IsAnimation()) return;
		
		if(IsTutorial) return;
		
		CreateRewardView();
	}
	
	void RecievedCellLongMessage(GameObject obj)
	{
		if(IsTutorial) return;
		
		UnitCellController unit = obj.GetComponent<UnitCellController>();
		if(unit != null) {
			unitDetailView.Open(unit.unitModel);
		}
	}

	/// <summary>
	/// Back presses go to the unit detail view, and its answer is passed up to
	/// MenuBattleViewController, which decides whether to pop.
	/// </summary>
	public override bool BackMessage(bool goToTop = false)
	{
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// Each of the three Create methods fetches its view by name from MenuFactory and pushes it
	/// onto the shared navigation stack.
	/// </summary>
	void CreateMatchingView()
	{
		GameObject obj = MenuFactory.Instance.GetBattleView("BattleMatchingListView");
		UIViewController v = obj.GetComponent<UIViewController>();
		navigation.PushViewController(v);
	}

	void CreateRankingView()
	{
		GameObject obj = MenuFactory.Instance.GetBattleView("BattleRankingListView");
		UIViewController v = obj.GetComponent<UIViewController>();
		navigation.PushViewController(v);
	}

	void CreateRewardView()
	{
		GameObject obj = MenuFactory.Instance.GetBattleView("BattleRewardListView");
		UIViewController v = obj.GetComponent<UIViewController>();
		navigation.PushViewController(v);
	}
	
	void CheckBattleTutorial(System.Action whenEnd)
	{
		MenuManager mm = MenuManager.Instance;
		// When the battle tutorial is not cleared, the callback is stored and the steps begin;
		// otherwise the callback runs at once.
		if(!mm.IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Battle)) {
			whenBattleTutorialEnd = whenEnd;
			Tutorial1();
		} else {
			if(whenEnd != null) whenEnd();	
		}
	}

	void Tutorial1()
	{
		isTutorial = true;
		GameManager.Instance.OnTabLockAll();
		GameManager.Instance.OnBackLock();
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_INTRO_01, GameUtility.TutorialPosition.Middle, delegate() {
			// Points an arrow at the VS ticket, then starts the next step one second later. Invoke
			// finds the method by its name string, so renaming Tutorial2 stops the chain.
			GameManager.Instance.CreateVsTicketArrow();
			Invoke("Tutorial2", 1.0f);
		});
	}
	
	void Tutorial2()
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_INTRO_02, GameUtility.TutorialPosition.Middle, delegate() {
			GameManager.Instance.DestroyTutorialArrow();
			Tutorial3();
		});
	}
	
	void Tutorial3()
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_INTRO_03, GameUtility.TutorialPosition.Middle, delegate() {
			Tutorial4();
		});
	}
	
	void Tutorial4()
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_INTRO_04, GameUtility.TutorialPosition.Middle, delegate() {
			// Points an arrow at the period label, offset by 10, before the final step.
			GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Bottom, termLabelObj.transform, 10.0f);
			Invoke("Tutorial5", 1.0f);
		});
	}
	
	void Tutorial5()
	{	
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_INTRO_05, GameUtility.TutorialPosition.UpperMiddle, delegate() {
			GameManager.Instance.DestroyTutorialArrow();
			// The flag is saved and the locks and isTutorial are released before the stored
			// callback runs, so any dialog it opens works with normal input.
			MenuManager.Instance.SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Battle);
			GameManager.Instance.OffTabLockAll();
			GameManager.Instance.OffBackLock();
			isTutorial = false;
			if(whenBattleTutorialEnd != null) whenBattleTutorialEnd();	
		});
	}
    
}
#endregion
