using UnityEngine;
using System.Collections.Generic;

public class UINavigationController : MonoBehaviour
{
    private	UIViewController	beforeViewController;
    private	UIViewController	targetViewController;
    /// <summary>
    /// The top of the stack is the view on screen; the bottom is the root.
    /// </summary>
    private	Stack<UIViewController>	viewStack = new Stack<UIViewController>();
    public	int Count
    {
        get { return viewStack.Count; }
    }

    public	UIViewController[] ToArray()
    {
        return viewStack.ToArray();
    }
    
	private	int		targetArg = 0;
	private	bool	animated	= false;
	private	bool	goToRoot	= false;
	private	bool	changeRoot	= false;
	private	bool	isFinish	= false;

	public delegate	void NavigationHandler();
	private	NavigationHandler	initializeFinish;
	private	NavigationHandler	finished;
	private	NavigationHandler	pushFinish;

	/// <summary>
	/// Shows the current top view. With an empty stack, the handler runs at once.
	/// </summary>
	public	void Initialize(bool animated, NavigationHandler m=null)
	{
		Initialize(0, animated, m);
	}

	public	void Initialize(int arg, bool animated, NavigationHandler m=null)
	{
		if (viewStack.Count > 0) {
			initializeFinish = m;
            targetViewController = viewStack.Peek();
			targetViewController.gameObject.SetActive(true);
			targetViewController.Show(arg, animated, ShowCallback);
		}
		else if (m!=null)
			m();
	}

	/// <summary>
	/// Hides a leftover outgoing view at once, hides other active views without animation, and
	/// animates the top view out. Its ShowCallback then destroys every entry except the bottom one.
	/// </summary>
	public	void Finish(bool animated, NavigationHandler m=null)
	{
		if (beforeViewController!=null) {
			beforeViewController.Hide(false, null);
			if (targetViewController==null)
				Destroy(beforeViewController.gameObject);
			beforeViewController = null;
		}

		if (viewStack.Count > 0) {
			isFinish = true;
			finished = m;
            targetViewController = viewStack.Peek();
			foreach (var controller in viewStack) {
				if (controller != targetViewController && controller.gameObject.activeSelf) {
					controller.Hide(false, null);
				}
			}
			targetViewController.Hide(animated, ShowCallback);
		}
		else if (m!=null)
			m();
	}

	public	void PushViewController(UIViewController ctl, Vector3 pos = default(Vector3), bool animated = true, NavigationHandler m=null)
	{
		PushViewController(ctl, 0, pos, animated, m);
	}

	/// <summary>
	/// Parents, positions and links the new view right away. The stack change waits 0.01 seconds
	/// via Invoke by name.
	/// </summary>
	public	void PushViewController(UIViewController ctl, int arg, Vector3 pos, bool animated, NavigationHandler m=null)
	{
		GameUtility.Assert(ctl!=null, tag, "UIViewController is null");

		targetViewController = ctl;
		targetViewController.gameObject.transform.parent = gameObject.transform;
		targetViewController.transform.localPosition = pos;
		targetViewController.Navigation = this;
		
		targetArg = arg;
		this.animated = animated;
		pushFinish = m;

		Invoke("SubPushViewController", 0.01f);

	}

	private	void SubPushViewController()
	{
		// With an existing top, that view hides first and PushBeforeViewHideCallback shows the new
		// one. On an empty stack, the new view shows directly.
		if (viewStack.Count > 0) {
			beforeViewController = viewStack.Peek();
			viewStack.Push(targetViewController);
			beforeViewController.Hide(animated, PushBeforeViewHideCallback);
		}
		else {
			viewStack.Push(targetViewController);
			targetViewController.gameObject.SetActive(true);
			targetViewController.Show(targetArg, animated, ShowCallback);
		}

	}
	
	/// <summary>
	/// Needs at least two entries. Only the first popped view is hidden and destroyed; extra pops
	/// just drop entries and stop at the root. Example: 4 entries with popCount 5 leaves only the
	/// root.
	/// </summary>
	public	void PopViewController(bool animated = true, int popCount=1)
	{
		if (viewStack.Count < 2)
			return;
		this.animated = animated;

		beforeViewController = viewStack.Pop();

		for (int i=0; i<popCount-1; ++i) {
			if (viewStack.Count < 2)
				break;
			viewStack.Pop();
		}

		beforeViewController.Hide( animated, PopBeforeViewHideCallback );
	}
	
	public	void PopToRootViewController(bool animated = true)
	{
		if (viewStack.Count < 2)
			return;
		this.animated = animated;
		// goToRoot makes PopBeforeViewHideCallback keep popping, without animation, until only the
		// root remains.
		goToRoot = true;

		beforeViewController = viewStack.Pop();
		beforeViewController.Hide( animated, PopBeforeViewHideCallback );
	}
	
	public	void ChangeRootViewController(UIViewController ctl, Vector3 pos, bool animated = true)
	{
		if (viewStack.Count < 1)
			return;
		
		targetViewController = ctl;
		targetViewController.gameObject.transform.parent = gameObject.transform;
		targetViewController.transform.localPosition = pos;
		targetViewController.Navigation = this;
		
		this.animated = animated;
		goToRoot = true;
		// changeRoot lowers the pop threshold to zero so the old root goes too; ctl is then pushed
		// as the only entry.
		changeRoot = true;
		
		Invoke("SubChangeRootViewController", 0.01f);
	}
	
	private	void SubChangeRootViewController()
	{
		beforeViewController = viewStack.Pop();
		beforeViewController.Hide( animated, PopBeforeViewHideCallback );
	}
	
	public	UIViewController	PeekViewController()
	{
		if (viewStack.Count > 0) {
			return viewStack.Peek();
		}
		return null;
	}
	
	public	bool	IsViewAnimPlaying()
	{
		if (targetViewController!=null && targetViewController.IsAnimation())
			return true;
		
		if (beforeViewController!=null && beforeViewController.IsAnimation())
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Clears the incoming view. In Finish mode, it pops and destroys all entries but the bottom
	/// one. It then runs each pending handler once and clears it.
	/// </summary>
	private	void	ShowCallback()
	{
		targetViewController = null;

		if (isFinish) {
			int cnt = viewStack.Count;
			if (cnt > 1) {
				// keep root
				for (var i=0; i<cnt-1; ++i) {
					var tmpCtrl = viewStack.Pop();
					Destroy(tmpCtrl.gameObject);
				}
			}
			isFinish = false;
		}

		if (initializeFinish!=null) {
			initializeFinish();
			initializeFinish = null;
		}
		if (finished!=null) {
			finished();
			finished = null;
		}
		if (pushFinish!=null) {
			pushFinish();
			pushFinish = null;
		}
	}
	
	private	void	PushBeforeViewHideCallback()
	{
		beforeViewController.gameObject.SetActive(false);
		beforeViewController = null;

		targetViewController.gameObject.SetActive(true);
		targetViewController.Show(targetArg, animated, ShowCallback);
	}
	
	private	void	PopBeforeViewHideCallback()
	{
		beforeViewController.gameObject.SetActive(false);
		Destroy(beforeViewController.gameObject);
		beforeViewController = null;
		
		// Keeps popping down to one entry, or to none for a root change. Example: pop-to-root from
		// 4 entries hides and destroys three views in turn.
		if (goToRoot && viewStack.Count>(changeRoot ? 0:1)) {
			beforeViewController = viewStack.Pop();
			beforeViewController.Hide( false, PopBeforeViewHideCallback );
			return;
		}
		
		// A root change leaves the new root in targetViewController, so it is pushed. Otherwise
		// the remaining top is shown.
		if (targetViewController!=null) {
			viewStack.Push(targetViewController);
			targetViewController.gameObject.SetActive(true);
			targetViewController.Show(0, animated, ShowCallback);
		}
		else {
			targetViewController = viewStack.Peek();
			targetViewController.gameObject.SetActive(true);
			targetViewController.Show(0, animated, ShowCallback);
		}

		goToRoot = false;
		changeRoot = false;
	}
}
