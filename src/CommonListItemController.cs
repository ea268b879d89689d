/*
 * Drives one list row made of a tk2d label, a background sprite, a box collider fitted to that
 * sprite and a number badge, each resolved in Awake from an object set in the Inspector. Setup
 * sets title, size and index together and hides the badge. After that a caller can hand the badge
 * a counting function through SetNotificationUpdater, and the badge polls it itself.
 */
using UnityEngine;

public class CommonListItemController : MonoBehaviour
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
	private bool enable = true;
	#endregion

	#region PUBLIC_PROPERTIES
	public bool IsEnable { get { return enable; } }
	private Size _size;
	/// <summary>
	/// Enabling restores white. Disabling tints background and label to 50% grey at full alpha.
	/// Only the flag and the colors change; the collider is left as it is.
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
	public Size size
	{
		get { return _size; }
		set
		{
			_size = value;
			UpdateSize();
		}
	}
	/// <summary>
	/// Stays -1 until Setup assigns it.
	/// </summary>
	private int index = -1;
	public int Index { get { return index; } }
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
	public void Setup(string title, Size size_, int index_)
	{
		label.text = title;
		label.Commit();

		size = size_;
		index = index_;

		// The badge x position depends on size: Large puts it at 230, Medium and Small at 218. The
		// badge keeps its existing y and z.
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
	/// Swaps the background sprite by size and copies the new sprite's bounds into the collider, so
	/// the touch area matches the frame. Small matches no case and leaves both unchanged.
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
}
