/*
 * Shows one of two sets of objects depending on the player's handedness, checking GameManager
 * every frame so a change of setting takes effect at once.
 */
using UnityEngine;

/// <summary>
/// 利き手設定に合わせたUI位置設定
/// </summary>
public class UIHandFitController : MonoBehaviour {
  public GameObject[] LeftObjects;
  public GameObject[] RightObjects;

  // Update is called once per frame
  void Update () {
    if (GameManager.Instance.isLeftHand)
    {
      foreach(var obj in LeftObjects)
      {
        // Checking activeSelf first avoids calling SetActive on objects already in the wanted
        // state.
        if(obj.activeSelf == false)
        {
          obj.SetActive(true);
        }
      }

      foreach(var obj in RightObjects)
      {
        if(obj.activeSelf == true)
        {
          obj.SetActive(false);
        }
      }
    }
    else
    {
      foreach(var obj in LeftObjects)
      {
        if(obj.activeSelf == true)
        {
          obj.SetActive(false);
        }
      }

      foreach(var obj in RightObjects)
      {
        if(obj.activeSelf == false)
        {
          obj.SetActive(true);
        }
      }
    }
  }
}
