// Job 7: enemy AI, the move each AI type chooses (GameAIController.Build filter chains, StartEnemyAI).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using AI_TYPE = WaveManager.EnemyWaveDate.AI_TYPE;

public class EnemyAITests : IClassFixture<BattleRulesTests.Floor>
{
	/// <summary>What StartEnemyMoveAction does: a seed per enemy from its move range, then the AI's pick.</summary>
	static string Choose(Battle b, AI_TYPE type, bool firstTurn)
	{
		GameAISeed[] seeds = b.Root.GetEnemyUnits().Select(u => {
			b.Main.MoveRange.SetMoveRange(u.Uid, false, true);
			return new GameAISeed(u, b.Main.MoveRange.CurrentMoveRange);
		}).ToArray();
		b.AI.Build(type);
		int uid = b.AI.StartEnemyAI(seeds, firstTurn);
		var to = Battle.Get<GameUtility.Number2>(b.AI, "goToIndex");
		return uid + ">" + to.col + "," + to.row;
	}

	static void Dump(string name, Battle b)
	{
		foreach (AI_TYPE t in Enum.GetValues(typeof(AI_TYPE)))
			foreach (bool first in new[] { false, true }) {
				var set = new SortedSet<string>();
				for (int s = 0; s < 30; s++) { UnityEngine.Random.seed = s; set.Add(Choose(b, t, first)); }
				Console.WriteLine("AI " + name + " " + t + " first=" + first + ": " + string.Join(" ", set));
			}
	}

	[Fact]
	public void Scratch()
	{
		var b = new Battle();
		var e2 = b.Enemy(3000009, 0, 0);
		var e1 = b.Enemy(3000009, 2, 1);
		b.Player(3000001, 0, 1);
		b.Player(3000001, 3, 0);
		b.Player(3000001, 3, 2, leader: true);
		Console.WriteLine("E2=" + e2.Uid + " E1=" + e1.Uid);
		Dump("C", b);
		b = new Battle();
		var e = b.Enemy(3000009, 1, 1);
		b.Player(3000001, 1, 3).Model.Hp = 50;
		b.Player(3000001, 3, 1, leader: true);
		b.Player(3000001, 2, 0);
		Console.WriteLine("E=" + e.Uid);
		Dump("K", b);
		b = new Battle();
		e = b.Enemy(3000009, 0, 0);
		b.Player(3000001, 3, 0, leader: true);
		b.Player(3000001, 3, 3);
		Console.WriteLine("E=" + e.Uid);
		Dump("F", b);
	}
}
