// Slates collected in a dungeon and their rewards claimed.
using System;
using System.Linq;
using Xunit;
using static World;

public class SlateTests
{
	/// <summary>
	/// Sends a claim for reward reId through MenuManager and waits on World.Reply until it answers.
	/// The got callback sees the reply model before ok marks the request done, so a caller's
	/// variable is already set when Claim returns. The result is Normal on success, otherwise the
	/// failure code.
	/// </summary>
	static WWW_ERROR_CODE Claim(int reId, Action<ReceiveSlateRewardResultModel> got = null) =>
		Reply((ok, fail) => MenuManager.Instance.RequestReceiveSlateReward(reId, r => { got?.Invoke(r); ok(); }, fail, false));

	[Fact]
	public void SlatesCollectedInADungeonAreClaimedForTheirReward()
	{
		int uid = World.SignIn();
		DungeonTests.Break(1000001, 2000001);
		DungeonTests.InPlay();
		GamePlayManager gpm = GamePlayManager.Instance;

		// A slate is taken when a player's unit dies on it; an enemy's death takes none.
		gpm.GetSlate(GameUtility.UnitStand.Player);
		gpm.GetSlate(GameUtility.UnitStand.Enemy);
		gpm.GetSlate(GameUtility.UnitStand.Player);
		gpm.GetSlate(GameUtility.UnitStand.Player);
		// Of the four calls, only the three with a player unit count, so the run's total is 3.
		Assert.Equal(3, gpm.TotalSlate);
		DungeonTests.Clear();
		UserModel user = UserManager.Instance.User;
		// Clearing the dungeon carries the run's three slates into the user's Slate count.
		Assert.Equal(3, user.Slate);

		// The coin is read before the claim so the reward can be checked as a difference: reward 1
		// adds 1000.
		long coin = user.Coin;
		Assert.Equal(WWW_ERROR_CODE.Normal, Claim(1));
		Assert.Equal(coin + 1000, user.Coin);
		Assert.Equal(new[] { 1 }, user.SlateReHis);
		// The server agrees on coin, and Single throws unless the server's claim history holds
		// exactly one entry.
		Assert.Equal((coin + 1000, 1), OnServer(uid, u => (u.Coin, u.SlateReHis.Single())));
	}

	[Fact]
	public void ARefusedClaimChangesNothing()
	{
		// The user has three slates and reward 1 already claimed; with only three slates, reward 2
		// is refused with SlateLackError.
		SignIn(setUp: u => { u.Slate = 3; u.SlateReHis.Add(1); });
		UserModel user = UserManager.Instance.User;
		// Coin and Mstone are compared as one tuple, so a change to either fails the test.
		var before = (user.Coin, user.Mstone);

		Assert.Equal(WWW_ERROR_CODE.SlateLackError, Claim(2));
		Assert.Equal(new[] { 1 }, user.SlateReHis);
		Assert.Equal(before, (user.Coin, user.Mstone));
	}

	[Fact]
	public void AUnitRewardJoinsTheBoxAsNewAndGeted()
	{
		// Ten slates are enough for reward 3, whose reply carries a unit.
		SignIn(setUp: u => u.Slate = 10);
		ReceiveSlateRewardResultModel got = null;
		Assert.Equal(WWW_ERROR_CODE.Normal, Claim(3, r => got = r));

		Assert.True(got.unit.IsNew);
		// The reply's muid finds the new unit in the local box, and its master id is 3000010.
		Assert.Equal(3000010, UserManager.Instance.User.GetUnit(got.unit.muid).Id);
		Assert.Equal(GameUtility.BookStatus.Geted, UserManager.Instance.GetBookStatus(3000010));
		Assert.True(MenuManager.Instance.NewUnitContains(got.unit.muid));
		Assert.Equal(new[] { 3 }, UserManager.Instance.User.SlateReHis);
	}

	[Fact]
	public void TheReceivableCountShowsOnlyAChangeAndFollowsClaims()
	{
		SignIn(setUp: u => u.Slate = 6);
		MenuManager mm = MenuManager.Instance;
		mm.OnInitialize();
		// With six slates, the count is 2 straight after OnInitialize.
		Assert.Equal(2, mm.GetReceivableSlateRewardCount());
		mm.RenewalReceivableSlateRewardCount();
		// Renewal takes the current count as seen, so the getter reads 0 until something changes.
		Assert.Equal(0, mm.GetReceivableSlateRewardCount());

		Assert.Equal(WWW_ERROR_CODE.Normal, Claim(2));
		// Claiming reward 2 moves the count from 0 to 1.
		Assert.Equal(1, mm.GetReceivableSlateRewardCount());
	}
}
