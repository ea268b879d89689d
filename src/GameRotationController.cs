using UnityEngine;

public class GameRotationController : MonoBehaviour {
	public bool		isLeft;
	public float	Speed	= 1.0f;

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
		// Uses real time since startup, so the spin keeps going while timeScale is zero and the
		// angle does not depend on the frame rate. Speed is in degrees per second; isLeft turns it
		// counter-clockwise.
		this.gameObject.transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, (isLeft)? Time.realtimeSinceStartup * Speed : Time.realtimeSinceStartup * -Speed ) );
	}
}
