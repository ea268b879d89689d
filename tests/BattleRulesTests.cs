// Battle rules (move range, attack judge and combos, damage, skills, leader skills, field items), the fade mask and touch input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle below its prefab layer: a floor broken through the game scene (so GamePlayManager
/// holds both sides), the board controllers on plain objects under a GameMainController, and
/// units carrying their models on inactive objects (no prefab children, so no animation runs).
/// </summary>
public sealed class BattleBoard
{
	public UnitRootController Root;
	public GameMainController Main;
	public GameAIController AI;
	int nextUid = FirstUid - 1;
	public const int FirstUid = 70000001;   // units get uids in the order they are made

	/// <summary>A new player breaks floor 2000001 of dungeon 1000001 through the game scene.</summary>
	public static void BreakFloor()
	{
		World.SignIn();
		DungeonTests.Break(1000001, 2000001);
	}

	public BattleBoard()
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
		for (Type t = o.GetType(); ; t = t.BaseType) {
			MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (m != null) return m.Invoke(o, args);
		}
	}

	public static void Set(object o, string field, object value)
	{
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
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
		public static void On(UnitController unit, FieldItemAim aim, FieldItemType type, int val)
		{
			var go = new GameObject("item");
			go.SetActive(false);
			Item i = go.AddComponent<Item>();
			i.model = new FieldItemMasterModel { term = 3, type = type, val = val, aim = aim };   // lasts turns, not uses
			unit.Model.FieldItem = i;
		}
	}
}

public class BattleRulesTests : IClassFixture<BattleRulesTests.Floor>
{
	public sealed class Floor { public Floor() { BattleBoard.BreakFloor(); } }

	const int Fire = 3000003, Water = 3000006, Holy = 3000012;   // imps: atk 60, def 20, hp 200, 2 hits
	static GameManager Rules { get { return GameManager.Instance; } }

	static int Expect(UnitController atk, UnitController def)
	{
		return atk.GetExpectDmg(def.Attr, def.Sub1Attr, def.Sub1AttrLv, def.Sub2Attr, def.Sub2AttrLv);
	}

	/// <summary>One hit with no attribute, as poison and the leader add-attack send it; returns the HP lost.</summary>
	static int Hit(UnitController u, int dmg, GameUtility.AttackType type = GameUtility.AttackType.Normal, bool critical = false)
	{
		int hp = u.Hp;
		u.ReceiveAttack(dmg, GameUtility.DamageType.Val, 1, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0,
			type, GameUtility.MoveDir.T, critical, Rules.CriticalRate);
		return hp - u.Hp;
	}

	[Fact]
	public void DeckLeaderFromTheBreakAttacksAFloorEnemyWithItsAttribute()
	{
		var b = new BattleBoard();
		GameUnitModel leader = GamePlayManager.Instance.Player.Units(0)[0];
		GameUnitModel sprout = GamePlayManager.Instance.Enemy.Units(0)[1];
		Assert.Equal(new[] { 3000001, 3000009 }, new[] { leader.Id, sprout.Id });   // Flame Pup (Fire) and Sprout Imp (Wood)
		UnitController p = b.Put(leader, 1, 1), e = b.Put(sprout, 0, 1);

		List<AttackUnit> attackers = b.Root.GetAttackUnits(e, GameUtility.UnitStand.Player);

		Assert.Equal(new[] { (p, GameUtility.MoveDir.T) }, attackers.Select(a => (a.attacker, a.dir)));
		Assert.Equal(90 * 2, Expect(p, e));   // Fire on Wood: 60 x 1.5, two hits
		Assert.Equal(48 * 2, Expect(e, p));   // Wood on Fire: 60 x 0.8
	}

	[Fact]
	public void MoveRangeWalksEachDirectionPastAlliesUntilAnEnemyOrTheEdge()
	{
		var b = new BattleBoard();
		UnitController u = b.Player(3000001, 3, 1);
		u.Model.SetLongRge();   // the long-move floor: every allowed direction up to the field's size
		b.Player(3000001, 2, 1);
		b.Enemy(Fire, 3, 3);

		b.Main.MoveRange.SetMoveRange(u.Uid, false, true);

		bool[,] range = b.Main.MoveRange.CurrentMoveRange;
		var cells = new List<(int, int)>();
		for (int c = 0; c < 4; c++) for (int r = 0; r < 4; r++) if (range[c, r]) cells.Add((c, r));
		Assert.Equal(new[] { (0, 1), (1, 1), (3, 0), (3, 1), (3, 2) }, cells);
	}

	/// <summary>The check a field object's placement rests on (FieldRootController.CanMove): can the unit still step somewhere?</summary>
	[Fact]
	public void UnitWalledInByAlliesCannotMoveWhileAPassableObjectLetsItThrough()
	{
		var b = new BattleBoard();
		UnitController u = b.Player(3000001, 0, 0);
		b.Player(3000001, 0, 1);
		b.Player(3000001, 1, 0);
		Assert.False(b.Main.MoveRange.CanMove(u, 0, 0));

		MoveRangeHelper.ObjType[,] map = b.Main.MoveRange.GetFieldMap(u.Uid, u.Stand);
		map[0, 1] = MoveRangeHelper.ObjType.CanMove;
		Assert.True(b.Main.MoveRange.CanMove(u, 0, 0, map));
	}

	/// <summary>The movability each field object gives its cell (FieldObjController.Build, SetFieldObj's placement check).</summary>
	[Fact]
	public void FieldObjectNoneLetsUnitsPassWhileARockBlocks()
	{
		Assert.True(FieldObjController.ChkCanMove(GameUtility.FieldObject.None));
		Assert.False(FieldObjController.ChkCanMove(GameUtility.FieldObject.Rock));
	}

	[Fact]
	public void AttackersAreTheLivingFreeNeighboursWhoseRangeReachesTheDefender()
	{
		var b = new BattleBoard();
		UnitController e = b.Enemy(Fire, 1, 1);
		UnitController above = b.Player(3000001, 0, 1), right = b.Player(3000001, 1, 2);
		b.Player(3000001, 2, 2);                                           // diagonal: out of a cross range
		b.Player(3000001, 2, 1).Model.Dead = true;
		b.Player(3000001, 1, 0).Status = (int)BuffType.Paralysis;           // the judge skips status 512
		b.Enemy(Fire, 0, 0);

		List<AttackUnit> attackers = b.Root.GetAttackUnits(e, GameUtility.UnitStand.Player);

		Assert.Equal(new[] { (above, GameUtility.MoveDir.B), (right, GameUtility.MoveDir.L) }, attackers.Select(a => (a.attacker, a.dir)));
	}

	[Fact]
	public void AttackJudgeQueuesDefendersInRingsFromTheMovedUnitAndCountersAfter()
	{
		var b = new BattleBoard();
		UnitController moved = b.Player(3000001, 2, 1), far = b.Player(3000001, 1, 3);
		UnitController near = b.Enemy(Fire, 2, 2), corner = b.Enemy(Fire, 0, 3);
		near.Status = (int)BuffType.Counter;   // the judge reflects on status 64
		BattleBoard.Set(b.Main, "lastSelectedIndex", new GameUtility.Number2(2, 1));

		BattleBoard.Call(b.Main, "AttackJudge", GameUtility.UnitStand.Player);

		Func<object, (UnitController, UnitController)> pair = j =>
			(BattleBoard.Get<UnitController>(j, "defender"), BattleBoard.Get<List<AttackUnit>>(j, "attackers").Single().attacker);
		Assert.Equal(new[] { (near, moved), (corner, far) }, BattleBoard.Get<Queue>(b.Main, "judgeQue").Cast<object>().Select(pair));
		Assert.Equal(new[] { (moved, near) }, BattleBoard.Get<Queue>(b.Main, "reflectQue").Cast<object>().Select(pair));
	}

	[Theory]
	[InlineData(1, true, 0, 60)]
	[InlineData(2, true, 0, 75)]       // 2/8 + 1
	[InlineData(8, false, 0, 60)]      // not a combo: plain attack
	[InlineData(2, true, 150, 112)]    // an AtkUp buff raises the attack first: 90 x 1.25
	public void ComboDamageIsAttackTimesOneEighthPerHitPlusOne(int hits, bool combo, int atkUp, int dmg)
	{
		UnitController u = new BattleBoard().Enemy(Fire, -1, 0);
		if (atkUp > 0) { u.Status = (int)BuffType.AtkUp; u.StatusVal[GameUtility.GetBuffTypeIndex(BuffType.AtkUp)] = atkUp; }

		Assert.Equal(dmg, (int)BattleBoard.Call(u, "GetComboDmg", hits, combo));
	}

	[Theory]
	[InlineData(Water, Fire, 180)]
	[InlineData(Fire, Water, 96)]
	[InlineData(Fire, Holy, 120)]
	public void AttributeAffinityMakesAHitStrongWeakOrEven(int atk, int def, int dmg)
	{
		var b = new BattleBoard();
		Assert.Equal(dmg, Expect(b.Enemy(atk, -1, 0), b.Enemy(def, -1, 0)));
	}

	[Theory]
	[InlineData(0, 24, 134)]   // Fire on Water x0.8, the defender's Wood Lv4 sub x1.4
	[InlineData(1, 0, 86)]     // Fire on Water x0.8, the attacker's Fire Lv1 sub x0.9
	public void SubAttributesScaleByLevel(int atkSub, int defSub, int dmg)
	{
		var b = new BattleBoard();
		Assert.Equal(dmg, Expect(b.Enemy(Fire, -1, 0, atkSub), b.Enemy(Water, -1, 0, defSub)));
	}

	[Theory]
	[InlineData(100, GameUtility.AttackType.Normal, false, (BuffType)0, 80)]        // minus Def 20
	[InlineData(100, GameUtility.AttackType.Normal, true, (BuffType)0, 130)]        // critical x1.5 before Def
	[InlineData(100, GameUtility.AttackType.Skill, true, (BuffType)0, 80)]          // skills never crit
	[InlineData(100, GameUtility.AttackType.Buff, false, (BuffType)0, 100)]         // poison ignores Def
	[InlineData(10, GameUtility.AttackType.Normal, false, (BuffType)0, 1)]          // never below 1
	[InlineData(100, GameUtility.AttackType.Normal, false, BuffType.DefUp, 40)]
	[InlineData(100, GameUtility.AttackType.Normal, false, BuffType.DefDown, 90)]
	[InlineData(100, GameUtility.AttackType.Normal, true, BuffType.Invincible, 0)]
	public void DefenceIsSubtractedThenScaledAndInvincibleTakesNothing(int dmg, GameUtility.AttackType type, bool critical, BuffType buff, int lost)
	{
		UnitController e = new BattleBoard().Enemy(Fire, -1, 0);   // enemies never dodge
		if (buff != 0) { e.Status = (int)buff; e.StatusVal[GameUtility.GetBuffTypeIndex(buff)] = 50; }

		Assert.Equal(lost, Hit(e, dmg, type, critical));
	}

	[Fact]
	public void PlayersDodgeOneHitInTenOrThreeInTenWhenItWouldKillAndEnemiesNever()
	{
		var b = new BattleBoard();
		UnitController p = b.Player(3000001, -1, 0), e = b.Enemy(Fire, -1, 0);
		Func<UnitController, int, int> dodged = (u, hp) => Enumerable.Range(0, 1000).Count(i => {
			u.Hp = hp; u.Dead = false;
			return Hit(u, 60) == 0;
		});
		UnityEngine.Random.seed = 9;

		Assert.InRange(dodged(p, 200), 70, 130);
		Assert.InRange(dodged(p, 30), 250, 350);
		Assert.Equal(0, dodged(e, 30));
	}

	[Theory]
	[InlineData(140, 0)]    // 70% is still the top band
	[InlineData(139, 1)]
	[InlineData(60, 1)]
	[InlineData(59, 2)]
	[InlineData(20, 2)]
	[InlineData(19, 3)]
	public void CriticalChanceFollowsTheHpBand(int hp, int band)
	{
		UnitController u = new BattleBoard().Player(3000001, -1, 0);
		u.Hp = hp;
		string[] bands = { "CriticalHp100to70Rate", "CriticalHp70to30Rate", "CriticalHp30to10Rate", "CriticalHp10to0Rate" };
		int[] saved = bands.Select(f => BattleBoard.Get<int>(Rules, f)).ToArray();
		Func<int, bool> critWhenOnlyBandIs = rate => {
			for (int i = 0; i < 4; i++) Rules.GetType().GetField(bands[i]).SetValue(Rules, i == band ? rate : 100 - rate);
			return (bool)BattleBoard.Call(u, "IsCritical");
		};
		try {
			Assert.True(critWhenOnlyBandIs(100));
			Assert.False(critWhenOnlyBandIs(0));
		} finally {
			for (int i = 0; i < 4; i++) Rules.GetType().GetField(bands[i]).SetValue(Rules, saved[i]);
		}
	}

	[Fact]
	public void DeckLeaderCoinUpSkillRaisesTheCoinsOfTheRun()
	{
		var play = GamePlayManager.Instance;
		int coins = play.TotalCoin;

		LeaderSkillHelper.Build().DoSetPlayer();
		play.AddUnitCoin(100);

		Assert.True(play.Player.IsStaticLeaderSkill);
		Assert.Equal(120, play.TotalCoin - coins);   // Coin Up 120%
	}

	[Theory]
	[InlineData(BuffType.AtkUp, 150, 0, 180)]
	[InlineData(BuffType.AtkUp, 80, 0, 120)]      // a leader never lowers attack
	[InlineData(BuffType.AtkUp, 150, 1, 120)]     // off while the leader skill waits its interval
	public void LeaderAttackUpAppliesOnlyWhenTheSkillIsActive(BuffType type, int val, int interval, int dmg)
	{
		var b = new BattleBoard();
		UnitController p = b.Player(3000001, -1, 0), e = b.Enemy(Fire, -1, 0);
		p.Model.LeaderStatus |= (int)type;
		p.Model.LeaderStatusVal[GameUtility.GetBuffTypeIndex(type), 0] = val;
		GamePlayManager.Instance.Player.LeaderSkillInterval = interval;
		try {
			Assert.Equal(dmg, Expect(p, e));
		} finally {
			GamePlayManager.Instance.Player.LeaderSkillInterval = 0;
		}
	}

	[Theory]
	[InlineData(5, true, 1.5f)]
	[InlineData(4, true, 1f)]     // below the leader's combo count
	[InlineData(5, false, 1f)]
	public void LeaderComboBonusStartsAtItsComboCount(int hits, bool combo, float rate)
	{
		UnitController p = new BattleBoard().Player(3000001, -1, 0);
		p.Model.LeaderStatus |= (int)BuffType.Combo;
		int i = GameUtility.GetBuffTypeIndex(BuffType.Combo);
		p.Model.LeaderStatusVal[i, 0] = 150;   // percent
		p.Model.LeaderStatusVal[i, 1] = 5;     // from this many hits
		Assert.Equal(rate, (float)BattleBoard.Call(p, "GetLeaderSkillComboRate", hits, combo));
	}

	[Theory]
	[InlineData(FieldItemAim.Attack, FieldItemType.Add, 150, 420)]    // (60 + 150) x 2 hits
	[InlineData(FieldItemAim.Attack, FieldItemType.Mul, 150, 180)]
	[InlineData(FieldItemAim.Attack, FieldItemType.Over, 150, 300)]
	[InlineData(FieldItemAim.Def, FieldItemType.Add, 30, 120)]        // not for the attacker
	public void AttackFloorItemsAddMultiplyOrOverrideTheAttack(FieldItemAim aim, FieldItemType type, int val, int dmg)
	{
		var b = new BattleBoard();
		UnitController a = b.Enemy(Fire, -1, 0);
		BattleBoard.Item.On(a, aim, type, val);
		Assert.Equal(dmg, Expect(a, b.Enemy(Fire, -1, 0)));
	}

	[Theory]
	[InlineData(FieldItemAim.Def, FieldItemType.Add, 30, 50)]     // Def 20 + 30
	[InlineData(FieldItemAim.Def, FieldItemType.Over, 0, 100)]
	[InlineData(FieldItemAim.Def, FieldItemType.Mul, 50, 40)]     // (100 - 20) x 50%
	[InlineData(FieldItemAim.Dodge, FieldItemType.Over, 100, 0)]
	[InlineData(FieldItemAim.Dodge, FieldItemType.Add, 0, 80)]    // an enemy's chance stays 0
	public void DefenceAndDodgeFloorItemsOnTheDefender(FieldItemAim aim, FieldItemType type, int val, int lost)
	{
		UnitController e = new BattleBoard().Enemy(Fire, -1, 0);
		BattleBoard.Item.On(e, aim, type, val);
		Assert.Equal(lost, Hit(e, 100));
	}

	[Fact]
	public void CriticalFloorItemOverridesTheChanceAndAddIsCappedAtEighty()
	{
		UnitController u = new BattleBoard().Player(3000001, -1, 0);
		Func<int> crits = () => Enumerable.Range(0, 400).Count(i => (bool)BattleBoard.Call(u, "IsCritical"));
		UnityEngine.Random.seed = 4;

		BattleBoard.Item.On(u, FieldItemAim.Critical, FieldItemType.Over, 100);
		Assert.Equal(400, crits());
		BattleBoard.Item.On(u, FieldItemAim.Critical, FieldItemType.Add, 100);   // 5% + 100 -> 80%
		Assert.InRange(crits(), 280, 360);
	}

	[Theory]
	[InlineData(3000001, GameUtility.UnitStand.Player, typeof(SkillAttackController), Skill.SkillKind.Atk, GameUtility.UnitStand.Enemy)]
	[InlineData(3000001, GameUtility.UnitStand.Enemy, typeof(SkillAttackController), Skill.SkillKind.Atk, GameUtility.UnitStand.Player)]
	[InlineData(3000004, GameUtility.UnitStand.Player, typeof(SkillRecoveryController), Skill.SkillKind.Recovery, GameUtility.UnitStand.Player)]
	public void SkillMasterPicksTheControllerKindAndTargetSide(int id, GameUtility.UnitStand stand, Type controller, Skill.SkillKind kind, GameUtility.UnitStand target)
	{
		var b = new BattleBoard();
		UnitController u = stand == GameUtility.UnitStand.Player ? b.Player(id, -1, 0) : b.Enemy(id, -1, 0);
		SkillController skill = u.GetComponent<SkillController>();
		BattleBoard.Call(skill, "Start");

		Assert.Equal((controller, kind, target), (skill.GetType(), u.SKind, BattleBoard.Get<GameUtility.UnitStand>(skill, "targetStand")));
	}

	[Fact]
	public void SkillIsReadyOnTheTurnItsPointsRunOut()
	{
		UnitController u = new BattleBoard().Enemy(3000001, -1, 0);   // Strike: 4 turns
		var ready = new List<bool>();
		for (int turn = 0; turn < 6; turn++) {
			ready.Add(u.StartTurn(GameUtility.UnitStand.Enemy));
			u.EndTurn(GameUtility.UnitStand.Enemy);
		}
		Assert.Equal(new[] { false, false, false, false, true, false }, ready);
		Assert.Equal(0, u.SkillPoint);
	}

	/// <summary>A heal whose range (TL and T) meets only the non-anchor cells of a large ally, (1,1) and (1,2),
	/// still heals it: from a unit (2,2) and from a large unit (2,2)-(3,3).</summary>
	[Theory]
	[InlineData(typeof(SkillRecoveryController))]
	[InlineData(typeof(LargeSkillRecoveryController))]
	public void HealReachesALargeAllyThroughAnyOfItsCells(Type controller)
	{
		var b = new BattleBoard();
		UnitController healer = b.Player(3000004, -1, 0), big = b.Player(3000001, -1, 0);   // Aqua Pup heals its own side
		BattleBoard.Set(big.Model, "size", GameUtility.Size.Large);
		if (controller == typeof(LargeSkillRecoveryController)) BattleBoard.Set(healer.Model, "size", GameUtility.Size.Large);
		BattleBoard.Call(b.Root, "SetUnitObject", healer, 2, 2);
		BattleBoard.Call(b.Root, "SetUnitObject", big, 0, 1);
		big.Hp = 1;
		var heal = (SkillController)healer.gameObject.AddComponent(controller);
		heal.Build(new SkillMasterModel { rge = 2 | 4, prm1 = 30, prm2 = 1 });   // 30% of max HP
		BattleBoard.Call(heal, "Start");
		BattleBoard.Set(heal, "unitRoot", b.Root);
		BattleBoard.Set(heal, "checkFlg", new bool[GameUtility.FIELD_COL, GameUtility.FIELD_ROW]);

		// The heal effect's prefab is not shipped: the first heal adds its HP, then stops at the effect.
		Record.Exception(() => BattleBoard.Call(heal, "PlayAction"));

		Assert.Equal(1 + (int)(big.MaxHp * 0.3f), big.Hp);
	}

	[Fact]
	public void ComboReceivedIsForgottenWhenTheUnitsOwnTurnEnds()
	{
		UnitController u = new BattleBoard().Enemy(Fire, -1, 0);
		u.ReceiveMaxCombo = 3;
		u.EndTurn(GameUtility.UnitStand.Player);
		Assert.Equal(3, u.ReceiveMaxCombo);
		u.EndTurn(GameUtility.UnitStand.Enemy);
		Assert.Equal(0, u.ReceiveMaxCombo);
	}

	/// <summary>The battle's fade mask: a flash during the fade-in, whose end starts another fade; each fade still ends.</summary>
	[Fact]
	public void FadeStartedByAFadesEndAndAFadeOverlappedByAFlashStillFinish()
	{
		var go = new GameObject("FadeMask");
		go.AddComponent<tk2dSlicedSprite>();
		var mask = go.AddComponent<FadeMaskController>();
		bool done = false;
		mask.FadeIn(() => mask.FadeIn(() => done = true));
		mask.DoFlash(Color.red);

		World.Wait(() => done, 5);
		Assert.False(go.activeSelf);
	}

	/// <summary>The touch input manager after a scene change: a new one that wakes is found again.</summary>
	[Fact]
	public void InputManagerIsFoundAgainWhenANewOneWakesAfterTheLast()
	{
		var old = new GameObject("Input").AddComponent<BriterenInputManager>();
		UnityEngine.Object.Destroy(old.gameObject);
		World.Tick(1);
		Assert.Null(BriterenInputManager.Instance);

		var input = new GameObject("Input").AddComponent<BriterenInputManager>();
		Assert.Same(input, BriterenInputManager.Instance);
	}

	/// <summary>A middle area places a living enemy whose drawn block is full in the one cell left free, (3,3).</summary>
	[Fact]
	public void MiddleAreaPlacesALivingEnemyInTheLastFreeCell()
	{
		var b = new BattleBoard();
		for (int cell = 0; cell < 15; cell++) b.Player(Fire, cell / 4, cell % 4);
		GameUnitModel[] enemies = GamePlayManager.Instance.Enemy.Units(0);
		enemies[1].Dead = true;
		try {
			var placed = System.Threading.Tasks.Task.Run(() => Enumerable.Range(0, 8).Select(seed => {
				UnityEngine.Random.seed = seed;
				return ((GameUnitModel[,])BattleBoard.Call(b.Root, "GetMiddleUnits", false))[3, 3];
			}).ToArray());
			Assert.True(placed.Wait(10000), "the placement never ended");
			Assert.All(placed.Result, m => Assert.Same(enemies[0], m));
		} finally {
			enemies[1].Dead = false;
		}
	}
}
