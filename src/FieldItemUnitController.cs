/*
 * Shows a field item's buff marker: a text sprite and an arrow sprite, both chosen and placed by
 * the item's aim. Build loads master data, sets the remaining term and deactivates the object,
 * while Show and Hide toggle activation. StartArrowAnimation plays a one-shot arrow pop that
 * Update drives. DecTerm counts down and calls the receiver set through AttachReceiver once the
 * count drops below 1, and Dispose clears that receiver and resets the arrow.
 */
using System;
using UnityEngine;

public class FieldItemUnitController : MonoBehaviour
{
  
  // ______________________________________________________________________ //

  public GameObject textObj;
  public GameObject arrowObj;

  private tk2dCustomSprite textSprite;
  private tk2dCustomSprite arrowSprite;
  protected FieldItemMasterModel model;
  private int restTerm;

  private bool isArrowAnimation;
  private float arrowAnimationTimer;
  /// <summary>
  /// False during the grow phase (0 to 1.3 over 0.3 s) and true during the settle phase (1.3 back
  /// to 1.0 over 0.1 s).
  /// </summary>
  private bool arrowAnimationCounter;
  private readonly float arrowAnimationUpTime = 0.3f;
  private readonly float arrowAnimationDownTime = 0.1f;
  private readonly float arrowMaxSize = 1.3f;

  // 終了通知
  public delegate void FieldItemUnitHandler();
  private FieldItemUnitHandler finish;

  // ======================================================================== //

  public int Id { get { return model.id; } }


  public int Term {
    get { return model.term; }
  }

  public FieldItemType Type {
    get { return model.type; }
  }

  public int Val {
    get { return model.val; }
  }

  public FieldItemAim Aim {
    get { return model.aim; }
  }

  public int RestTerm {
    get { return restTerm; }
  }
  
  /// <summary>
  /// 残り回数を減らす
  /// </summary>
  /// <remarks>
  /// 残り回数が0回になったら終了通知を行う
  /// </remarks>
  public void DecTerm() {
    // Decrements first, then compares. With restTerm at 1, the call drops it to 0 and fires
    // finish, and later calls fire it again because the count stays below 1.
    if ( (--restTerm) < 1 && finish != null ) {
      finish();
    }
  }

  void Awake()
  {
    textSprite = textObj.GetComponent<tk2dCustomSprite>();
    arrowSprite = arrowObj.GetComponent<tk2dCustomSprite>();
  }

  void Start()
  {
  }

  void Update ()
  {
    float deltaTime = Time.deltaTime;
    ArrowAnimation(deltaTime);
  }

  private void ArrowAnimation(float deltaTime) {
    if (!isArrowAnimation) {
      return;
    }

    arrowAnimationTimer += deltaTime;

    if (arrowAnimationCounter) {
      if (arrowAnimationTimer < arrowAnimationDownTime) {
        float rate = Mathf.Sin(90.0f * arrowAnimationTimer / arrowAnimationDownTime * Mathf.Deg2Rad);
      
        float size = Mathf.Lerp(arrowMaxSize, 1.0f, rate);
      
        arrowSprite.scale = Vector3.one * size;        
      }
      else {
        arrowSprite.scale = Vector3.one;
        isArrowAnimation = false;
      }    
    }
    else {
      if (arrowAnimationTimer < arrowAnimationUpTime) {
        // Grow phase: at 0.15 s the rate is about 0.71, so the scale is about 0.92.
        float rate = Mathf.Sin(90.0f * arrowAnimationTimer / arrowAnimationUpTime * Mathf.Deg2Rad);
      
        float size = Mathf.Lerp(0.0f, arrowMaxSize, rate);
      
        arrowSprite.scale = Vector3.one * size;        
      }
      else {
        // Resetting the timer lets the settle phase measure its own 0.1 s. The scale keeps the
        // last grow-frame value until the next frame.
        arrowAnimationTimer   = 0.0f;
        arrowAnimationCounter = true;
      }    
    }
  }

  /// <summary>
  /// パラメータの設定
  /// </summary>
  /// <param name="restTerm">残り回数</param>
  public void SetParam(int restTerm)
  {
    this.restTerm = restTerm;
  }

  /// <summary>
  /// 生成
  /// </summary>
  /// <param name="id">フィールドアイテムマスターのId</param>
  public void Build(int id) {
    
    FieldItemMasterModel model = MasterManager.Instance.GetFieldItem(id);
    
    this.model = model;
    
    // A term of 0 is treated as one use, so the first DecTerm call fires finish.
    restTerm = Term == 0 ? 1 : Term;
    
    // Aim is formatted with two digits, e.g. aim 3 selects "itembuff_03".
    textSprite.spriteId = textSprite.GetSpriteIdByName(string.Format("itembuff_{0:D2}", (int)model.aim));
    
    // Both arrays are indexed by aim and have six entries, so aim must be 0 to 5. Index 3 moves
    // the text further left (-8) and the arrow further right (32).
    Vector3[] textOffses = { new Vector3(-2.0f, 0.0f, 0.0f),  new Vector3(-2.0f, 0.0f, 0.0f),  new Vector3(-2.0f, 0.0f, 0.0f),
                            new Vector3(-8.0f, 0.0f, 0.0f), new Vector3(-2.0f, 0.0f, 0.0f), Vector3.one};
    Vector3[] arrowOffses = { new Vector3(28.0f, -7.0f, 0.0f), new Vector3(28.0f, -7.0f, 0.0f), new Vector3(28.0f, -7.0f, 0.0f),
                             new Vector3(32.0f, -7.0f, 0.0f), new Vector3(28.0f, -7.0f, 0.0f), Vector3.one};

    textObj.transform.localPosition  = textOffses[(int)model.aim];
    arrowObj.transform.localPosition = arrowOffses[(int)model.aim];
    
    // Starts inactive, so Show must be called before the marker appears.
    gameObject.SetActive(false);
  }

  /// <summary>
  /// アイテムを地面に出す
  /// </summary>
  /// <remarks>
  /// アイテムが表示され、バフ効果が表示されます
  /// </remarks>
  public void Show() {
     
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// アイテムを地面から消す
  /// </summary>
  /// <remarks>
  /// アイテムが消え、バフ効果が消えます
  /// </remarks>
  public void Hide()
  {
    if (gameObject.activeSelf) {
      gameObject.SetActive(false);
    }
  }
  
  public void StartArrowAnimation() {
    // An inactive object gets no Update calls, so the animation is not started while hidden.
    if (!gameObject.activeSelf) {
      return;
    }
    
    arrowAnimationCounter = false;
    arrowAnimationTimer   = 0.0f;
    isArrowAnimation      = true;
  }
  
  /// <summary>
  /// フィールドアイテム終了通知の受け手を設定する
  /// </summary>
  /// <param name="m">終了したことを受け取るメソッドのデリゲート</param>
  public void AttachReceiver(FieldItemUnitHandler m)
  {
    this.finish = m;
  }
  
  /// <summary>
  /// 破棄処理
  /// </summary>
  public void Dispose()
  {
    // Resets the scale because stopping mid-animation can leave the arrow at any size between 0
    // and 1.3.
    arrowSprite.scale = Vector3.one;
    isArrowAnimation = false;
    this.finish = null;
  }
  
}
