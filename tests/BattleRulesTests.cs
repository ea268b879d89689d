// Job 6: battle rules (move range, attack judge and combos, damage, skills, leader skills, field items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle below its prefab layer: a floor broken through the game's own operation (so
/// GamePlayManager holds both sides), the board controllers on plain objects under a
/// GameMainController, and units carrying their models on inactive objects.
/// </summary>
public sealed class Battle
{
	public UnitRootController Root;
	public GameMainController Main;
	public GameAIController AI;
	int nextUid = 70000000;

	/// <summary>A new player breaks floor 2000001 of dungeon 1000001 through the game scene.</summary>
	public static void BreakFloor()
	{
		DungeonTests.SignIn();
		DungeonTests.Break(1000001, 2000001);
	}

	public Battle()
	{
		var game = new GameObject("Game");
		Root = new GameObject("UnitRoot").AddComponent<UnitRootController>();
		Root.transform.parent = game.transform;
		new GameObject("FieldRoot").AddComponent<FieldRootController>().transform.parent = game.transform;
		AI = game.AddComponent<GameAIController>();
		Main = game.AddComponent<GameMainController>();
		World.Tick(1);   // Start: the AI takes the board from the game main
		Main.enabled = false;
		Root.enabled = false;
	}

	public UnitController Enemy(int id, int col, int row, int sub1 = 0, int sub2 = 0)
	{
		return Put(new GameUnitModel(id, ++nextUid, 1, 1, sub1, sub2, 0, 0, 0, 0, 0, false), col, row);
	}

	public UnitController Player(int id, int col, int row, bool leader = false, int sub1 = 0, int sub2 = 0)
	{
		return Put(new GameUnitModel(new UnitModel(id, ++nextUid, 1, 1, 0, sub1, sub2), 0, leader), col, row);
	}

	public UnitController Put(GameUnitModel model, int col, int row)
	{
		UnitController u = Unit.Make(model);
		if (col >= 0) Call(Root, "SetUnitObject", u, col, row);
		return u;
	}

	public static object Call(object o, string method, params object[] args)
	{
		return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
	}

	public static T Get<T>(object o, string field)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return (T)f.GetValue(o);
		}
		throw new MissingFieldException(field);
	}

	/// <summary>A unit controller with its model, on an inactive object (no prefab children).</summary>
	sealed class Unit : UnitController
	{
		public static Unit Make(GameUnitModel model)
		{
			var go = new GameObject("unit " + model.Uid);
			go.SetActive(false);
			Unit u = go.AddComponent<Unit>();
			u.model = model;
			u.unitSpriteAnimation = go.AddComponent<AnimationController>();
			u.statusIcons = new GameObject("status");
			u.skillReadyObject = new GameObject("skill");
			u.SetSkill();
			return u;
		}
	}

	/// <summary>A field item as the master sends it, held by a unit.</summary>
	public sealed class Item : FieldItemUnitController
	{
		public static Item On(UnitController unit, FieldItemAim aim, FieldItemType type, int val, int term = 3)
		{
			var go = new GameObject("item");
			go.SetActive(false);
			Item i = go.AddComponent<Item>();
			i.model = new FieldItemMasterModel { id = 99, term = term, type = type, val = val, aim = aim };
			i.SetParam(term);
			unit.Model.FieldItem = i;
			return i;
		}
	}
}

public class BattleRulesTests : IClassFixture<BattleRulesTests.Floor>
{
	public sealed class Floor { public Floor() { Battle.BreakFloor(); } }

	[Fact]
	public void Scratch()
	{
		var b = new Battle();
		var p = GamePlayManager.Instance.Player.Units(0);
		var e = GamePlayManager.Instance.Enemy.Units(0);
		Console.WriteLine("PLAYER " + string.Join(",", p.Select(u => u.Id + "/" + u.Attr + "/hp" + u.Hp + "/atk" + u.Atk + "/def" + u.Def + "/cnt" + u.AtkCnt + "/L" + u.Leader + "/ls" + u.LSkill)));
		Console.WriteLine("ENEMY " + string.Join(",", e.Select(u => u.Id + "/" + u.Attr + "/hp" + u.Hp + "/atk" + u.Atk + "/def" + u.Def + "/cnt" + u.AtkCnt)));
		var pl = b.Put(p[0], 1, 1);
		var en = b.Put(e[1], 0, 1);
		var list = b.Root.GetAttackUnits(en, GameUtility.UnitStand.Player);
		Console.WriteLine("ATK " + string.Join(",", list.Select(a => a.attacker.Uid + ":" + a.dir)));
		Console.WriteLine("EXP " + pl.GetExpectDmg(en.Attr, en.Sub1Attr, en.Sub1AttrLv, en.Sub2Attr, en.Sub2AttrLv));
	}
}
