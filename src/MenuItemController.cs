/*
 * Shows one menu entry whose title, badge count and icon visibility come from a
 * MenuItemDescription's delegates. It reads them again every frame, so the entry follows live
 * state without being set up again.
 */
using UnityEngine;

public class MenuItemController : MonoBehaviour
{
	#region INSPECTOR
	public GameObject labelObj;
	private tk2dTextMesh label;
	public GameObject notificationObj;
	private NotificationController notification;
	public GameObject iconObj;
	private tk2dSprite icon;
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		label = labelObj.GetComponent<tk2dTextMesh>();
		notification = notificationObj.GetComponent<NotificationController>();
		if(iconObj != null)
		{
			icon = iconObj.GetComponent<tk2dSprite>();
			iconObj.SetActive(false);
		}
	}
	#endregion

	#region PUBLIC_METHOD
	/// <summary>
	/// Refreshes immediately so the entry is correct on the same frame Setup is called.
	/// </summary>
	public void Setup(MenuItemDescription _desc)
	{
		desc = _desc;
		Update();
	}
	
	public void OnTouch()
	{
        if (desc.onTouch != null)
        {
            desc.onTouch();
        }
	}
	
	/// <summary>
	/// Public and also Unity's per-frame hook. Before Setup, desc is null and nothing happens. The
	/// icon only changes when a delegate is supplied; otherwise it stays hidden as Awake left it.
	/// </summary>
	public void Update()
	{
		if(desc == null) return;

		label.text = desc.title();
		label.Commit();

		if(desc.notify != null)
		{
			notification.Setup(desc.notify ());
		}
		else
		{
			notification.Enable = false;
		}

		if(desc.icon != null && iconObj != null)
		{
			iconObj.SetActive(desc.icon());
		}
	}
	#endregion

	#region PRIVATE_METHOD
	MenuItemDescription desc;
	#endregion
}
