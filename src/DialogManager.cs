/*
 * Shows one modal dialog at a time from a singleton. Each public Show method instantiates a dialog
 * prefab, which is loaded from Resources on first use and cached by enum index. It then configures
 * the prefab's controller and hands it to the private Show, which sets the background mask,
 * parents the dialog under Anchor and subscribes to its select and hide events. Button presses go
 * through ClickedButton to the single clickedButtonAtIndex callback, which usually calls Hide and
 * queues the caller's action in hideCallback. When the dialog raises its hide event, DialogHid
 * drops the mask, returns the loading dialog to the pool, clears targetDialog and then runs the
 * queued action, so that action may open the next dialog.
 */
using UnityEngine;

public class DialogManager : MonoBehaviour
{
	#region define
	// Prefabの名前
	// 必ず、enum eDialogTypeと同じ順番にすること!!
	private readonly string[] pNames = {
		"Loading",
		"ErrorDialog",
		"SimpleDialog",
		"CommonDialog",
		"SelectDialog",
		"WebViewDialog",
		"AgreementDialog",
		"SelectUnitDialog",
		"ExplainAttrDialog",
		"BreakDungeonDialog",
		"OptionDialog",
		"UnitBoxLimitDialog",
		"UnitCompositionDialog",
		"GuildJoinDialog",
		"GuildJoinCancelDialog",
		"GuildNameDialog",
		"TopNewsDialog",
		"MailDialog",
		"UserIdDialog",
		"UserNameDialog",
		"GuildMemberDialog",
		"PurchaseDialog",
		"WelcomeBonusDialog",
		"LoginBonusDialog",
		"UnitExploreDialog",
		"TimeSelectDialog",
		"TicketSelectDialog",
		"GachaDialog",
		"BattleUserDialog",
		"GuildJoinGameDialog",
		"GuildRecruitGameDialog",
		"SortDialog",
		"FilterDialog",
		"LoginBonusRewardDialog",
		"ReviewDialog"
	};

	// Prefabの名前
	// 必ず、pNamesと同じ順番にすること!!
	private enum eDialogType
	{
		/// <summary>
		/// Each member's integer value is used as an index into both pNames and loadPrefabs, so
		/// member k loads the prefab named by pNames[k]. For example, GuildCreate (15) loads
		/// "GuildNameDialog" and UnitCompose (12) loads "UnitCompositionDialog". Inserting or
		/// reordering a member without changing pNames in the same way silently loads the wrong
		/// prefab.
		/// </summary>
		Loading = 0,
		Error,
		Simple,
		Common,
		Select,
		WebView,
		Agreement,
		SelectUnit,
		ExplainAttr,
		BreakDungeon,
		Option,
		UnitBoxLimit,
		UnitCompose,
		GuildJoin,
		GuildJoinCancel,
		GuildCreate,
		TopNews,
		Mail,
		UserId,
		UserName,
		GuildMember,
		Purchase,
		WelcomeBonus,
		LoginBonus,
		UnitExplore,
		TimeSelect,
		TicketSelect,
		Gacha,
		BattleUser,
		GuildJoinGame,
		GuildRecruitGame,
		Sort,
		Filter,
		LoginBonusReward,
		UserReview,
		/// <summary>
		/// Num is the count of real members and sizes the loadPrefabs cache; Awake asserts that it
		/// equals pNames.Length.
		/// </summary>
		Num
	}
	#endregion

	private static readonly string TAG = "DialogManager";

	/// <summary>
	/// Cache of prefabs loaded by GetDialog, one slot per eDialogType. A null slot means the prefab
	/// has not been loaded yet. Dispose replaces the whole array, which forces a reload from
	/// Resources on next use.
	/// </summary>
	private GameObject[] loadPrefabs = null;

	/// <summary>
	/// Resources folder prefix; GetDialog appends a pNames entry to it to build the load path.
	/// </summary>
	protected string PrefabPath = "Prefabs/Dialogs/";
	
	public GameObject viewCameraObj = null;
	
	// Dialogを表示するますく
	public GameObject mask = null;
	/// <summary>
	/// Taken from mask in Awake so that Start can stretch it to the screen size; mask must
	/// therefore be assigned before Awake runs.
	/// </summary>
	private tk2dSlicedSprite maskSprite = null;
	
	// Dialogの表示親
	public GameObject Anchor = null;
	// 表示中のDialog
	private UIDialogViewController targetDialog = null;

	// ダイアログのボタンを押した際のコールバック設定
	public delegate void ClickedButtonAtIndex(int index);
	/// <summary>
	/// The single handler for the current dialog's button press; it receives the controller's
	/// SelectedIndex. Show always sets it, falling back to _hide, so a dialog shown without a
	/// callback closes on any press.
	/// </summary>
	private ClickedButtonAtIndex clickedButtonAtIndex = null;

	// ダイアログのhideイベントに設定するコールバック
	private System.Action hideCallback = null;
	
	// メニュー表示用。他にいい場所がなかった。。
	private UITabController menuTab = null;

	// Controllerがフルスクリーン
	private bool isFullScreen = false;
	
	private UIDialogViewController mCreateController = null;
	private ClickedButtonAtIndex mCreateCallback = null;
	private bool mCreateIsMask = false;

	/// <summary>
	/// True while a dialog is displayed or while a full-screen controller has set FullScreen; the
	/// flag is maintained only by callers through the setter.
	/// </summary>
	public bool IsShowDialog { get { return isFullScreen || targetDialog != null; } }

	public bool FullScreen { get { return isFullScreen; } set { isFullScreen = value; } }

	// Loadingダイアログ
	public GameObject LoadingDialogPrefab = null;
	/// <summary>
	/// One loading dialog instance is reused. It is deactivated and parked under pool instead of
	/// destroyed, and CreateLoadingDialog reactivates it.
	/// </summary>
	private GameObject loadingDialog = null;

	// dialogプール用オブジェクト
	public GameObject pool = null;
	
	/// <summary>
	/// Instantiates LoadingDialogPrefab only on first use, not through GetDialog, and returns the
	/// same object, reactivated, on later calls.
	/// </summary>
	private GameObject CreateLoadingDialog()
	{
		if (loadingDialog == null)
		{
			loadingDialog = GameObject.Instantiate(LoadingDialogPrefab) as GameObject;
		}

		loadingDialog.SetActive(true);

		return loadingDialog;
	}

	/// <summary>
	/// Runs on every dialog hide through DialogHid, so it returns early unless the loading dialog
	/// exists and is active. Otherwise it disposes its controller, moves it under pool at the
	/// origin and deactivates it for reuse.
	/// </summary>
	public void DestroyLoadingDialog()
	{
		if (loadingDialog == null || !loadingDialog.activeSelf)
		{
			return;
		}
		
		UIDialogViewController ctr = loadingDialog.GetComponent<UIDialogViewController>();
		ctr.Dispose();

		loadingDialog.transform.parent = pool.transform;
		loadingDialog.transform.localPosition = Vector3.zero;
		loadingDialog.SetActive(false);
	}

	#region singleton
	// singleton
	private static DialogManager instance;
	/// <summary>
	/// Lazily resolves the manager. It first looks for a root object named ManagerCollection, then
	/// instantiates a Resources prefab of that name, and finally creates an empty object of that
	/// name. It then takes that object's existing DialogManager or adds one.
	/// </summary>
	public static DialogManager Instance
	{
		get {
			if (instance == null) {
				var obj = GameObject.Find("/ManagerCollection");
				if (obj == null) {
					// The truthiness check uses UnityEngine.Object's bool conversion, which is
					// false when Resources.Load finds nothing.
					var temp = Resources.Load("ManagerCollection");
					if (temp) {
						obj = Instantiate(temp) as GameObject;
					}
					if (obj == null) {
						obj = new GameObject("ManagerCollection");
					}
				}

				if (obj) {
					if (obj.GetComponent<DialogManager>()) {
						instance = obj.GetComponent<DialogManager>();
					}
					else {
						instance = obj.AddComponent<DialogManager>();
					}
				}
			}

			return instance;
		}
	}

	#endregion

	#region life
	/// <summary>
	/// Clearing the static reference on quit makes the next Instance access search the scene again
	/// instead of returning a destroyed component.
	/// </summary>
	public void OnApplicationQuit()
	{
		instance = null;
	}

	// データクリア
	public void Dispose()
	{
		// Resetting the prefab cache and menuTab means both are looked up again on next use; the
		// loading dialog and any visible dialog are left as they are.
		loadPrefabs = new GameObject[(int)eDialogType.Num];
		clickedButtonAtIndex = null;
		menuTab = null;
	}
	
	void Awake(){
		// Guards the index mapping between eDialogType and pNames; a mismatch in count is reported
		// here, but a mismatch in order is not detected.
		GameUtility.Assert((int)eDialogType.Num == pNames.Length, TAG, "define Error!!");

		this.maskSprite = this.mask.GetComponent<tk2dSlicedSprite>();

		loadPrefabs = new GameObject[(int)eDialogType.Num];
	}

	// Use this for initialization
	void Start()
	{
		// Sizes the full-screen mask to the screen reported by GameManager and starts hidden; Show
		// turns it on per dialog.
		this.maskSprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
		
		this.mask.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	#endregion

	/// <summary>
	/// Returns the cached prefab for the type, or loads PrefabPath + name from Resources and caches
	/// the result. If the load returns null, the null is stored and the load is retried on the next
	/// call.
	/// </summary>
	private GameObject GetDialog(eDialogType type)
	{
		var target = loadPrefabs[(int)type];
		if (target != null) {
			return target;
		}

		target = Resources.Load(PrefabPath + pNames[(int)type]) as GameObject;
		loadPrefabs[(int)type] = target;
		return target;
	}

	/// <summary>
	/// Shows the shared loading dialog as the current dialog with no button callback, so any press
	/// on it closes it through _hide. Like the other Show methods, it does nothing while another
	/// dialog is displayed.
	/// </summary>
	public void ShowLoadingDialog(string message, bool isMask = false)
	{
		if (targetDialog != null) {
			return;
		}

		var loader = CreateLoadingDialog();
		var ctr = loader.GetComponent<LoadingController>();
		ctr.Message = message;
		this.Show(ctr, null, isMask);
	}

	/// <summary>
	/// One-button dialog whose label defaults to StringUtility.YES. Hide() first overwrites
	/// hideCallback with null, so whenEnd is added afterwards; HidMessage runs it when the dialog's
	/// hide event arrives.
	/// </summary>
	public void ShowSimpleDialog(string explain, string okLabel = null, System.Action whenEnd = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Simple)) as GameObject;
		var ctr = go.GetComponent<SimpleDialogController>();
		ctr.Setup(explain, okLabel ?? StringUtility.YES);
		this.Show(ctr, (int index) => {
			Hide();
			if (whenEnd != null) {
				this.hideCallback += whenEnd;
			}
		}, isMask);
	}

	/// <summary>
	/// With errorCode 0 this shows the Common prefab; any other value shows the Error prefab with
	/// that code.
	/// </summary>
	public void ShowDialog(string title, string explain, string button1Label, System.Action whenEnd, bool isMask = true, int errorCode = 0)
	{
		if (targetDialog != null) {
			return;
		}

		this.ShowDialogExec(title, explain, button1Label, whenEnd, isMask, errorCode);
	}
	
	/// <summary>
	/// For the three server codes handled by CheckErrorCode, a dedicated dialog is shown instead,
	/// and this caller's dialog and whenEnd are dropped.
	/// </summary>
	public void ShowWWWDialog(string title, string explain, string button1Label, System.Action whenEnd, bool isMask, WWW_ERROR_CODE errorCode = WWW_ERROR_CODE.Normal)
	{
		if (targetDialog != null) {
			return;
		}
		
		if (!this.CheckErrorCode(errorCode)) {
			return;
		}
		
		this.ShowDialogExec(title, explain, button1Label, whenEnd, isMask, (int)errorCode);
	}

	/// <summary>
	/// There is no click callback, so the default _hide closes the dialog. The HidEvent handler
	/// below is attached before Show attaches DialogHid, so it runs first on hide: it adds whenEnd
	/// to hideCallback, and DialogHid then invokes it in the same event.
	/// </summary>
	private void ShowDialogExec(string title, string explain, string button1Label, System.Action whenEnd, bool isMask, int errorCode)
	{
		UIDialogViewController ctr = null;

		if (errorCode != 0) {
			var go = GameObject.Instantiate(this.GetDialog(eDialogType.Error)) as GameObject;
			var c = go.GetComponent<ErrorDialogController>();
			c.SetupSingle(title, explain, button1Label, errorCode);
			ctr = c;
		} else {
			var go = GameObject.Instantiate(this.GetDialog(eDialogType.Common)) as GameObject;
			var c = go.GetComponent<CommonDialogController>();
			c.SetupSingle(title, explain, button1Label);
			ctr = c;
		}

		if (whenEnd != null) {
			ctr.HidEvent += (UIDialogViewController dialog) => {
				if (whenEnd != null) {
					this.hideCallback += whenEnd;
				}
			};
		}

		this.Show(ctr, null, isMask);
	}
	
	public void ShowYesNoDialog(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo = null, bool isMask = true, int errorCode = 0)
	{
		if (targetDialog != null) {
			return;
		}

		this.ShowYesNoDialogExec(title, explain, yesLabel, noLabel, whenYes, whenNo, isMask, errorCode);
	}

	public void ShowYesNoWWWDialog(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask, WWW_ERROR_CODE errorCode = WWW_ERROR_CODE.Normal)
	{
		if (targetDialog != null) {
			return;
		}

		if (!this.CheckErrorCode(errorCode)) {
			return;
		}

		this.ShowYesNoDialogExec(title, explain, yesLabel, noLabel, whenYes, whenNo, isMask, (int)errorCode);
	}
	
	/// <summary>
	/// SelectedIndex 1 is the yes button (yesLabel) and 0 is the no button. Both actions are queued
	/// from a HidEvent handler attached before DialogHid, so the chosen one runs right after the
	/// dialog hides.
	/// </summary>
	private void ShowYesNoDialogExec(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask, int errorCode )
	{
		UIDialogViewController ctr = null;

		if (errorCode != 0) {
			var go = GameObject.Instantiate(this.GetDialog(eDialogType.Error)) as GameObject;
			var c = go.GetComponent<ErrorDialogController>();
			c.SetupDouble(title, explain, yesLabel, noLabel, errorCode);
			ctr = c;
		} else {
			var go = GameObject.Instantiate(this.GetDialog(eDialogType.Common)) as GameObject;
			var c = go.GetComponent<CommonDialogController>();
			c.SetupDouble(title, explain, yesLabel, noLabel);
			ctr = c;
		}

		if (whenYes != null || whenNo != null) {
			ctr.HidEvent += (UIDialogViewController dialog) => {
				if (dialog.SelectedIndex == 1 && whenYes != null) {
					this.hideCallback += whenYes;
				}
				if (dialog.SelectedIndex == 0 && whenNo != null) {
					this.hideCallback += whenNo;
				}
			};
		}

		this.Show(ctr, null, isMask);
	}
	
	public void Show3ButtonDialog(string title, string explain, string button1, string button2, string button3, bool button1Enabled, bool button2Enabled, bool button3Enabled, System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask = true, int errorCode = 0)
	{
		if (targetDialog != null) {
			return;
		}

		this.Show3ButtonDialogExec(title, explain, button1, button2, button3, button1Enabled, button2Enabled, button3Enabled, whenEnd1, whenEnd2, whenEnd3, isMask, errorCode);
	}
	
	public void Show3ButtonWWWDialog(string title, string explain, string button1, string button2, string button3, bool button1Enabled, bool button2Enabled, bool button3Enabled, System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask, WWW_ERROR_CODE errorCode = WWW_ERROR_CODE.Normal)
	{
		if (targetDialog != null) {
			return;
		}
		
		if (!this.CheckErrorCode(errorCode)) {
			return;
		}

		this.Show3ButtonDialogExec(title, explain, button1, button2, button3, button1Enabled, button2Enabled, button3Enabled, whenEnd1, whenEnd2, whenEnd3, isMask, (int)errorCode);
	}

	/// <summary>
	/// The Error prefab is not given the button*Enabled flags; only the Common prefab receives
	/// them.
	/// </summary>
	private void Show3ButtonDialogExec(string title, string explain, string button1, string button2, string button3, bool button1Enabled, bool button2Enabled, bool button3Enabled, System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask, int errorCode = 0)
	{
		UIDialogViewController ctr = null;

		if (errorCode != 0) {
			var go = GameObject.Instantiate(this.GetDialog(eDialogType.Error)) as GameObject;
			var c = go.GetComponent<ErrorDialogController>();
			c.SetupTriple(title, explain, button1, button2, button3, errorCode);
			ctr = c;
		} else {
			var go = GameObject.Instantiate(this.GetDialog(eDialogType.Common)) as GameObject;
			var c = go.GetComponent<CommonDialogController>();
			c.SetupTriple(title, explain, button1, button2, button3, button1Enabled, button2Enabled, button3Enabled);
			ctr = c;
		}

		// Subscribed even when every action is null. Index 0 maps to whenEnd1 and 1 to whenEnd2;
		// every other index, for example 2 or -1, maps to whenEnd3.
		ctr.HidEvent += (UIDialogViewController dialog) => {
			switch (dialog.SelectedIndex) {
				case 0:
					if (whenEnd1 != null) {
						this.hideCallback += whenEnd1;
					}
					break;
				case 1:
					if (whenEnd2 != null) {
						this.hideCallback += whenEnd2;
					}
					break;
				default:
					if (whenEnd3 != null) {
						this.hideCallback += whenEnd3;
					}
					break;
			}
		};

		this.Show(ctr, null, isMask);
	}

	/// <summary>
	/// Single-button error dialog labelled RETRY; any press hides it and then queues whenRetry.
	/// </summary>
	public void ShowRetryDialog(string title, string explain, WWW_ERROR_CODE errorCode, System.Action whenRetry, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		if (!this.CheckErrorCode(errorCode)) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Error)) as GameObject;
		var ctr = go.GetComponent<ErrorDialogController>();
		ctr.SetupSingle(title, explain, StringUtility.RETRY, (int)errorCode);
		this.Show(ctr, (int index) => {
			Hide();
			if (whenRetry != null) {
				hideCallback += whenRetry;
			}
		}, isMask);
	}

	/// <summary>
	/// The retry label is passed in the yes position, so it reports index 1 and RETRY queues
	/// whenRetry. The NO button reports 0: it clears WWWManager and then queues whenCanceled. Any
	/// other index only hides.
	/// </summary>
	public void ShowRetryDialog(string title, string explain, WWW_ERROR_CODE errorCode, System.Action whenRetry, System.Action whenCanceled, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		if (!this.CheckErrorCode(errorCode)) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Error)) as GameObject;
		var ctr = go.GetComponent<ErrorDialogController>();
		ctr.SetupDouble(title, explain, StringUtility.RETRY, StringUtility.NO, (int)errorCode);
		this.Show(ctr, (int index) => {
			Hide();
			if (index == 0) {
				WWWManager.Instance.Clear();
				if (whenCanceled != null) {
					hideCallback += whenCanceled;
				}
			} else if (index == 1) {
				if (whenRetry != null) {
					hideCallback += whenRetry;
				}
			}
		}, isMask);
	}

	/// <summary>
	/// Returns false after diverting to a dedicated dialog for ClientVersionFailed, Maintenance or
	/// ReloadData, which tells the WWW callers to stop. Every other code returns true.
	/// </summary>
	private bool CheckErrorCode(WWW_ERROR_CODE errorCode)
	{
		if (errorCode == WWW_ERROR_CODE.ClientVersionFailed) {
			this.ShowClientVersionUpDialog(true);
			return false;
		} else if (errorCode == WWW_ERROR_CODE.Maintenance) {
			this.ShowMaintenanceDialog(true);
			return false;
		} else if (errorCode == WWW_ERROR_CODE.ReloadData) {
			this.ShowReloadDataDialog(true);
			return false;
		}
		return true;
	}

	/// <summary>
	/// In the Title scene OK only closes the dialog; in any other scene OK sends the player back to
	/// the title. WWWManager is cleared first in both cases.
	/// </summary>
	private void ShowMaintenanceDialog(bool isMask)
	{
		WWWManager.Instance.Clear();

		if (SceneManager.Instance.Scene == SceneName.Title) {
			this.ShowSimpleDialog(StringUtility.MAINTENANCE_MESSAGE, StringUtility.OK, () => {
			}, isMask);
		} else {
			this.ShowSimpleDialog(StringUtility.MAINTENANCE_MESSAGE_GOTO_TITLE, StringUtility.OK, () => {
				SceneManager.Instance.GoToTitle(null);
			}, isMask);
		}
	}

	/// <summary>
	/// Unlike the other Show methods, this one does not check targetDialog. Its button callback
	/// opens the store URL without calling Hide, so the dialog stays displayed after the button is
	/// pressed.
	/// </summary>
	private void ShowClientVersionUpDialog(bool isMask)
	{
		WWWManager.Instance.Clear();

		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Simple)) as GameObject;
		var ctr = go.GetComponent<SimpleDialogController>();
		ctr.Setup(StringUtility.CLIENTVERSIONUP_MESSAGE, StringUtility.CLIENTVERSIONUP_OK);
		this.Show(ctr, (int index) => {
			Application.OpenURL(GameUtility.URL_GOOGLE_PLAY);
		}, isMask);
	}

	/// <summary>
	/// WWWManager is cleared before the dialog opens, and OK sends the player back to the title
	/// scene.
	/// </summary>
	public void ShowReloadDataDialog(bool isMask)
	{
		WWWManager.Instance.Clear();
		
		this.ShowSimpleDialog(StringUtility.RELOAD_DATA_MESSAGE, StringUtility.OK, () => {
			SceneManager.Instance.GoToTitle(null);
		}, isMask);
	}

	public void ShowSelectDialog(string title, string explain, string select1Label, string select2Label, System.Action whenSelect1, System.Action whenSelect2, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}

		UIDialogViewController ctr = null;

		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Select)) as GameObject;
		var c = go.GetComponent<CommonDialogController>();
		// Labels are passed in swapped order because SetupDouble's first label reports index 1.
		// For example, select2Label's button reports 1 and queues whenSelect2, while
		// select1Label's button reports 0 and queues whenSelect1.
		c.SetupDouble(title, explain, select2Label, select1Label);
		ctr = c;

		if (whenSelect1 != null || whenSelect2 != null) {
			ctr.HidEvent += (UIDialogViewController dialog) => {
				if (dialog.SelectedIndex == 0 && whenSelect1 != null && whenSelect1 != null) {
					this.hideCallback += whenSelect1;
				}
				if (dialog.SelectedIndex == 1 && whenSelect2 != null && whenSelect2 != null) {
					this.hideCallback += whenSelect2;
				}
			};
		}
		
		this.Show(ctr, null, isMask);
	}

	BriterenWebViewHelper webViewHelper = null;

	/// <summary>
	/// This goes through the web view helper, not the dialog system: it ignores targetDialog, the
	/// mask and the callbacks, and creates the helper once and reuses it.
	/// </summary>
	public void ShowWebView(string url)
	{
		if (webViewHelper == null) {
			webViewHelper = new BriterenWebViewHelper();
		}
		webViewHelper.Show(url);
	}

	/// <summary>
	/// The caller's callback receives the raw button index and must call Hide itself to close the
	/// dialog.
	/// </summary>
	public void ShowAgreementDialog(ClickedButtonAtIndex callback, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}

		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Agreement)) as GameObject;
		var ctr = go.GetComponent<AgreementDialogController>();
		this.Show(ctr, callback, isMask);
	}
	
	public void ShowSelectUnitDialog(int id, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		UIDialogViewController ctr = null;
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.SelectUnit)) as GameObject;
		var c = go.GetComponent<SelectUnitDialogController>();
		c.Setup(explain, id, yesLabel, noLabel);
		ctr = c;
		
		if (whenYes != null || whenNo != null) {
			ctr.HidEvent += (UIDialogViewController dialog) => {
				if (dialog.SelectedIndex == 1 && whenYes != null) {
					this.hideCallback += whenYes;
				}
				if (dialog.SelectedIndex == 0 && whenNo != null) {
					this.hideCallback += whenNo;
				}
			};
		}
		
		this.Show(ctr, null, isMask);
	}

	public void ShowExplainAttrDialog(System.Action whenEnd, bool isMask = false)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.ExplainAttr)) as GameObject;
		var ctr = go.GetComponent<ExplainAttrDialogController>();
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowBreakDungeonDialog(ClickedButtonAtIndex callback, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.BreakDungeon)) as GameObject;
		var ctr = go.GetComponent<BreakDungeonDialogController>();
		this.Show(ctr, callback, isMask);
	}
	
	public void ShowOptionDialog(ClickedButtonAtIndex callback = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Option)) as GameObject;
		var ctr = go.GetComponent<OptionDialogViewController>();
		this.Show(ctr, callback, isMask);
	}

	public void ShowUnitBoxLimitDialog(int over, UnitBoxLimitType type, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}

		var go = GameObject.Instantiate(this.GetDialog(eDialogType.UnitBoxLimit)) as GameObject;
		var ctr = go.GetComponent<UnitBoxLimitDialogController>();
		ctr.Setup(over, type);
		this.Show(ctr, (int index) => {

			// The MenuTab object is found by tag only while menuTab is unset, and the result is
			// cached; Dispose clears it so the search is repeated.
			if (this.menuTab == null) {
				GameObject tab = GameObject.FindGameObjectWithTag("MenuTab");
				if (tab != null) {
					menuTab = tab.GetComponent<UITabController>();
				}
			}

			if (this.menuTab != null) {
				// Index 0 opens the Shop tab and any other index opens the Monster tab. If no
				// MenuTab exists, the press only hides the dialog.
				if (index == 0) {
					menuTab.GoToTab(GameUtility.TabType.Shop, 0);
				} else {
					menuTab.GoToTab(GameUtility.TabType.Monster, 0);
				}
			}
			Hide();
		}, isMask);
	}

	public void ShowUnitCompositionDialog(UnitModel[] unitModels, System.Action whenYes, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.UnitCompose)) as GameObject;
		var ctr = go.GetComponent<UnitCompositionDialogController>();
		ctr.Setup(unitModels);
		this.Show(ctr, (int index) => {
			Hide();
			if (index == 1) {
				hideCallback += whenYes;
			}
		}, isMask);
	}

	public void ShowGuildJoinDialog(GuildListModel model, System.Action whenJoined, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildJoin)) as GameObject;
		var ctr = go.GetComponent<GuildJoinDialogController>();
		ctr.Setup(model, whenJoined);
		this.Show(ctr, null, isMask);
	}

	// 累計ポイント再参加確認ダイアログ
	public void ShowGuildJoinCancelDialog(GuildListModel model, string title, string explain, string explain2, string explain3, string buttonYes, string buttonNo, System.Action whenJoined)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildJoinCancel)) as GameObject;
		var ctr = go.GetComponent<GuildJoinCancelDialogController>();
		ctr.Setup(model, title, explain, explain2, explain3, buttonYes, buttonNo, whenJoined);
		this.Show(ctr, null, true);
	}

	public void ShowGuildNameDialog(string title, string explain, string yesLabel, string noLabel, System.Action<string> whenSubmit, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildCreate)) as GameObject;
		var ctr = go.GetComponent<GuildNameDialogController>();
		var vcam = viewCameraObj.GetComponent<Camera>();
		ctr.SetupGuildName(title, explain, yesLabel, noLabel, vcam);
		this.Show(ctr, (int index) => {
			Hide();
			if (index == 1) {
				// The wrapper reads ctr.InputText when hideCallback runs after the hide, not at
				// the moment of the press. The wrapper is added only for index 1; other presses
				// just close the dialog.
				this.hideCallback += () => {
					if (whenSubmit != null) {
						whenSubmit(ctr.InputText);
					}
				};
			}
		}, isMask);
	}

	// 入力画面
	public void ShowInputIdDialog(string title, string explain, string yesLabel, string noLabel, System.Action<string> whenSubmit, System.Action whenCanceled = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildCreate)) as GameObject;
		var ctr = go.GetComponent<GuildNameDialogController>();
		var vcam = viewCameraObj.GetComponent<Camera>();
		// Reuses the GuildCreate prefab, whose controller receives the submit and cancel actions
		// and a user-id validator. Closing on a press falls to the default _hide.
		ctr.SetupInput(title, explain, yesLabel, noLabel, vcam, whenSubmit, whenCanceled, GameUtility.IsValidUserIdString);
		this.Show(ctr, null, isMask);
	}
	
	/// <summary>
	/// Same input prefab as ShowInputIdDialog, with fixed title, labels and a different validator;
	/// it is always masked.
	/// </summary>
	public void ShowInputMdCodeDialog(System.Action<string> whenSubmit, System.Action whenCanceled)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildCreate)) as GameObject;
		var ctr = go.GetComponent<GuildNameDialogController>();
		var vcam = viewCameraObj.GetComponent<Camera>();
		ctr.SetupInput(StringUtility.DIALOG_TRANSFER_TRANS_CODE_TITLE, StringUtility.DIALOG_TRANSFER_TRANS_CODE_EXPLAIN, StringUtility.OK, StringUtility.BACK, vcam, whenSubmit, whenCanceled, GameUtility.IsValidMdCodeString);
		// メニューチェックなので、常にマスクする
		this.Show(ctr, null, true);
	}
	
	/// <summary>
	/// Thin wrapper over ShowYesNoDialog with no no-action and error code 0, so it shows the Common
	/// prefab.
	/// </summary>
	public void ShowMenuDialog(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, bool isMask = true)
	{
		this.ShowYesNoDialog(title, explain, yesLabel, noLabel, whenYes, null, isMask);
	}
	
	/// <summary>
	/// Wrapper over ShowDialog that falls back to StringUtility.YES for a null label and always
	/// uses error code 0.
	/// </summary>
	public void ShowOkDialog(string title, string explain, string okLabel = null, System.Action whenYes = null, bool isMask = true)
	{
		this.ShowDialog(title, explain, okLabel ?? StringUtility.YES, whenYes, isMask);
	}
	
	public void ShowTopNewsDialog(string news, System.Action whenEnd, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.TopNews)) as GameObject;
		var ctr = go.GetComponent<TopNewsDialogController>();
		ctr.Setup();

		// ダイアログ表示後にテキストを表示する。
		ctr.ShowedEvent += (UIDialogViewController dialog) => {
			// The news text is set from ShowedEvent, so it is filled in only after the controller
			// reports it has been shown.
			ctr.ShowText(news);
		};

		this.Show(ctr, (int index) => {
			// The text is hidden before Hide starts closing the dialog; whenEnd then runs after
			// the hide completes.
			ctr.HideText();
			
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}
	
	public void ShowMailDialog(MailModel mail, System.Action whenEnd, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Mail)) as GameObject;
		var ctr = go.GetComponent<MailDialogController>();
		ctr.Setup(mail);
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowUserIdDialog(int userId, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.UserId)) as GameObject;
		var ctr = go.GetComponent<UserIdDialogController>();
		ctr.Setup(userId);
		this.Show(ctr, null, isMask);
	}
	
	public void ShowUserNameDialog(string title, string explain, string yesLabel, string noLabel, System.Action<string> whenSubmit, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.UserName)) as GameObject;
		var ctr = go.GetComponent<UserNameDialogController>();
		var vcam = viewCameraObj.GetComponent<Camera>();
		ctr.Setup(title, explain, yesLabel, noLabel, vcam, whenSubmit);
		this.Show(ctr, null, isMask);
	}
	
	// ゲーム開始直後の登録画面
	public void ShowRegistUserNameDialog(System.Action<string> whenSubmit)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.UserName)) as GameObject;
		var ctr = go.GetComponent<UserNameDialogController>();
		var vcam = viewCameraObj.GetComponent<Camera>();
		ctr.SetupRegist(
			StringUtility.TUTORIAL_NAME_INPUT_TITLE,
			StringUtility.TUTORIAL_NAME_INPUT_EXPLAIN,
			StringUtility.TUTORIAL_NAME_INPUT_EXPLAIN2,
			StringUtility.INPUT,
			vcam,
			whenSubmit);
		// メニューチェックなので、常にマスクする
		this.Show(ctr, null, true);
	}

	public void ShowGuildAcceptDialog(GuildRequestMemberModel model, System.Action whenAccepted, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildMember)) as GameObject;
		var ctr = go.GetComponent<GuildMemberDialogController>();
		ctr.SetupRequest(model, StringUtility.GUILD_ACCEPT_DIALOG_TITLE, StringUtility.GUILD_ACCEPT_DIALOG_EXPLAIN, StringUtility.GUILD_ACCEPT_DIALOG_YES, StringUtility.BACK);
		this.Show(ctr, (int index) => {
			Hide();
			if (index == 1) {
				this.hideCallback += whenAccepted;
			}
		}, isMask);
	}
	
	public void ShowGuildRecruitDialog(GuildSimpleMemberListModel model, System.Action whenAccepted, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildMember)) as GameObject;
		var ctr = go.GetComponent<GuildMemberDialogController>();
		ctr.SetupSimple(model, StringUtility.GUILD_RECRUIT_DIALOG_TITLE, StringUtility.GUILD_RECRUIT_DIALOG_EXPLAIN, StringUtility.GUILD_RECRUIT_DIALOG_YES, StringUtility.BACK);
		this.Show(ctr, (int index) => {
			Hide();
			if (index == 1) {
				this.hideCallback += whenAccepted;
			}
		}, isMask);
	}
	
	public void ShowGuildMemberDialog(GuildMemberModel model, string title, string explain, string yesLabel, string noLabel, System.Action whenYes, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildMember)) as GameObject;
		var ctr = go.GetComponent<GuildMemberDialogController>();
		ctr.Setup(model, title, explain, yesLabel, noLabel);
		this.Show(ctr, (int index) => {
			Hide();
			if (index == 1) {
				this.hideCallback += whenYes;
			}
		}, isMask);
	}
	
	public void ShowPurchaseDialog(System.Action under16, System.Action under20, System.Action over20, System.Action whenCanceled = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Purchase)) as GameObject;
		var ctr = go.GetComponent<PurchaseDialogController>();
		// Index mapping: 1 queues under16, 2 queues under20, 3 queues over20, and 0 queues
		// whenCanceled, which adding null leaves unchanged. Any other index only hides.
		this.Show(ctr, (int index) => {
			
			Hide();
			if (index == 1) {
				if (under16 != null) {
					hideCallback += under16;	
				}
			}
			else if (index == 2) {
				if (under20 != null) {
					hideCallback += under20;	
				}
			}
			else if (index == 3) {
				if (over20 != null) {
					hideCallback += over20;	
				}
			}
			else if (index == 0) {
				
				hideCallback += whenCanceled;
			}
			
		}, isMask);
	}

	public void ShowWelcomeBonusDialog(System.Action whenEnd, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.WelcomeBonus)) as GameObject;
		var ctr = go.GetComponent<WelcomeBonusDialogController>();
		ctr.Setup();
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}
	
	public void ShowLoginBonusDialog(System.Action whenEnd, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.LoginBonus)) as GameObject;
		var ctr = go.GetComponent<LoginBonusDialogController>();
		ctr.SetupContinuous();
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowTotalLoginBonusDialog(LoginItemModel current, LoginItemModel next, System.Action whenEnd, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.LoginBonus)) as GameObject;
		var ctr = go.GetComponent<LoginBonusDialogController>();
		ctr.SetupTotal(current, next);
		// Declared as a ClickedButtonAtIndex local but behaves like the inline lambdas of the
		// other methods: hide, then queue whenEnd.
		ClickedButtonAtIndex call = null;
		call = (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		};
		this.Show(ctr, call, isMask);
	}
	
	public void ShowUnitExploreDialog(ExploreAcquireResultModel model, int expDiff, int levelDiff, System.Action whenEnd, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.UnitExplore)) as GameObject;
		var ctr = go.GetComponent<UnitExploreDialogController>();
		ctr.Setup(model, expDiff, levelDiff);
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowTimeSelectDialog(System.Action<int> whenEnd, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.TimeSelect)) as GameObject;
		var ctr = go.GetComponent<TimeSelectDialogController>();
		ctr.Setup();
		// The pressed index is captured by the closure and passed to whenEnd after the hide.
		// whenEnd is called without a null check, so callers must supply one.
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += () => {
				whenEnd(index);
			};
		}, isMask);
	}

	public void ShowTicketSelectDialog(System.Action<int> whenEnd, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.TicketSelect)) as GameObject;
		var ctr = go.GetComponent<TicketSelectDialogController>();
		// The controller is given the current user's VsTicket count; the chosen index is forwarded
		// to whenEnd after the hide.
		ctr.Setup(UserManager.Instance.User.VsTicket);
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += () => {
				whenEnd(index);
			};
		}, isMask);
	}

	// チュートリアルダイアログ
	public void ShowTutorialDialog(string[] explains, GameUtility.TutorialPosition pos, System.Action whenEnd, bool isMask = false)
	{
		if (targetDialog != null) {
			return;
		}

		// ボタンを戻るにするため、シンプルを使用する
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Simple)) as GameObject;
		// Pages through explains in one Simple dialog. explains needs at least one entry, since
		// explains[0] is read unconditionally.
		var ctr = go.GetComponent<SimpleDialogController>();
		string btnLabel = null;

		// A single page gets OK straight away; more pages start with NEXT, and the label switches
		// to OK on the last page.
		if (explains.Length <= 1) {
			btnLabel = StringUtility.OK;
		}
		else {
			btnLabel = StringUtility.NEXT;
		}

		// cnt is the index of the page shown. It is captured by onClick and advanced in place, so
		// the same dialog object is reused for every page.
		int cnt = 0;
		ctr.Setup(explains[cnt], btnLabel, GameUtility.TutorialDialogPosition[(int)pos]);

		System.Action onClick = null;

		// Worked case with 3 pages: the first press moves cnt to 1, the second moves it to 2 and
		// relabels the button OK, and the third press finds cnt == 2 == Length - 1, hides and
		// queues whenEnd.
		onClick = ()=> {
			if (cnt == explains.Length - 1) {
				Hide();
				this.hideCallback += whenEnd;
			}
			else {
				cnt++;
				ctr.SetExplain(explains[cnt]);
				if (cnt == explains.Length - 1) {
					ctr.SetButtonLabel(StringUtility.OK);
				}
				// Reassigning the click handler to another wrapper around onClick keeps the same
				// behavior on the next press; the dialog is not shown again between pages.
				clickedButtonAtIndex = (int index) => {
					onClick();
				};
			}
		};

		this.Show(ctr, (int index) => {
			onClick();
		}, isMask);
	}

	// チュートリアルダイアログ
	public void ShowTutorialDialog(string explain, GameUtility.TutorialPosition pos, System.Action whenEnd, bool isMask = false)
	{
		// Single-page form; wraps explain in a one-element array, so the button reads OK.
		this.ShowTutorialDialog(new string[]{explain}, pos, whenEnd, isMask);
	}

	// ガチャを回すダイアログ
	public void ShowGachaDialog(int gp, int gachaCost, System.Action<int> whenGacha)
	{
		if (targetDialog != null) {
			return;
		}

		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Gacha)) as GameObject;
		var ctr = go.GetComponent<GachaDialogController>();
		ctr.Setup(gp, gachaCost, whenGacha);
		// Always masked; the controller receives whenGacha directly, and closing falls to the
		// default _hide.
		this.Show(ctr, null, true);
	}

	// ランキングバトル開始前のユーザ情報
	public void ShowBattleUserDialog(BattleUserModel model, System.Action whenYes, System.Action whenTicketSelect, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.BattleUser)) as GameObject;
		var ctr = go.GetComponent<BattleUserDialogController>();
		ctr.Setup(model, StringUtility.RANKING_BATTLE_START_TITLE, StringUtility.RANKING_BATTLE_START_YES, StringUtility.BACK, whenYes, whenTicketSelect);
		this.Show(ctr, null, isMask);
	}

	// ギルド参加ゲーム開始ダイアログ
	public void ShowGuildJoinGameDialog(UnitModel model, string name, string level, System.Action whenYes, System.Action whenNo, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildJoinGame)) as GameObject;
		var ctr = go.GetComponent<GuildJoinGameDialogController>();
		ctr.Setup(model, name, level, whenYes, whenNo);
		this.Show(ctr, null, isMask);
	}
	
	// ギルド勧誘ゲーム開始ダイアログ
	public void ShowGuildRecruitGameDialog(UnitModel model, string name, string rank, System.Action whenYes, System.Action whenNo, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.GuildRecruitGame)) as GameObject;
		var ctr = go.GetComponent<GuildRecruitGameDialogController>();
		ctr.Setup(model, name, rank, StringUtility.GUILD_RECRUIT_DIALOG_TITLE, StringUtility.GUILD_RECRUIT_DIALOG_EXPLAIN, StringUtility.GUILD_RECRUIT_DIALOG_YES, StringUtility.BACK, whenYes, whenNo);
		this.Show(ctr, null, isMask);
	}

	// 並び替え
	public void ShowSortDialog(System.Action whenEnd, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Sort)) as GameObject;
		var ctr = go.GetComponent<SortDialogController>();
		ctr.Setup1(whenEnd);
		this.Show(ctr, null, isMask);
	}

	// フィルタリング
	public void ShowFilterDialog(System.Action whenEnd, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.Filter)) as GameObject;
		var ctr = go.GetComponent<FilterDialogController>();
		ctr.Setup(whenEnd);
		this.Show(ctr, null, isMask);
	}

	public void ShowLoginBonusRewardDialog(int itemType, int itemCount, string title, string explan, string button, System.Action whenEnd, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		var go = GameObject.Instantiate(this.GetDialog(eDialogType.LoginBonusReward)) as GameObject;
		var ctr = go.GetComponent<LoginBonusRewardDialogController>();
		ctr.Setup(itemType, itemCount, title, explan, button);
		this.Show(ctr, (int index) => {
			Hide();
			this.hideCallback += whenEnd;
		}, isMask);
	}

	/// <summary>
	/// Default click handler used by Show when no callback is given: any index simply hides the
	/// dialog.
	/// </summary>
	private void _hide(int index) {
		Hide();
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	private void Show(UIDialogViewController dialog, ClickedButtonAtIndex m, bool isMask)
	{
		// Only toggles the mask when its state differs, so consecutive dialogs with the same
		// isMask leave it untouched.
		if (isMask) {
			if (!mask.activeSelf) {
				this.mask.SetActive(true);
			}
		} else {
			if (mask.activeSelf) {
				this.mask.SetActive(false);
			}
		}

		// Every call replaces the previous handler. A null m installs _hide, so each shown dialog
		// has a handler.
		if (m != null) {
			this.clickedButtonAtIndex = m;
		}
		else {
			this.clickedButtonAtIndex = _hide;
		}

		// The dialog is placed under Anchor at its origin, whatever its prefab position.
		dialog.transform.parent = this.Anchor.transform;
		dialog.transform.localPosition = Vector3.zero;
		
		// Setting targetDialog here is what makes every other Show method refuse to open while
		// this one is visible. The handlers are attached after any HidEvent handlers the caller
		// added, so those run first on hide.
		this.targetDialog = dialog;
		this.targetDialog.SelectedEvent += ClickedButton;
		this.targetDialog.HidEvent += DialogHid;
		dialog.Show();
	}

	public void Hide(System.Action m = null)
	{
		// With no dialog displayed, m runs immediately and nothing is stored.
		if (this.targetDialog == null) {
			if (m != null) {
				m();
			}
			return;
		}
		// This assignment replaces any pending action, which is why click handlers call Hide()
		// before adding their own action with +=. The queued action runs from HidMessage when the
		// dialog's hide event fires.
		this.hideCallback = m;
		this.targetDialog.Hide();
	}

	private void ClickedButton(UIDialogViewController dialog)
	{
		// Forwards the controller's SelectedIndex, for example 1 for a yes button, to the handler
		// installed by Show or by a tutorial page.
		if (this.clickedButtonAtIndex != null) {
			this.clickedButtonAtIndex(dialog.SelectedIndex);
		}
	}

	private void DialogHid(UIDialogViewController dialog)
	{
		// Runs for every hidden dialog: it drops the mask, parks the shared loading dialog if it
		// is active, and then finishes the hide.
		if (this.mask.activeSelf) {
			this.mask.SetActive(false);
		}
		
		// Because this runs on any hide, closing another dialog also parks an active loading
		// dialog.
		this.DestroyLoadingDialog();
		this.HidMessage();
	}
	
	// 表示中のダイアログの削除
	private void HidMessage()
	{
		// targetDialog is cleared before the callback runs, so the callback can open a new dialog
		// without being rejected.
		this.targetDialog = null;

		// hideCallback is copied and nulled before it is invoked, so an action that opens another
		// dialog and queues a new callback is not wiped when this one returns.
		if (this.hideCallback != null) {
			var callback = this.hideCallback;
			this.hideCallback = null;
			callback();
		}
	}
}
