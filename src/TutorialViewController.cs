/*
 * Drives the start of the tutorial. It asks which hand the player uses, shows the first tutorial
 * message, then lets the player pick a starter unit in the child selection view. The chosen
 * attribute is sent to the server through WWWManager, and restState records which request is
 * outstanding so that Complete and Retry dispatch to the matching step. A successful user-info
 * request leads to a data load, and a successful load builds the user model and moves to the game
 * scene. Any failure shows a retry dialog that reruns the current step in retry mode.
 */
using UnityEngine;

public class TutorialViewController : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate
{
	private static readonly string TAG = "TutorialViewController";

	private SelectFirstUnitViewController selectUnitView;

	void Awake() {
		selectUnitView = gameObject.GetComponentInChildren<SelectFirstUnitViewController>();
		selectUnitView.SetUp(GoToSetUserInfo);
		// The view stays locked until the tutorial message that follows the handedness choice is
		// closed.
		selectUnitView.OnLock();
	}

	void Start () {
		DialogManager.Instance.ShowSelectDialog(StringUtility.TUTORIAL_SELECT_HAND_TITLE,
		                                        StringUtility.TUTORIAL_SELECT_HAND_MSG,
		                                        StringUtility.TUTORIAL_SELECT_HAND_LEFT,
		                                        StringUtility.TUTORIAL_SELECT_HAND_RIGHT,
		                                        () => {
			showFirstDialog(true);
		},
			                                    () => {
			showFirstDialog(false);
		}, true);
	}

	private void showFirstDialog(bool isLeftHand)
	{
		GameManager.Instance.isLeftHand = isLeftHand;
		// The choice is kept both in the game manager and in saved data.
		SaveManager.Instance.SaveLeftHand(isLeftHand);
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_FIRST_COMMENT,
		                                          GameUtility.TutorialPosition.Middle,
		                                          () => {
			selectUnitView.OffLock();
		},
			                                      true);
	}

	void Update () {

	}

	private void GoToSetUserInfo(GameUtility.Attr attr) {
		SetUserInfoExec(attr);
	}

	#region SetUserInfo
	
	/// <summary>
	/// Retry entry for the user-info step: passing None makes SetUserInfoExec call WWWManager.Retry
	/// instead of building a new request.
	/// </summary>
	private void SetUserInfo(bool retry)
	{
		SetUserInfoExec(GameUtility.Attr.None);
	}
	
	private void SetUserInfoExec(GameUtility.Attr attr = GameUtility.Attr.None)
	{
		ShowLoadDialog(StringUtility.SET_USER);
		
		// restState must be set before the request starts so that Complete picks the matching
		// handler.
		restState = RestState.SetUserInfo;
		
		// OPERATION
		WWWManager manager = WWWManager.Instance;
		if (attr != GameUtility.Attr.None) {
			WWWSetUserInfoOperation operation_WWWSetUserInfo = WWWManager.GetOperation<WWWSetUserInfoOperation>(this);
			operation_WWWSetUserInfo.Build(attr);
			manager.SetOperation(operation_WWWSetUserInfo);
			manager.StartOperations(this);
		} else {
			manager.Retry (this);
		}
	}
	
	#endregion

	#region LoadData

	private void LoadData(bool retry)
	{
		restState = RestState.LoadData;
		
		ShowLoadDialog(StringUtility.LOAD);
		
		// OPERATION
		WWWManager manager = WWWManager.Instance;
		// A retry resends through the manager. A first run queues the user and guild requests and
		// then starts them together.
		if (retry) {
			manager.Retry(this);
		} else {
			// マスターURL、モデルをセットアップ
			UserManager.Instance.SetOperation();
			GuildManager.Instance.RequestGuildUser(null, null, null, false, false);

			manager.StartOperations(this);
		}
	}
	
	#endregion

	#region 通信ハンドリング

	/// <summary>
	/// The per-operation callbacks do nothing; results are handled once, in Complete.
	/// </summary>
	public void WWWSuccess(WWWOperation op) {}
	
	public void WWWCancel(WWWOperation op) {}
	
	public void WWWFailed(WWWOperation op) {}
	
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
		// Array order must match RestState: index 0 handles SetUserInfo and index 1 handles
		// LoadData.
		GameCompliteHandler[] handlers = new GameCompliteHandler[] {
			SetUserInfoComplite,
			LoadDataComplite,
		};
		
		GameCompliteHandler handler = handlers[(int)restState];
		
		if (handler != null) {
			handler(rCode, errorCode);
		}
	}
	
	private void SetUserInfoComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success) {
			LoadData(false);
		} else if (errorCode == WWW_ERROR_CODE.AddedUserData) {
			// An AddedUserData error is handled like success: the manager is cleared and loading
			// goes on.
			WWWManager.Instance.Clear();
			LoadData(false);
		} else {
			showErrorDialog(rCode, errorCode);
		}
	}
	
	private void LoadDataComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success) {
			// User data is set up before the loading dialog closes and the scene changes.
			UserManager.Instance.SetUpUserModel();
			DialogManager.Instance.Hide(() => {
				// Tutorialへ行く
				GamePlayManager.Instance.BreakDungeon(GameUtility.TutorialDungeon, 2000001);
				SceneManager.Instance.GoToGame(null);
			});
		} else {
			showErrorDialog(rCode, errorCode);
		}
	}
	
	private void ShowLoadDialog(string message)
	{
		bool isThrough = false;
		DialogManager.Instance.ShowLoadingDialog(message, isThrough);
	}
	
	#endregion
	
	#region ErrorDialog
	private WWW_RESULT rCode;
	private WWW_ERROR_CODE errorCode;
	
	private void showErrorDialog(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// The codes are stored in fields because showErrorDialogExec runs later as a parameterless
		// callback, after any open dialog is hidden.
		this.rCode = rCode;
		this.errorCode = errorCode;
		
		if (DialogManager.Instance.IsShowDialog) {
			DialogManager.Instance.Hide(showErrorDialogExec);
		} else {
			showErrorDialogExec();
		}
	}
	
	private void showErrorDialogExec()
	{
		DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
		                                       StringUtility.COMMUNICATION_GO_RETRY, errorCode,
		                                       () => {
			Retry();
		}, false);
	}
	
	private void Retry()
	{
		// Same index order as the Complete handlers, so the retry repeats the step that failed.
		RetryAction[] actions = new RetryAction[] {
			SetUserInfo,
			LoadData,
		};
		
		RetryAction action = actions[(int)restState];
		
		if (action != null) {
			action(true);
		}
	}
	
	#endregion
	
	#region 状態
	
	/// <summary>
	/// 次の状態
	/// </summary>
	private RestState restState;
	/// <summary>
	/// These values index both the handler array and the retry array, so a new state needs entries
	/// in both, in the same order.
	/// </summary>
	private enum RestState : int {
		SetUserInfo,
		LoadData,
	}
	private delegate void RetryAction(bool retry);
	private delegate void GameCompliteHandler(WWW_RESULT rCode, WWW_ERROR_CODE errorCode);

	#endregion
}
