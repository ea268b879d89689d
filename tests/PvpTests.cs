// PvP — opponents, fight (one area of the foe's deck, ticket spent), finish (points, class), ranking, rewards.
using System.Linq;
using Xunit;
using static World;

public class PvpTests
{
	const int Sora = 3;

	/// <summary>As the matching list does: the bet, GamePlayManager.BreakBattle, then the game scene's download.</summary>
	static void Fight(int foe, int bet)
	{
		MenuManager.Instance.VsTicketBet = bet;
		GamePlayManager.Instance.BreakBattle(foe, "foe", 1);
		DungeonTests.LoadGameScene();
		DungeonTests.InPlay();
	}

	[Fact]
	public void Opponents_AreOtherPlayersWithTheirLeader()
	{
		int uid = World.SignIn();
		// The list holds the ten players nearest in battle points: this one is level with Sora.
		OnServer(uid, u => u.RgeBPoint = World.Server.Users[Sora].RgeBPoint);
		var (res, code) = Ask<BattleGetUsersResultModel>((ok, no) => MenuManager.Instance.RequestBattleGetUsers(ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		Assert.DoesNotContain(res.users, x => x.id == uid);
		var sora = Assert.Single(res.users, x => x.id == Sora);
		Assert.Equal("Sora", sora.name);
		Assert.Equal(3000014, sora.lMid);
	}

	[Fact]
	public void Fight_BuildsOneAreaOfTheFoesDeckAndSpendsTheBet()
	{
		int uid = World.SignIn();
		int tickets = UserManager.Instance.User.VsTicket;
		Fight(Sora, 2);
		var gpm = GamePlayManager.Instance;
		Assert.True(gpm.IsBattle);
		Assert.Equal(1, gpm.AreaNum);
		var foe = gpm.Enemy.Units(0);
		Assert.Equal(new[] { 3000014, 3000015, 3000012 }, foe.Select(x => x.Id));
		Assert.True(foe[0].Leader);
		Assert.Equal(UserManager.Instance.User.Deck.ActiveDeck[0], gpm.Player.Units(0)[0].Uid);
		Assert.Equal(tickets - 2, UserManager.Instance.User.VsTicket);
		OnServer(uid, u =>
		{
			Assert.Equal(tickets - 2, u.BTicket);
			Assert.Equal(gpm.Hash, u.Fight.Hash);
		});
	}

	[Fact]
	public void Fight_ResumedAfterACutSpendsNoTicket()
	{
		int uid = World.SignIn();
		Fight(Sora, 1);
		int tickets = UserManager.Instance.User.VsTicket;
		// The app is cut off in the fight; the next start logs in, loads the user and re-breaks with its bHash.
		World.Boot(keepSave: true);
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartLogin(d)));
		World.LoadUser();
		var gpm = GamePlayManager.Instance;
		Assert.True(gpm.ReBreak(UserManager.Instance.BHash, 0, 0));
		DungeonTests.LoadGameScene();
		DungeonTests.InPlay();
		Assert.True(gpm.IsBattle);
		Assert.Equal(Sora, gpm.Buid);
		Assert.Equal(new[] { 3000014, 3000015, 3000012 }, gpm.Enemy.Units(0).Select(x => x.Id));
		Assert.Equal(tickets, UserManager.Instance.User.VsTicket);
		Assert.Equal(tickets, OnServer(uid, u => u.BTicket));
	}

	/// <summary>The client's own ticket check: the opponent dialog (BattleUserDialogController.Setup) cuts the bet to the
	/// tickets owned, and with none the battle tab (MenuBattleTopViewController.RankingBattleMessage) opens no match.</summary>
	[Fact]
	public void Fight_TheBetIsCutToTheTicketsOwned()
	{
		World.SignIn(setUp: u => u.BTicket = 2);
		Assert.Equal(2, GameUtility.ClampBetCount(4, UserManager.Instance.User.VsTicket));
		UserManager.Instance.SetVsTicket(0);
		Assert.False(UserManager.Instance.VsTicketConsumable(1));
	}

	[Theory]
	[InlineData(GameUtility.BattleResult.Win, true)]
	[InlineData(GameUtility.BattleResult.Lose, false)]
	[InlineData(GameUtility.BattleResult.GiveUp, false)]
	public void Finish_SavesPointsAndClassFromTheReply(GameUtility.BattleResult result, bool classUp)
	{
		// Five battle points short of class 2: any win reaches it, a loss (one point) does not.
		int uid = World.SignIn(setUp: u => u.RgeBPoint = 95);
		Fight(Sora, 1);
		var gpm = GamePlayManager.Instance;
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d =>
		{
			if (result == GameUtility.BattleResult.Win) gpm.ClearRequest(d);
			else if (result == GameUtility.BattleResult.Lose) gpm.BattleFailedRequest(d);
			else gpm.BattleGiveUpRequest(d);
		}));
		gpm.SaveBattleResult();

		var guildUser = GuildManager.Instance.User;
		OnServer(uid, u =>
		{
			Assert.Null(u.Fight);
			Assert.Equal(u.Point, UserManager.Instance.User.Point);
			Assert.Equal(u.RgeBPoint, guildUser.rgeBPoint);
			Assert.Equal(u.AvblBPoint, guildUser.avblBPoint);
			Assert.Equal(u.BClass, guildUser.bClass);
			Assert.Equal(u.RgeBPoint - 95, gpm.BattleResultData.upBPoint);
		});
		Assert.Equal(result == GameUtility.BattleResult.Win, gpm.BattleResultData.upPoint > 0);
		Assert.Equal(result == GameUtility.BattleResult.GiveUp, gpm.BattleResultData.upBPoint == 0);
		Assert.Equal(classUp, gpm.IsClassUp());
		Assert.Equal(classUp, GameManager.Instance.HasBattleBonus);
		Assert.Equal(classUp ? 2 : 1, guildUser.bClass);
	}

	[Fact]
	public void Ranking_TheOwnPageIsAskedAndReadWithThePlayer()
	{
		// Page 0 asks for the page that holds the player, as BattleRankingListViewController opens it.
		int uid = World.SignIn(setUp: u => u.RgeBPoint = 200);
		var res = Answer<BattleGetRankingResultModel>((ok, no) => MenuManager.Instance.RequestBattleGetRanking(0, ok, no, false));
		Assert.Equal(200, Assert.Single(res.ranking, x => x.id == uid).rgeBPoint);
	}

	[Fact]
	public void Rewards_BattleAndClassTablesAreReadAndKeptForAMinute()
	{
		World.SignIn();
		var mm = MenuManager.Instance;
		var (battle, code) = Ask<BattleRewardResultModel>((ok, no) => mm.RequestBattleGetReward(ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		Assert.Equal((1, 30, 2, 1000), (battle.rewards[0].minLv, battle.rewards[0].maxLv, battle.rewards[0].re1Type, battle.rewards[0].re1Cnt));
		var (cls, code2) = Ask<ClassRewardResultModel>((ok, no) => mm.RequestClassGetReward(ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code2);
		Assert.Equal((2, 100, 3, 100), (cls.rewards[0].cls, cls.rewards[0].bPoint, cls.rewards[0].re1Type, cls.rewards[0].re1Cnt));
		Assert.Equal(3000012, cls.rewards[1].re1Id);

		// Asked again within the minute, both answer at once with the same result and no request.
		BattleRewardResultModel again = null;
		ClassRewardResultModel clsAgain = null;
		mm.RequestBattleGetReward(r => again = r, null, false);
		mm.RequestClassGetReward(r => clsAgain = r, null, false);
		Assert.Same(battle, again);
		Assert.Same(cls, clsAgain);
		Assert.False(WWWManager.Instance.IsLoading);
	}
}
