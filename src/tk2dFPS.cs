/*
 * Shows a frame-rate readout on the tk2dTextMesh attached to the same object, averaging per-frame
 * rates over each updateInterval; it disables itself in Start when that text mesh is missing.
 */
using UnityEngine;

public class tk2dFPS : MonoBehaviour 
{
	private float accum;
	private int frames;
	private float timeleft;
	private tk2dTextMesh text;
	public float updateInterval = 1.0f;

	void Awake()
	{
		text = gameObject.GetComponent<tk2dTextMesh>();
	}

	void Start()
	{
		if (!text)
		{
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}

	void Update()
    {
		timeleft -= Time.deltaTime;
		// Each frame adds timeScale divided by deltaTime, e.g. 1/0.02 = 50, so the value shown is
		// the mean of per-frame rates.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0.0f )
		{
			text.text = "FPS:" + (accum / frames).ToString("f2" ) + "\n" ;
			text.Commit();
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
