/*
 * Slides the object across its local position with an ease-out curve. It can move in from an
 * offset to where the object sits now, or out from where it sits to an offset. Both entry points
 * share one coroutine and the fromPos and targetPos fields, and Moving stays true until a slide
 * finishes.
 */
using UnityEngine;
using System.Collections;

public class CutinController : MonoBehaviour 
{
	#region UNITY_CALLBACK
	void Awake()
	{

	}
	#endregion
	
	#region PUBLIC_PROPERTIES
	bool moving = false;
	public bool Moving { get { return moving; } }
	#endregion

	#region PUBLIC_METHOD

	Vector3 fromPos = Vector3.zero;
	Vector3 targetPos = Vector3.zero;

	/// <summary>
	/// The current position is the destination and the argument is an offset. For example, (0, 500,
	/// 0) starts the slide 500 units above where the object rests.
	/// </summary>
	public void StartCutin(Vector3 _fromPos, float duration, System.Action whenEnd)
	{
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		targetPos = gameObject.transform.localPosition;
		fromPos = targetPos + _fromPos;
		
		moving = true;
		StartCoroutine(Cutin(duration, whenEnd));
	}
	
	/// <summary>
	/// Waits one frame before each step. whenEnd runs before moving is cleared, so the callback
	/// still sees Moving as true.
	/// </summary>
	IEnumerator Cutin(float duration, System.Action whenEnd)
	{
		float time = 0.0f;
		gameObject.transform.localPosition = fromPos;
		for ( ; ; )
		{
			yield return null;
			// Clamping to duration makes the last frame land exactly on targetPos. A duration of
			// zero finishes on the first frame.
			time = Mathf.Min(time + Time.deltaTime, duration);
			if(duration <= time)
			{
				gameObject.transform.localPosition = targetPos;
				if(whenEnd != null)
				{
					whenEnd();
				}
				
				moving = false;
				yield break;
			}
			
			float v = time / duration;
			// The sine of 0 to π/2 eases out. Halfway through the time (v 0.5), val is about 0.71,
			// so 71% of the distance is covered.
			float val = Mathf.Sin(v * Mathf.PI/2.0f);
			gameObject.transform.localPosition = (fromPos * (1.0f - val)) + (targetPos * val);
		}
	}
	
	public void StartCutout(Vector3 _toPos, float duration, System.Action whenEnd = null)
	{
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		fromPos = gameObject.transform.localPosition;
		targetPos = fromPos + _toPos;

		moving = true;
		StartCoroutine(Cutin(duration, whenEnd));
	}
	#endregion
}
