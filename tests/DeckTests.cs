// Decks, favourites, sort and filter kept by SaveManager, and still there after a restart.
using System.Linq;
using GameServerStandIn;
using Xunit;

/// <summary>
/// Each test signs in a fresh player, changes deck or menu state, then reloads or restarts and
/// checks what the save and the server hand back.
/// </summary>
public class DeckTests
{
	/// <summary>Units put in the player's box on the server (a setup step); returns their muids.</summary>
	static int[] GiveUnits(int uid, params int[] mids)
	{
		// Each mid gets the next muid from the server's counter, so the returned muids follow the
		// order of the arguments; the client sees the units only after the next LoadUser.
		return World.OnServer(uid, u => mids.Select(mid => { var x = new Unit { Muid = u.NextMuid++, Mid = mid }; u.Units.Add(x); return x.Muid; }).ToArray());
	}

	/// <summary>The program starts again on the same device: the save stays, the user is loaded.</summary>
	static void Restart()
	{
		// keepSave true keeps the device save, so whatever SaveManager wrote before survives the
		// restart.
		World.Boot(keepSave: true);
		World.LoadUser();
		// The menu reads favourites, sort keys and filter again here, so a restart without this
		// call would not show them.
		MenuManager.Instance.OnInitialize();
	}

	[Fact]
	public void DeckFavouriteSortAndFilterStayAfterRestart()
	{
		int uid = World.SignIn();
		int[] got = GiveUnits(uid, 3000002, 3000005);
		// Without this reload the client's box would not hold the two units just given on the
		// server.
		World.LoadUser();
		MenuManager mm = MenuManager.Instance;
		mm.OnInitialize();
		DeckModel deck = UserManager.Instance.User.Deck;
		int leader = deck.Decks[0, 0];

		deck.SetDeck(2, 1, got[0]);
		deck.ActiveDeckIndex = 2;
		mm.FavoriteUnitAdd(got[1]);
		mm.SortType = GameUtility.SortType.Lv;
		mm.SortType2 = GameUtility.SortType.Fav;
		// The filter is a bit mask with one bit per attribute, so only the Water bit is set.
		mm.FilterFlag = 1 << (int)GameUtility.Attr.Water;

		Restart();
		mm = MenuManager.Instance;
		deck = UserManager.Instance.User.Deck;
		Assert.Equal(2, deck.ActiveDeckIndex);
		Assert.Equal(new[] { leader, got[0], 0, 0 }, deck.ActiveDeck);
		Assert.True(mm.FavoriteUnitContains(got[1]));
		Assert.False(mm.FavoriteUnitContains(got[0]));
		Assert.Equal(GameUtility.SortType.Lv, mm.SortType);
		Assert.Equal(GameUtility.SortType.Fav, mm.SortType2);
		Assert.Equal(1 << (int)GameUtility.Attr.Water, mm.FilterFlag);
	}

	/// <summary>
	/// The three kinds of saved deck data that the load must reject.
	/// </summary>
	public enum BadDecks { TooShort, UnitNoLongerOwned, DeckWithoutLeader }

	[Theory]
	[InlineData(BadDecks.TooShort)]
	[InlineData(BadDecks.UnitNoLongerOwned)]
	[InlineData(BadDecks.DeckWithoutLeader)]
	public void BadSavedDecksAreRebuiltFromTheBoxAndSaved(BadDecks bad)
	{
		int uid = World.SignIn();
		int[] got = GiveUnits(uid, 3000002, 3000005);
		World.LoadUser();
		int first = UserManager.Instance.User.Deck.Decks[0, 0];
		// Set away from 0 so that the check for 0 after the reload shows the rebuild also resets
		// the active deck.
		UserManager.Instance.User.Deck.ActiveDeckIndex = 1;
		// Four decks of four slots laid out flat: entry i is deck i / 4, slot i % 4.
		int[] saved = { got[1], got[0], 0, 0, first, 0, 0, 0, first, 0, 0, 0, first, 0, 0, 0 };
		if (bad == BadDecks.TooShort) saved = saved.Take(15).ToArray();
		// got[1] is dropped on the server, so saved deck 0 names a unit the player no longer owns.
		if (bad == BadDecks.UnitNoLongerOwned) World.OnServer(uid, u => u.Units.RemoveAll(x => x.Muid == got[1]));
		// Entry 12 is deck 3, slot 0: the leader's slot.
		if (bad == BadDecks.DeckWithoutLeader) saved[12] = 0;
		SaveManager.Instance.SaveDecks(saved);

		World.Boot(keepSave: true);
		World.LoadUser();

		// The defaults: the first units by uid in deck 0, the first of them leading decks 1 to 3.
		int[] top = UserManager.Instance.User.Units.Select(x => x.Uid).OrderBy(x => x).Concat(new[] { 0, 0, 0 }).Take(4).ToArray();
		int[] expected = top.Concat(new[] { top[0], 0, 0, 0, top[0], 0, 0, 0, top[0], 0, 0, 0 }).ToArray();
		DeckModel deck = UserManager.Instance.User.Deck;
		Assert.Equal(expected, Enumerable.Range(0, 16).Select(i => deck.Decks[i / 4, i % 4]));
		Assert.Equal(0, deck.ActiveDeckIndex);
		// The rebuilt decks are written back to the save, not just kept in memory.
		Assert.Equal(expected, SaveManager.Instance.LoadDecks());
		Assert.Equal(0, SaveManager.Instance.LoadActiveDeckIndex());
	}

	[Fact]
	public void TheActiveDeckIsTheOneSentWithADungeon()
	{
		int uid = World.SignIn();
		int[] got = GiveUnits(uid, 3000002);
		World.LoadUser();
		DeckModel deck = UserManager.Instance.User.Deck;
		int leader = deck.Decks[0, 0];
		deck.SetDeck(3, 0, got[0]);
		// Slots 1 and 3 stay empty; the server should get this exact layout, gaps included.
		deck.SetDeck(3, 2, leader);
		deck.ActiveDeckIndex = 3;

		GamePlayManager.Instance.BreakDungeon(1000001, 2000001);
		// The break request is built and sent directly here, with no scene to take the reply.
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Send(WWWManager.GetOperation<WWWBreakDungeonOperation>(World.Call.None).Build()));

		// The server records the deck it was sent for the run.
		Assert.Equal(new[] { got[0], 0, leader, 0 }, World.OnServer(uid, u => u.Deck));
	}

	[Fact]
	public void AFavouriteRemovedStaysRemovedAfterRestart()
	{
		int uid = World.SignIn();
		int[] got = GiveUnits(uid, 3000002, 3000005);
		World.LoadUser();
		MenuManager mm = MenuManager.Instance;
		mm.OnInitialize();
		mm.FavoriteUnitAdd(got[0]);
		mm.FavoriteUnitAdd(got[1]);
		mm.FavoriteUnitRemove(got[0]);

		Restart();
		Assert.False(MenuManager.Instance.FavoriteUnitContains(got[0]));
		Assert.True(MenuManager.Instance.FavoriteUnitContains(got[1]));
	}

	[Fact]
	public void ASecondSortKeyEqualToTheFirstIsDroppedAtTheNextStart()
	{
		World.SignIn();
		MenuManager mm = MenuManager.Instance;
		mm.OnInitialize();
		mm.SortType2 = GameUtility.SortType.Atk;
		// The second key is set first, so both keys hold Atk in the save; only the load at the
		// next start puts the second key back to Num.
		mm.SortType = GameUtility.SortType.Atk;

		Restart();
		Assert.Equal(GameUtility.SortType.Atk, MenuManager.Instance.SortType);
		Assert.Equal(GameUtility.SortType.Num, MenuManager.Instance.SortType2);
	}
}

