using UnityEngine;
using System.Collections;

/// <summary>
/// Scale controller.
/// </summary>
public class ScaleController : MonoBehaviour {
	private bool playing;

	private Vector3 fromScale = Vector3.one;
	private Vector3 targetScale = Vector3.one;

	void Awake () {
		//none
	}

	public bool Playing {
		get { return playing; }
	}

	/// <summary>
	/// Starts the scale in.
	/// </summary>
	/// <param name="_fromScale">From scale.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="whenEnd">When end.</param>
	public void StartScaleIn(Vector3 _fromScale, float duration, System.Action whenEnd)
	{
		//Init
		if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
		// Scale-in animates from the given scale up to the current scale, so the current
		// localScale must already be the final size.
		targetScale = gameObject.transform.localScale;
		fromScale = _fromScale;
		playing = true;

		// Earlier coroutines are not stopped, so a second call while playing runs two coroutines
		// that fight over localScale.
		StartCoroutine(ScaleChange(duration, whenEnd));
	}

	/// <summary>
	/// Starts the scale out.
	/// </summary>
	/// <param name="_toScale">To scale.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="whenEnd">When end.</param>
	public void StartScaleOut(Vector3 _toScale, float duration, System.Action whenEnd)
	{
		//Init
		if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
		fromScale = gameObject.transform.localScale;
		targetScale = _toScale;
		playing = true;
		
		StartCoroutine (ScaleChange (duration, whenEnd));
	}

	/// <summary>
	/// Starts the scaling.
	/// </summary>
	/// <param name="_fromScale">From scale.</param>
	/// <param name="_toScale">To scale.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="whenEnd">When end.</param>
	public void StartScaling(Vector3 _fromScale, Vector3 _toScale, float duration, System.Action whenEnd = null)
	{
		//Init
		if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
		targetScale = _toScale;
		fromScale = _fromScale;
		playing = true;

		StartCoroutine (ScaleChange (duration, whenEnd));
	}

	/// <summary>
	/// Scale change coroutine.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="whenEnd">When end.</param>
	private IEnumerator ScaleChange(float duration, System.Action whenEnd) {
		float time = 0f;
		// The start scale is applied at once, before the first frame is yielded.
		gameObject.transform.localScale = fromScale;

		for (;;) {
			yield return null;

			// Calc time
			time = Mathf.Min(time + Time.deltaTime, duration);
			// Clamping time to duration makes the final frame land exactly on targetScale; a
			// duration of 0 ends after one frame.
			if (duration <= time) {
				gameObject.transform.localScale = targetScale;
				playing = false;
				if (whenEnd != null) whenEnd();
				yield break;
			}

			// SinEaseInOut
			float v = time / duration;
			// Sin over 0 to 1 gives an ease-out curve: at v = 0.5, val is about 0.71.
			float val = Mathf.Sin(v * Mathf.PI * 0.5f);

			// Change scale
			gameObject.transform.localScale = (fromScale * (1 - val)) + (targetScale * val);
		}
	}
}
