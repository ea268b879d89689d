/*
 * Drives a bar of menu tabs in which each index pairs a view with a right-hand and a left-hand
 * button, and only the set matching GameManager's handedness setting is acted on. Awake builds the
 * tab list and connects notification badges to count providers. Start opens the tab chosen by
 * SceneManager, and Update mirrors button states when handedness changes and places tutorial
 * arrows. Switching goes through On, which disables the buttons, turns the old tab off and the new
 * one on, then re-enables them after responseTime. Per-tab locks in lockTabs outlast that short
 * lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITabController : MonoBehaviour {

    private static string TAG = "UITabController";

	//##########################################################################
	//# インスペクタに設定するもの #############################################

	// 表示するViewに関わるタブ
	public GameObject[] tabViews;
	
	// タブ右側に表示されるボタン
	public GameObject[] rightTabButtons;
	
	// タブ左側に表示されるボタン
	public GameObject[] leftTabButtons;
	
	// ユニット画面に関わるタブに表示するお知らせ管理クラス
	public GameObject[] unitNotifications;

    // ガチャ画面に関わるタブに表示するお知らせ管理クラス
    public GameObject[] gachaNotifications;

    // ギルド画面に関わるタブに表示するお知らせ管理クラス
    public GameObject[] guildNotifications;

    // その他に関わるタブに表示するお知らせ管理クラス
    public GameObject[] etcNotifications;

	// 「EtcManager.cs」からロックするためのオブジェクト
	public GameObject[] otherBtnObjects;

	//##########################################################################
	
	private GameManager gameManager = null;
		
	private bool isLeftHand = false;
	private bool isLock = false;
	
	// 応答時間
	public float responseTime = 0.1f;
	
	/// <summary>
	/// Holds one tab's parts; any of the three fields is null when the matching inspector slot is
	/// empty.
	/// </summary>
	private struct StTab {
		public UITabViewController view;
		public UITabButtonController rButton;
		public UITabButtonController lButton;
		
		public StTab(UITabViewController view, UITabButtonController rButton, UITabButtonController lButton){
			this.view = view;
			this.rButton = rButton;
			this.lButton = lButton;
		}
	}
	
	
	private List<StTab> tabArray = new List<StTab>();
	
	// ロック対象ボタンを取得　関数で使用している
	private List<tk2dUIButton> btnArray = new List<tk2dUIButton>();

	/// <summary>
	/// -1 means no tab has been opened yet, so On skips turning an old tab off.
	/// </summary>
	private int selectedIndex = -1;

	/// <summary>
	/// Per-tab lock flags indexed by TabType value; the lock-all and unlock-all loops walk all
	/// seven entries.
	/// </summary>
	private bool[] lockTabs = new bool[7];
		
	void Awake() {
		// Right and left arrays must be the same length because each index builds one StTab from
		// both, and tabViews is read at the same indexes.
		GameUtility.Assert(rightTabButtons.Length == leftTabButtons.Length, TAG, "ButtonSetErrot");

		// The list position becomes the tab index used everywhere else; for example
		// rightTabButtons[2] and leftTabButtons[2] make up tab 2.
		for(int index = rightTabButtons.Length, i = 0; i < index; i++){
			UITabViewController tView = null;
			if (tabViews[i] != null){
				tView = (UITabViewController)tabViews[i].GetComponentInChildren<UITabViewController>();
			}
			
			UITabButtonController tRightButton = null;
			if (rightTabButtons[i] != null){
				tRightButton = (UITabButtonController)rightTabButtons[i].GetComponentInChildren<UITabButtonController>();
			}
			UITabButtonController tLeftButton = null;
			if (leftTabButtons[i] != null){
				tLeftButton = (UITabButtonController)leftTabButtons[i].GetComponentInChildren<UITabButtonController>();
			}
			
			StTab tTab = new StTab(tView,tRightButton,tLeftButton);
			tabArray.Add(tTab);
		}
		
		if(otherBtnObjects != null) {
	    	foreach(GameObject Obj in otherBtnObjects) {
	    		btnArray.Add(Obj.GetComponentInChildren<tk2dUIButton>());
	    	}
		}
		
    	//「ユニット」の番号定義　Tabcontroller.csで直打ちで設定しているよ　※１ページ目 = 0
    	if(unitNotifications != null) {
	    	// Each badge receives a delegate it can call to get its count. Unit, gacha and etc
	    	// badges read from MenuManager, and guild badges read from GuildManager.
	    	foreach(GameObject obj in unitNotifications) {
	    		NotificationController notificationController = obj.GetComponent<NotificationController>();
				notificationController.SetUpdater(MenuManager.Instance.GetUnitNotificationCount);
	    	}
    	}

		//「ガチャ」の番号定義
		if(gachaNotifications != null) {
			foreach(GameObject obj in gachaNotifications) {
				NotificationController notificationController = obj.GetComponent<NotificationController>();
				notificationController.SetUpdater(MenuManager.Instance.GetPointGachaCount);
			}
		}

    	//「ギルド」の番号定義
    	if(guildNotifications != null) {
	    	foreach(GameObject obj in guildNotifications) {
	    		NotificationController notificationController = obj.GetComponent<NotificationController>();
				notificationController.SetUpdater(GuildManager.Instance.GetNotificationCount);
	    	}
    	}
		//「その他」の番号定義 EtcMenuViewController.csで直打ちで設定しているよ　※１ページ目 = 0
    	if(etcNotifications != null) {
	    	foreach(GameObject obj in etcNotifications) {
	    		NotificationController notificationController = obj.GetComponent<NotificationController>();
				notificationController.SetUpdater(MenuManager.Instance.GetEtcNotificationCount);
	    	}
    	}
	}
	
	// Use this for initialization
	void Start () {
		gameManager = GameManager.Instance;
		isLeftHand = gameManager.isLeftHand;
		
		// The scene's GoToMenuTab picks the opening tab, whose view opens without animation and
		// with the tab index passed as its argument.
		int index = (int)SceneManager.Instance.GoToMenuTab;
		StTab tab = tabArray[index];
		UITabButtonController tButton = (isLeftHand ? tab.lButton : tab.rButton);
		
		tButton.On();
		tab.view.On(index, false, null);
		selectedIndex = index;
	}
	
	// Update is called once per frame
	void Update () {
		if(gameManager == null) return;
		// The old side's on/off state is copied to the other side before isLeftHand flips, so the
		// selected tab stays highlighted on the newly used buttons.
		if(isLeftHand != gameManager.isLeftHand) {
			foreach(StTab tab in tabArray) {
				UITabButtonController tButton = (isLeftHand ? tab.lButton : tab.rButton);
				UITabButtonController OtherButton  = (isLeftHand ? tab.rButton : tab.lButton);
				if(tButton.IsOn) OtherButton .On();
				else OtherButton.Off();
			}
			isLeftHand = GameManager.Instance.isLeftHand;
		}
		
		// チュートリアルの矢印の有無を把握する
		if(gameManager.IsPlayTutorial && !gameManager.HasTutorialArrow()) {
			// ユニットでの編成矢印
			if(gameManager.IsTutorialState(GameUtility.TutorialState.DeckEdit401)) {
				// These checks run only while no tutorial arrow exists, and at most one state
				// matches per frame.
				CreateTutorialArrow(GameUtility.TabType.Monster);
			}
			// ユニットの所属がない場合
			else if (gameManager.IsTutorialState(GameUtility.TutorialState.DeckEdit408)) {
				CreateTutorialArrow(GameUtility.TabType.Home);
			}
			// ガチャでの矢印
			else if(gameManager.IsTutorialState(GameUtility.TutorialState.Gacha601)) {
				CreateTutorialArrow(GameUtility.TabType.Gacha);
			}
		}
	}

	public void CreateTutorialArrow(GameUtility.TabType tabType){

		if(gameManager == null) {
			gameManager = GameManager.Instance;
		}

		// The direction follows handedness: Right for the left-hand buttons, Left for the
		// right-hand ones. The TabType value is used directly as the array index.
		if(isLeftHand){
			gameManager.CreateTutorialArrow(GameUtility.Dir.Right, leftTabButtons[(int)tabType].transform, "Dialog", false);
		}else{
			gameManager.CreateTutorialArrow(GameUtility.Dir.Left, rightTabButtons[(int)tabType].transform, "Dialog", false);
		}
	}
	
	/// <summary>
	/// Sets isLock so On and PressedOn return early, and disables every current-side tab button
	/// plus each extra button taken from otherBtnObjects.
	/// </summary>
	private void OnLock() {
		isLock = true;
		
		int index = 0;
		foreach(StTab tab in tabArray) {
			UITabButtonController tButton = (isLeftHand ? tab.lButton : tab.rButton);
			if(tButton != null) tButton.Disable(true);
			++index;
		}
		
		foreach(tk2dUIButton tButton in btnArray) {
			tButton.Disable = true;
		}
	}
	private void OffLock() {		
		int index = 0;
		foreach(StTab tab in tabArray) {
			UITabButtonController tButton = (isLeftHand ? tab.lButton : tab.rButton);
			// Buttons flagged in lockTabs stay disabled; only unflagged tabs are re-enabled,
			// matched by position in tabArray.
			if(tButton != null && !lockTabs[index]) tButton.Disable(false);
			++index;
		}
		
		foreach(tk2dUIButton tButton in btnArray) {
			tButton.Disable = false;
		}
		
		isLock = false;
	}
	
	public void GoToHome() {
		On((int)0);
	}
	
	public void GoToTab(GameUtility.TabType tab, int arg = 0) {		
		On((int)tab, arg);
	}
	
	/// <summary>
	/// 「その他」タブにいる状態で、「お知らせ」の「ゲーム内通知」を選択したときの処理
	/// 既に「ゲーム内通知」画面にいるときは、画面遷移はしない
	/// </summary>
	public void GoToMailView() {
		UITabViewController view = GetActiveView();
		UIViewController contentsView = view.ContentsViewController;
		UINavigationController navigation = contentsView.Navigation;
		if (null != navigation && navigation.Count > 0) {
			UIViewController controller = navigation.PeekViewController();
			// EtcMailBoxViewControllerの場合（ゲーム内通知の場合）は何もしない
			if (controller.GetType().Equals(typeof(EtcMailBoxViewController))) {
				return;
			}
		}
		
		// Goes through On with tab 6 and argument 1, so the request is dropped while a switch is
		// running or tab 6 is locked.
		On(6, 1);
	}
	
	/// <summary>
	/// 「反乱軍ユニット配布日程」タブにいる場合に次の処理を行う
	/// </summary>
	public void GoToSlateListView() {
		UITabViewController view = GetActiveView();
		UIViewController contentsView = view.ContentsViewController;
		UINavigationController navigation = contentsView.Navigation;
		if (null != navigation && navigation.Count > 0) {
			UIViewController controller = navigation.PeekViewController();
			// 既にリスト画面を表示している場合は何もしない
			if (controller.GetType().Equals(typeof(EtcSlateListViewController))) {
				return;
			}
		}

		// Takes the same path as GoToMailView, with argument 2.
		On(6, 2);
	}

	public void OnLockTab(GameUtility.TabType tab) {
		LockTab((int)tab, true);
	}
	
	/// <summary>
	/// Unlocks the given tab and locks every other one; for example, Gacha leaves only the Gacha
	/// button enabled.
	/// </summary>
	public void OnLockTabExcept(GameUtility.TabType tab) {
		for(int i=0; i<lockTabs.Length; i++) {
			LockTab(i, !(i == (int)tab));
		}
	}
	
	public void OnLockTabAll() {
		for(int i=0; i<lockTabs.Length; i++) {
			LockTab(i, true);
		}
	}
	
	public void OffLockTab(GameUtility.TabType tab) {
		LockTab((int)tab, false);
	}
	
	public void OffLockTabAll() {
		for(int i=0; i<lockTabs.Length; i++) {
			LockTab(i, false);
		}
	}
	
	/// <summary>
	/// Records the flag and applies it at once to the current-hand button only. OffLock later reads
	/// the flag to keep the button disabled.
	/// </summary>
	private void LockTab(int tabIndex, bool locked) {
		lockTabs[tabIndex] = locked;
		UITabButtonController tButton = (isLeftHand ? tabArray[tabIndex].lButton : tabArray[tabIndex].rButton);
		tButton.Disable(locked);
	}

	void On(int index) {
		On(index, 0);
	}

	/// <summary>
	/// Both early returns drop the request instead of queueing it.
	/// </summary>
	void On(int index, int arg){
		
		// ロック中なら飛ばす
		if(isLock) return;
		if(lockTabs[index]) return;
		
		OnLock();
		
		if(selectedIndex >= 0) {
			StTab tTab = tabArray[selectedIndex];
			UITabButtonController tButton = (isLeftHand ? tTab.lButton : tTab.rButton);
			
			if(tButton != null) tButton.Off();
			
			// The old view is hidden without animation while the new one below opens animated with
			// arg.
			if(tTab.view != null) tTab.view.Off(false, null);
		}
		
		selectedIndex = index;
		
		StTab cTab = tabArray[selectedIndex];
		UITabButtonController cButton = (isLeftHand ? cTab.lButton : cTab.rButton);
		if(cButton != null) cButton.On();
		if(cTab.view != null) cTab.view.On(arg, true, null);
		
		// OffLock is invoked by name after responseTime seconds (0.1 by default), so taps inside
		// that window are ignored.
		Invoke("OffLock", responseTime);
	}
	
	/// <summary>
	/// Instead of switching, asks the open tab's content view to go back to its top. The request is
	/// skipped while that view or its navigation is animating.
	/// </summary>
	void PressedOn(int index) {
		
		// ロック中なら飛ばす
		if(isLock) return;
		if(lockTabs[index]) return;
		
		UITabViewController tView = GetActiveView();
		UIViewController vc = tView.ContentsViewController;
		
		// アニメーション中なら飛ばす
		if(vc.IsAnimation() || (vc.Navigation != null && vc.Navigation.IsViewAnimPlaying())) {
			return;
		}

		OnLock();
		vc.BackMessage(true);
		Invoke("OffLock", responseTime);
	}
	
	/// <summary>
	/// Returns the first tab whose view has Enable set, or null when none does.
	/// </summary>
	public UITabViewController GetActiveView() {
		foreach(StTab tTab in tabArray) {
			if(tTab.view.Enable) return tTab.view;
		}
		return null;
	}
}
