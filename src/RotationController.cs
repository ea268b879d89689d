/*
 * Spins its object about Vector3.back by speed times Time.deltaTime each frame after
 * StartRotation; AngleAxis reads that angle in degrees, and no member here clears playing.
 */
using UnityEngine;

/// <summary>
/// Rotation controller.
/// </summary>
public class RotationController : MonoBehaviour {
	private float speed; // rad
	private bool playing; // Rotating == true

	void Awake () {
		//none
	}
	
	private float Speed {
		get { return speed; }
	}

	public bool Playing {
		get { return playing; }
	}

	void Update()
	{
		if (!playing) return;

		//Update
		this.gameObject.transform.localRotation *= Quaternion.AngleAxis(speed * Time.deltaTime, Vector3.back);
	}

	/// <summary>
	/// Activates the object first, since Update does not run on an inactive object.
	/// </summary>
	public void StartRotation(float _speed)
	{
		//Init
		if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
		
		//Param
		speed = _speed;
		playing = true;
	}
}
