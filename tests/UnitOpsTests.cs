// Fusion, evolution and selling through MenuManager, and the rules the unit screens check before asking.
using System.Linq;
using GameServerStandIn;
using Xunit;
using static World;

public class UnitOpsTests
{
	/// <summary>
	/// Read on every use, so after LoadUser it returns the reloaded model, not a stale one.
	/// </summary>
	static UserModel User { get { return UserManager.Instance.User; } }

	static int ExpAt(int mid, int lv)
	{
		// Builds a throwaway UnitModel at level lv and reads back the experience that level needs.
		return UnitModel.GetUnitModel(mid, 0, lv, 1, 0, 0, 0).GetExpOfLv(lv);
	}

	/// <summary>A unit of the given level put in the player's box on the server.</summary>
	static int Give(User u, int mid, int lv = 1)
	{
		// NextMuid is post-incremented, so each unit given gets a new id. Exp is set to match lv,
		// so level and experience agree from the start.
		var x = new Unit { Muid = u.NextMuid++, Mid = mid, Lv = lv, Exp = ExpAt(mid, lv) };
		u.Units.Add(x);
		return x.Muid;
	}

	static void SetLv(Unit x, int lv)
	{
		// Level and experience are always set together, so the server never holds a level that its
		// experience contradicts.
		x.Lv = lv;
		x.Exp = ExpAt(x.Mid, lv);
	}

	/// <summary>The composition screen's preview: the cost and the base with the materials' experience.</summary>
	static (int cost, UnitModel preview) Preview(UnitModel b, int[] mats)
	{
		// The base is cloned, so the preview leaves the real model untouched. Each material's
		// experience depends on the base's id through GetMaterialExp(b.Id).
		var preview = UnitModel.Clone(b);
		preview.AddExp(mats.Sum(m => User.GetUnit(m).GetMaterialExp(b.Id)));
		return (CompositeCalculator.CalcCost(b.Lv, mats.Length), preview);
	}

	[Fact]
	public void Fusion_RaisesTheBaseRemovesMaterialsAndSetsCoin()
	{
		int[] mats = null;
		// setUp runs on the server before the reload, so mats holds server muids. The base is then
		// the first local unit not among them.
		int uid = SignIn(GameUtility.Attr.Fire, u => mats = new[] { Give(u, 3000003, 2), Give(u, 3000007), Give(u, 3000001) });
		var b = User.UnitTable.Values.Cast<UnitModel>().First(x => !mats.Contains(x.Uid));
		long coin = User.Coin;
		var (cost, preview) = Preview(b, mats);
		int count = User.UnitCount;

		var (res, code) = Ask<CompositeResultModel>((ok, no) => MenuManager.Instance.RequestComposite(new CompositeRequestParams { baseUid = b.Uid, materialUids = mats }, ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code);

		var s = OnServer(uid, u => u.GetUnit(b.Uid));
		// Assert.Same shows that fusion updates the existing local UnitModel in place rather than
		// swapping in a new one.
		Assert.Same(b, User.GetUnit(b.Uid));
		Assert.Equal((s.Exp, s.Lv, s.Slv, s.Sub1Attr, s.Sub2Attr), (b.Exp, b.Lv, b.SLv, b.Sub1AttrValue, b.Sub2AttrValue));
		// The reply reports at least one level gained and exactly one skill level.
		Assert.True(res.upLv > 0 && res.upSlv == 1);
		Assert.Equal(preview.Lv, b.Lv);
		// The coin drops by exactly the cost the preview computed from the base level and the
		// three materials.
		Assert.Equal(coin - cost, User.Coin);
		Assert.Equal(OnServer(uid, u => u.Coin), User.Coin);
		Assert.All(mats, m => Assert.Null(User.GetUnit(m)));
		// All three materials leave the box, and no unit is added.
		Assert.Equal(count - 3, User.UnitCount);
	}

	[Fact]
	public void Fusion_StopsAtTheLevelCap()
	{
		int[] mats = null;
		int uid = SignIn(GameUtility.Attr.Fire, u =>
		{
			// Level 29 puts the base one level below the cap of 30.
			SetLv(u.Units[0], 29);
			// Enough experience for two levels more than the cap of 30.
			mats = new[] { Give(u, 3000003, 20), Give(u, 3000003, 20) };
		});
		var b = User.GetUnit(User.Deck.ActiveDeck[0]);
		var (_, preview) = Preview(b, mats);
		var (_, code) = Ask<CompositeResultModel>((ok, no) => MenuManager.Instance.RequestComposite(new CompositeRequestParams { baseUid = b.Uid, materialUids = mats }, ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		Assert.Equal(30, b.MaxLv);
		Assert.True(b.IsMaxLv);
		Assert.True(preview.IsMaxLv);
		// Excess experience past the cap leaves local and server Exp still equal.
		Assert.Equal(OnServer(uid, u => u.GetUnit(b.Uid).Exp), b.Exp);
	}

	[Fact]
	public void Evolution_ReplacesTheBaseInDeckBookAndFavourites()
	{
		int[] imps = null;
		int uid = SignIn(GameUtility.Attr.Holy, u =>
		{
			// Level 30 makes the base max level, which the evolution check requires.
			SetLv(u.Units[0], 30);
			imps = new[] { Give(u, 3000012), Give(u, 3000012), Give(u, 3000012) };
		});
		var b = User.GetUnit(User.Deck.ActiveDeck[0]);
		// One Glow Imp sits in another deck: the two free ones are chosen, one for each slot.
		User.Deck.SetDeck(2, 1, imps[0]);
		MenuManager.Instance.FavoriteUnitAdd(b.Uid);
		int count = User.UnitCount;

		// What UnitEvolutionViewController checks before it enables the button.
		var result = MasterManager.Instance.GetEvolutionUnit(b.Id);
		var evo = MenuUtility.GetUnitEvolutionModel(b.Id);
		// Only the first GetGupNum materials are used. Their consumable uids skip the decked imp
		// and give imps[1] and imps[2].
		int[] mats = evo.materials.Take(result.GetGupNum()).Select(m => m.consumableUid).ToArray();
		Assert.Equal(new[] { imps[1], imps[2] }, mats);
		Assert.True(b.IsMaxLv);
		Assert.True(User.Coin >= UnitModel.GetUnitEvolutionCost(result.rarity));
		Assert.True(UserManager.Instance.CanReplaceUnit(b.Uid, result.cost));

		var req = new EvolutionRequestParams { baseUid = b.Uid, materialUids = mats, resultUnitId = result.id };
		var (res, code) = Ask<EvolutionResultModel>((ok, no) => MenuManager.Instance.RequestEvolution(req, ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code);

		int evolved = res.unit.muid;
		Assert.Equal(3000011, User.GetUnit(evolved).Id);
		Assert.Null(User.GetUnit(b.Uid));
		Assert.All(mats, m => Assert.Null(User.GetUnit(m)));
		Assert.NotNull(User.GetUnit(imps[0]));
		// The base and two materials go and the evolved unit joins: -3 + 1 = -2.
		Assert.Equal(count - 2, User.UnitCount);
		Assert.Equal(evolved, User.Deck.ActiveDeck[0]);
		// The saved decks also carry the evolved uid, not just the in-memory deck.
		Assert.Contains(evolved, SaveManager.Instance.LoadDecks());
		Assert.Equal(GameUtility.BookStatus.Geted, UserManager.Instance.GetBookStatus(3000011));
		Assert.True(MenuManager.Instance.FavoriteUnitContains(evolved));
		Assert.False(MenuManager.Instance.FavoriteUnitContains(b.Uid));
		// Local coin matches the server's after the evolution cost is taken.
		Assert.Equal(OnServer(uid, u => u.Coin), User.Coin);
		Assert.Equal(evolved, OnServer(uid, u => u.Deck[0]));
	}

	[Theory]
	[InlineData("free")]
	[InlineData("decked")]
	[InlineData("favourite")]
	[InlineData("exploring")]
	public void EvolutionMaterial_InUseIsNotConsumed(string where)
	{
		int imp = 0;
		SignIn(GameUtility.Attr.Fire, u => imp = Give(u, 3000003));
		if (where == "decked") User.Deck.SetDeck(3, 2, imp);
		if (where == "favourite") MenuManager.Instance.FavoriteUnitAdd(imp);
		if (where == "exploring")
		{
			// The explore screen saves the slot with the unit chosen; the menu reloads slots from the save.
			SaveManager.Instance.SaveExplore(new ExploreStateModel { seq = 1, muid = imp, hour = 1, gFlg = 1 });
			MenuManager.Instance.LoadExplore();
		}
		// The first evolution material of 3000001 is 3000003, and the unit given is the only one
		// owned.
		var m = MenuUtility.GetUnitEvolutionModel(3000001).materials[0];
		Assert.Equal(3000003, m.mid);
		Assert.Equal(1, m.ownedCount);
		// A consumable uid is offered only when the unit is free; any use makes it 0 and raises
		// exactly one of the three counts.
		Assert.Equal(where == "free" ? imp : 0, m.consumableUid);
		Assert.Equal((where == "decked" ? 1 : 0, where == "exploring" ? 1 : 0, where == "favourite" ? 1 : 0), (m.deckedCount, m.exploreCount, m.favoriteCount));
	}

	[Fact]
	public void Evolution_RefusedWhenTheEvolvedUnitOverflowsADecksCost()
	{
		// Any deck counts, not only the active one.
		const int deck = 3;
		int[] others = null;
		SignIn(GameUtility.Attr.Holy, u => others = new[] { Give(u, 3000001), Give(u, 3000004), Give(u, 3000007) });
		var b = User.GetUnit(User.Deck.ActiveDeck[0]);
		// Slots 1 to 3 take the three other units, and slot 0 takes the base.
		for (int i = 0; i < 3; i++) User.Deck.SetDeck(deck, i + 1, others[i]);
		User.Deck.SetDeck(deck, 0, b.Uid);
		// Cost 6 + 5 + 5 + 5 fits the 22 of level 1; the evolved unit's 12 does not.
		Assert.Equal(21, User.GetCost(deck));
		// Swapping the base's cost of 6 for the evolved unit's 12 gives 21 - 6 + 12 = 27, which is
		// over 22, so the replacement is refused.
		Assert.False(UserManager.Instance.CanReplaceUnit(b.Uid, MasterManager.Instance.GetEvolutionUnit(b.Id).cost));
	}

	[Fact]
	public void Sell_SetsCoinFromTheReplyAndLosesTheUnits()
	{
		int[] sold = null;
		int uid = SignIn(GameUtility.Attr.Fire, u => sold = new[] { Give(u, 3000003, 3), Give(u, 3000007, 2) });
		long coin = User.Coin;
		int count = User.UnitCount;
		// The sell list's total is the sum of the units' prices.
		int price = sold.Sum(m => User.GetUnit(m).Sell);
		var (_, code) = Ask<SellResultModel>((ok, no) => MenuManager.Instance.RequestSell(new SellRequestParams { uids = sold }, ok, no, false));
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		// The coin rises by exactly that sum and matches the server's.
		Assert.Equal(coin + price, User.Coin);
		Assert.Equal(OnServer(uid, u => u.Coin), User.Coin);
		Assert.All(sold, m => Assert.Null(User.GetUnit(m)));
		Assert.Equal(count - 2, User.UnitCount);
	}

	[Theory]
	[InlineData("deck 3")]
	[InlineData("exploring")]
	public void SellList_LocksUnitsInAnyDeckOrExploring(string where)
	{
		int unit = 0, free = 0;
		// Two copies of the same master unit, so the lock must depend on the unit id, not the
		// kind.
		SignIn(GameUtility.Attr.Fire, u => { unit = Give(u, 3000003); free = Give(u, 3000003); });
		// Deck 3, slot 3: a deck other than the active one.
		if (where == "deck 3") User.Deck.SetDeck(3, 3, unit);
		if (where == "exploring")
		{
			SaveManager.Instance.SaveExplore(new ExploreStateModel { seq = 2, muid = unit, hour = 1, gFlg = 1 });
			MenuManager.Instance.LoadExplore();
		}
		// CommonUnitCellController.Setup marks a cell from these; the sell list refuses marked cells.
		Assert.True(User.IsDecked(unit) || MenuManager.Instance.IsExploring(unit));
		// The second copy stays free in both cases, so the first one's lock comes only from where
		// it was put.
		Assert.False(User.IsDecked(free) || MenuManager.Instance.IsExploring(free));
	}

	[Theory]
	[InlineData("fusion, coin short", WWW_ERROR_CODE.CompositeFailed)]
	[InlineData("evolution, wrong material", WWW_ERROR_CODE.EvolutionFailed)]
	[InlineData("sell, unit not owned", WWW_ERROR_CODE.SellFailed)]
	public void RefusedUnitOperation_CodeReachesTheCallerAndTheBoxStays(string what, WWW_ERROR_CODE expected)
	{
		int mat = 0;
		SignIn(GameUtility.Attr.Fire, u =>
		{
			SetLv(u.Units[0], 30);
			mat = Give(u, 3000006);
			// The fusion case leaves the coin one short of 3000; the fusion branch asserts this is
			// below the cost for one material.
			if (what.StartsWith("fusion")) u.Coin = 3000 - 1;
		});
		int b = User.Deck.ActiveDeck[0];
		// The box size, coin and base experience are captured so that any partial change can be
		// detected afterwards.
		var before = (User.UnitCount, User.Coin, User.GetUnit(b).Exp);
		WWW_ERROR_CODE code;
		if (what.StartsWith("fusion"))
		{
			// The composition screen keeps the button off when the cost is above the coin held.
			Assert.True(User.Coin < CompositeCalculator.CalcCost(User.GetUnit(b).Lv, 1));
			code = Ask<CompositeResultModel>((ok, no) => MenuManager.Instance.RequestComposite(new CompositeRequestParams { baseUid = b, materialUids = new[] { mat } }, ok, no, false)).Item2;
		}
		else if (what.StartsWith("evolution"))
		{
			// 3000006 is not the material this evolution asks for, so the server refuses the
			// request.
			var req = new EvolutionRequestParams { baseUid = b, materialUids = new[] { mat }, resultUnitId = 3000002 };
			code = Ask<EvolutionResultModel>((ok, no) => MenuManager.Instance.RequestEvolution(req, ok, no, false)).Item2;
		}
		else
		{
			// Muid 99999 is not owned. The whole sale is refused, so the owned unit mat stays in
			// the box too.
			code = Ask<SellResultModel>((ok, no) => MenuManager.Instance.RequestSell(new SellRequestParams { uids = new[] { mat, 99999 } }, ok, no, false)).Item2;
		}
		Assert.Equal(expected, code);
		// The refused request left the box size, coin and base experience unchanged.
		Assert.Equal(before, (User.UnitCount, User.Coin, User.GetUnit(b).Exp));
		Assert.NotNull(User.GetUnit(mat));
	}
}
