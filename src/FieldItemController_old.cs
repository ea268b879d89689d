/*
 * Animates one field item's crystal and name label. Build loads master data and deactivates the
 * object, and Show activates it, resets the crystal and sets the label text. Update then drives an
 * idle loop each frame until Hide switches to a shrink-and-spin, which ends with GameFactory
 * destroying the object. The idle and hide animations write the same crystal transform, so
 * IdleAnimation returns early while the hide runs. Show restores, and the hide scales from, the
 * default position and scales captured in Awake.
 */
using UnityEngine;

public class FieldItemController_old : MonoBehaviour
{
  public GameObject cristal;

  public GameObject nameObj;

  private FieldItemMasterModel model;
  private tk2dTextMesh nameText;



  /// <summary>
  /// Captured once in Awake. Show restores these values, the idle bob offsets from cristalDefPos,
  /// and the hide multiplies the two scales.
  /// </summary>
  private Vector3 cristalDefPos;
  private Vector3 cristalDefScale;
  private Vector3 nameDefScale;

  public static readonly int RestTurnMax = 3;

  public int Id {
    get { return model.id; }
  }

  /// <summary>
  /// The setter clamps at 0, so repeated DecTurn calls stop at 0 instead of going negative.
  /// </summary>
  public int RestTurn {
    get {
      return restTurn;
    }
    private set {
      restTurn = value;

      if ( restTurn < 0 ) {
        restTurn = 0;
      }
    }
  }

  private int restTurn;

  // ------------------------------------------------------------------------ //

  private int textColorAnimStateNum = 6;
  
  /// <summary>
  /// Selects one of six colour fades in IdleAnimation. It wraps back to 0 on reaching
  /// textColorAnimStateNum.
  /// </summary>
  private int textColorAnimState;
  
  private float textColorAnimationTime = 0.1f;
  
  private float textColorAnimationTimer;

  // ------------------------------------------------------------------------ //

  private bool initFlg;

  // ------------------------------------------------------------------------ //
  
  private readonly float idleTransAnimationTime = 1.4f;
  
  private float idleTransAnimationTimer;
  
  private readonly float idleRoleAnimationTime = 3.0f;
  
  private float idleRoleAnimationTimer;
  

  
  // ------------------------------------------------------------------------ //
  
  private bool isHideAnimation;
  
  private readonly float hideAnimationTime = 0.3f;
  
  private float hideAnimationTimer;

  // ______________________________________________________________________ //

  void Awake() {
    nameText = nameObj.GetComponent<tk2dTextMesh>();

    cristalDefPos = cristal.transform.localPosition;
    cristalDefScale = cristal.transform.localScale;
    nameDefScale    = nameText.scale;
  }
  
  void Start() {
  }

  void Update() {
    if (initFlg) {
      initFlg = false;
    }
    
    float deltaTime = Time.deltaTime;
    
    IdleAnimation(deltaTime);

    HideAnimation(deltaTime);
  }
  
  private void IdleAnimation(float deltaTime)
  {
    if (isHideAnimation)
    {
      return;
    }
    
    // The three timers run independently with periods of 3 s, 1.4 s and 0.1 s, so the spin, bob
    // and colour cycles drift against each other.
    idleTransAnimationTimer += deltaTime;
    idleRoleAnimationTimer  += deltaTime;
    textColorAnimationTimer += deltaTime;



    if (idleRoleAnimationTimer < idleRoleAnimationTime) {
      // Spins once around Y every 3 s; at 1.5 s roleAngle is 180. When the timer reaches 3 s, the
      // rotation snaps to 0 and the timer restarts.
      float roleAngle = 360.0f * (idleRoleAnimationTimer / idleRoleAnimationTime);

      cristal.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, roleAngle, 0.0f));
    }
    else {
      cristal.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));

      idleRoleAnimationTimer = 0.0f;
    }
    
    if (idleTransAnimationTimer < idleTransAnimationTime) {
      const float height = 5.0f;
      
      // One full sine period every 1.4 s with amplitude 5. At 0.35 s the offset is +5, and at 1.05
      // s it is -5.
      float offsetY = Mathf.Sin(360.0f * idleTransAnimationTimer / idleTransAnimationTime * Mathf.Deg2Rad) * height;

      cristal.transform.localPosition = new Vector3(cristalDefPos.x, cristalDefPos.y + offsetY, cristalDefPos.z);
    }
    else {
      cristal.transform.localPosition = cristalDefPos;

      idleTransAnimationTimer = 0.0f;
    }
    
    // Each 0.1 s step fades one channel up or down: red to yellow, green, cyan, blue, magenta and
    // back to red over six steps (0.6 s).
    if (textColorAnimationTimer < textColorAnimationTime) {
      float alpha = Mathf.Clamp(textColorAnimationTimer / textColorAnimationTime, 0.0f, 1.0f);

      Color color = Color.white;

      switch (textColorAnimState) {
        case 0:  color = new Color(1.0f,        alpha,  0.0f, 1.0f); break;
        case 1:  color = new Color(1.0f - alpha, 1.0f,  0.0f, 1.0f); break;
        case 2:  color = new Color(0.0f,        1.0f , alpha, 1.0f); break;
        case 3:  color = new Color(0.0f,  1.0f - alpha, 1.0f, 1.0f); break;
        case 4:  color = new Color(alpha,       0.0f,   1.0f, 1.0f); break;
        case 5:  color = new Color(1.0f,        0.0f,   1.0f - alpha, 1.0f); break;

      }
    
      nameText.color = color;
      nameText.Commit();      
    }
    else {
      // On the frame the timer passes 0.1 s, only the state advances and the colour is left as is.
      // The next fade starts on the following frame.
      if (++textColorAnimState >= textColorAnimStateNum) {
        textColorAnimState = 0;
      }
      
      textColorAnimationTimer = 0.0f;
    }
  }
  
  private void HideAnimation(float deltaTime) {
    if (!isHideAnimation) {
      return;
    }
    
    hideAnimationTimer += deltaTime;
    
    if (hideAnimationTimer < hideAnimationTime) {
      // The quarter sine eases out. At 0.15 s the rate is about 0.71, so the scale is about 0.29
      // and the angle about 255 degrees.
      float rate = Mathf.Sin(90.0f * hideAnimationTimer / hideAnimationTime * Mathf.Deg2Rad);
    
      float scale = Mathf.Lerp(1.0f, 0.0f, rate);
      float angle   = Mathf.Lerp(0.0f, 360.0f, rate);
      
      cristal.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, angle, 0.0f));
      cristal.transform.localScale    = cristalDefScale * scale;
      nameText.scale    = nameDefScale * scale;
    }
    else {
      isHideAnimation = false;
      // Id reads model, so it is not usable once this is cleared.
      model = null;
      
      GameFactory.Instance.DestroyFieldItem(gameObject);
    }
  }

  // ______________________________________________________________________ //

  public void StartIdleAnimation()
  {
  }



  // ======================================================================== //

  public void Build(int id, int restTurn) {
    FieldItemMasterModel model = MasterManager.Instance.GetFieldItem(id);
    
    this.model = model;
    
    initFlg = true;
    
    this.restTurn = restTurn;
    
    gameObject.SetActive(false);
  }

  public void Show() {
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }

    cristal.transform.localPosition = cristalDefPos;
    cristal.transform.localScale    = cristalDefScale;

    // model.aim indexes this array, so the six entries must stay in FieldItemAim order.
    string[] name = {StringUtility.GAME_FIELDITEM_ATKUP, StringUtility.GAME_FIELDITEM_DEFUP, StringUtility.GAME_FIELDITEM_MOVUP,
                     StringUtility.GAME_FIELDITEM_CRIUP, StringUtility.GAME_FIELDITEM_DODUP, StringUtility.GAME_FIELDITEM_RECOVERY};

    nameText.text     = name[(int)model.aim];
    nameText.scale    = nameDefScale;
    // Red is the colour state 0 shows at alpha 0.
    nameText.color    = Color.red;
    nameText.Commit();
    
    idleTransAnimationTimer = 0.0f;
    
    idleRoleAnimationTimer  = 0.0f;
  }

  public void DecTurn() {
    RestTurn--;
  }

  public void Hide() {
    // Hide only arms the animation. Destruction happens in HideAnimation once 0.3 s have passed.
    hideAnimationTimer = 0.0f;
    isHideAnimation    = true;
  }

}
