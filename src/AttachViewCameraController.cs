/*
 * Finds the object tagged CameraTag on start and hands its Camera to the tk2dUIButton on UIObject,
 * if UIObject is set. It also hands that object's tk2dCustomCamera to this object's
 * tk2dCustomCameraAnchor, so both follow one view camera.
 */
using UnityEngine;

public class AttachViewCameraController : MonoBehaviour {

	public GameObject UIObject = null;
	public string CameraTag;

	void Start ()
	{
		GameObject viewCamera = GameObject.FindGameObjectWithTag(CameraTag);				

		if (UIObject != null) {
			tk2dUIButton uiButton = UIObject.GetComponent<tk2dUIButton>();
			Camera cameraUI = viewCamera.GetComponent<Camera>();
			uiButton.viewCamera = cameraUI;
		}
		
		// customcameranchor
		tk2dCustomCameraAnchor anchor = gameObject.GetComponent<tk2dCustomCameraAnchor>();
		tk2dCustomCamera anchorCam = viewCamera.GetComponent<tk2dCustomCamera>();
		anchor.tk2dCamera = anchorCam;
	}
}
