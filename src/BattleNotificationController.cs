/*
 * Shows the attached renderer only while the user manager reports a battle period, and while shown
 * pulses the object's X and Y scale on a sine wave. Start hides the renderer; each Update after
 * that decides visibility again.
 */
using UnityEngine;

public class BattleNotificationController : MonoBehaviour
{
	#region UNITY_CALLBACK
	private static readonly float PI2 = Mathf.PI * 2;
	private static readonly float EXPANSION_SCALE = 0.04f;
	private static readonly float SPEED = PI2;

	void Awake()
	{		
		userManager = UserManager.Instance;
	}
	
	// Use this for initialization
	void Start()
	{
		GetComponent<Renderer>().enabled = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (userManager != null)
		{
			bool active = userManager.IsBattlePeriod();
			GetComponent<Renderer>().enabled = active;

			if (active)
			{
				counter += Time.deltaTime * SPEED;
				if (PI2 <= counter) counter -= PI2;
				// Scale swings between 1.0 and 1.08 around 1.04. At counter π/2 it peaks at 1.04 +
				// 0.04 = 1.08. A SPEED of 2π per second gives one full pulse per second.
				float scaleX = 1.0f + EXPANSION_SCALE + Mathf.Sin(counter) * EXPANSION_SCALE;

				transform.localScale = new Vector3(scaleX, scaleX, 1.0f);
			}
		}
	}
	#endregion

	private UserManager userManager;
	private float counter;
}
