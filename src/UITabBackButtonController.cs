/*
 * Handles the back button at the bottom of the tabbed screen and the Android back key. It disables
 * the button while the active view is animating and places a tutorial arrow at one tutorial step.
 * On a press it asks the active view to handle back, then either returns to the home tab or, from
 * the home tab, offers to quit the app.
 */
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// OFFICE画面 下部 BreadCrumbの処理
/// </summary>
public class UITabBackButtonController : MonoBehaviour{
  private const string TAG = "UITabBackButtonController";
  public GameObject TabController;
  private UITabController tabView;
  private tk2dUIButton button;
  private GameManager gameManager;
  private bool disable;
  private bool isTouching;
  // Android対応
  private bool isTouchAndroidReturnKey;
  private bool isAndroidReturnKeyLock;

  public bool Disable{
    get { return this.disable; }
    set { this.disable = value; }
  }
	void Start ()
  {
    tabView = TabController.GetComponent<UITabController>();
    button = this.gameObject.GetComponentInChildren<tk2dUIButton>();
    gameManager = GameManager.Instance;
  }

  void Update()
  {
    // When the active tab has no contents or navigation, nothing else runs this frame, including
    // back-key handling.
    var activeTab = tabView.GetActiveView();
    if( activeTab.ContentsViewController == null ) {
      return;
    }
    var activeViewController = activeTab.ContentsViewController.Navigation;
    
    if (activeViewController == null)
      return;

    // The button is disabled while the view animation plays, so taps are blocked during
    // transitions.
    if (activeViewController.IsViewAnimPlaying())
      this.button.Disable = true;
    else
      this.button.Disable = false;

    // The arrow is created only while the tutorial is in the DeckEdit404_2 state and no arrow
    // exists yet.
    if( gameManager != null && !gameManager.HasTutorialArrow() && gameManager.IsTutorialState(GameUtility.TutorialState.DeckEdit404_2))
      CreateTutorialArrow();


    // Android端末の場合
    if(Input.GetKey(KeyCode.Escape))
    {
      
      // 2度押し対応
      if(isTouchAndroidReturnKey)
        return ;

      // GetKey stays true for every frame the key is held, so this flag lets only the first frame
      // of a press act; it clears on the first frame without the key.
      isTouchAndroidReturnKey = true;

      // ロック状態では以下の処理を通さない
      if(isAndroidReturnKeyLock)
        return ;
      
      // チュートリアル中・trueがタップしたとき
      if(!GameManager.Instance.IsPlayTutorial && !button.isLocking)
      {
        // Back-key presses act only outside the tutorial and while the button is not locking.
        ReturnAction(true);
      }
      // 連打ロック
      LockAndroidReturnKey();
    }
    else
      isTouchAndroidReturnKey = false;
  }

  private void LockAndroidReturnKey(float unlockTime = 0.3f)
  {
    isAndroidReturnKeyLock = true;
    // Invoke finds the method by name, so renaming UnLockAndroidReturnKey stops the unlock; after
    // 0.3 seconds by default, a new press is accepted again.
    this.Invoke("UnLockAndroidReturnKey",unlockTime);
  }
  /// <summary>
  /// ロックを外す
  /// </summary>
  private  void UnLockAndroidReturnKey()
  {
    isAndroidReturnKeyLock = false;
  }


  private void CreateTutorialArrow()
  {
    if(gameManager.isLeftHand){
      // Arrow direction and x offset mirror with handedness: +40 with Right when left-handed, -40
      // with Left otherwise.
      gameManager.CreateTutorialArrow(GameUtility.Dir.Right, this.button.gameObject.transform, "Dialog" ,new Vector3(40.0f , 15.0f, -1.0f ));
    }else{
      gameManager.CreateTutorialArrow(GameUtility.Dir.Left, this.button.gameObject.transform, "Dialog" ,new Vector3(-40.0f , 15.0f, -1.0f));
    }
  }


  public void ReceivedMessage()
  {
    ReturnAction(false);
  }
  
  /// <summary>
  /// 戻るボタン実行時の処理
  /// </summary>
  /// <param name="isAndroidBackKey">Android端末の戻るボタンなら true</param>
  private void ReturnAction(bool isAndroidBackKey)
  {
    if(Disable)
      return;

    UITabViewController activeTab = tabView.GetActiveView();
    UIViewController activeViewController = activeTab.ContentsViewController;

    if(activeViewController != null){
      // When BackMessage returns true, a tab other than index 0 goes home, and the Android key on
      // tab 0 asks before quitting; a false result does nothing more.
      var retVal = activeViewController.BackMessage (false);
      if(activeTab.Index != 0 && retVal)
      {
          tabView.GoToHome();
      }
      else if( isAndroidBackKey && activeTab.Index == 0 && retVal)
      {
        // アプリ終了の確認ダイアログを出す
        DialogManager.Instance.ShowYesNoDialog(
          StringUtility.APP_QUIT_TITLE,
          StringUtility.APP_QUIT_MESSAGE,
          StringUtility.APP_QUIT_OK,
          StringUtility.NO,
          () => {
            Application.Quit();
          },
          () => {
          },
          true
        );
      }
    }
  }
}
