/*
 * Recovery field item that pulses a heart and four particle lights. Show starts a one-second loop
 * in which each light turns on once at its offset. Each loop end re-arms the lights and blinks the
 * heart again. Hide stops the loop and destroys the object through GameFactory, after the heart's
 * hide animation when animated.
 */
using UnityEngine;

public class RecoveryFieldItemController : FieldItemController
{
  
  public GameObject heartObj;
  private RecoveryHeartController heat;
  
  public GameObject[] lightObjs;
  private ParticleLightController[] lights;
  
  /// <summary>
  /// Light i turns on once intervalTimer passes its offset: 0, about 0.17, about 0.33 and 0.5 s.
  /// </summary>
  private readonly float[] startLightTime =new float[]{ 0, 0.5f / 3, 1.0f / 3, 0.5f };
  private bool[] lightFlgs = new bool[4];

  private bool isIdleAnimation;

  private readonly float intervalTime = 1.0f;
  private float intervalTimer;

  void Awake ()
  {
    heat = heartObj.GetComponent<RecoveryHeartController>();
    
    lights = new ParticleLightController[lightObjs.Length];
    
    int num = 0;
    foreach (GameObject lightObj in lightObjs) {
      lights[num] = lightObj.GetComponent<ParticleLightController>();
      
      num++;
    }
  }

  void Start ()
  {
  }

  void Update ()
  {
    float deltaTime = Time.deltaTime;
    
    IdleAnimation(deltaTime);
  }


  private void IdleAnimation(float deltaTime)
  {
    if (!isIdleAnimation)
    {
      return;
    }
    
    intervalTimer += deltaTime;
    
    if (intervalTimer < intervalTime)
    {

      for (int i = 0; i < startLightTime.Length; i++)
      {
        if(lightFlgs[i])
        {
          continue;
        }
        
        // The comparison is strict, so light 0 (offset 0) turns on at the first frame with a
        // positive delta.
        if(intervalTimer > startLightTime[i])
        {

          // Skipped when that object had no ParticleLightController in Awake, but its flag is
          // still set.
          if (lights[i] != null) {
            lights[i].On();            
          }

          lightFlgs[i] = true;
        }
      }
    }
    else 
    {
      // A fresh array re-arms all four lights for the next second.
      lightFlgs      = new bool[4];
      heat.OnBlink();
      intervalTimer  = 0.0f;
    }
  }
  
  // ______________________________________________________________________ //

  public override void Show() {
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
    
    heat.OnBlink();
    
    lightFlgs      = new bool[4];
    
    intervalTimer  = 0.0f;
    
    isIdleAnimation      = true;
  }
  
  public override void Hide(bool animated) {
    
    isIdleAnimation      = false;
    
    if (animated) {
      heat.Hide(()=>{
                GameFactory.Instance.DestroyFieldItem(gameObject);
                });
    }
    else {
      GameFactory.Instance.DestroyFieldItem(gameObject);
    }
  }

  

}
