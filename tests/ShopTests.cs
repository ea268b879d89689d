// Job 15: the shop: stamina recovery, box extension, and stone purchases that the billing stand-in answers unpaid.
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
}
