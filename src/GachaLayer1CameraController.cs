/*
 * Scales the camera's field of view by the screen's height-to-width ratio over the target
 * resolution's, so a screen taller than the target widens the view.
 */
using UnityEngine;

/// <summary>
/// ガチャのカメラを制御します.
/// </summary>
public class GachaLayer1CameraController : MonoBehaviour {

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start () {
        Camera cam = this.gameObject.GetComponent<Camera>();
        Vector2 target = GameManager.Instance.targetResolution;
        Vector2 now = GameManager.Instance.GetScreen();

        float screenRatio = ((now.y / now.x) / (target.y / target.x));

        cam.fieldOfView *= screenRatio;
	}
}
