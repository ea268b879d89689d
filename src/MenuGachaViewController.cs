/*
 * Hosts the gacha menu inside its own UINavigationController. On entry it warns when the unit
 * count is over MonMax - 1, then either resumes the existing navigation stack or pushes the gacha
 * top view. Finish and BackMessage are forwarded to the navigation.
 */
using UnityEngine;
using System;

public class MenuGachaViewController : UIViewController
{
    private const string TAG = "MenuGachaViewController";

    public GameObject Navigation;

    protected override void Awake()
    {
        navigation = Navigation.GetComponent<UINavigationController>();
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize (arg, animated);

        // 上限以上のユニットを持っていると
        // ガチャが引けないのでダイアログを表示
        int count = UserManager.Instance.User.UnitCount;
        // With MonMax 100, max is 99, so 100 units shows the limit dialog with an excess of 1.
        int max = UserManager.Instance.User.MonMax - 1;
        if (count > max) {
            DialogManager.Instance.ShowUnitBoxLimitDialog(count - max, UnitBoxLimitType.Gacha, true);
		}

        //ガチャメニューを生成
        if (navigation.Count > 0) {
			navigation.Initialize(animated, FinishShowAnimation);
		} else {
	        GameObject obj = MenuFactory.Instance.GetContentsTopView("GachaTopView");
	        GachaTopController topView = obj.GetComponent<GachaTopController>();
	        navigation.PushViewController(topView, Vector3.zero, animated, FinishShowAnimation);
		}
    }

    protected override void Finish(bool animated)
    {
        if (navigation != null) navigation.Finish(animated, FinishHideAnimation);
        else FinishHideAnimation();
    }

    /// <summary>
    /// Asks the top child first, passing false. A true result means the back is not handled here:
    /// either the stack is empty, or the child agrees and fewer than two views remain. Otherwise,
    /// once the child agrees, the stack pops to root or one level, and false is returned.
    /// </summary>
    public override bool BackMessage(bool goToTop)
    {
        UIViewController ctrl = navigation.PeekViewController();
        if (ctrl == null) return true;
        if (ctrl.BackMessage(false)) {
            if (navigation.Count < 2) return true;
            if (goToTop) {
                navigation.PopToRootViewController(true);
            } else {
                navigation.PopViewController(true, 1);
            }
        }
        return false;
    }
}
