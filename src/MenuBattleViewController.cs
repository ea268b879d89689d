/*
 * Hosts the battle menu's navigation stack. The first Initialize pushes MenuBattleTop; later ones
 * re-show the existing stack. Finish and back presses are passed on to the stack.
 */
using UnityEngine;

/** @class MenuBattleViewController
 *
 */
public class MenuBattleViewController : UIViewController
{
	private new const string TAG = "MenuBattleViewController";
	
	/**
	  * NavigationController.
	  */
	public GameObject Navigation;

    protected override void Awake()
    {		
		// NavigationController.
		navigation = Navigation.GetComponent<UINavigationController>();
	}
    
    protected override void Initialize(int arg, bool animated)
    {
	    base.Initialize(arg, animated);
		
		// A non-empty stack means the top view was pushed earlier, so it is re-shown instead of
		// being pushed again.
		if (navigation.Count > 0) {			
			navigation.Initialize(animated, delegate() {
				FinishShowAnimation();
			});
		} else {
			GameObject obj = MenuFactory.Instance.GetContentsTopView("MenuBattleTop");
			MenuBattleTopViewController vc = obj.GetComponent<MenuBattleTopViewController>();
			navigation.PushViewController(vc, Vector3.zero, animated, delegate() {
				FinishShowAnimation();
			});
		}
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if (navigation != null) {
			navigation.Finish(animated, FinishHideAnimation);
		} else {
			FinishHideAnimation();
		}
	}

	/// <summary>
	/// Returns true when the stack is empty, or when the top view accepts the press with fewer than
	/// two views on the stack. With two or more views it pops one, or pops to the root when goToTop
	/// is set, and returns false.
	/// </summary>
	public override bool BackMessage(bool goToTop)
	{
		UIViewController top = navigation.PeekViewController();
		if (top == null) {
			return true;
		}
		if (top.BackMessage()) {
			if (navigation.Count < 2) {
				return true;
			} else {
				if (goToTop) {
					navigation.PopToRootViewController(true);
				} else {
					navigation.PopViewController();
				}
			}	
		}
		return false;
	}
}
