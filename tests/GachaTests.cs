// Gacha by stones and by points (units added, stones/points from the reply), a draw refused when the box is full, and the prices the draws are checked against.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class GachaTests
{
	/// <summary>
	/// Cast to int so they can be used as InlineData arguments.
	/// </summary>
	const int PointGacha = (int)GameUtility.GachaId.NormalAndroid, Rare = (int)GameUtility.GachaId.RareAndroid, Rare11 = (int)GameUtility.GachaId.Rare11Android;

	/// <summary>The request as GachaTopController.TryStoneGacha / TryPointGacha build it.</summary>
	static (GachaRunResultModel, WWW_ERROR_CODE) Draw(int gacha, int count = 0)
	{
		var user = UserManager.Instance.User;
		// The client's current stones and points go with the request.
		var req = new GachaRunRequestParams { osType = (int)GameUtility.OSType.Android, gachaType = gacha, gCnt = count, mstone = user.Mstone, point = user.Point };
		// Ask gives back the reply model together with the error code.
		return World.Ask<GachaRunResultModel>((ok, no) => MenuManager.Instance.RequestGachaRun(req, ok, no, false));
	}

	/// <summary>
	/// Checks that every drawn unit is in the client's box under its muid, is marked Geted in the
	/// book and flagged new, that the reply is kept as GachaResult, and that the client's unit
	/// count matches the server's.
	/// </summary>
	static void AssertUnitsAdded(int uid, GachaRunResultModel res, int count, HashSet<int> owned)
	{
		var um = UserManager.Instance;
		Assert.Equal(count, res.units.Length);
		foreach (var unit in res.units)
		{
			Assert.Equal(unit.mid, um.User.GetUnit(unit.muid).Id);
			// New only if not already in the book, counting earlier units of the same draw.
			Assert.Equal(owned.Add(unit.mid), unit.IsNew);
			Assert.Equal(GameUtility.BookStatus.Geted, um.GetBookStatus(unit.mid));
			Assert.True(MenuManager.Instance.NewUnitContains(unit.muid));
		}
		Assert.Same(res, MenuManager.Instance.GachaResult);
		Assert.Equal(World.OnServer(uid, u => u.Units.Count), um.User.UnitCount);
	}

	static HashSet<int> Owned()
	{
		// Taken before the draw, so it holds only the ids already owned.
		return new HashSet<int>(UserManager.Instance.User.UnitTable.Values.Cast<UnitModel>().Select(x => x.Id));
	}

	[Fact]
	public void StoneGacha_Rare11AddsElevenUnitsAndSetsStones()
	{
		// Rare11 costs 50 when no bonus is on (see the Price cases), so 60 stones leave 10.
		int uid = World.SignIn(setUp: u => u.Mstone = 60);
		int points = UserManager.Instance.User.Point;
		// The client's own affordability check has to pass before the draw is tried.
		Assert.True(UserManager.Instance.StoneConsumable(UserManager.Instance.GetRare11GachaCost()));
		var owned = Owned();
		var (res, code) = Draw(Rare11);
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		AssertUnitsAdded(uid, res, 11, owned);
		Assert.Equal(10, UserManager.Instance.User.Mstone);
		Assert.Equal(points, UserManager.Instance.User.Point);
	}

	[Fact]
	public void PointGacha_DrawsTheChosenCountAndSetsPoints()
	{
		// With no bonus on, the point price is 300, so two draws take 700 to 100.
		int uid = World.SignIn(setUp: u => u.Point = 700);
		int stones = UserManager.Instance.User.Mstone;
		var owned = Owned();
		int price = UserManager.Instance.GetGpGachaCost();
		var (res, code) = Draw(PointGacha, 2);
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		AssertUnitsAdded(uid, res, 2, owned);
		Assert.Equal(700 - 2 * price, UserManager.Instance.User.Point);
		Assert.Equal(stones, UserManager.Instance.User.Mstone);
	}

	[Fact]
	public void RefusedDraw_CodeReachesTheCallerAndNothingIsAdded()
	{
		// The box limit equals the units already held, so any draw is over the limit.
		int uid = World.SignIn(setUp: u => u.MonMax = u.Units.Count);
		var user = UserManager.Instance.User;
		var before = (user.UnitCount, user.Mstone, user.Point);
		var (_, code) = Draw(Rare, 1);
		Assert.Equal(WWW_ERROR_CODE.GachaMonsterBoxFull, code);
		Assert.Equal(before, (user.UnitCount, user.Mstone, user.Point));
		// A refused draw leaves no result for the result screen.
		Assert.Null(MenuManager.Instance.GachaResult);
		Assert.Equal(before.UnitCount, World.OnServer(uid, u => u.Units.Count));
	}

	/// <summary>
	/// A bonus sets the price only while now lies between its begin and end. A bonus price of 0
	/// still gives the list price, and a bonus that has ended or not yet begun does too: Rare 5,
	/// Rare11 50, point 300.
	/// </summary>
	[Theory]
	[InlineData(Rare, 3, -1, 1, 3)]
	[InlineData(Rare, 0, -1, 1, 5)]
	[InlineData(Rare, 3, -2, -1, 5)]
	[InlineData(Rare11, 30, -1, 1, 30)]
	[InlineData(Rare11, 30, 1, 2, 50)]
	[InlineData(PointGacha, 200, -1, 1, 200)]
	[InlineData(PointGacha, 200, -2, -1, 300)]
	public void Price_ABonusOnNowOverridesTheListPrice(int gacha, int bonusPrice, int beginHours, int endHours, int expected)
	{
		World.SignIn();
		var um = UserManager.Instance;
		DateTime now = WWWManager.Instance.Now;
		// Bonus dates are yyMMddHHmmss strings built from the client's clock.
		var bonus = new GachaBonusModel { price = bonusPrice, beginAt = now.AddHours(beginHours).ToString("yyMMddHHmmss"), endAt = now.AddHours(endHours).ToString("yyMMddHHmmss") };
		if (gacha == Rare) um.User.RGacha = new RareGachaModel { bonuses = new[] { bonus } };
		if (gacha == Rare11) um.User.REGacha = new RareGachaModel { bonuses = new[] { bonus } };
		// The point gacha keeps its model and has only its bonuses replaced.
		if (gacha == PointGacha) um.User.FGacha.bonuses = new[] { bonus };
		int price = gacha == Rare ? um.GetRareGachaCost() : gacha == Rare11 ? um.GetRare11GachaCost() : um.GetGpGachaCost();
		Assert.Equal(expected, price);
	}
}
