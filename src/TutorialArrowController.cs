/*
 * Places a tutorial arrow on one side of its sprite bounds and bobs it along its direction; in
 * double-tap mode it shows a text and moves by an offset shared through static fields. The first
 * arrow set up for double tap while no cycle runs becomes the master and advances the shared timer
 * in LateUpdate, so all double-tap arrows move together: wait 0.8 s, dip twice for 0.2 s each,
 * then wait again.
 */
using UnityEngine;

public class TutorialArrowController : MonoBehaviour
{
	public GameObject	arrowAnchor;
	public GameObject	arrowObj;
	private tk2dSprite	arrow;
	private Bounds bounds;
	private GameUtility.Dir dir = GameUtility.Dir.None;

	private static float ANGULAR_VELOCITY = 5.0f;
	private static float PI2 = 6.2831855f;
	private static float MOVE_VOLUME = 20;
	private float rad;

	private bool isDoubleTap;
	private static bool isPlayDoubleAction;
	private static readonly float doubleTapIntervalTime = (0.8f);
	private static readonly float doubleTapAnimationTime = (0.2f);
	private static int doubleTapCount;
	private static bool isDoubleAction;
	private static float doubleTapTimer;
	public GameObject doubleText;
	private static float doubleTapPosAddY;

	private bool isDoubleTapMaster;

	private void Awake()
	{
		arrow = arrowObj.GetComponent<tk2dSprite>();
		bounds = arrow.GetUntrimmedBounds();
	}
	
	private void OnDisable()
	{
		// The double-tap fields are static, so disabling any arrow stops the shared cycle for all
		// of them.
		isDoubleAction = false;
	}

	private void Start()
	{
	}
	
	private void Update()
	{
		if (isDoubleTap)
		{
			arrowObj.transform.localPosition = GameUtility.DIR_VECTOR3[(int)dir] * doubleTapPosAddY;
		}
		else
		{
			rad += Time.deltaTime * ANGULAR_VELOCITY;
			if (PI2 <= rad)
			{
				rad -= PI2;
			}
			if (dir != GameUtility.Dir.None)
			{
				// rad wraps at 2π, and (cos + 1) / 2 runs from 1 to 0 and back, so the arrow
				// swings between 20 units out and its anchor once every 2π / 5 ≈ 1.26 s.
				arrowObj.transform.localPosition = GameUtility.DIR_VECTOR3[(int)dir] * MOVE_VOLUME * (Mathf.Cos(rad) + 1) / 2;
			}
		}
	}

	private void LateUpdate()
	{
		if (isDoubleTapMaster && isDoubleAction)
		{
			doubleTapTimer += Time.deltaTime;

			if (isPlayDoubleAction)
			{
				if( doubleTapTimer < doubleTapAnimationTime ) {
					// Each dip follows half a sine: the offset goes from 0 to -20 and back over
					// 0.2 s, deepest at 0.1 s.
					float angle = Mathf.Sin( 180.0f / doubleTapAnimationTime * doubleTapTimer * Mathf.Deg2Rad );
					doubleTapPosAddY = Mathf.Lerp( 0, -MOVE_VOLUME, angle );
				} else {
					doubleTapPosAddY = 0;
					doubleTapCount++;
					doubleTapTimer = 0;
				}

				// After the second dip the cycle returns to its 0.8 s waiting phase.
				if( doubleTapCount > 1 )
				{
					doubleTapCount = 0;
					doubleTapPosAddY = 0;
					isPlayDoubleAction = false;
					doubleTapTimer = 0;
				}
			}
			else
			{
				if( doubleTapTimer > doubleTapIntervalTime ) {
					doubleTapTimer = 0;
					isPlayDoubleAction = true;
				}
			}
		}
	}

	public void Setup(GameUtility.Dir _dir, bool doubleTap = false )
	{
		dir = _dir;
		rad = 0;
		Vector3 dirVec = GameUtility.DIR_VECTOR3[(int)dir];
		arrowAnchor.transform.localPosition = new Vector3(bounds.size.x * dirVec.x / 2, bounds.size.y * dirVec.y / 2, 0);
		arrowObj.transform.localPosition = dirVec * MOVE_VOLUME;
		arrowObj.transform.localRotation = Quaternion.Euler(GameUtility.DIR_LOTATION[(int)dir]);

		isDoubleTap = doubleTap;
		doubleText.SetActive( isDoubleTap );
		if (doubleTap)
		{
			// Only the first double-tap arrow claims the master role; later ones just read the
			// shared offset.
			if (!isDoubleAction)
			{
				doubleTapTimer = 0;
				doubleTapPosAddY = 0;
				isDoubleTapMaster = true;
				isDoubleAction = true;
			}
			else
			{
				isDoubleTapMaster = false;
			}
		}
	}
}
