/*
 * Pulses a "new" sprite by cycling color and scale. All animation state is static, so every
 * instance shares one clock and shows the same frame. The flg flag lets one Update per frame
 * advance the clock, and LateUpdate clears it for the next frame. The cycle waits in None, shrinks
 * and dims in Down, jumps to an enlarged scale, springs back in End, then repeats.
 */
using UnityEngine;

public class NewTextController : MonoBehaviour
{
	#region Unity lifecycle
	void Awake()
	{
		sprite = gameObject.GetComponentInChildren<tk2dSprite>();
	}

	void Start()
	{

	}

	void OnEnable()
	{
		// Static timer: enabling any instance restarts the current phase for all of them.
		animationTimer = 0.0f;
	}

	void Update()
	{
		if(flg == false)
		{
			// Update
			animationTimer += Time.deltaTime;
			float tt = stateTime[(int)state];
			if(state == State.Down)
			{
				if(animationTimer < tt)
				{
					// The sine of 0 to 90 degrees eases out. At 0.3 s of 0.6, sin 45° ≈ 0.71 gives
					// color ≈ 0.58 and scale ≈ 0.79.
					float time = Mathf.Sin(90.0f * animationTimer / tt * Mathf.Deg2Rad);
					color = Mathf.Lerp(1.0f, 0.4f, time);
					scale = Mathf.Lerp(1.0f, scaleMin, time);
				}
				else
				{
					animationTimer = 0.0f;
					color = 1.0f;
					// Leaving Down jumps to scale 1.2 at full color, so End starts from an
					// overshoot and settles back to 1.
					scale = scaleMax;
					state = State.End;
					return;
				}
			}
			else if(state == State.End)
			{
				if(animationTimer < tt)
				{
					float time = Mathf.Sin(90.0f * animationTimer / tt * Mathf.Deg2Rad);
					scale = Mathf.Lerp(scaleMax, 1.0f, time);
				}
				else
				{
					animationTimer = 0.0f;
					scale = 1.0f;
					state = State.None;
					return;
				}
			}
			else
			{
				if(animationTimer > tt)
				{
					animationTimer = 0.0f;
					state = State.Down;
					return;
				}
			}
			
			flg = true;
		}
		
		// View
		float fadeAlpha = sprite.color.a;
		// Keeps the sprite's existing alpha; only RGB and scale are driven here.
		sprite.color = new Color(color, color, color, fadeAlpha);
		sprite.scale = Vector3.one * scale;
	}

	void LateUpdate()
	{
		flg = false;
	}
	#endregion
	
	#region Variable
	private enum State
	{
		None,
		Down,
		End,
	}
	
	private tk2dSprite sprite;
	
	/// <summary>
	/// Durations indexed by State order: None 0.3 s, Down 0.6 s, End 0.1 s.
	/// </summary>
	private	static readonly float[] stateTime			= new float[]{0.3f, 0.6f, 0.1f};
	
	private static float   animationTimer	= 0.0f;
	private static bool    flg				= false;
	private static State   state			= State.Down;
	private static float   color			= 1.0f;
	private static float   scale			= 1.0f;
	
	private static readonly float scaleMax  = 1.2f;
	private static readonly float scaleMin  = 0.7f;
	#endregion
}
