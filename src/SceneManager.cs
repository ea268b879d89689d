/*
 * Switches the game between its title, tutorial, menu and game scenes, each driven by a
 * SceneController found through the scenes array. A Go-To call records the target as nextScene,
 * shows a loading dialog and asks that controller to download its data. Then a chain of callbacks
 * runs: DidDownloadData clears the old scene's contents and starts the new scene's asset bundle
 * download. DidDownloadAssetBundle hides the dialog and destroys the old background and scene, and
 * DidDestroyScene promotes nextScene to activeScene before CreateScene builds it. At startup
 * nextScene is null, so the same callbacks load and build activeScene in place.
 */
using System.Collections;
using GameParameter;
using UnityEngine;

/// <summary>
/// シーン管理
/// </summary>
public class SceneManager : MonoBehaviour
{
    private static readonly string TAG = "SceneManager";

    /**********************/
    /* シーンのゲームオブジェクトリスト                       */
    /* ※public GameObject[] scenes のインデックス番目と SceneName の順番を一致させる */
    /**********************/
    public GameObject[] scenes;

    /// <summary>
    /// First Scene
    /// </summary>
    public SceneName firstScene;

    [HideInInspector]    
	public GameObject scenePool;

    /// <summary>
    /// アクティブなシーン
    /// </summary>
    private SceneController activeScene;

    /// <summary>
    /// 次のシーン
    /// </summary>
    private SceneController nextScene;

    /// <summary>
    /// ダイアログ見出し文字
    /// </summary>
    private string dialogMsg;

    /// <summary>
    /// 背景ルートゲームオブジェクト
    /// </summary>
    public GameObject backgroundRoot;

    /// <summary>
    /// メニュータブタイプ
    /// </summary>
    GameUtility.TabType goToMenuTab;

    /// <summary>
    /// 現在のシーン名を取得
    /// </summary>
    public SceneName Scene
    {
        // Maps the runtime type of activeScene to the enum, testing the subclasses in this order;
        // a null scene or any other controller type yields SceneName.None.
        get
        {
            if (activeScene != null)
            {
                if (activeScene is MenuSceneController)
                {
                    return SceneName.Menu;
                }
                else if (activeScene is GameSceneController)
                {
                    return SceneName.Game;
                }
                else if (activeScene is TitleSceneController)
                {
                    return SceneName.Title;
                }
                else if (activeScene is TutorialSceneController)
                {
                    return SceneName.Tutorial;
                }
            }
            return SceneName.None;
        }
    }

    /// <summary>
    /// メニュータブタイプ情報取得
    /// </summary>
    public GameUtility.TabType GoToMenuTab
    {
        get { return goToMenuTab; }
    }

    /**********************/
    /* プロパティ                                                */
    /**********************/
    private static SceneManager instance;
    public static SceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Finds the root object named ManagerCollection, or instantiates the Resources
                // prefab of that name, or creates an empty object as a last resort; then reuses or
                // adds the SceneManager component on it.
                var obj = GameObject.Find("/ManagerCollection");
                if (obj == null)
                {
                    var prefab = Resources.Load("ManagerCollection");
                    if (prefab)
                    {
                        obj = Instantiate(prefab) as GameObject;
                    }
                    if (obj == null)
                    {
                        obj = new GameObject("ManagerCollection");
                    }
                }

                if (obj)
                {
                    if (obj.GetComponent<SceneManager>())
                    {
                        instance = obj.GetComponent<SceneManager>();
                    }
                    else
                    {
                        instance = obj.AddComponent<SceneManager>();
                    }
                }
            }
            return instance;
        }
    }

    public void OnApplicationQuit()
    {
        // Dropping the static reference makes any later Instance access search for the object
        // again.
        instance = null;
    }

    /// <summary>
    /// awake
    /// </summary>
    void Awake()
	{
	}

    /// <summary>
    /// start
    /// </summary>
    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        // With None nothing loads at startup; otherwise the enum's integer value is used directly
        // as the array index.
        if (firstScene == SceneName.None)
            return;
		
        GameObject scene_go = scenes[(int)firstScene];

        activeScene = scene_go.GetComponent<SceneController>();

        // nextScene is still null here, which tells DidDownloadData and DidDownloadAssetBundle to
        // load and create activeScene itself instead of swapping scenes.
        activeScene.DownLoadData(DidDownloadData);
    }

    /// <summary>
    /// チュートリアルシーンへ遷移する
    /// </summary>
    public void GoToTutorial(System.Action<WWW_ERROR_CODE> _whenFailed=null)
    {
        // Returning early leaves whenFailed, the dialog and any pending transition untouched.
        if (activeScene is TutorialSceneController)
        {
            return;
        }

        whenFailed = _whenFailed;

        dialogMsg = StringUtility.LOAD;
        ShowLoadDialog(dialogMsg);

        // Here SetUp(false) is called on the scene being left; GoToTitle calls it on the incoming
        // title controller instead.
        activeScene.SetUp(false);

        GameObject scene_go = scenes[(int)SceneName.Tutorial];

        nextScene = scene_go.GetComponent<SceneController>();

        nextScene.DownLoadData(DidDownloadData);
    }

    /// <summary>
    /// タイトルシーンへ遷移する
    /// </summary>
    public void GoToTitle(System.Action<WWW_ERROR_CODE> _whenFailed=null)
    {
        if (activeScene is TitleSceneController)
        {
            return;
        }

        whenFailed = _whenFailed;

        dialogMsg = StringUtility.LOAD;
        ShowLoadDialog(dialogMsg);

        GameObject scene_go = scenes[(int)SceneName.Title];

        // This local named instance hides the static singleton field for the rest of the method.
        var instance = scene_go.GetComponent<TitleSceneController>();

        instance.SetUp(false);

        nextScene = instance;

        nextScene.DownLoadData(DidDownloadData);
    }

    /// <summary>
    /// ゲームシーンへ遷移する
    /// </summary>
    public void GoToGame(System.Action<WWW_ERROR_CODE> _whenFailed=null)
    {
        if (activeScene is GameSceneController)
        {
            return;
        }

        whenFailed = _whenFailed;

        // The game transition shows its own dialog heading instead of the generic loading text.
        dialogMsg = StringUtility.BREAKDUNGEON_DIALOG;
        ShowLoadDialog(dialogMsg);

        GameObject scene_go = scenes[(int)SceneName.Game];

        nextScene = scene_go.GetComponent<SceneController>();
        nextScene.DownLoadData(DidDownloadData);
    }

    /// <summary>
    /// メニューシーンへ遷移する
    /// </summary>
    public void GoToMenu(GameUtility.TabType _goToMenuTab, System.Action<WWW_ERROR_CODE> _whenFailed=null)
    {
        if (activeScene is MenuSceneController)
        {
            return;
        }

        whenFailed = _whenFailed;

        // When a reload is due, no download starts and goToMenuTab keeps its old value; the
        // dialog's OK button starts GoToTitle with no failure callback.
        if (CheckReload())
        {
            // リロードの時はタイトルへ飛ばす
            DialogManager.Instance.ShowSimpleDialog(StringUtility.RELOAD_DATA_MESSAGE, StringUtility.OK, () => GoToTitle(), false);
            return;
        }
		
		// Stored before loading starts so the menu scene can read GoToMenuTab while it is being
		// built.
		goToMenuTab = _goToMenuTab;

		dialogMsg = StringUtility.LOAD;
		ShowLoadDialog(dialogMsg);

		GameObject scene_go = scenes[(int)SceneName.Menu];

		nextScene = scene_go.GetComponent<SceneController>();
		nextScene.DownLoadData(DidDownloadData);
    }

    /// <summary>
    /// Returns true only outside the tutorial, when the current scene is not the menu and
    /// WWWManager's clock is strictly past the user's next reload time; equal times count as not
    /// due.
    /// </summary>
    private bool CheckReload()
    {
        if (GameManager.Instance.IsPlayTutorial)
        {
            return false;
        }

        if (Instance.Scene == SceneName.Menu)
        {
            return false;
        }

        if (WWWManager.Instance.Now > UserManager.Instance.NextReloadTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// WaitForEndOfFrame を起動したい際に呼びます
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitForFrame()
    {
        // StartCoroutine returns at the first yield, so the callers' following statements still
        // run in the same frame.
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Data の Download 完了
    /// </summary>
    /// <param name="res"></param>
    void DidDownloadData(SceneResult res, WWW_ERROR_CODE error)
    {
        // Success continues the load chain; the next step depends on whether this is the first
        // load or a swap.
        if (res == SceneResult.Success)	//ダウンロード成功
        {
            StartCoroutine("WaitForFrame");

            if(nextScene == null) //分岐が必要な場合
                activeScene.DownLoadAssetBundle(DidDownloadAssetBundle);
            else
            {
                // The old scene's contents are destroyed before the next scene starts downloading
                // its asset bundle.
                activeScene.DestroyContents(() => 
                {
                    nextScene.DownLoadAssetBundle(DidDownloadAssetBundle);
                });
                
            }
        }
        else if (res == SceneResult.Retry)
        {
            RetryLoadData();
        }
        else
        {
            // Any other result resets WWWManager and calls the caller's failure callback once,
            // clearing it so it cannot fire again for a later transition.
            WWWManager.Instance.Clear();
            if (whenFailed != null)
            {
                whenFailed(error);
                whenFailed = null;
            }
        }
    }

    /// <summary>
    /// AssetBundle の Download 完了
    /// </summary>
    /// <param name="res"></param>
    ///  <param name="errorCode"></param>
    void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {
        if (res == WWW_RESULT.Success)	//ダウンロード成功
        {
            // On the first load there is nothing to destroy, so activeScene is built directly.
            if (nextScene == null) //分岐が必要な場合
            {
                CreateScene();
            }
            else
            {
                // Order of a swap: hide the loading dialog, destroy the old background, destroy
                // the old scene, then DidDestroyScene promotes the next one.
                DialogManager.Instance.Hide(() =>
                    {
                        StartCoroutine("WaitForFrame");
                        activeScene.DestroyBackground(() =>
                            {
                                activeScene.DestroyScene(DidDestroyScene);
                            }
                        );
                    }
                );
            }
        }
        else
        {
            // Asset bundle failures never reach whenFailed; they always end in a retry dialog.
            ShowAssetErrorDialog(res, errorCode);
        }
    }

    void DidDestroyScene()
    {
        // activeScene changes only after the old scene is destroyed. Nulling nextScene marks that
        // no transition is pending, so later retries target activeScene.
        activeScene = nextScene;
        nextScene = null;
        CreateScene();
    }

    void CreateScene()
    {
        if (activeScene != null)
        {
            StartCoroutine("WaitForFrame");

            activeScene.CreateScene();
        }
    }

    /********************/
    /* ロード時の共通設定                  */
    /********************/
    void ShowLoadDialog(string message)
    {
        // Does nothing if another dialog is already open or the message is empty, so loading
        // dialogs never stack.
        if (DialogManager.Instance.IsShowDialog || string.IsNullOrEmpty(message))
        {
            return;
        }

        DialogManager.Instance.ShowLoadingDialog(message);
    }

    /// <summary>
    /// Hides the current dialog and passes toPlay a resume action that reopens the loading dialog
    /// with the saved heading; the caller must invoke that action to restore it.
    /// </summary>
    public void PauseLoadingDialog(System.Action<System.Action> toPlay)
    {
        DialogManager.Instance.Hide(() =>
        {
            toPlay(() =>
            {
                ShowLoadDialog(dialogMsg);
            });
        });
    }

    void ShowAssetErrorDialog(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // The retry handler reopens the loading dialog, resets WWWManager and requests the asset
        // bundle again from the pending scene, or from the active one on first load.
        System.Action show = () =>
        {
            DialogManager.Instance.ShowRetryDialog(
                                    StringUtility.ERROR_COMMUNICATION_TITLE,
                                    StringUtility.COMMUNICATION_GO_RETRY,
									errorCode,
                                    () =>
										{
											ShowLoadDialog(dialogMsg);
											// WWWManagerの通信処理をリセットする
											WWWManager.Instance.Clear();
											// 再接続
											(nextScene ?? activeScene).DownLoadAssetBundle(DidDownloadAssetBundle);
										});
        };

        // Any open dialog is closed first, and the retry dialog is shown once it has hidden.
        if (DialogManager.Instance.IsShowDialog)
        {
            DialogManager.Instance.Hide(show);
        }
        else
        {
            show();
        }
    }

    void RetryLoadData()
    {
        // Reissues the data download on the pending or active scene, passing true as the extra
        // argument, with the same completion callback.
        System.Action show = () =>
        {
            ShowLoadDialog(dialogMsg);
            (nextScene ?? activeScene).DownLoadData(DidDownloadData, true);
        };

        if (DialogManager.Instance.IsShowDialog)
        {
            DialogManager.Instance.Hide(show);
        }
        else
        {
            show();
        }
    }
    
    /// <summary>
    /// Each Go-To call sets this; it is invoked and cleared only when the data download fails.
    /// </summary>
    System.Action<WWW_ERROR_CODE> whenFailed;
}
