/*
 * Shows the skill range marker. Every frame, the outer and inner marks spin in opposite directions
 * at 20 degrees per second, and all child sprites pulse in alpha based on Time.time. Show
 * activates the marker and applies the current alpha at once, and Hide deactivates it.
 */
using UnityEngine;

public class SkillRangeController : MonoBehaviour
{
  public GameObject OutMarkObj;
  
  public GameObject InMarkObj;

  private tk2dCustomSprite[] sprites;

  void Awake()
  {
    sprites = gameObject.GetComponentsInChildren<tk2dCustomSprite>();
  }

  void Update ()
  {
    RoleAnimation();
  }

  private void RoleAnimation() {
    float time = Time.time;
    
    float speed = 20.0f;

    OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -time * speed));
    InMarkObj.transform.localRotation  = Quaternion.Euler(new Vector3(0.0f, 0.0f, time * speed));   
    SetAlpha();
  }

  public void Show()
  {
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
    
    SetAlpha();
  }

  public void Hide()
  {
    if (gameObject.activeSelf) {
      gameObject.SetActive(false);
    }
  }
  
  private void SetAlpha() {
    
    float time = Time.time;
    float times = 1.0f;
    // One cycle per second, from 0.4 at whole seconds down to 0 at half seconds.
    float alpha = Mathf.Cos(time * Mathf.PI * 2.0f * times) * 0.2f + 0.2f;

    foreach (var sprite in sprites) {
      sprite.color = new Color(1.0f, 1.0f, 1.0f, alpha); 
    }
  }
}
