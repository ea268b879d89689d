// Explore — state, go, acquire (SaveManager slots, rewards, the unit's exp and level), and the rules they rest on.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

public class ExploreTests
{
	static UserModel User { get { return UserManager.Instance.User; } }

	/// <summary>The server's slots saved by SaveManager, then read back by the menu (MenuManager.OnInitialize).</summary>
	static void LoadState()
	{
		Assert.Equal(WWW_ERROR_CODE.Normal, Ask<ExploreGetStateResultModel>((ok, no) => MenuManager.Instance.RequestExploreGetState(ok, no, false)).Item2);
		MenuManager.Instance.LoadExplore();
	}

	/// <summary>As UnitExploreViewController: the unit and hours chosen and saved, then the start.</summary>
	static WWW_ERROR_CODE Go(ExploreStateModel slot, int muid, int hours)
	{
		slot.muid = muid;
		slot.hour = hours;
		SaveManager.Instance.SaveExplore(slot);
		var code = Ask<ExploreGoResultModel>((ok, no) => MenuManager.Instance.RequestExploreGo(slot, ok, no, false)).Item2;
		if (code == WWW_ERROR_CODE.Normal) SaveManager.Instance.SaveExplore(slot);
		return code;
	}

	static void EndNow(int uid, int seq)
	{
		OnServer(uid, u => u.Explores[seq - 1].End = DateTime.Now.AddMinutes(-1));
	}

	static (ExploreAcquireResultModel res, int exp, int lv, WWW_ERROR_CODE code) Acquire(ExploreStateModel slot)
	{
		ExploreAcquireResultModel got = null;
		int exp = 0, lv = 0;
		WWW_ERROR_CODE? code = null;
		MenuManager.Instance.RequestExploreAcquire(slot, (r, e, l) => { got = r; exp = e; lv = l; code = WWW_ERROR_CODE.Normal; }, e => code = e, false);
		World.Wait(() => code != null);
		return (got, exp, lv, code.Value);
	}

	[Fact]
	public void Explore_StateGoAcquire()
	{
		int uid = World.SignIn();
		LoadState();
		var slot = MenuManager.Instance.Explore[0];
		Assert.Equal(new[] { 1, 2, 3 }, MenuManager.Instance.Explore.Select(x => x.seq));
		Assert.False(slot.IsExploring);

		var unit = User.GetUnit(User.Deck.ActiveDeck[0]);
		int lv = unit.Lv, exp = unit.Exp;
		Assert.Equal(WWW_ERROR_CODE.Normal, Go(slot, unit.Uid, 5));
		Assert.True(slot.IsExploring);
		Assert.False(slot.HasFinished);
		// Server dates and the clock offset are whole seconds.
		Assert.InRange(GameUtility.ParseDate(slot.endAt) - WWWManager.Instance.Now, TimeSpan.FromHours(4.9), TimeSpan.FromHours(5) + TimeSpan.FromSeconds(2));
		// The running slot is kept on the device: the menu finds it again in the save.
		MenuManager.Instance.LoadExplore();
		Assert.Equal(slot.hash, MenuManager.Instance.Explore[0].hash);
		Assert.True(MenuManager.Instance.IsExploring(unit.Uid));

		EndNow(uid, 1);
		slot = MenuManager.Instance.Explore[0];
		var (res, expDiff, lvDiff, code) = Acquire(slot);
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		Assert.True(slot.HasReceived);
		Assert.Equal(0, slot.hour);
		OnServer(uid, u =>
		{
			Assert.Equal((u.Coin, u.Point, u.BTicket), (User.Coin, User.Point, User.VsTicket));
			Assert.Equal((u.GetUnit(unit.Uid).Exp, u.GetUnit(unit.Uid).Lv), (unit.Exp, unit.Lv));
			Assert.Equal(u.Units.Count, User.UnitCount);
		});
		Assert.Equal((unit.Exp - exp, unit.Lv - lv), (expDiff, lvDiff));
		Assert.True(expDiff > 0 && lvDiff > 0);
		// Every fifth hour brings a unit; the other rewards carry none (muid 0) and add nothing.
		var got = res.explore.Where(r => r.unit.muid != 0).Select(r => r.unit).ToArray();
		Assert.Equal(5, res.explore.Length);
		var one = Assert.Single(got);
		Assert.Equal(one.mid, User.GetUnit(one.muid).Id);
		Assert.Equal(GameUtility.BookStatus.Geted, UserManager.Instance.GetBookStatus(one.mid));
		Assert.True(MenuManager.Instance.NewUnitContains(one.muid));

		// The state read again shows the slot free.
		LoadState();
		Assert.True(MenuManager.Instance.Explore[0].HasReceived);
		Assert.False(MenuManager.Instance.Explore[0].IsExploring);
	}

	[Theory]
	[InlineData("acquired before the end", WWW_ERROR_CODE.ExploreNowProcessing)]
	[InlineData("acquired twice", WWW_ERROR_CODE.ExploreAlreadyDone)]
	[InlineData("unit already out", WWW_ERROR_CODE.ExploreFailed)]
	public void RefusedExplore_CodeReachesTheCallerAndTheStateIsToBeRestored(string what, WWW_ERROR_CODE expected)
	{
		int uid = World.SignIn();
		LoadState();
		var slots = MenuManager.Instance.Explore;
		int muid = User.Deck.ActiveDeck[0];
		Assert.Equal(WWW_ERROR_CODE.Normal, Go(slots[0], muid, 1));
		var stale = new ExploreStateModel { seq = 1, hash = slots[0].hash, gFlg = 0 };
		if (what == "acquired twice")
		{
			EndNow(uid, 1);
			Assert.Equal(WWW_ERROR_CODE.Normal, Acquire(slots[0]).code);
		}
		var before = (User.Coin, User.Point, User.GetUnit(muid).Exp, User.UnitCount);
		var code = what == "unit already out" ? Go(slots[1], muid, 1) : Acquire(stale).code;
		Assert.Equal(expected, code);
		Assert.Equal(before, (User.Coin, User.Point, User.GetUnit(muid).Exp, User.UnitCount));
		Assert.False(stale.HasReceived);
		// The client marks its saved explore state for a fresh read from the server.
		Assert.Equal(1, PlayerPrefs.GetInt("RestoreExplore", 0));
	}

	[Theory]
	[InlineData(29, 1, false)]
	[InlineData(30, 1, true)]
	[InlineData(99, 3, false)]
	public void Slots_UnlockByPlayerRank(int rank, int slot, bool unlocked)
	{
		World.SignIn(setUp: u => u.Lv = rank);
		Assert.Equal(unlocked, MenuManager.Instance.IsExploreUnlocked(slot));
	}
}
