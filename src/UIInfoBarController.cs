/*
 * Drives the scrolling information bar. OnUpdate refills a queue of IScrollInfo entries with the
 * fever entry and the user's messages. A state machine run from Update slides each message in from
 * the right, holds it until the entry reports it has ended, and then either slides it out or
 * scrolls it off to the left when it is too wide. Entries are rotated rather than consumed, so the
 * bar cycles through the queue, and a default message is shown when no entry is valid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// インフォメーションバーのコントローラーです.
/// </summary>
public class UIInfoBarController : MonoBehaviour 
{
  private static readonly float PI_HALF = Mathf.PI * 0.5f;
  private static readonly float AnimationTime = GameUtility.INFOMATION_BAR_CUTIN_TIME;
  private static readonly float WaitTime = GameUtility.INFOMATION_BAR_WAIT_TIME;
  private static readonly float ScrollSpeed = GameUtility.INFOMATION_BAR_SCROLL_SPEED;

  public GameObject Bar;
  public GameObject InfoMsg;

  /// <summary>
  /// Non-generic queue of IScrollInfo entries; StartAnimation pushes each entry it takes back to
  /// the tail, so the contents persist until ClearInfo.
  /// </summary>
  private Queue mInfoQueue = new Queue();
  private tk2dSlicedSprite barSprite;
  private tk2dTextMesh mInfoMsg;
  private Vector2 textMeshDimensions = Vector2.zero;
  private float screenWidth;
  private float mCounter;
  private eAnimationPhase mAnimationPhase;
  private Vector3 mPosition;
  private IScrollInfo currentInfo;

  // Scroll時のメッセージ移動距離
  private float MoveLength{
    // Width left for the message after the left-hand margin; text wider than this scrolls instead
    // of sliding.
    get{
      return screenWidth * (1.0f - GameUtility.INFOMATION_BAR_LEFT_HAND_ASPECT);
    }
  }


  void Start()
  {
    barSprite = Bar.GetComponent<tk2dSlicedSprite>();
    // The bar is stretched to the full screen width, and the message's start position is cached so
    // later moves change only x.
    barSprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, barSprite.dimensions.y);

    mInfoMsg = InfoMsg.GetComponent<tk2dTextMesh>();
    mPosition = InfoMsg.transform.position;
    screenWidth = GameManager.Instance.GetScreenPixels().x;

    OnUpdate();
  }


  void Update()
  {
    // Update Animation
    UIInfoBarAction[] execAnimation = { null, IdleAnimation, InAnimation, WaitAnimation,OutAnimation, OutScrollAnimation};
    // The phase value is used as the array index, so the array order must match eAnimationPhase.
    // None maps to null, so nothing runs until an animation starts.
    UIInfoBarAction animation = execAnimation[(int)mAnimationPhase];
    if (animation != null) animation();
  }

  #region interface
  public void OnUpdate() // データの再取得とか〜
  {
    var userModel = UserManager.Instance.User;
    
    // リストの更新
    ClearInfo();
    // For fever
    if (GameManager.Instance.IsBpFever) { PushInfo(CreateBpFeverInfo()); }
    
    if (userModel.Imsg.Length != 0)
    {
      foreach (var info in userModel.Imsg)
      {
        // Each user message becomes its own entry, queued after the fever entry.
        var scroll = new UIScrollInfoController();
        scroll.Setup(info);
        PushInfo(scroll);
      }
    }

    // キューに入れた後アニメーションを再開する.
    ResumeAnimation();
  }
  #endregion
  


  /// <summary>
  /// 待機中のアニメーション.
  /// </summary>
  void IdleAnimation()
  {
    mPosition.x = GetStopPosX();
    mInfoMsg.transform.position = mPosition;
    UpdateText();
    // Switches to scrolling once the re-measured text no longer fits.
    if (this.MoveLength < textMeshDimensions.x)
    {
      mAnimationPhase = eAnimationPhase.OutScroll;
      return;
    }
    
    var nextInfo = PeekInfo();
    if (nextInfo == null)
      nextInfo = CreateDefaultInfo();
    
    // If the next valid entry shows the same text and link, the queue is rotated and the bar stays
    // idle. Otherwise OutAnimation runs, and because the phase stays Idle it runs again every
    // frame until its timer finishes and StartAnimation picks the next entry.
    if (nextInfo.GetMsg() == this.currentInfo.GetMsg() && nextInfo.GetUrl() == this.currentInfo.GetUrl())
      PushInfo(PopInfo());
    else
      OutAnimation();
  }
  private float GetStopPosX()
  {
    // The left-handed layout leaves a margin of screenWidth x INFOMATION_BAR_LEFT_HAND_ASPECT on
    // the left.
    if (GameManager.Instance.isLeftHand)
      return screenWidth * GameUtility.INFOMATION_BAR_LEFT_HAND_ASPECT;
    else 
      return 0f;
  }

  /// <summary>
  /// 表示アニメーション.
  /// </summary>
  void InAnimation()
  {
    mCounter += Time.deltaTime;
    UpdateText();
    if (AnimationTime <= mCounter)
    {
      // アニメーション終了
      mCounter = 0f;
      mPosition.x = GetStopPosX();
      mInfoMsg.transform.position = mPosition;
      mAnimationPhase = eAnimationPhase.Wait;
      // Tells the entry it is now on screen and whether it will scroll.
      currentInfo.OnAppear(this.MoveLength < textMeshDimensions.x);
    }
    else
    {
      // Eases from one screen width right of the stop position back to the stop position. The
      // offset is screenWidth at t = 0 and 0 at t = AnimationTime; halfway it is 1 - sin 45°,
      // about 0.29 of the width.
      mPosition.x = GetStopPosX() + (1.0f - Mathf.Sin(mCounter * PI_HALF / AnimationTime)) * screenWidth;
      mInfoMsg.transform.position = mPosition;
    }
  }

  /// <summary>
  /// ウェイトのアニメーション.
  /// </summary>
  void WaitAnimation()
  {
    mPosition.x = GetStopPosX();
    mInfoMsg.transform.position = mPosition;
    UpdateText();
    // When the entry has ended, too-wide text scrolls out, an entry that is still the next valid
    // one goes to Idle, and anything else slides out.
    if (currentInfo.IsEnd())
    {
      if (this.MoveLength < textMeshDimensions.x)
        mAnimationPhase = eAnimationPhase.OutScroll;
      else if ((object)currentInfo == (object)PeekInfo())
        mAnimationPhase = eAnimationPhase.Idle;
      else 
        mAnimationPhase = eAnimationPhase.Out;
    }
    else
    {
      // The entry's own OnUpdate decides when it ends.
      currentInfo.OnUpdate();
    }
  }

  /// <summary>
  /// 消失のアニメーション.
  /// </summary>
  void OutAnimation()
  {
    mCounter += Time.deltaTime;
    UpdateText();
    if (AnimationTime <= mCounter)
    {
      mCounter = 0f;
      StartAnimation();
    }
    else
    {
      // Slides from x = 0 to one screen width left over AnimationTime along the same sine curve.
      mPosition.x = -Mathf.Sin(mCounter * PI_HALF / AnimationTime) * screenWidth;
      mInfoMsg.transform.position = mPosition;
    }
  }
  
  /// <summary>
  /// スクロールモードで消失のアニメーション.
  /// </summary>
  void OutScrollAnimation()
  {
    UpdateText();
    // Finishes once x passes -(text width + 10), then waits one second before the next entry.
    if (mPosition.x < -textMeshDimensions.x - 10)
    {
      // アニメーション終了
      mCounter += Time.deltaTime;
      if (1.0f < mCounter)
      {
        currentInfo.OnDisappear();
        mCounter = 0f;
        StartAnimation();
      }
    }
    else
    {
      // Scroll speed is a fraction of the screen width per second.
      mPosition.x -= Time.deltaTime * ScrollSpeed * screenWidth;
      mInfoMsg.transform.position = mPosition;
    }
  }

  /// <summary>
  /// アニメーションを開始.
  /// アニメーションを終了した時点で呼ばれます.
  /// </summary>
  void StartAnimation()
  {
    // The default entry is used only when no queued entry is valid, and it is never queued.
    IScrollInfo nextInfo = PopInfo();
    if (nextInfo == null)
      nextInfo = CreateDefaultInfo();
    else
      PushInfo(nextInfo);
    
    currentInfo = nextInfo;
    currentInfo.OnInitialize();

    // An entry with no message leaves the bar idle; otherwise the slide-in starts and its first
    // frame runs immediately.
    if (string.IsNullOrEmpty(nextInfo.GetMsg()))
    {
      mAnimationPhase = eAnimationPhase.Idle;
    }
    else
    {
      mCounter = 0f;
      mAnimationPhase = eAnimationPhase.In;
      UpdateText();
      InAnimation();
    }
  }

  /// <summary>
  /// リジュームアニメーション.
  /// </summary>
  public void ResumeAnimation()
  {
    // From None the first animation starts, and from Idle the outgoing slide begins; other phases
    // continue on their own.
    if (mAnimationPhase == eAnimationPhase.None)
      StartAnimation();
    else if (mAnimationPhase == eAnimationPhase.Idle)
      OutAnimation();
  }



  /// <summary>キュー（表示情報）をクリア </summary>
  public void ClearInfo()
  {
    mInfoQueue.Clear();
  }

  /// <summary>キュー（表示情報）を追加 </summary>
    public void PushInfo(IScrollInfo info)
  {
        if (info == null) { return; }
        mInfoQueue.Enqueue(info);
  }

  private IScrollInfo PopInfo()
  {
    // Checks each entry at most once. Invalid entries are moved to the tail, the first valid one
    // is removed and returned, and null means none is valid.
    for (var i = 0; i < mInfoQueue.Count; i++)
    {
      var info = mInfoQueue.Dequeue() as IScrollInfo;
      if (info.IsValid())
        return info;
      else
        mInfoQueue.Enqueue(info);
    }

    return null;
  }

  private IScrollInfo PeekInfo()
  {
    // Same scan without removing the valid entry; invalid entries ahead of it are rotated to the
    // tail.
    for (var i = 0; i < mInfoQueue.Count; i++)
    {
      var info = mInfoQueue.Peek() as IScrollInfo;
      if (info.IsValid())
        return info;
      else
        mInfoQueue.Enqueue(mInfoQueue.Dequeue());
    }

    return null;
  }

  private void UpdateText()
  {
    var msg = currentInfo.GetMsg();
    mInfoMsg.text = msg;
    mInfoMsg.Commit();
    // The measured width decides between sliding and scrolling.
    textMeshDimensions = mInfoMsg.GetMeshDimensionsForString(msg);
  }

  private void ReceiveMessage(GameObject obj)
  {
    // Taps are ignored during the tutorial; otherwise the current entry's URL, if any, opens in a
    // web view.
    if (GameManager.Instance.IsPlayTutorial)
      return;

    if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.GetUrl()))
      DialogManager.Instance.ShowWebView(currentInfo.GetUrl());
  }

  private IScrollInfo CreateDefaultInfo()
  {
    var scroll = new UIScrollInfoController();
    scroll.Setup(new ScrollInfoModel
    {
      msg = StringUtility.INFOMATION_BAR_DEFAULT_MSG,
      url = StringUtility.INFOMATION_BAR_DEFAULT_URL
    });
    return scroll;
  }

  private IScrollInfo CreateBpFeverInfo()
  {
    var scroll = new UIBpFeverScrollInfoController();
    return scroll;
  }


  /// <summary>非同期変更のDelegate</summary>
  private delegate void UIInfoBarAction();
  /// <summary>非同期状態列挙.</summary>
  private enum eAnimationPhase
  {
    /// <summary>
    /// These values are indices into the action array in Update, so their order must change only
    /// together with that array.
    /// </summary>
    None,
    Idle,
    In,
    Wait,
    Out,
    OutScroll,
  }
}
