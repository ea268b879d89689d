using UnityEngine;

/// <summary>
/// DebugMenuItemController.
/// </summary>
public class DebugMenuItemController : MonoBehaviour {

	public GameObject labelObj;
	private UIShadowTextController label;

	//Param
	private MenuItemDescription desc;

	void Awake()
	{
		label = labelObj.GetComponent<UIShadowTextController>();
	}

	/// <summary>
	/// 更新
	/// 表示の更新が得意でなければ、これは無駄にしかなならない
	/// </summary>
	void Update () {
		if (desc == null) return;
		if (desc.title == null) return;
		label.Text = desc.title();
	}

	/// <summary>
	/// Setup the specified desc.
	/// </summary>
	/// <param name="desc">Desc.</param>
	public void Setup(MenuItemDescription _desc)
	{
		//Param
		this.desc = _desc;

		//String
		label.Text = _desc.title();
	}

	public void OnTouch()
	{
		// Touching before Setup has run fails, because desc is still unset.
		if (desc.onTouch != null) desc.onTouch();
	}
}
