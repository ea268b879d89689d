/*
 * Pulses a button's scale with a sine wave while it is enabled and holds it at normal size while
 * it is disabled.
 */
using UnityEngine;

public class PumpButtonController : MonoBehaviour {

	private const string TAG = "PumpButtonController";

	public GameObject buttonObj;

	private tk2dUIButton button;

	public GameObject anchor;

	private float counter;

	public float velocity = 1f;

	public float magnitude = 0.2f;

	private static readonly float PI2 = 6.28318548f;

	public bool Disable {
		get {
			return this.button.Disable;
		}
		set {
			// Enabling the button again restarts the pulse from scale 1 at phase 0.
			if(this.button.Disable != value) {
				this.button.Disable = value;
				if(!value) {
					this.anchor.transform.localScale = Vector3.one;
					this.counter = 0f;
				}
			}
		}
	}

	void Awake () {
		this.button = this.buttonObj.GetComponent<tk2dUIButton>();
	}

	private void Update()
	{
		if(this.button == null) {
			return;
		}
		if(this.Disable) {
			this.anchor.transform.localScale = Vector3.one;
			return;
		}
		// counter is a phase in radians, so velocity is pulses per second; subtracting 2π keeps
		// the phase in range.
		this.counter += Time.deltaTime * this.velocity * PumpButtonController.PI2;
		if(PumpButtonController.PI2 <= this.counter) {
			this.counter -= PumpButtonController.PI2;
		}
		// With magnitude 0.2, the x and y scale swing between 0.8 and 1.2.
		float num = 1f + Mathf.Sin(this.counter) * this.magnitude;
		this.anchor.transform.localScale = new Vector3(num, num, 1f);
	}
}
