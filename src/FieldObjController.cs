/*
 * Drives one field tile object. Build records the tile's id and walkability, loads a
 * stage-specific sprite scaled to one field cell, and creates the show effect once. Show either
 * fades and drops the sprite in or places it at once, and Hide fades it out before asking
 * GameFactory to destroy it. The show and hide animations share animationTimer and both run from
 * Update, so each one resets the timer before it starts.
 */
using UnityEngine;

public class FieldObjController : MonoBehaviour
{
  
  
  // パネルの移動可不可
  private bool canMove;

  // フィールドのid
  private GameUtility.FieldObject id;

  // 表示するsprite
  public GameObject SpriteObj;
  private tk2dSprite sprite;
  
  public GameObject showEffectRoot;
  public GameObject showEffectObj;
  private GameObject showEffect;

  private bool isShowAnimation;
  
  private bool isHideAnimation;
  
  private float animationTimer;

  /// <summary>
  /// How far above rest the sprite starts in the animated show. It slides down to 0.
  /// </summary>
  private float offsetY = 40.0f;


  private readonly float showAnimationTime = 0.3f;

  private readonly float hideAnimationTime = 0.2f;

  
  void Awake ()
  {
    sprite = SpriteObj.GetComponent<tk2dSprite>();
  }

  void Start () {
  }

  /// <summary>
  /// Indexed by FieldObject, shared by all tiles: None can be walked over, a Rock cannot; ids must
  /// be 0 or 1 to stay in range.
  /// </summary>
  private static bool[] canMoves = new bool[2] { true, false };
  
  public bool CanMove {
    get { return canMove; }
  }

  public GameUtility.FieldObject Id {
    get { return id; }
  }
  
  /// <summary>   
  /// マスが移動可能かを返す
  /// </summary>
  /// <param name="fObj">マスのID</param>
  /// <returns>移動可能ならtrue</returns>
  public static bool ChkCanMove(GameUtility.FieldObject fObj)
  {
    // Build reads the same table, so a tile's CanMove always agrees with this check.
    return canMoves[(int)fObj];
  }

  void Update ()
  {
    float deltaTime = Time.deltaTime;
    
    ShowAnimation(deltaTime);
    
    HideAnimation(deltaTime);
  }
  private void ShowAnimation(float deltaTime) {
    if (!isShowAnimation) {
      return;
    }
    
    animationTimer += deltaTime;
    
    if (animationTimer < showAnimationTime) {
      // The quarter sine eases out. At 0.15 s the rate is about 0.71, giving alpha about 0.71 and
      // Y about 11.7.
      float rate = Mathf.Sin(90.0f * animationTimer / showAnimationTime * Mathf.Deg2Rad);
      
      float alpha = Mathf.Lerp(0.0f, 1.0f, rate);
      float localPosY = Mathf.Lerp(offsetY, 0.0f, rate);
      
      sprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
      SpriteObj.transform.localPosition = new Vector3(0.0f, localPosY, 0.0f);
    }
    else {
      sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
      SpriteObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
      
      animationTimer = 0.0f;
      isShowAnimation = false;
    }
  }
  
  private void HideAnimation(float deltaTime) {
    if (!isHideAnimation) {
      return;
    }
    
    animationTimer += deltaTime;
    
    if (animationTimer < hideAnimationTime) {
      float rate = Mathf.Sin(90.0f * animationTimer / hideAnimationTime * Mathf.Deg2Rad);
      
      float alpha = Mathf.Lerp(1.0f, 0.0f, rate);
      
      sprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
    }
    else {
      animationTimer   = 0.0f;
      isHideAnimation     = false;
      
      GameFactory.Instance.DestroyFieldObj(gameObject);
    }
  }

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="sid">ステージID</param>
  /// <param name="oid">フィールドのID</param>
  public void Build(int sid, GameUtility.FieldObject oid, tk2dSpriteCollectionData data)
  {
    id = oid;
    canMove = canMoves[(int)oid];
    
    // The stage id uses three digits and the object id two, e.g. sid 2 and oid 1 give "st002_o01".
    sprite.SetSprite(data, string.Format("st{0:D3}_o{1:D2}", sid, (int)oid));
 
    var size = sprite.GetUntrimmedBounds();
    
    // Scales from the untrimmed bounds so the sprite spans FIELD_SIZE in both axes whatever its
    // source size.
    sprite.scale = new Vector3(GameUtility.FIELD_SIZE / size.size.x, GameUtility.FIELD_SIZE / size.size.y, 1.0f);

    // Created only on the first Build, so rebuilding the same tile reuses one effect.
    if (showEffect == null) {
      showEffect = Instantiate(showEffectObj) as GameObject;
      showEffect.transform.parent        = showEffectRoot.transform;
      showEffect.transform.localPosition = Vector3.zero;
    }
  }

  /// <summary>
  /// 出現演出
  /// </summary>
  public void Show(bool animated)
  {
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }

    if (animated) {
      sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
      
      SpriteObj.transform.localPosition = new Vector3(0.0f, offsetY, 0.0f);
    
      animationTimer = 0.0f;
      isShowAnimation = true;
      
      // The effect plays at 0.2 s, 0.1 s before the 0.3 s drop finishes.
      Invoke("StartShowEffect", showAnimationTime - 0.1f);
    }
    else {
      sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
      SpriteObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }
  }
  
  private void StartShowEffect () {
    var effCtrl = showEffect.GetComponent<EffectController>();
    
    effCtrl.Play();
  }

  /// <summary>
  /// 消滅演出
  /// </summary>
  public void Hide(bool animated)
  {
    if (animated) {
      animationTimer = 0.0f;
      isHideAnimation   = true;
    }
    else {
      GameFactory.Instance.DestroyFieldObj(gameObject);
    }
  }

}
