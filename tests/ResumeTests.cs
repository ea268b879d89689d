// A dungeon run cut off in play and resumed after the program restarts, and the rules it rests on.
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class ResumeTests
{
	static GamePlayManager Play { get { return GamePlayManager.Instance; } }
	static UserManager Um { get { return UserManager.Instance; } }

	/// <summary>The app quits in play: GameResumeController (on the game scene) saves the run to disk.</summary>
	static void CutOff()
	{
		new GameObject("GameResume").AddComponent<GameResumeController>();
		Application.Quit();
	}

	/// <summary>The program starts again on the same device; the title logs in, loads the data and
	/// resumes a run left on the server (TitleController.LoadDataEnd → ReBreak → GoToGame → the re-break).</summary>
	static void Restart()
	{
		World.Boot(keepSave: true);
		TitleTests.Title().OnTouchStart();
	}

	[Fact]
	public void RunCutOffInPlayIsRebuiltAfterRestart()
	{
		World.SignIn(setUp: u => { u.Dungeons[1000001][2000002] = new FloorState(); u.AvblBPoint = 100; });
		// In a guild grown in critical, so the team's critical is raised.
		GuildTests.Create("Dawn Hall");
		GuildTests.Refresh();
		GuildTests.Nurture(GameUtility.NurtureType.Crit, 100);
		DungeonTests.Break(1000001, 2000002);
		string hash = Play.Hash;
		int[] enemies = Play.Enemy.Units(1).Select(e => e.Id).ToArray();
		// In play: the second area reached, a coin picked up, the leader hurt, the turn's snapshot taken.
		Play.AreaIndex = 1;
		Play.AddUnitCoin(30);
		GameUnitModel leader = Play.Player.Units(0)[0];
		leader.Hp -= 50;
		leader.StatusCnt[0] = 2;
		var item = new GameObject("item");
		item.SetActive(false);
		leader.FieldItem = item.AddComponent<FieldItemUnitController>();
		BattleBoard.Set(leader.FieldItem, "model", new FieldItemMasterModel { id = 1, term = 3 });
		DungeonTests.InPlay();
		leader.FieldItem = null;   // the item used up by the next turn's snapshot
		DungeonTests.InPlay();
		// After the snapshot: a pawn picked up, the buff run on and a skill used; none is saved.
		Play.AddPawn(2);
		leader.StatusCnt[0] = 1;
		Play.Player.SetUsedSkill(Skill.SkillType.Chain);
		CutOff();

		Restart();
		World.Wait(() => Play.Player != null);

		Assert.True(Play.IsResume);
		Assert.Equal(hash, Play.Hash);
		Assert.Equal((1, 30), (Play.AreaIndex, Play.TotalCoin));
		GameUnitModel resumed = Play.Player.Units(0)[0];
		Assert.Equal((leader.Uid, leader.Hp, true), (resumed.Uid, resumed.Hp, resumed.Leader));
		Assert.Equal((0, 2, 0), (Play.TotalPawn.Count, resumed.StatusCnt[0], resumed.resumeFieldItemId));
		Assert.False(Play.Player.IsUsedSkill(Skill.SkillType.Chain));
		Assert.Equal((1, 1), (leader.Critical, resumed.Critical));
		Assert.Equal(enemies, Play.Enemy.Units(1).Select(e => e.Id));
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => Play.ClearRequest(d)));
	}

	[Fact]
	public void RunCutOffBeforeItsFirstSaveStartsAgainFromTheDeck()
	{
		World.SignIn();
		DungeonTests.Break(1000001, 2000001);
		string hash = Play.Hash;
		Play.Player.Units(0)[0].Hp -= 50;

		// Killed without a pause or quit: nothing but the ids of the break is on disk.
		Restart();
		World.Wait(() => Play.Player != null);

		Assert.False(Play.IsResume);
		Assert.Equal(hash, Play.Hash);
		GameUnitModel leader = Play.Player.Units(0)[0];
		Assert.Equal(leader.MaxHp, leader.Hp);
	}

	[Fact]
	public void DeviceWithoutTheRunsDataGivesTheRunBack()
	{
		World.SignIn();
		DungeonTests.Break(1000001, 2000001);

		// The device lost the run's data (a device move clears it, GameUtility.ImportTransferBackup):
		// the title gives the run back (RecoverData) and opens the menu.
		SaveManager.Instance.DeleteResume();
		Restart();
		World.Wait(() => World.NextScene is MenuSceneController);

		Assert.Null(Play.Player);
		World.LoadUser();
		Assert.Equal("", Um.DHash);
	}

	[Fact]
	public void PaidContinueCutOffBeforeItIsAppliedIsKnownAfterRestart()
	{
		World.SignIn();
		int stone = Um.MStone;
		DungeonTests.Break(1000001, 2000001);
		DungeonTests.InPlay();
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => Play.StartContinue(d)));
		CutOff();

		Restart();
		World.Wait(() => Play.Player != null);

		// GameMainController.IsDidContinue applies the continue again, without a stone, when these match.
		Assert.NotEqual("", Um.CDHash);
		Assert.Equal(SaveManager.Instance.LoadContinueHash(), Um.CDHash);
		Assert.Equal(stone - 1, Um.MStone);
	}
}
