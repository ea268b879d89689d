// The shop: stamina recovery, box extension, and stone purchases that the billing stand-in answers unpaid.
using System;
using System.Collections.Generic;
using Xunit;
using static World;

public class ShopTests
{
	/// <summary>A purchase through PurchaseManager, as the shop list starts it; its answers land here.</summary>
	sealed class Purchase
	{
		public bool Done;
		public string StoreError;
		public WWW_ERROR_CODE ApiError;
		public PurchaseMstoneResultModel Paid;

		public Purchase(string product)
		{
			PurchaseManager.Instance.PurchaseMstone(product, r => { Paid = r; Done = true; }, e => { ApiError = e; Done = true; },
				s => { StoreError = s; Done = true; }, s => { StoreError = s; Done = true; }, false);
			World.Wait(() => Done);
		}

		/// <summary>The retry after a server error: the same store purchase is sent again, answered to the first call's callbacks.</summary>
		public void Retry()
		{
			Done = false;
			PurchaseManager.Instance.PurchaseMstone(null, null, null, null, null, true);
			World.Wait(() => Done);
		}
	}

	/// <summary>PurchaseManager's check of unfinished store purchases; null when none is left.</summary>
	static (List<PurchaseMstoneResultModel> Credited, WWW_ERROR_CODE ApiError) CheckUnfinished()
	{
		bool done = false;
		List<PurchaseMstoneResultModel> credited = null;
		WWW_ERROR_CODE error = WWW_ERROR_CODE.Normal;
		PurchaseManager.Instance.CheckIncompletePurchase(l => { credited = l; done = true; }, e => { error = e; done = true; }, s => done = true);
		World.Wait(() => done);
		return (credited, error);
	}

	[Fact]
	public void StaminaByDrugBoxByStoneAndAnUnpaidPurchaseAddsNoStones()
	{
		int uid = World.SignIn(setUp: u => u.StaFull = DateTime.Now.AddMinutes(30));
		UserManager um = UserManager.Instance;
		Assert.False(um.IsStaminaMax());

		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => MenuManager.Instance.RequestRecoverStamina(true, ok, fail, false)));
		Assert.True(um.IsStaminaMax());
		Assert.Equal(um.GetStaminaMax(), um.GetStamina());
		Assert.Equal(0, um.User.StaDrug);
		Assert.Equal(10, um.User.Mstone);

		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => MenuManager.Instance.RequestExtMonsterBox(r => ok(), fail, false)));
		Assert.Equal(35, um.User.MonMax);
		Assert.Equal(9, um.User.Mstone);

		var bought = new Purchase("stone_006");
		Assert.NotNull(bought.StoreError);
		Assert.Null(bought.Paid);
		Assert.Equal(9, um.User.Mstone);
		Assert.Equal((0, 9, 35), OnServer(uid, u => (u.StaDrug, u.Mstone, u.MonMax)));
	}

	[Fact]
	public void StaminaByStoneCostsOneStoneHereAndOnTheServer()
	{
		int uid = World.SignIn(setUp: u => u.StaFull = DateTime.Now.AddMinutes(30));

		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => MenuManager.Instance.RequestRecoverStamina(false, ok, fail, false)));
		Assert.True(UserManager.Instance.IsStaminaMax());
		Assert.Equal((9, 1), (UserManager.Instance.User.Mstone, UserManager.Instance.User.StaDrug));
		Assert.Equal((9, 1), OnServer(uid, u => (u.Mstone, u.StaDrug)));
	}

	[Fact]
	public void ARefusedRecoveryChangesNothing()
	{
		World.SignIn(setUp: u => { u.StaFull = DateTime.Now.AddMinutes(30); u.StaDrug = 0; u.Mstone = 0; });
		UserManager um = UserManager.Instance;
		int stamina = um.GetStamina();

		Assert.Equal(WWW_ERROR_CODE.RecoverStaminaLackOfMstone, Reply((ok, fail) => MenuManager.Instance.RequestRecoverStamina(false, ok, fail, false)));
		Assert.Equal(stamina, um.GetStamina());
		Assert.Equal((0, 0), (um.User.StaDrug, um.User.Mstone));
	}

	[Fact]
	public void ARefusedBoxExtensionChangesNothing()
	{
		World.SignIn(setUp: u => { u.Mstone = 0; u.MonMax = 30; });

		Assert.Equal(WWW_ERROR_CODE.ExtendBoxLackOfMstone, Reply((ok, fail) => MenuManager.Instance.RequestExtMonsterBox(r => ok(), fail, false)));
		Assert.Equal((0, 30), (UserManager.Instance.User.Mstone, UserManager.Instance.User.MonMax));
	}

	[Fact]
	public void APaidPurchaseIsCreditedOnlyOnceTheServerVerifiesItsReceipt()
	{
		int uid = World.SignIn();
		GoogleIAB.TestPurchaseResult = new GooglePurchase { originalJson = "{\"productId\":\"stone_006\",\"orderId\":\"t5-a\"}", signature = "t5-signed" };
		try
		{
			var bought = new Purchase("stone_006");
			Assert.Equal(WWW_ERROR_CODE.PurchaseInvalidReceipt, bought.ApiError);
			Assert.Equal(10, UserManager.Instance.User.Mstone);
			// Not consumed: the check of unfinished purchases sends it again, and it is refused again.
			Assert.Equal(WWW_ERROR_CODE.PurchaseInvalidReceipt, CheckUnfinished().ApiError);
			Assert.Equal(10, UserManager.Instance.User.Mstone);

			World.Server.VerifyReceipt = (data, signature) => signature == "t5-signed";
			bought.Retry();
			Assert.Equal(16, bought.Paid.mstone);
			Assert.Equal(16, UserManager.Instance.User.Mstone);
			Assert.Equal(16, OnServer(uid, u => u.Mstone));
			// Consumed once credited: nothing is left to check.
			World.Tick(3);
			Assert.Equal((null, WWW_ERROR_CODE.Normal), CheckUnfinished());
		}
		finally
		{
			World.Server.VerifyReceipt = null;
			GoogleIAB.TestPurchaseResult = null;
			GoogleIAB.consumeProduct("stone_006");
			World.Tick(2);
		}
	}

	/// <summary>A purchase that the test's own call pays, with a receipt the server accepts.</summary>
	static Purchase PaidPurchase(string product)
	{
		GoogleIAB.TestPurchaseResult = new GooglePurchase { originalJson = "{\"productId\":\"" + product + "\",\"orderId\":\"paid-1\"}", signature = "paid" };
		World.Server.VerifyReceipt = (data, signature) => signature == "paid";
		try
		{
			return new Purchase(product);
		}
		finally
		{
			World.Server.VerifyReceipt = null;
			GoogleIAB.TestPurchaseResult = null;
			GoogleIAB.consumeProduct(product);
			World.Tick(2);
		}
	}

	/// <summary>
	/// The continue purchase of a player without stones, as PurchaseHelper.StartRetryPurchase runs it
	/// past its dialogs (prefabs): the retry product is valid, the list of the player's age band marks
	/// what would pass its monthly limit (under 16: 5000 yen, 4800 paid), and the paid stone continues.
	/// </summary>
	[Fact]
	public void TheContinueBuysItsStoneWithinTheMonthlyLimitOfAnUnder16Player()
	{
		World.SignIn(setUp: u => { u.Mstone = 0; u.Paid.Add((DateTime.Now, 4800)); });
		PurchaseManager pm = PurchaseManager.Instance;
		DungeonTests.Break(1000001, 2000001);
		DungeonTests.InPlay();

		Assert.Equal(WWW_ERROR_CODE.Normal, Reply((ok, fail) => pm.InitializeInventoryIfNeeded(ok, fail)));
		Assert.True(pm.IsProductValid(GameUtility.RETRY_PRODUCT_ID));
		Func<PurchaseModel[]> list = () => Answer<PurchaseGetListResultModel>((ok, fail) =>
			pm.RequestPurchaseGetList(GameUtility.AgeType.Under16, ok, fail, null, true, false)).purchases;
		Assert.Equal(new[] { (GameUtility.RETRY_PRODUCT_ID, true), ("stone_006", false), ("stone_012", false) }, Array.ConvertAll(list(), p => (p.key, p.CanMakePurchase)));

		Assert.Equal(1, PaidPurchase(GameUtility.RETRY_PRODUCT_ID).Paid.mstone);
		Assert.Equal(1, UserManager.Instance.MStone);
		Assert.False(list()[0].CanMakePurchase);
		Assert.Equal(WWW_ERROR_CODE.Normal, Run(d => GamePlayManager.Instance.StartContinue(d)));
	}

	[Fact]
	public void APaidBonusPackSendsItsBonusAsAPurchaseBonusMail()
	{
		World.SignIn();
		Assert.True(PaidPurchase("stone_012").Paid.HasBonus);

		// The mail with the bonus (the unit 3000011) is read as a purchase bonus.
		MailModel bonus = Assert.Single(MailTests.CheckMail().Mails.Values, m => m.mail.bonusId == 3000011 && m.mail.cnt == 1);
		Assert.Equal((int)GameUtility.MailType.PurchaseBonus, bonus.mail.type);
	}
}
