// The tutorial. A fresh device signs up, sets its user info with the first unit, loads its data and enters the first dungeon; and the tutorial step a returning login takes up.
using System.Linq;
using Xunit;

public class TutorialTests
{
	[Fact]
	public void NewPlayerChoosesFirstUnitAndEntersFirstDungeon()
	{
		World.Boot();
		World.DismissDialogs();
		WWWManager m = WWWManager.Instance;
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Send(WWWManager.GetOperation<WWWRegisterOperation>(World.Call.None)));
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => m.StartLogin(d)));
		Assert.True(GameManager.Instance.IsPlayTutorial);

		// The tutorial scene loads the whole master data (TutorialSceneController.DownLoadData), then its unit bundles.
		SceneManager.Instance.GoToTutorial();
		World.Wait(() => MasterManager.Instance.GetDungeon(GameUtility.TutorialDungeon) != null && !m.IsLoading);

		// TutorialViewController: the unit chosen sets the user info, then the user (and guild) data load.
		var info = WWWManager.GetOperation<WWWSetUserInfoOperation>(World.Call.None);
		info.Build(GameUtility.Attr.Water);
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Send(info));
		UserManager.Instance.SetOperation();
		GuildManager.Instance.RequestGuildUser(null, null, null, false, false);
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => m.StartOperations(d)));
		UserManager.Instance.SetUpUserModel();
		UnitModel first = Assert.Single(UserManager.Instance.User.Units);
		Assert.Equal(3000004, first.Id);
		Assert.Equal(first.Uid, UserManager.Instance.User.Deck.ActiveDeck[0]);

		// Then the first dungeon: GamePlayManager.BreakDungeon and the game scene's breakDungeon.
		GamePlayManager.Instance.BreakDungeon(GameUtility.TutorialDungeon, 2000001);
		SceneManager.Instance.GoToGame(null);
		World.Wait(() => GamePlayManager.Instance.Enemy != null);
		Assert.Equal(GameUtility.TutorialState.BreakDungeon1, GameManager.Instance.GetTutorialState());
		Assert.Equal(3000004, GamePlayManager.Instance.Player.Units(0)[0].Id);
		Assert.Equal(new[] { 3000003, 3000009 }, GamePlayManager.Instance.Enemy.Units(0).Select(u => u.Id));
		World.OnServer(m.Uid, user =>
		{
			Assert.Equal(300, user.Tutorial);
			Assert.Equal(2000001, user.Run.Floor);
		});
	}

	/// <summary>A returning player's login sets the tutorial step the server keeps; TitleController.LoginComplite sends
	/// the player to the menu from DeckEditStart on (back to the tutorial scene before it: TitleTests).</summary>
	[Fact]
	public void LoginTakesUpTutorialWhereServerLeftIt()
	{
		World.Boot();
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartLogin(d)));
		int uid = WWWManager.Instance.Uid;
		World.OnServer(uid, u => u.Tutorial = (int)GameUtility.TutorialState.DeckEditStart);

		World.Boot(keepSave: true);
		Assert.Equal(uid, SaveManager.Instance.LoadUid());
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartLogin(d)));
		Assert.Equal(uid, WWWManager.Instance.Uid);
		Assert.Equal(GameUtility.TutorialState.DeckEditStart, GameManager.Instance.GetTutorialState());
		Assert.True(GameManager.Instance.IsFinishTutorial(GameUtility.TutorialState.DeckEditStart));
	}
}
