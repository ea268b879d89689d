// Enemy AI, the move each AI type chooses (GameAIController.Build filter chains, StartEnemyAI).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using AI_TYPE = WaveManager.EnemyWaveDate.AI_TYPE;

public class EnemyAITests : IClassFixture<BattleRulesTests.Floor>
{
	/// <summary>What GameMainController.StartEnemyMoveAction does: a seed per enemy from its move range, then the AI's pick.</summary>
	static string Choose(BattleBoard b, AI_TYPE type, bool firstTurn)
	{
		GameAISeed[] seeds = b.Root.GetEnemyUnits().Select(u => {
			b.Main.MoveRange.SetMoveRange(u.Uid, false, true);
			return new GameAISeed(u, b.Main.MoveRange.CurrentMoveRange);
		}).ToArray();
		b.AI.Build(type);
		int uid = b.AI.StartEnemyAI(seeds, firstTurn);
		var to = BattleBoard.Get<GameUtility.Number2>(b.AI, "goToIndex");
		return (uid - BattleBoard.FirstUid + 1) + ">" + to.col + "," + to.row;
	}

	const int Imp = 3000009, Pup = 3000001;   // a Wood imp hits a Fire pup for 48 x 2 = 96 of its 200 HP

	/// <summary>
	/// One enemy at (1,1) that can step to (0,1), (2,1), (1,0) or (1,2); the leader is hit only from
	/// (2,1), two players only from (1,2), and nobody from (1,0).
	/// </summary>
	[Theory]
	[InlineData(AI_TYPE.Leader, false, "1>2,1")]
	[InlineData(AI_TYPE.Normal, false, "1>1,2")]
	[InlineData(AI_TYPE.Combo, false, "1>1,2")]
	[InlineData(AI_TYPE.Large, false, "1>1,2")]
	[InlineData(AI_TYPE.Easy, false, "1>1,2")]   // the most damage without hitting the leader
	[InlineData(AI_TYPE.Easy, true, "1>1,0")]    // its first turn: out of everyone's reach
	public void EachAiTypeChoosesItsMove(AI_TYPE type, bool firstTurn, string move)
	{
		var b = new BattleBoard();
		b.Enemy(Imp, 1, 1);
		b.Player(Pup, 3, 1, leader: true);
		b.Player(Pup, 1, 3);
		b.Player(Pup, 0, 2);
		Assert.Equal(move, Choose(b, type, firstTurn));
	}

	/// <summary>Enemy 1 at (0,0) already hits the leader at (0,1); enemy 2 at (2,1) can join it from (1,1) or hit two others from (3,1).</summary>
	[Theory]
	[InlineData(AI_TYPE.Combo, "2>1,1")]
	[InlineData(AI_TYPE.Normal, "2>3,1")]
	public void ComboAiStacksAttackersOnOneUnitWhileNormalHitsTheMost(AI_TYPE type, string move)
	{
		var b = new BattleBoard();
		b.Enemy(Imp, 0, 0);
		b.Enemy(Imp, 2, 1);
		b.Player(Pup, 0, 1);
		b.Player(Pup, 3, 0);
		b.Player(Pup, 3, 2, leader: true);
		Assert.Equal(move, Choose(b, type, false));
	}

	/// <summary>The enemy at (1,1) can finish the weak unit at (1,3) from (1,2), or hit two healthy ones from (2,1).</summary>
	[Theory]
	[InlineData(AI_TYPE.Normal, "1>1,2")]
	[InlineData(AI_TYPE.Leader, "1>1,2")]
	[InlineData(AI_TYPE.Combo, "1>1,2")]
	[InlineData(AI_TYPE.Large, "1>2,1")]
	public void AiTypesWithKillUnitFinishAUnitFirst(AI_TYPE type, string move)
	{
		var b = new BattleBoard();
		b.Enemy(Imp, 1, 1);
		b.Player(Pup, 1, 3).Model.Hp = 90;
		b.Player(Pup, 3, 1, leader: true);
		b.Player(Pup, 2, 0);
		Assert.Equal(move, Choose(b, type, false));
	}

	/// <summary>From (1,2) the enemy at (1,1) defeats two weak units, from (2,1) only the weak leader: the kill rule keeps the most.</summary>
	[Fact]
	public void KillRuleKeepsOnlyTheMovesThatDefeatTheMost()
	{
		var b = new BattleBoard();
		b.Enemy(Imp, 1, 1);
		b.Player(Pup, 1, 3).Model.Hp = 90;
		b.Player(Pup, 0, 2).Model.Hp = 90;
		b.Player(Pup, 3, 1, leader: true).Model.Hp = 90;
		Assert.Equal("1>1,2", Choose(b, AI_TYPE.Leader, false));
	}

	[Fact]
	public void OutOfReachNormalClosesInAndLargeFallsBackToARandomMove()
	{
		var b = new BattleBoard();
		b.Enemy(Imp, 0, 0);
		b.Player(Pup, 3, 0, leader: true);
		b.Player(Pup, 3, 3);
		var normal = new SortedSet<string>();
		var large = new SortedSet<string>();
		for (int seed = 0; seed < 20; seed++) {
			UnityEngine.Random.seed = seed;
			normal.Add(Choose(b, AI_TYPE.Normal, false));
			large.Add(Choose(b, AI_TYPE.Large, false));
		}
		Assert.Equal(new[] { "1>1,0" }, normal);
		Assert.Equal(new[] { "1>0,1", "1>1,0" }, large);   // never staying put
	}
}
