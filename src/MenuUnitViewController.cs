/*
 * Container for the unit menu, owning a navigation stack and forwarding show, hide and back to it.
 * On the first show it pushes the unit top view. Later shows re-initialize the existing stack.
 * Back is offered first to the top view, then resolved by popping one view or returning to the
 * root.
 */
using UnityEngine;

public class MenuUnitViewController : UIViewController
{  
    // ===========================================================
    // Constants
    // ===========================================================
    private const string TAG = "MenuUnitViewController";

    // ===========================================================
    // Fields
    // ===========================================================
    /// <summary>
    /// ナビゲーションのゲームオブジェクト
    /// </summary>
    public GameObject Navigation;

	// ===========================================================
	// MonoBehaviour methods
	// ===========================================================
    protected override void Awake()
    {
        // Fills the inherited navigation field from the Navigation object, which must carry a
        // UINavigationController.
        navigation = Navigation.GetComponent<UINavigationController>();
    }	

    protected override void Initialize(int arg, bool animated)
    {      
        base.Initialize(arg, animated);

		// A non-empty stack means the views from an earlier show are still there and only need
		// re-initializing.
		if(navigation.Count > 0)
        {
            navigation.Initialize(animated, FinishShowAnimation);
        }
        else
        {
            var initView = MenuFactory.Instance.GetContentsTopView("MenuUnitTop");
            var initController = initView.GetComponent<MenuUnitTopViewController>();
            // FinishShowAnimation is passed down, so this container finishes showing when its
            // stack does.
            navigation.PushViewController(initController, Vector3.zero, animated, FinishShowAnimation);
        }
    }

    protected override void Finish(bool animated)
    {
        // Without a navigation controller, the hide still completes straight away.
        if(navigation != null)
        {
            navigation.Finish(animated, FinishHideAnimation);
        }
        else
        {
            FinishHideAnimation();
        }
    }

    /// <summary>
    /// Returns true when back should be handled above this level, that is, with an empty stack or
    /// only the root left. Returns false when a pop happened or the top view kept the back itself.
    /// For example, with 3 views, a top view that returns true and goToTop false, one view is
    /// popped and false is returned.
    /// </summary>
    public override bool BackMessage(bool goToTop)
    {
        var top = navigation.PeekViewController();
        if(top == null)
        {
            return true;
        }

        if(top.BackMessage(false))
        {
            if (navigation.Count < 2)
            {
                return true;
            }
            
            // 一番したに戻るかどうか
            if (goToTop)
            {
                navigation.PopToRootViewController(true);
            }
            else
            {
                navigation.PopViewController(true, 1);
            }
        }

        return false;
    }

}
