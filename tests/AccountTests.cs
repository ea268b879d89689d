// Job 19: the account. Name change with its NG-word check, secret code, transfer code issued, device move imported.
using System;
using Xunit;

public class AccountTests
{
	/// <summary>Runs a MenuManager request to its reply: the result, or the test fails with the error code.</summary>
	static T Reply<T>(Action<Action<T>, Action<WWW_ERROR_CODE>> request) where T : class
	{
		T result = null;
		WWW_ERROR_CODE? error = null;
		request(r => result = r, e => error = e);
		World.Wait(() => result != null || error != null);
		Assert.Null(error);
		return result;
	}

	[Fact]
	public void NameChangeReachesUserAndServer()
	{
		int uid = World.SignIn();
		Reply<string>((ok, failed) => MenuManager.Instance.RequestChangeName("Mika", () => ok("done"), failed, false));
		Assert.Equal("Mika", UserManager.Instance.User.Name);
		lock (World.Server.Lock) Assert.Equal("Mika", World.Server.Users[uid].Name);
	}

	[Theory]
	[InlineData("管理者", true)]
	[InlineData("admin", true)]
	[InlineData("Mika", false)]
	public void NgWordsAreRefusedAsNames(string name, bool refused)
	{
		Assert.Equal(refused, GameUtility.IsNgWord(name));
	}

	[Fact]
	public void SecretCodeIsTheAccountsOwn()
	{
		int uid = World.SignIn();
		string first = Reply<SecretCodeResultModel>((ok, failed) => MenuManager.Instance.RequestGetSecretCode(ok, failed, false)).sCode;
		string again = Reply<SecretCodeResultModel>((ok, failed) => MenuManager.Instance.RequestGetSecretCode(ok, failed, false)).sCode;
		Assert.False(string.IsNullOrEmpty(first));
		Assert.Equal(first, again);
		lock (World.Server.Lock) Assert.Equal(first, World.Server.Users[uid].SecretCode);
	}

	[Fact]
	public void TransferCodeMovesAccountAndLocalDataToNewDevice()
	{
		int uid = World.SignIn();
		UserModel user = UserManager.Instance.User;
		int unit = user.Units[0].Uid;
		MenuManager.Instance.FavoriteUnitAdd(unit);
		user.Deck.Decks[1, 2] = unit;
		user.Deck.IsDirty = true;
		UserManager.Instance.SaveDecks();
		SaveManager.Instance.SaveExtTutorialFlag(5);
		Reply<string>((ok, failed) => MenuManager.Instance.RequestGetMdCode(GameUtility.ExportTransferBackup(), () => ok("issued"), failed, false));
		string code;
		lock (World.Server.Lock) code = World.Server.Users[uid].MdCode;
		// The code dialog takes it (DialogManager.ShowInputMdCodeDialog).
		Assert.True(GameUtility.IsValidMdCodeString(code));

		// The new device: the shown user ID and the code (TitleController.OnSubmitUserId, OnSubmitMdCode, OnConfirmTransfer).
		World.Boot();
		int userId = GameUtility.UserIdDecode(GameUtility.UserIdEncode(uid));
		var certified = Reply<CertifyMdCodeResultModel>((ok, failed) => MenuManager.Instance.RequestCertifyMdCode(userId, code, ok, failed, false));
		Assert.Equal(user.Name, certified.name);
		var moved = Reply<MoveDeviceResultModel>((ok, failed) => MenuManager.Instance.RequestMoveDevice(userId, code, certified.hash, ok, failed, false));
		GameUtility.ImportTransferBackup(moved);
		Assert.Equal(5, SaveManager.Instance.LoadExtTutorialFlag());

		// Then the moved player logs in on the new device and finds its decks and favourites.
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartLogin(d)));
		Assert.Equal(uid, WWWManager.Instance.Uid);
		World.LoadUser();
		Assert.Equal(unit, UserManager.Instance.User.Deck.Decks[1, 2]);
		Assert.True(MenuManager.Instance.FavoriteUnitContains(unit));
	}

	[Fact]
	public void UnknownTransferCodeGivesServersError()
	{
		// Seed player 1 has issued no transfer code.
		World.Boot();
		CertifyMdCodeResultModel certified = null;
		WWW_ERROR_CODE? error = null;
		MenuManager.Instance.RequestCertifyMdCode(1, "NOSUCHCODE", r => certified = r, e => error = e, false);
		World.Wait(() => certified != null || error != null);
		Assert.Equal(WWW_ERROR_CODE.MdCodeNotFound, error);
	}
}
