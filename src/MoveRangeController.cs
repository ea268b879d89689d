/*
 * Displays the movement range marker. Update spins the outer and inner marks in opposite
 * directions based on Time.time and, once started, dips the arrows down and back after each
 * one-second pause. Show picks the inner mark sprite and arrow colour from the unit's side and
 * whether it can move, then resets the arrows and restarts the dip.
 */
using UnityEngine;


public class MoveRangeController : MonoBehaviour
{
  public GameObject OutMarkObj;
  
  public GameObject InMarkObj;

  private tk2dCustomSprite inMark;

  public GameObject[] arrows;

  private tk2dCustomSprite[] arrowSprites;
  
  private GameUtility.UnitStand stand;

  private bool isArrowAnimation;
  private float arrowAnimationTimer;
  private bool arrowAnimationPlaying;
  private float arrowAnimationTime = 0.2f;
  private float arrowIntervalTime = 1.0f;


  void Awake()
  {
    // Show colours every child tk2dCustomSprite, while ArrowAnimation moves the objects in the
    // arrows array.
    arrowSprites = gameObject.GetComponentsInChildren<tk2dCustomSprite>();
    inMark = InMarkObj.GetComponent<tk2dCustomSprite>();
  }

  void Update ()
  {
    RoleAnimation();
    ArrowAnimation();
  }

  private void RoleAnimation() {
    float time = Time.time;
    
    float speed = 20.0f;
    
    float scale = 1.0f;

    // Turns at 20 degrees per second. The angle is computed from Time.time rather than
    // accumulated, so it is the same whenever the marker is shown.
    OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, time * speed * scale));
    InMarkObj.transform.localRotation  = Quaternion.Euler(new Vector3(0.0f, 0.0f, -time * speed * scale));    
  }
  
  private void ArrowAnimation() {
    if (!isArrowAnimation) {
      return;
    }
    
    arrowAnimationTimer += Time.deltaTime;
    
    if (arrowAnimationPlaying) {
      if (arrowAnimationTimer < arrowAnimationTime) {
        
        // A half sine gives an offset of -6 at 0.1 s and back to 0 at 0.2 s.
        float rate = Mathf.Sin(180.0f * arrowAnimationTimer / arrowAnimationTime * Mathf.Deg2Rad);
      
        float offsetY = Mathf.Lerp(0.0f, -6.0f, rate); // 下に -6 移動する
        
        foreach (GameObject arrow in arrows) {
          arrow.transform.localPosition = new Vector3(0.0f, offsetY, 0.0f);          
        }

      }
      else {
        
        foreach (GameObject arrow in arrows) {
          arrow.transform.localPosition = Vector3.zero;
        }
        
        arrowAnimationTimer = 0.0f;
        arrowAnimationPlaying = false;
      }      
    }
    else {
      // After a pause of just over 1 s the dip plays again, so one cycle lasts about 1.2 s.
      if (arrowAnimationTimer > arrowIntervalTime) {
        arrowAnimationTimer = 0.0f;
        arrowAnimationPlaying = true;
        
      }      
    }
  }

  public void StartArrowAnimation() {
    arrowAnimationTimer = 0.0f;
    isArrowAnimation    = true;
  }

  public void Show(GameUtility.UnitStand stand, bool canMove)
  {
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
    
    this.stand = stand;
    
    inMark.spriteId = canMove ? inMark.GetSpriteIdByName("moverange01") : inMark.GetSpriteIdByName("moverange04");
    
    // The row comes from stand cast to int and the column is 0 when canMove and 1 otherwise, so
    // stand must be 0 or 1. Each second column is a darker shade of the first.
    Color[ , ] colors = new Color[ , ]{{new Color(0.0f, 0.59f, 1.0f), new Color( 0.00f, 0.0019215686f, 0.3254902f)},
                                       {new Color(1.0f,  0.26f, 0.0f), new Color(0.42745098f, 0.10980392f, 0)}};
                       
    foreach (var arrow in arrowSprites) {
      
      arrow.color = colors[(int)stand,canMove ? 0 : 1];
      arrow.transform.localPosition = Vector3.zero;
    }
    
    arrowAnimationTimer   = 0.0f;
    arrowAnimationPlaying = false;
    isArrowAnimation      = true;
  }

  public void Hide()
  {
    if (gameObject.activeSelf) {
      gameObject.SetActive(false);
    }
  }
}
