/*
 * Runs the guild top screen. Each Initialize builds the header and slide cells once, then asks
 * GuildManager for the user's guild state behind a loading dialog. A joined user gets the summary
 * labels filled, the panels slid in and the member animation started; anyone else has the
 * navigation root replaced by the new-guild screen. Button messages push sub-screens onto the
 * navigation stack and are ignored while an animation or the first-visit tutorial is running. The
 * tutorial is a chain of three dialogs spaced by Invoke, with tabs and back locked until the last
 * one closes.
 */
using UnityEngine;

public class GuildViewController : UIViewController, IAnimationReceiver
{
	const string TAG = "GuildViewController";

	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	public GameObject[] slidePrefabs;

	public GameObject guildMemberPrefab;
	public GameObject guildGrowPrefab;
	public GameObject guildManagePrefab;
	public GameObject guildLeavePrefab;
	public GameObject guildRankingPrefab;
	public GameObject guildRewardPrefab;

	public GameObject guildNameLabelObj;
	UIShadowTextController guildNameLabel;
	public GameObject memberLabelObj;
	UIShadowTextController memberLabel;
	public GameObject levelLabelObj;
	UIShadowTextController levelLabel;
	public GameObject earnedBpLabelObj;
	UIShadowTextController earnedBpLabel;
	public GameObject availableBpLabelObj;
	UIShadowTextController availableBpLabel;
	public GameObject rankLabelObj;
	UIShadowTextController rankLabel;

	public GameObject guildPanelRoot;

	public GameObject guildMemberAnimationObj;
	GuildMemberAnimationController guildMemberAnimation;

	public GameObject guildGrowRoot;

	public GameObject notificationObj;
	NotificationController notification;

	public GameObject[] buttonTextObjs;

	/// <summary>
	/// Filled in Awake in the same order as buttonTextObjs. Init writes indices 0 to 3, so at least
	/// four objects must be assigned.
	/// </summary>
	tk2dTextMesh[] buttonTexts;

	UISlideAnimController mSlideAnimController;

	/// <summary>
	/// True while the tutorial dialogs are running, and the button handlers return early while it
	/// is set.
	/// </summary>
	bool isTutorial;
	bool IsTutorial { get { return isTutorial; } }

	/// <summary>
	/// Guards Init so header and slide setup run only on the first Initialize, even if the view is
	/// shown again.
	/// </summary>
	bool isInitialized;

	protected override void Awake()
	{
		base.Awake();

		mSlideAnimController = GetComponent<UISlideAnimController>();

		guildNameLabel = guildNameLabelObj.GetComponent<UIShadowTextController>();
		memberLabel = memberLabelObj.GetComponent<UIShadowTextController>();
		levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
		earnedBpLabel = earnedBpLabelObj.GetComponent<UIShadowTextController>();
		availableBpLabel = availableBpLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();

		guildMemberAnimation = guildMemberAnimationObj.GetComponent<GuildMemberAnimationController>();

		notification = notificationObj.GetComponent<NotificationController>();

		buttonTexts = new tk2dTextMesh[buttonTextObjs.Length];
		for (int i = 0; i < buttonTextObjs.Length; ++i) {
			buttonTexts[i] = buttonTextObjs[i].GetComponent<tk2dTextMesh>();
		}
	}

	void Init()
	{
		CreateHeader();

		mSlideAnimController.SetCell(slidePrefabs);
		// Starts the slide cells hidden without animation, and Initialize slides them in after the
		// server reply.
		mSlideAnimController.Hide(0, false, null);

		guildMemberAnimationObj.SetActive(false);

		// Hands GuildManager's count method to the notification badge as a delegate instead of
		// passing a fixed count.
		notification.SetUpdater(GuildManager.Instance.GetNotificationCount);

		buttonTexts[0].text = StringUtility.GUILD_NURTURE;
		buttonTexts[1].text = StringUtility.GUILD_MANAGE;
		buttonTexts[2].text = StringUtility.RANKING_TITLE;
		buttonTexts[3].text = StringUtility.REWARD_LIST;
		foreach (tk2dTextMesh t in buttonTexts) {
			t.Commit();
		}
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		if (!isInitialized) {
			Init();
			isInitialized = true;
		}
		headerView.Show(animated);

		// Declared as null first so the lambda can refer to itself, which lets the retry dialog
		// call attempt again.
		System.Action<bool> attempt = null;
		attempt = (retry) => {
			GuildManager gm = GuildManager.Instance;
			// The arguments are a success callback, an error callback and a callback that shows
			// the loading dialog. retry is false on the first call and true when the call comes
			// from the retry dialog.
			gm.RequestGuildUser(
				(obj) => {
					// The loading dialog is hidden first, and the next step runs in its completion
					// callback.
					DialogManager.Instance.Hide(() => {
						if (gm.HasJoined)
						{
							Refresh();

							// The member animation stays off while the panels slide in and appears
							// only after the slide has finished.
							guildMemberAnimationObj.SetActive(false);
							mSlideAnimController.Show(0, animated, () => {
								FinishShowAnimation();

								guildMemberAnimationObj.SetActive(true);
								guildMemberAnimation.StartAppear();

								MenuManager mm = MenuManager.Instance;
								// The tutorial starts only while the guild tutorial flag is unset,
								// and Tutorial3 sets that flag.
								if (!mm.IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Guild)) {
									StartTutorial();
								}
							});
						}
						else
						{
							// A user who is not in a guild gets the new-guild screen as the
							// navigation root instead of this view.
							ChangeGuildNewView();
						}
					});
				},
				(errorCode) => {
					DialogManager.Instance.Hide(() => {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
							// Repeats the whole request with retry set to true.
							attempt(true);
						});
					});
				},
				() => {
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				}, true, retry);
		};
		attempt(false);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// headerView is created in Init, so it is still null if Finish runs before the first
		// Initialize.
		if (headerView != null) {
			headerView.Hide(animated);
		}

		mSlideAnimController.Hide(0, animated, () => {
			FinishHideAnimation();
		});
	}

	void CreateHeader()
	{
		GameObject go = Instantiate(headerPrefab) as GameObject;
		go.transform.parent = gameObject.transform;
		go.transform.localPosition = Vector3.zero;

		headerView = go.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gld");
		headerView.SetOffset(-50, 290);
	}
		
	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		// Forwards the animation event tag to the AnimationEventHandler on the animating object,
		// if that object has one.
		AnimationEventHandler handler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		if (handler != null) {
			handler.Dispatch(tag);
		}
	}

	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation()) return;
	}

	public void GuildMemberMessage(GameObject obj)
	{
		if (IsAnimation()) return;
		if (IsTutorial) return;
		// Only the member button plays the decide sound here; the other handlers push their view
		// without it.
		MenuManager.Instance.PlaySeDecide();
		CreateGuildMemberView();
	}

	public void GuildEnhanceMessage(int index)
	{
		if (IsAnimation()) return;
		if (IsTutorial) return;
		CreateGuildGrowView();
	}
	public void GuildManageMessage(int index)
	{
		if (IsAnimation()) return;
		if (IsTutorial) return;
		CreateGuildManageView();
	}
	public void RankingMessage(int index)
	{
		if (IsAnimation()) return;
		if (IsTutorial) return;
		CreateGuildRankingView();
	}
	public void RewardListMessage(int index)
	{
		if (IsAnimation()) return;
		if (IsTutorial) return;
		CreateGuildRewardView();
	}

	void CreateGuildMemberView()
	{
		GameObject guildMemberView = Instantiate(guildMemberPrefab) as GameObject;
		UIViewController ctrl = guildMemberView.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero);
	}

	void CreateGuildGrowView()
	{
		GameObject guildGrowView = Instantiate(guildGrowPrefab) as GameObject;
		UIViewController ctrl = guildGrowView.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero);
	}

	void CreateGuildManageView()
	{
		// The guild master gets the manage screen, and any other member gets the leave screen
		// instead.
		bool isMaster = GuildManager.Instance.IsMaster;
		if (isMaster) {
			GameObject guildManageView = Instantiate(guildManagePrefab) as GameObject;
			UIViewController ctrl = guildManageView.GetComponent<UIViewController>();
			navigation.PushViewController(ctrl, Vector3.zero);
		}
		else {
			GameObject guildLeaveView = Instantiate(guildLeavePrefab) as GameObject;
			UIViewController ctrl = guildLeaveView.GetComponent<UIViewController>();
			navigation.PushViewController(ctrl, Vector3.zero);
		}
	}

	void CreateGuildRankingView()
	{
		GameObject guildRankingView = Instantiate(guildRankingPrefab) as GameObject;
		UIViewController ctrl = guildRankingView.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero);
	}

	void CreateGuildRewardView()
	{
		GameObject guildRewardView = Instantiate(guildRewardPrefab) as GameObject;
		UIViewController ctrl = guildRewardView.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero);
	}

	void ChangeGuildNewView()
	{
		GameObject obj = MenuFactory.Instance.CreateGuildNewView();
		GuildNewViewController ctrl = obj.GetComponent<GuildNewViewController>();
		navigation.ChangeRootViewController(ctrl, Vector3.zero, true);
	}

	void Refresh()
	{
		GuildManager gm = GuildManager.Instance;
		GuildModel g = gm.Guild;
		guildNameLabel.Text = g.name;
		memberLabel.Text = string.Format("{0}/{1}", g.mCnt, g.maxMCnt);
		levelLabel.Text = g.lv.ToString();
		// For example, a bPoint of 1200 shows "1200BP".
		earnedBpLabel.Text = string.Format("{0}BP", g.bPoint);
		availableBpLabel.Text = GuildManager.Instance.User.avblBPoint.ToString() + "BP";
		// A rank of 0 is shown as the not-yet-ranked text. For example, rank 3 shows "3" followed
		// by RANK_UNIT.
		if (g.rank != 0) {
			rankLabel.Text = g.rank.ToString() + StringUtility.RANK_UNIT;
		}
		else{
			rankLabel.Text = StringUtility.RANKING_NOT_YET;
		}
	}

	void StartTutorial()
	{
		isTutorial = true;
		// Tabs and back stay locked for the whole tutorial and are unlocked only in Tutorial3's
		// final callback.
		GameManager.Instance.OnTabLockAll();
		GameManager.Instance.OnBackLock();
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GUILD_01, GameUtility.TutorialPosition.Middle, () => {
			GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Left, guildPanelRoot.transform, new Vector3(-5, -55, -1.5f));
			
			// Invoke finds the method by its name string, so renaming Tutorial2 or Tutorial3
			// breaks the chain without a compile error.
			Invoke("Tutorial2", 1f);
		});
	}

	void Tutorial2()
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GUILD_02, GameUtility.TutorialPosition.LowerMiddle, () => {
			GameManager.Instance.DestroyTutorialArrow();
			// Moves the tutorial arrow from the guild panel to the grow button area.
			GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Bottom, guildGrowRoot.transform);
			
			Invoke("Tutorial3", 1f);
		});
	}

	void Tutorial3()
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GUILD_03, GameUtility.TutorialPosition.UpperMiddle, () => {
			GameManager.Instance.DestroyTutorialArrow();
			// Marking the tutorial as clear stops Initialize from starting it on later visits.
			MenuManager.Instance.SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Guild);
			GameManager.Instance.OffTabLockAll();
			GameManager.Instance.OffBackLock();
			
			isTutorial = false;
		});
	}
}
