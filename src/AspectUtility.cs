/*
 * Letterboxes or pillarboxes the attached camera by setting its viewport rect once in Awake, so
 * GameManager's target resolution keeps its aspect ratio on the current screen.
 */
using UnityEngine;

public class AspectUtility : MonoBehaviour {

	void Awake() {

		Camera camera = GetComponent<Camera>();

		camera.rect = calcAspect();
	}

	public Rect calcAspect() { 

		float fCameraWidth = GameManager.Instance.targetResolution.x;
		float fCameraHeight = GameManager.Instance.targetResolution.y;
		
		float fTargetAspect = fCameraWidth / fCameraHeight;
		float fScreenWidth = GameManager.Instance.GetScreen().x; 
		float fScreenHeight = GameManager.Instance.GetScreen().y; 
		float fWindowAspect = fScreenWidth / fScreenHeight;
		// For example, a 16:9 target (1.78) on a 4:3 screen (1.33) gives 0.75, so the first branch
		// keeps full width with height 0.75 and y 0.125.
		float fScaleHeight = fWindowAspect / fTargetAspect;


		Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		if (1.0f > fScaleHeight)
		{
			rect.x      = 0f;
			rect.y      = (1f - fScaleHeight) / 2f;
			rect.width  = 1;
			rect.height = fScaleHeight;
		}
		else
		{
			float fScaleWidth = 1f / fScaleHeight;
			rect.x      = (1f - fScaleWidth) / 2f;
			rect.y      = 0f;
			rect.width  = fScaleWidth;
			rect.height = 1;
		}

		return rect;
	}

}
