/*
 * Animates a horizontal gauge by scaling its sprite object along x. A coroutine can run the gauge
 * up to full a number of times before settling on a target value. Stop sets a flag the coroutine
 * checks after each frame, and the end callback runs exactly once through whichever path reaches
 * it first.
 */
using UnityEngine;
using System.Collections;

public class MenuGaugeController : MonoBehaviour
{
	#region INSPECTOR
	public GameObject gaugeObj;
	private tk2dSlicedSprite gauge;
	#endregion

	#region PUBLIC_PROPERTIES
	private System.Action whenEnd;
	private bool abort = false;

	public Color color
	{
		set
		{
			if(gauge == null) return;
			gauge.color = value;
		}
		get
		{
			if(gauge == null) return Color.white;
			return gauge.color;
		}
	}
	private float val = 1.0f;
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		gauge = gaugeObj.GetComponent<tk2dSlicedSprite>();
	}
	#endregion

	#region PUBLIC_METHOD
	public void SetValue(float _val)
	{
		val = _val;
		// Only the x scale changes, so 0.75 shows three quarters of the gauge, measured from the
		// sprite's pivot.
		gaugeObj.transform.localScale = new Vector3(val, 1.0f, 1.0f);
	}
	public void SetValue(int current, int max)
	{
		// The cast avoids integer division: 3 of 4 gives 0.75 rather than 0.
		SetValue(current / (float)max);
	}
	/// <summary>
	/// The animation starts from the gauge's current val, not from zero.
	/// </summary>
	public void StartProgress(float _val, int loop, float speed, System.Action<float> onUpdate, System.Action whenMax, System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		abort = false;
		StartCoroutine(Progress(_val, loop, speed, onUpdate, whenMax));
	}
	/// <summary>
	/// Fires the end callback immediately and clears it, so a coroutine that is still running
	/// cannot call it again. The coroutine exits at its next abort check.
	/// </summary>
	public void Stop()
	{
		abort = true;
		if(whenEnd != null)
		{
			whenEnd();
			whenEnd = null;
		}
	}
	/// <summary>
	/// speed is in gauge units per second. Example: val 0.5, loop 1, speed 2, target 0.3. The gauge
	/// fills to 1 in about 0.25 s, whenMax fires, val resets to 0, and it then climbs to 0.3 in
	/// about 0.15 s. With loop 0 and a target at or below val, only the end callback runs.
	/// </summary>
	IEnumerator Progress(float _val, int loop, float speed, System.Action<float> onUpdate, System.Action whenMax)
	{
		float time = 0;
		
		// ループ時の演出
		while (0 < loop)
		{
			if(onUpdate != null) onUpdate(val);
			yield return null;
			if(abort) yield break;
			
			val += Time.deltaTime * speed;
			
			// A full bar is held for one frame after whenMax before the next loop restarts from
			// zero.
			if (1.0f <= val)
			{
				SetValue(1.0f);
				if(whenMax != null) whenMax();
				yield return null;
				if(abort) yield break;
				loop --;
				val = 0;
			}
			
			SetValue(val);
		}
		
		// 目標値に達するまで（ループがない場合は最初からここ）
		while (val < _val)
		{
			if(onUpdate != null) onUpdate(val);
			yield return null;
			if(abort) yield break;

			val += Time.deltaTime * speed;
			if (_val <= val)
			{
				val = _val;
			}
			
			SetValue(val);
		}

		// 終了
		if(whenEnd != null)
		{
			whenEnd();
			whenEnd = null;
		}
	}
	#endregion
}
