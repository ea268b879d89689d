/*
 * Hosts the etc menu's navigation stack. Initialize either re-initializes an existing stack or
 * pushes a fresh top view. For arg 1 or 2 it then pushes the mailbox or slate list view, and calls
 * FinishShowAnimation only once that push ends. Finish and BackMessage defer to the stack.
 */
using UnityEngine;

public class MenuEtcViewController : UIViewController
{
    private const string TAG = "MenuEtcViewController";

    public GameObject Navigation;

    public MenuEtcViewController()
    {
    }

    protected override void Awake()
    {
        navigation = Navigation.GetComponent<UINavigationController>();
    }

    protected override void Initialize(int arg, bool animated)
    {
        // Any positive arg turns off animation for the base, the stack and the push.
        if (arg > 0)
        {
            animated = false;
        }

        base.Initialize(arg, animated);

        if (navigation.Count > 0)
        {
            navigation.Initialize(arg, animated, delegate()
            {
                if (arg == 1)// ToMailBoxIndex
                {
                    // The cast assumes the top of the stack is a MenuEtcTopViewController and
                    // throws otherwise.
                    MenuEtcTopViewController ctl = (MenuEtcTopViewController)navigation.PeekViewController();
                    ctl.CreateEtcMailBoxView(FinishShowAnimation);
                }
                else if (arg == 2)// ToSlateListIndex
                {
                    MenuEtcTopViewController ctl = (MenuEtcTopViewController)navigation.PeekViewController();
                    ctl.CreateEtcSlateListView(FinishShowAnimation);
                }
                else
                {
                    FinishShowAnimation();
                }
            });
        }
        else
        {
            GameObject obj = MenuFactory.Instance.GetContentsTopView("MenuEtcTop");
            MenuEtcTopViewController ctl = obj.GetComponent<MenuEtcTopViewController>();

            navigation.PushViewController(ctl, arg, Vector3.zero, animated, delegate()
            {
                if (arg == 1)// ToMailBoxIndex
                {
                    ctl.CreateEtcMailBoxView(FinishShowAnimation);
                }
                else if (arg == 2)// ToSlateListIndex
                {
                    ctl.CreateEtcSlateListView(FinishShowAnimation);
                }
                else
                {
                    FinishShowAnimation();
                }
            });
        }
    }

    protected override void Finish(bool animated)
    {
        // Without a navigation controller, the hide completes at once.
        if(navigation != null) navigation.Finish(animated, FinishHideAnimation);
        else                   FinishHideAnimation(); 
    }

    public override bool BackMessage(bool goToTop)
    {
        UIViewController ctrl = navigation.PeekViewController();

        if (ctrl == null)
        {
            return true;
        }

        if (ctrl.BackMessage(false))
        {
            // True when fewer than two controllers remain. With Count 1, 1 > 0 holds and the
            // method returns true, leaving the back action to the caller. With Count 3, the stack
            // is popped here and the method returns false.
            if (1 > navigation.Count - 1)
            {
                return true;
            }

            if (goToTop)
            {
                navigation.PopToRootViewController(true);
            }
            else
            {
                navigation.PopViewController(true);
            }
        }

        return false;
    }
}
