/*
 * Hosts the guild tab's own navigation stack. Initialize resumes an existing stack; otherwise it
 * pushes the guild top screen for joined users and the new-guild screen for everyone else. Finish
 * and back presses are passed down to the stack.
 */
using UnityEngine;

public class MenuGuildViewController : UIViewController
{
	const string TAG = "MenuGuildViewController";
	public GameObject Navigation;

	protected override void Awake()
	{
		navigation = Navigation.GetComponent<UINavigationController>();
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// A non-empty stack has its existing screens re-initialized rather than recreated.
		if (navigation.Count > 0) {
			navigation.Initialize(animated, FinishShowAnimation);
		}
		else {
			GuildManager gm = GuildManager.Instance;
			if (gm.HasJoined) {
				CreateTopView(animated);
			}
			else if (gm.JoinRequesting) {
				CreateNewView(animated);
			}
			else {
				CreateNewView(animated);
			}
		}
	}

	protected override void Finish(bool animated)
	{
		if (navigation != null) {
			navigation.Finish(animated, FinishHideAnimation);
		}
		else {
			FinishHideAnimation();
		}
	}

	void CreateTopView(bool animated)
	{
		GameObject guildView = MenuFactory.Instance.CreateGuildTopView();
		GuildViewController guild = guildView.GetComponent<GuildViewController>();
		if (guild == null) {
			Debug.LogError("GuildViewController not found");
		}
		navigation.PushViewController(guild, Vector3.zero, animated, FinishShowAnimation);
	}

	void CreateNewView(bool animated)
	{
		GameObject guildNewView = MenuFactory.Instance.CreateGuildNewView();
		GuildNewViewController ctrl = guildNewView.GetComponent<GuildNewViewController>();
		if (ctrl == null) {
			Debug.LogError("GuildNewViewController not found");
		}
		navigation.PushViewController(ctrl, Vector3.zero, animated, FinishShowAnimation);
	}

	public override bool BackMessage(bool goToTop)
	{
		// The top screen handles back first, and this controller pops only if that screen returns
		// true.
		UIViewController viewController = navigation.PeekViewController();
		if (viewController == null) {
			return true;
		}

		if (viewController.BackMessage(false)) {
			// With fewer than two screens there is nothing to pop, so true is passed up to the
			// caller.
			if (navigation.Count < 2) {
				return true;
			}
			else {
				if (goToTop) {
					// goToTop pops all the way to the root screen instead of a single level.
					navigation.PopToRootViewController(true);
				}
				else {
					navigation.PopViewController(true);
				}
			}
		}
		return false;
	}

}
