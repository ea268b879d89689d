/*
 * Shows a count badge: a sliced background whose width fits the digit count, and a label. Setup
 * hides it for zero or less. An updater function set with SetUpdater is polled every frame, and
 * each visibility change can be passed on to a target object by message name.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour
{
	#region INSPECTOR
	public GameObject labelObj;
	private tk2dTextMesh label;
	public GameObject bgObj;
	private tk2dSlicedSprite bg;
	public GameObject target;
	#endregion

	#region PUBLIC_PROPERTIES
	public bool isLeft = false;
	public string enableMessage = string.Empty;
	/// <summary>
	/// Visibility is the background object's active state. When a target and a message name are
	/// set, each assignment sends that message with the bool, even when the value is unchanged.
	/// </summary>
	public bool Enable
	{
		get
		{
			return bgObj.activeSelf;
		}
		set
		{
			bgObj.SetActive(value);
			if(target != null && !string.IsNullOrEmpty(enableMessage))
			{
				target.SendMessage(enableMessage, value);
			}
		}
	}
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		label = labelObj.GetComponent<tk2dTextMesh>();
		bg = bgObj.GetComponent<tk2dSlicedSprite>();
	}
	/// <summary>
	/// Fixes the height at 31 and puts the label at x 4.5 when isLeft is set, -9.5 otherwise, and y
	/// 3, then hides the badge. A Setup made before Start is hidden again here.
	/// </summary>
	void Start()
	{
		Vector2 dimentions = bg.dimensions;
		dimentions.y = 31;
		bg.dimensions = dimentions;

		Vector3 lp = labelObj.transform.localPosition;
		if(isLeft)
		{
			lp.x = 4.5f;
		}
		else
		{
			lp.x = -9.5f;
		}
		lp.y = 3f;
		labelObj.transform.localPosition = lp;

		Enable = false;
	}
	/// <summary>
	/// With an updater set, the badge is rebuilt every frame from its return value, which overrides
	/// any manual Setup.
	/// </summary>
	void Update()
	{
		if(updater != null)
		{
			Setup(updater());
		}
	}
	#endregion

	#region PUBLIC_METHOD
	private System.Func<int> updater;

	/// <summary>
	/// Clamps to 999 and sizes by digit count. For example, 1234 shows 999 at width 51, 42 uses 39,
	/// and 7 uses 27. Zero or negative hides the badge.
	/// </summary>
	public void Setup(int number)
	{
		if (number <= 0)
		{
			Enable = false;
			return;
		}
		Enable = true;
		number = System.Math.Min(number, 999);
		if (100 <= number)
		{
			bg.dimensions = new Vector2(51, bg.dimensions.y);
		}
		else if (10 <= number)
		{
			bg.dimensions = new Vector2(39, bg.dimensions.y);
		}
		else
		{
			bg.dimensions = new Vector2(27, bg.dimensions.y);
		}

		label.text = number.ToString();
		label.Commit();
	}
	public void SetUpdater(System.Func<int> _updater)
	{
		updater = _updater;
	}
	#endregion
}
