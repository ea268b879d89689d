/*
 * Drives a fixed set of menu item objects through a UISlideAnimController: Awake caches each
 * item's MenuItemController, Setup hides the menu instantly and fills the items, and Show or Hide
 * slide them in or out.
 */
using UnityEngine;

/// <summary>
/// Simple menu controller.
/// </summary>
public class SimpleMenuController : MonoBehaviour {

	public GameObject[] menuItemsObj;
	private MenuItemController[] menuItems;
    private UISlideAnimController mSlideAnimController;

	void Awake()
	{
		//Menu Items
		menuItems = new MenuItemController[menuItemsObj.Length];
		for (int i = 0; i < menuItemsObj.Length; ++i) {
			menuItems[i] = menuItemsObj[i].GetComponent<MenuItemController>();
		}
        mSlideAnimController = GetComponent<UISlideAnimController>();
	}

	/// <summary>
	/// Setup calls this first, so each Setup re-registers the cells and leaves the menu hidden
	/// until Show.
	/// </summary>
	public void Init()
	{
		//Items
		mSlideAnimController.SetCell<GameObject[]>(menuItemsObj);

		//Pose
		mSlideAnimController.Hide(0, false, null);
	}

	/// <summary>
	/// Setup the specified descs.
	/// </summary>
	/// <param name="descs">Descs.</param>
	public void Setup(MenuItemDescription[] descs)
	{
		//Init
		Init();

		//Params
		for(int index = 0; index < menuItems.Length; ++index) {
			// With 5 items and 3 descs, items 3 and 4 are hidden; descs beyond the item count are
			// dropped.
			if (index < descs.Length) {
				menuItemsObj[index].SetActive(true);
				menuItems[index].Setup(descs[index]);
			}
			else {
				menuItemsObj[index].SetActive(false);
			}
		}
	}

	public void Show(bool animated, UISlideAnimController.UISlideAnimHandler whenEnd)
    {
        mSlideAnimController.Show(0, animated, whenEnd);
    }

    public void Hide(bool animated, UISlideAnimController.UISlideAnimHandler whenEnd)
    {
        mSlideAnimController.Hide(0, animated, whenEnd);
    }
}
