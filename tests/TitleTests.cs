// Sign-in through the title (TitleController): first start, a returning player, a cut-off run.
using UnityEngine;
using Xunit;

public class TitleTests
{
	/// <summary>The title's contents as its prefab holds them, set up with the dialogs passed over.</summary>
	internal static TitleController Title()
	{
		World.DismissDialogs();
		var title = new GameObject("TitleContents").AddComponent<TitleController>();
		title.instructionObj = new GameObject("Instruction");
		title.SetUp(false);
		return title;
	}

	[Fact]
	public void FirstStartAgreesRegistersLogsInAndGoesToTheTutorial()
	{
		World.Boot();
		TitleController title = Title();
		title.OnTouchStart();
		Assert.Null(World.NextScene);
		title.OnAgreed();
		World.Wait(() => World.NextScene is TutorialSceneController);

		int uid = SaveManager.Instance.LoadUid();
		Assert.True(uid > 0);
		Assert.Equal(uid, WWWManager.Instance.Uid);
		Assert.Equal(SaveManager.Instance.LoadUUID(), World.OnServer(uid, u => u.Duid));
	}

	/// <summary>The versions the client reports to the production server (certify, user agent, API paths).</summary>
	[Fact]
	public void AnIosBuildInProductionReportsItsOwnVersions()
	{
		World.Boot();
		BuildManager build = BuildManager.Instance;
		build.distIosBundleVersion = "2.0.0";
		build.distIosClientVersion = 2;
		build.distIosApiVersion = "200";
		WWWManager.Instance.environment = WWWManager.ServerEnvironment.Distribution;
		Application.platform = RuntimePlatform.IPhonePlayer;
		try {
			Assert.Equal(("2.0.0", 2, "200"), (build.BundleVersion, build.ClientVersion, WWWManager.Instance.ApiVersion));
		} finally {
			Application.platform = RuntimePlatform.Android;
		}
	}

	[Fact]
	public void ReturningPlayerLogsInLoadsDataAndGoesToTheMenu()
	{
		int uid = World.SignIn();
		World.Boot(keepSave: true);
		Title().OnTouchStart();
		World.Wait(() => World.NextScene is MenuSceneController);

		Assert.Equal(uid, WWWManager.Instance.Uid);
		Assert.Equal(GameUtility.TabType.Home, SceneManager.Instance.GoToMenuTab);
		Assert.NotEmpty(UserManager.Instance.User.Units);
		// A new device takes the explore slots from the server.
		Assert.NotNull(SaveManager.Instance.LoadExplore(1));
	}

	[Fact]
	public void NewsTheDataCarriesIsShownBeforeTheMenuOnceAChange()
	{
		World.SignIn();
		World.Server.News = "Event now on";
		try
		{
			World.Boot(keepSave: true);
			Title().OnTouchStart();
			// The news dialog (a prefab, refused here) stands before the menu; its text is marked seen.
			World.Wait(() => SaveManager.Instance.LoadNewsMessageHash() != 0);
			World.Tick(5);
			Assert.Null(World.NextScene);

			World.Boot(keepSave: true);
			Title().OnTouchStart();
			World.Wait(() => World.NextScene is MenuSceneController);
		}
		finally
		{
			World.Server.News = "";
		}
	}

	[Fact]
	public void ReturningPlayerInTheTutorialGoesBackToIt()
	{
		World.Boot();
		Title().OnAgreed();
		World.Wait(() => World.NextScene is TutorialSceneController);
		World.Boot(keepSave: true);
		Title().OnTouchStart();
		World.Wait(() => World.NextScene is TutorialSceneController);
		Assert.False(GameManager.Instance.IsFinishTutorial(GameUtility.TutorialState.DeckEditStart));
	}

	[Fact]
	public void CutOffRunIsResumedInTheGame()
	{
		int uid = World.SignIn();
		GamePlayManager.Instance.BreakDungeon(1000001, 2000001);
		World.OnServer(uid, u => u.Run = new GameServerStandIn.Run { Dung = 1000001, Floor = 2000001, Hash = "cut" });
		World.Boot(keepSave: true);
		Title().OnTouchStart();
		World.Wait(() => World.NextScene is GameSceneController);

		Assert.True(GamePlayManager.Instance.IsReBreak);
		Assert.Equal("cut", GamePlayManager.Instance.ResumeHash);
	}
}
