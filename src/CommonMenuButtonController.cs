/*
 * Drives a menu button built from a tk2d label, a background sprite, a collider and a number
 * badge, each resolved from an Inspector object in Awake. Setup stores the title, size and press
 * callback and hides the badge. When Unity messaging later delivers ReceivedCellMessage by name,
 * that callback runs. Each assignment to size re-skins the background and refits the collider.
 */
using UnityEngine;

public class CommonMenuButtonController : MonoBehaviour
{
	public enum Size
	{
		Large,
		Medium,
		Small
	}

	#region INSPECTOR
	public GameObject labelObj;
	private tk2dTextMesh label;
	public GameObject bgObj;
	private tk2dSprite bg;
	public GameObject notificationObj;
	private NotificationController notification;
	public GameObject boxColliderObj;
	private BoxCollider boxCollier;
	private System.Action onPressed;
	private bool enable = true;
	#endregion

	#region PUBLIC_PROPERTIES
	/// <summary>
	/// Disabling greys background and label to half brightness but leaves onPressed in place.
	/// ReceivedCellMessage does not read the flag, so a press still runs the callback.
	/// </summary>
	public void SetEnable(bool enable_)
	{
		enable = enable_;
		if (enable_)
		{
			bg.color = label.color = Color.white;
		}
		else
		{
			bg.color = label.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
	}
	private Size _size;
	public Size size
	{
		get { return _size; }
		set
		{
			_size = value;
			UpdateSize();
		}
	}
	private int index = -1;
	public string Title { set { label.text = value; label.Commit(); } }
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		label = labelObj.GetComponent<tk2dTextMesh>();
		bg = bgObj.GetComponent<tk2dSprite>();
		boxCollier = boxColliderObj.GetComponent<BoxCollider>();
		notification = notificationObj.GetComponent<NotificationController>();
	}
	#endregion

	#region PUBLIC_METHOD
	/// <summary>
	/// Assigning size here runs UpdateSize before the badge is moved. Large places the badge at x
	/// 230; every other size places it at 218.
	/// </summary>
	public void Setup(string title, Size size_, System.Action _onPressed)
	{
		label.text = title;
		label.Commit();

		size = size_;
		onPressed = _onPressed;

		Vector3 pos = notificationObj.transform.localPosition;
		if (size == Size.Large)
		{
			pos.x = 230;
		}
		else
		{
			pos.x = 218;
		}
		notificationObj.transform.localPosition = pos;
		notification.Enable = false;
	}
	public void SetNotificationUpdater(System.Func<int> updater)
	{
		notification.SetUpdater(updater);
	}
	/// <summary>
	/// Large and Medium each pick a frame sprite and copy its bounds into the collider. Small
	/// changes nothing.
	/// </summary>
	public void UpdateSize()
	{
		switch (size)
		{
		case Size.Large:
			bg.spriteId = bg.GetSpriteIdByName("mm_frame01");
			boxCollier.size = bg.GetBounds().size;
			break;
		case Size.Medium:
			bg.spriteId = bg.GetSpriteIdByName("mm_frame02");
			boxCollier.size = bg.GetBounds().size;
			break;
		}
	}
	#endregion

	#region SEND_MESSAGE
	/// <summary>
	/// Called by name through Unity's SendMessage. With a null callback the press does nothing.
	/// </summary>
	void ReceivedCellMessage()
	{
		if(onPressed != null)
		{
			onPressed();
		}
	}
	void ReceivedCellLongMessage()
	{
	}
	#endregion
}
