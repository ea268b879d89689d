/*
 * Controls the recovery heart sprite. OnBlink plays a one-shot pulse, and Hide fades the sprite
 * out in two vertex bands before calling a one-time callback. With isBlinkLight set, the object
 * starts inactive, and each blink grows it to 1.6 while fading alpha to 0.2, then deactivates it.
 * The hide animation is skipped for such a light. Otherwise the blink is a 0.6 s swell to 1.2 and
 * back at full alpha.
 */
using System;
using UnityEngine;

public class RecoveryHeartController : MonoBehaviour
{
  // ------------------------------------------------------------------------ //

  // Public 
  public bool isBlinkLight = false;

  // ------------------------------------------------------------------------ //
  
  // Private 

  private tk2dCustomSprite sprite;

  // ------------------------------------------------------------------------ //
  // Times 

  private readonly float blinkAlphaAnimationTime = 1.2f /  2.0f;
  private float blinkAnimationTime;
  /// <summary>
  /// Each band fades over 0.4 s, and the second starts 0.2 s after the first.
  /// </summary>
  private readonly float hideTime                = 0.8f /  2.0f;
  private readonly float hideDelayTime           = 0.4f  / 2.0f;
  
  // ------------------------------------------------------------------------ //
  // Timers
  
  private float blinkAlphaAnimationTimer;
  private float blinkAnimationTimer;
  private float hideAnimationTimer;

  private float hideTimer1;
  private float hideTimer2;


  // ------------------------------------------------------------------------ //
  // Animating States 

  private bool isBlinkAnimation;
  private bool isHideAnimation;

  // ------------------------------------------------------------------------ //

  private float hideAnimationTime;

  private Action whenEnd;

  // ______________________________________________________________________ //

  void Awake ()
  {
    sprite = gameObject.GetComponent<tk2dCustomSprite>();

    if (isBlinkLight) {
      gameObject.SetActive(false);
    }
  }

  void Start() {
  }

  void Update ()
  {
    float deltaTime = Time.deltaTime;
    BlinkAnimation(deltaTime);
    
    HideAnimation(deltaTime);
  }
  
  private void BlinkAnimation(float deltaTime) {
    if (!isBlinkAnimation) {
      return;
    }
    
    // The light variant lasts 0.8 s, the plain heart 0.6 s.
    blinkAnimationTime = isBlinkLight ? 0.8f : 0.6f;
    
    blinkAnimationTimer += deltaTime;
    

    
    if (blinkAnimationTimer < blinkAnimationTime) {
      
      // A quarter sine grows the light steadily to full size. A half sine makes the heart swell
      // and return to 1.0 at the end.
      float ratio = isBlinkLight ?
               Mathf.Sin(90.0f  * blinkAnimationTimer / blinkAnimationTime * Mathf.Deg2Rad)
             : Mathf.Sin(180.0f * blinkAnimationTimer / blinkAnimationTime * Mathf.Deg2Rad);
            
      float scale = isBlinkLight ? Mathf.Lerp(1.0f, 1.6f, ratio) : Mathf.Lerp(1.0f, 1.2f, ratio);

      float alpha = 1.0f;
      
      // The alpha fade starts 0.2 s in and runs 0.6 s on its own timer, so it reaches 0.2 just as
      // the 0.8 s light blink ends.
      if (blinkAnimationTimer > 0.2f) {
        blinkAlphaAnimationTimer += deltaTime;
        
        float alphaRatio = Mathf.Sin(90.0f * blinkAlphaAnimationTimer / blinkAlphaAnimationTime * Mathf.Deg2Rad);
          
        alpha = isBlinkLight ? Mathf.Lerp(1.0f, 0.2f, alphaRatio) : 1.0f;
      }
      
      
      sprite.scale = Vector3.one * scale;
      // Colour multiplies every channel by alpha, so the sprite darkens as well as fades.
      sprite.color = new Color(alpha, alpha, alpha, alpha);
    }
    else {
      if (isBlinkLight) {
        sprite.color = new Color(0, 0, 0, 0);
        gameObject.SetActive(false);
      }
      
      blinkAlphaAnimationTimer = 0;
      blinkAnimationTimer = 0;
      
      isBlinkAnimation = false;
    }
    
  }
  
  private void HideAnimation(float deltaTime) {
    if (!isHideAnimation || isBlinkLight) {
      return;
    }

    // 0.4 + 0.2 = 0.6 s total, the moment the delayed band reaches 0.
    hideAnimationTime  = hideTime + hideDelayTime;
    hideAnimationTimer += deltaTime;
    hideTimer1         += deltaTime;
    hideTimer2         += deltaTime;            
    
    float alpha1 = 0.0f;
    float alpha2 = 0.0f;

    bool finishFlg = false;

    if (hideAnimationTimer < hideAnimationTime) {

      // A band holds while its timer is below 0: hideTimer2 starts 0.2 s behind hideTimer1.
      if (hideTimer1 < 0.0f) {
        alpha1 = 1.0f;
      }
      else {
        // At 0.2 s, for example, band one is at 1 - sin 45 degrees, about 0.29, while band two is
        // still at 1.
        alpha1 = hideTimer1 < hideTime ?
                 1.0f - Mathf.Sin(90.0f * hideTimer1 / hideTime * Mathf.Deg2Rad)
               : 0.0f;            
      }
      
      if (hideTimer2 < 0.0f) {
        alpha2 = 1.0f;
      }
      else {
        alpha2 = hideTimer2 < hideTime ?
               1.0f - Mathf.Sin(90.0f * hideTimer2 / hideTime * Mathf.Deg2Rad)
             : 0.0f;
      }
    }
    else {
      alpha1 = 0.0f;
      alpha2 = 0.0f;

      finishFlg = true;
      
      isHideAnimation = false;
    }
    
    // alpha2 goes to SetAlpha's first parameter (vertices 2 and 3) and alpha1 to its second
    // (vertices 0 and 1).
    SetAlpha(alpha2, alpha1);


    if ( finishFlg && whenEnd != null )
    {
      whenEnd();
      // Cleared so the callback runs only once per Hide.
      whenEnd = null;
    }
  }
  
  private void SetAlpha(float alpha1, float alpha2)
  {
    if (sprite == null) {
      return;
    }
    
    Color[] colors = {Color.white * alpha2, Color.white * alpha2, Color.white * alpha1, Color.white * alpha1};
    
    sprite.quadVertexColors = colors;
    
    sprite.Commit();
  }


  // ------------------------------------------------------------------------ //

  public void OnBlink() {
    
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }

    // Restores full vertex colours in case an earlier hide left them faded.
    SetAlpha(1.0f, 1.0f);

    blinkAnimationTimer = 0.0f;
    
    isBlinkAnimation = true;
  }
  
  public void Hide(Action _whenEnd)
  {
    whenEnd = _whenEnd;
    
    hideAnimationTimer = 0.0f;
    // Reset together with the overall timer, so a repeated Hide restarts both bands.
    hideTimer1         = 0.0f;
    // The second band starts fading 0.2 s after the first.
    hideTimer2         = -hideDelayTime;
    
    isHideAnimation = true;
  }
  
}
