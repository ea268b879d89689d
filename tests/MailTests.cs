// Mail and gift bonuses, and the login bonus on a new login count.
using System;
using System.Linq;
using GameServerStandIn;
using Xunit;
using static World;

/// <summary>
/// Each test signs in a fresh player through World and reads the mail box through
/// MenuManager.Instance, checking the client's copy, the saved copy and the server's record against
/// one another.
/// </summary>
public class MailTests
{
	/// <summary>The menu's start (MenuSceneController → MenuManager.OnInitialize), then the mail check without its loading dialog.</summary>
	internal static MenuManager CheckMail()
	{
		MenuManager mm = MenuManager.Instance;
		mm.OnInitialize();
		bool done = false;
		mm.CheckMail(() => done = true, false);
		// Blocks until the check's callback sets done; without this wait the tests would read
		// Mails before the reply had filled it.
		World.Wait(() => done);
		return mm;
	}

	/// <summary>
	/// Single throws when no mail or more than one has the type, so callers rely on the box holding
	/// exactly one mail of that type.
	/// </summary>
	static UserMailModel Mail(int type) => MenuManager.Instance.Mails.Values.Single(m => m.mail.type == type).mail;

	[Fact]
	public void AMailBonusAndTheReviewGiftAreReceived()
	{
		int uid = World.SignIn();
		MenuManager mm = CheckMail();
		UserMailModel welcome = Mail((int)GameUtility.MailType.AllBonus);
		// The sign-up mail carries bonus 800, count 5, and is not yet offered (0).
		Assert.Equal((800, 5, 0), (welcome.bonusId, welcome.cnt, welcome.offered));

		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => mm.RequestBonusReceive(welcome.id, r => ok(), fail, false)));
		// Stones go from 10 to 15, the five the mail carried.
		Assert.Equal(15, UserManager.Instance.User.Mstone);
		Assert.Equal(1, mm.Mails[welcome.id].mail.offered);
		// The offered flag is changed both in the menu's box and in the saved copy.
		Assert.Equal(1, SaveManager.Instance.LoadMail(welcome.id).mail.offered);

		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => mm.RequestReceiveGift(r => ok(), fail, false)));
		// The review gift adds five more: 15 to 20.
		Assert.Equal(20, UserManager.Instance.User.Mstone);
		// Bit 0 of Reviews marks the review gift as taken.
		Assert.Equal(1, UserManager.Instance.User.Reviews & 1);
		Assert.Equal(20, OnServer(uid, u => u.Mstone));
	}

	[Fact]
	public void ALoginBonusIsDueOnANewLoginCountOnceAndArrivesByMail()
	{
		int uid = World.SignIn();
		MenuManager mm = MenuManager.Instance;
		mm.OnInitialize();
		Assert.Equal(1, UserManager.Instance.User.LgCnt);
		// The saved login-day count lags behind LgCnt until CheckLoginBonus runs.
		Assert.Equal(0, mm.LoginDays);

		// Due: the count is saved, and the bonus dialog opens (passed over here: dialogs are prefabs, not shipped).
		World.DismissDialogs();
		mm.CheckLoginBonus(null);
		Assert.Equal(1, SaveManager.Instance.LoadLoginDays());
		bool? shown = null;
		mm.CheckLoginBonus(b => shown = b);
		// shown is nullable, so this passes only if the callback ran and was handed false: a
		// second check on the same count finds nothing due.
		Assert.False(shown);

		// The next day: the login counts up, and that day's bonus arrives by mail.
		OnServer(uid, u => u.LastLogin = u.LastLogin.AddDays(-1));
		// The restart keeps the local save, so LoginDays still holds 1 from the first session
		// while the server's count becomes 2.
		World.Boot(keepSave: true);
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartLogin(d)));
		World.LoadUser();
		mm = CheckMail();
		Assert.Equal(2, UserManager.Instance.User.LgCnt);
		Assert.Equal(1, mm.LoginDays);
		World.DismissDialogs();
		mm.CheckLoginBonus(null);
		Assert.Equal(2, SaveManager.Instance.LoadLoginDays());

		// The first login's bonus mail is still in the box, so the highest id picks the newer one.
		UserMailModel bonus = mm.Mails.Values.Select(m => m.mail).Where(m => m.type == (int)GameUtility.MailType.LoginBonus).OrderBy(m => m.id).Last();
		Assert.Equal((400, 100), (bonus.bonusId, bonus.cnt));
		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => mm.RequestBonusReceive(bonus.id, r => ok(), fail, false)));
		Assert.Equal(700, UserManager.Instance.User.Point);
	}

	[Theory]
	[InlineData(1, WWW_ERROR_CODE.MailBonusAlreadyReceived)]
	[InlineData(2, WWW_ERROR_CODE.MailBonusAlreadyExpired)]
	public void AMailTheServerNoLongerOffersIsMarkedSoAndGivesNothing(int offered, WWW_ERROR_CODE refused)
	{
		int uid = World.SignIn();
		MenuManager mm = CheckMail();
		int id = Mail((int)GameUtility.MailType.AllBonus).id;
		// Only the server's copy changes here; the client's mail still reads 0 until the refused
		// request.
		OnServer(uid, u => u.Mails.Single(m => m.Id == id).Offered = offered);

		Assert.Equal(refused, Reply((ok, fail) => mm.RequestBonusReceive(id, r => ok(), fail, false)));
		// The refused request copies the server's value (1 received, 2 expired) into memory and
		// the save.
		Assert.Equal(offered, mm.Mails[id].mail.offered);
		Assert.Equal(offered, SaveManager.Instance.LoadMail(id).mail.offered);
		// Ten stones, the sign-up amount, untouched by the refusal.
		Assert.Equal(10, UserManager.Instance.User.Mstone);
	}

	[Theory]
	[InlineData(3000010, true)]
	[InlineData(3000001, false)]
	public void AUnitGiftJoinsTheBoxGetedAndNewOnlyIfNotGetedBefore(int mid, bool isNew)
	{
		int uid = World.SignIn(GameUtility.Attr.Fire);
		// Added before CheckMail so that the fetch brings the gift into the box.
		OnServer(uid, u => u.Mails.Add(new Mail { Id = 900001, Type = (int)GameUtility.MailType.AllBonus, BonusId = mid, Cnt = 1, Title = "t", Msg = "m", CreatedAt = DateTime.Now }));
		MenuManager mm = CheckMail();

		BonusReceiveResultModel got = null;
		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => mm.RequestBonusReceive(900001, r => { got = r; ok(); }, fail, false)));
		AddUnitModel unit = Assert.Single(got.units);
		Assert.Equal(isNew, unit.IsNew);
		Assert.Equal(mid, UserManager.Instance.User.GetUnit(unit.muid).Id);
		Assert.Equal(GameUtility.BookStatus.Geted, UserManager.Instance.GetBookStatus(mid));
		// Marked as new in the menu in both cases, whatever IsNew says.
		Assert.True(mm.NewUnitContains(unit.muid));
	}

	[Fact]
	public void MailsAndTheirStateAreKeptAfterRestart()
	{
		World.SignIn();
		MenuManager mm = CheckMail();
		int id = Mail((int)GameUtility.MailType.AllBonus).id;
		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => mm.RequestBonusReceive(id, r => ok(), fail, false)));
		int[] ids = mm.Mails.Keys.OrderBy(x => x).ToArray();

		// No CheckMail after this restart, so the box below is read from the save alone.
		World.Boot(keepSave: true);
		World.LoadUser();
		MenuManager.Instance.OnInitialize();
		Assert.Equal(ids, MenuManager.Instance.Mails.Keys.OrderBy(x => x));
		Assert.Equal(1, MenuManager.Instance.Mails[id].mail.offered);
	}

	[Fact]
	public void AFullMailBoxIsFetchedPageByPageAndKeepsTheNewestHundred()
	{
		int uid = World.SignIn();
		DateTime now = DateTime.Now;
		// 101 mails sent in the same second: a page that ends where it began is widened to reach the rest.
		OnServer(uid, u => u.Mails.AddRange(Enumerable.Range(0, GameUtility.MAIL_NUM_MAX + 1).Select(i =>
			new Mail { Id = 900000 + i, Type = (int)GameUtility.MailType.AllBonus, BonusId = 500, Cnt = 1, Title = "t", Msg = "m", CreatedAt = now })));
		MenuManager mm = CheckMail();

		// With MAIL_NUM_MAX of 100, ids 900001 to 900100 remain; 900000 and every other mail fall
		// out of the box.
		Assert.Equal(GameUtility.MAIL_NUM_MAX, mm.Mails.Count);
		Assert.Equal(Enumerable.Range(900001, GameUtility.MAIL_NUM_MAX), mm.Mails.Keys.OrderBy(x => x));
		Assert.Equal(Enumerable.Range(900001, GameUtility.MAIL_NUM_MAX), SaveManager.Instance.LoadMailIndex().OrderBy(x => x));
	}

	/// <summary>
	/// A new player's first logins are the welcome bonus's days (CheckLoginBonus opens its dialog on LgwCnt,
	/// which shows LgwItems); the fifth is also a total-login day (CheckTotalLoginBonus shows LgItems from the
	/// one reached). Each bonus arrives by mail.
	/// </summary>
	[Fact]
	public void ANewPlayerGetsTheWelcomeBonusAndTheTotalLoginBonusOnItsDay()
	{
		int uid = World.SignIn();
		UserModel user = UserManager.Instance.User;
		// A new player starts on welcome day 1 with seven welcome items and no total-login items.
		Assert.Equal((1, 7, 0), (user.LgwCnt, user.LgwItems.Length, user.LgItems.Length));
		Assert.Contains(CheckMail().Mails.Values, m => m.mail.type == (int)GameUtility.MailType.LoginBonus && m.mail.bonusId == user.LgwItems[0].bonusType && m.mail.cnt == user.LgwItems[0].cnt);

		// LgCnt 4 and a login pushed back a day make the next login the fifth.
		OnServer(uid, u => { u.LgCnt = 4; u.LastLogin = u.LastLogin.AddDays(-1); });
		World.Boot(keepSave: true);
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartLogin(d)));
		World.LoadUser();
		user = UserManager.Instance.User;
		Assert.Equal((5, 5), (user.LgCnt, user.LgwCnt));
		// The first item, days 5, is the one reached and supplies bonusType1 and cnt1 below.
		Assert.Equal(new[] { 5, 10 }, user.LgItems.Select(x => x.days));
		Assert.Contains(CheckMail().Mails.Values, m => m.mail.type == (int)GameUtility.MailType.LoginBonus && m.mail.bonusId == user.LgItems[0].bonusType1 && m.mail.cnt == user.LgItems[0].cnt1);
	}
}
