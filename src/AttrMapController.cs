/*
 * Mirrors a child sprite's horizontal offset to follow the global left-hand setting, checked each
 * frame.
 */
using UnityEngine; 

public class AttrMapController : MonoBehaviour {

	public GameObject sprite;

	private bool isLeftHand;

	// Update is called once per frame
	void Update () {
        // Writes the position only when the setting changes.
        if (isLeftHand != GameManager.Instance.isLeftHand)
        {
            isLeftHand = GameManager.Instance.isLeftHand;
            if(isLeftHand) {
                sprite.transform.localPosition = new Vector3(16, 0, 0);
            }
            else {
                sprite.transform.localPosition = new Vector3(-16, 0, 0);
            }
            
        }
    }
}
