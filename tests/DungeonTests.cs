// A dungeon floor broken, cleared, quit and continued for a stone, and the rules these rest on.
using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using static World;

public class DungeonTests
{
	static GamePlayManager Play { get { return GamePlayManager.Instance; } }
	static UserManager Um { get { return UserManager.Instance; } }

	internal static GameSceneController Scene
	{
		get { return SceneManager.Instance.scenes[(int)SceneName.Game].GetComponent<GameSceneController>(); }
	}

	internal static void Break(int dung, int floor)
	{
		Play.BreakDungeon(dung, floor);
		LoadGameScene();
	}

	/// <summary>The break (or re-break) as the game scene sends it; the scene's WWWSuccess sets the run.</summary>
	internal static void LoadGameScene()
	{
		var result = (SceneResult.Failed, WWW_ERROR_CODE.Normal);
		bool done = false;
		Scene.DownLoadData((r, e) => { result = (r, e); done = true; }, false);
		World.Wait(() => done);
		Assert.Equal((SceneResult.Success, WWW_ERROR_CODE.Normal), result);
	}

	/// <summary>What GameMainController.Start does once the board is set: the first resume snapshot (no unit views here).</summary>
	internal static void InPlay()
	{
		Play.ResumeSave(new GameObject("UnitRoot").AddComponent<UnitRootController>(), null, false);
	}

	/// <summary>The clear, then what GameMainController.GoToMenu does on the way back (its scene can't be
	/// built here): the result saved and the enemies shown marked Checked.</summary>
	internal static ResultModel Clear()
	{
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => Play.ClearRequest(d)));
		Play.SaveResult();
		foreach (int enemyId in Play.GetShowedEnemyIds(Play.AreaIndex))
			Um.UpdateBook(enemyId, GameUtility.BookStatus.Checked);
		return Play.ResultData;
	}

	[Fact]
	public void BreakBuildsBothSidesFromDeckAndFloorAndSpendsStamina()
	{
		int uid = World.SignIn(setUp: u => {
			u.Units.Add(new Unit { Muid = u.NextMuid++, Mid = 3000002 });
			u.Units.Add(new Unit { Muid = u.NextMuid++, Mid = 3000005 });
			u.Dungeons[1000001][2000002] = new FloorState();
		});
		UnitModel[] units = Um.User.Units;
		DeckModel deck = Um.User.Deck;
		deck.SetDeck(deck.ActiveDeckIndex, 0, units[2].Uid);
		deck.SetDeck(deck.ActiveDeckIndex, 1, 0);
		deck.SetDeck(deck.ActiveDeckIndex, 2, units[0].Uid);

		Break(1000001, 2000002);

		GameUnitModel[] players = Play.Player.Units(0);
		Assert.Equal(new[] { units[2].Uid, units[0].Uid }, players.Select(p => p.Uid));
		Assert.Equal(new[] { true, false }, players.Select(p => p.Leader));
		AreaMasterModel[] areas = Play.FloorModel.areas;
		Assert.Equal(2, Play.AreaNum);
		for (int i = 0; i < areas.Length; i++)
			Assert.Equal(areas[i].units.Select(e => e.id), Play.Enemy.Units(i).Select(e => e.Id));
		// Two points of stamina (6 minutes each) to win back; the server's dates are in whole seconds.
		Assert.InRange(Um.GetStaminaRecoverTimeLeft().TotalSeconds, 12 * 60 - 2, 12 * 60 + 2);
		OnServer(uid, u => Assert.Equal(u.Run.Hash, Play.Hash));
	}

	[Fact]
	public void ClearGivesRewardsAndTheFloorAsTheNextReadShows()
	{
		World.SignIn();
		long coin = Um.User.Coin;
		int stone = Um.MStone;
		Break(1000001, 2000001);
		InPlay();

		ResultModel result = Clear();
		Assert.True(result.gainCoin > 0 && result.gainMstone > 0 && result.units.Length > 0);
		Assert.Equal(coin + result.gainCoin, Um.User.Coin);
		Assert.Equal(stone + result.gainMstone, Um.MStone);
		Assert.True(Um.GetDungeon(1000001).GetFloor(2000001).Cleared);
		Assert.All(result.units, x => Assert.Equal(GameUtility.BookStatus.Geted, Um.GetBookStatus(x.mid)));
		Assert.All(result.units, x => Assert.True(x.IsNew && Um.User.GetUnit(x.muid) != null));

		World.LoadUser();
		Assert.Equal(coin + result.gainCoin, Um.User.Coin);
		Assert.Equal(stone + result.gainMstone, Um.MStone);
		Assert.True(Um.GetDungeon(1000001).GetFloor(2000001).Cleared);
		Assert.All(result.units, x => Assert.NotNull(Um.User.GetUnit(x.muid)));
	}

	[Fact]
	public void QuitEndsTheRunWithoutClearingTheFloorAndKeepsTheEnemiesMet()
	{
		World.SignIn(setUp: u => u.Dungeons[1000001][2000002] = new FloorState());
		Break(1000001, 2000002);
		InPlay();

		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => Play.QuitRequest(d)));

		World.LoadUser();
		Assert.Equal("", Um.DHash);
		Assert.False(Um.GetDungeon(1000001).GetFloor(2000002).Cleared);
		// Quit in the first area: its enemies stay in the album, not the second area's.
		Assert.Equal(new[] { GameUtility.BookStatus.Checked, GameUtility.BookStatus.Checked, GameUtility.BookStatus.None },
			new[] { 3000006, 3000009, 3000007 }.Select(Um.GetBookStatus));
	}

	[Fact]
	public void ContinueForAStoneRevivesThePartyAndTakesTheStone()
	{
		World.SignIn();
		int stone = Um.MStone;
		Break(1000001, 2000001);
		InPlay();
		GameUnitModel leader = Play.Player.Units(0)[0];
		leader.Hp = 0;
		leader.Dead = true;

		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => Play.StartContinue(d)));
		// GameMainController.ContinueCallBack → DoContinue(true), then DidContinue → UnitRootController.Continue
		Um.ConsumeStone(1);
		Play.Continue();

		Assert.Equal(stone - 1, Um.MStone);
		Assert.False(leader.Dead);
		Assert.Equal(leader.MaxHp, leader.Hp);
		World.LoadUser();
		Assert.Equal(stone - 1, Um.MStone);
	}

	[Fact]
	public void BreakWithoutEnoughStaminaBringsTheServersCodeAndSpendsNothing()
	{
		World.SignIn(setUp: u => u.StaFull = DateTime.Now.AddMinutes(6 * 21 - 3));
		int stamina = Um.GetStamina();
		Play.BreakDungeon(1000001, 2000001);

		// GameSceneController.DownLoadData's request; its failure path opens a retry dialog (a prefab).
		var code = World.Send(WWWManager.GetOperation<WWWBreakDungeonOperation>(Scene).Build());

		Assert.Equal(WWW_ERROR_CODE.FailedDecStamina, code);
		Assert.Null(Play.Player);
		Assert.Equal(stamina, Um.GetStamina());
	}

	[Fact]
	public void ContinueWithoutAStoneBringsTheServersCodeAndTakesNothing()
	{
		World.SignIn(setUp: u => u.Mstone = 0);
		Break(1000001, 2000001);
		InPlay();

		Assert.Equal(WWW_ERROR_CODE.Exception, World.Run(d => Play.StartContinue(d)));

		World.LoadUser();
		Assert.Equal(0, Um.MStone);
	}

	/// <summary>The weekday rule that opens a day-limited dungeon or bonus (UserManager.GetShowSpecialDungeons).</summary>
	[Fact]
	public void ADayLimitedDungeonIsOpenOnItsOwnWeekdayOnly()
	{
		World.Boot();
		var today = (GameUtility.Week)Enum.Parse(typeof(GameUtility.Week), WWWManager.Instance.Now.DayOfWeek.ToString().Substring(0, 3));
		Assert.True(GameUtility.IsTargetWeek(today));
		Assert.False(GameUtility.IsTargetWeek((GameUtility.Week)(0x7F ^ (int)today)));   // every other weekday
	}

	[Theory]
	[InlineData(2000001, 1000001, 2000002)]
	[InlineData(2000003, 1000002, 2000004)]
	public void ClearedFloorUnlocksTheNextOne(int floor, int nextDung, int nextFloor)
	{
		World.SignIn(setUp: u => {
			foreach (int f in new[] { 2000001, 2000002, 2000003 }.Where(f => f < floor))
				u.Dungeons[1000001][f] = new FloorState { Breaked = true, Cleared = true };
			u.Dungeons[1000001][floor] = new FloorState();
		});
		Break(1000001, floor);
		InPlay();

		Clear();

		Assert.NotNull(Um.GetDungeon(nextDung).GetFloor(nextFloor));
		Assert.Equal((nextDung, nextFloor), (Um.GetShowNormalDungeons()[0], Um.GetShowNormalFloors(nextDung)[0]));
		World.LoadUser();
		Assert.NotNull(Um.GetDungeon(nextDung).GetFloor(nextFloor));
		Assert.Equal((nextDung, nextFloor), (Um.GetShowNormalDungeons()[0], Um.GetShowNormalFloors(nextDung)[0]));
	}

	/// <summary>Floor 2000001 gives 10 exp; level 2 needs 40, level 3 120 (the server's table).</summary>
	[Theory]
	[InlineData(0, 1, 0, 40, 21, false)]
	[InlineData(35, 2, 40, 120, 22, true)]
	public void ClearSetsLevelAndRefillsStaminaOnlyOnLevelUp(int exp, int lv, int nowLvExp, int nextLvExp, int staMax, bool full)
	{
		World.SignIn(setUp: u => u.Exp = exp);
		Break(1000001, 2000001);
		InPlay();

		Clear();

		Assert.Equal((lv, exp + 10, nowLvExp, nextLvExp), (Um.User.Lv, Um.User.Exp, Um.User.NowLvExp, Um.User.NextLvExp));
		Assert.Equal((staMax, full), (Um.GetStaminaMax(), Um.IsStaminaMax()));
		World.LoadUser();
		Assert.Equal((lv, exp + 10, nowLvExp, nextLvExp), (Um.User.Lv, Um.User.Exp, Um.User.NowLvExp, Um.User.NextLvExp));
		Assert.Equal((staMax, full), (Um.GetStaminaMax(), Um.IsStaminaMax()));
	}

	/// <summary>Every fifth clear in the battle period starts the BP fever (30 minutes, the server's table):
	/// SaveResult sets its end, and the game scene shows it (HasBpFeverStarted).</summary>
	[Fact]
	public void TheFifthClearInTheBattlePeriodStartsTheBpFever()
	{
		World.SignIn(setUp: u => u.Clears = 4);
		Assert.True(Um.IsBattlePeriod());
		Break(1000001, 2000001);
		InPlay();

		Clear();

		Assert.True(Play.HasBpFeverStarted());
		Assert.True(GameManager.Instance.IsBpFever);
		// The server's dates are in whole seconds.
		Assert.InRange(GameManager.Instance.GetBpFeverTimeLeft().TotalSeconds, 30 * 60 - 2, 30 * 60 + 2);
	}
}
