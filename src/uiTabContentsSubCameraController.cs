/*
 * At start, centers this object's camera within a parent camera by offsetting its local position
 * by half the difference of their forced resolutions.
 */
using UnityEngine;

public class UITabContentsSubCameraController : MonoBehaviour
{

    public  GameObject parentCameraObject;

    public UITabContentsSubCameraController()
    {
    }
 

	// Use this for initialization
	void Start () {
        tk2dCustomCamera cam = parentCameraObject.GetComponent<tk2dCustomCamera>();
        tk2dCustomCamera subCam = gameObject.GetComponent<tk2dCustomCamera>();

        // Example: a parent at 1136x640 and a sub-camera at 960x640 give x 88, y 0.
        gameObject.transform.localPosition = new Vector3((cam.forceResolution.x - subCam.forceResolution.x)/2, (cam.forceResolution.y-subCam.forceResolution.y)/2, 0);

	}

}
