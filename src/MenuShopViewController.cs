/*
 * Hosts the shop inside its own navigation stack. Initialize shows whatever views are still on the
 * stack, or creates the shop top view through MenuFactory and pushes it. Finish hides the stack.
 * BackMessage pops one view, or goes to the root, once the top view agrees to go back.
 */
using UnityEngine;

public class MenuShopViewController : UIViewController
{
	const string TAG = "MenuShopViewController";

	/// Visible
	public GameObject Navigation;

	#region private method
	protected override void Awake()
	{
		this.navigation = Navigation.GetComponent<UINavigationController>();
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		// Views left on the stack from an earlier visit are shown again instead of being rebuilt.
		if (navigation.Count > 0)
		{
			// 内部にビューが残っていれば、それを表示する
			navigation.Initialize(animated, FinishShowAnimation);
		}
		else
		{
			// 先頭ビューを生成して表示
			var obj = MenuFactory.Instance.GetContentsTopView("MenuShopTop");
			var top = obj.GetComponent<MenuShopTopViewController>();
			
			// change view
			navigation.PushViewController(top, Vector3.zero, animated, FinishShowAnimation);
		}
	}
	
	protected override void Finish(bool animated)
	{
		// ビューコントローラを隠す
		if (navigation != null)
		{
			// With no navigation controller, completion is still reported so the caller is not
			// left waiting.
			navigation.Finish(animated, FinishHideAnimation);
		}
		else
		{
			FinishHideAnimation();
		}
	}
	#endregion

	// 先頭ビューを戻す
	public override bool BackMessage(bool goToTop)
	{
		var top = navigation.PeekViewController();
		// Returning true with an empty stack lets the caller leave the shop.
		if (top == null)
		{
			return true;
		}
		
		// トップメニューからのバック
		var isBack = top.BackMessage(false);
		if (isBack)
		{
			// With only the root view left there is nothing to pop, so true passes the back action
			// on to the caller.
			if (navigation.Count < 2)
			{
				// 最上位なので抜ける
				return true;
			}

			// to prev menu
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
