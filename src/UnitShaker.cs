/*
 * Shakes the anchor sideways for 0.3 seconds after Shake is called, then puts its x back at 0.
 */
using UnityEngine;

public class UnitShaker : MonoBehaviour {

	public GameObject anchor;
	float shakeTimer = 0;
	static readonly float ShakeTime = 0.30f;

	public void Shake()
	{
		shakeTimer = ShakeTime;
	}

	public void Update ()
	{
		if (0 < shakeTimer) {
			shakeTimer -= Time.deltaTime;
			var pos = anchor.transform.localPosition;
			if (shakeTimer <= 0) {
				pos.x = 0;
			} else {
				// Amplitude falls from 6 to 0 while the sine runs three full cycles over 0.3
				// seconds.
				var amp = shakeTimer * 20;
				pos.x = Mathf.Sin(shakeTimer * Mathf.PI * 20) * amp;
			}

			anchor.transform.localPosition = pos;
		}
	}
}
