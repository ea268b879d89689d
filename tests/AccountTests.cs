// The account. Name change with its NG-word check, transfer code issued, device move imported.
using Xunit;

public class AccountTests
{
	[Fact]
	public void NameChangeReachesUserAndServer()
	{
		int uid = World.SignIn();
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Reply((ok, failed) => MenuManager.Instance.RequestChangeName("Mika", ok, failed, false)));
		Assert.Equal("Mika", UserManager.Instance.User.Name);
		Assert.Equal("Mika", World.OnServer(uid, u => u.Name));
	}

	[Theory]
	[InlineData("管理者", true)]
	[InlineData("Mika", false)]
	public void NgWordsAreRefusedAsNames(string name, bool refused)
	{
		Assert.Equal(refused, GameUtility.IsNgWord(name));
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
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Reply((ok, failed) => MenuManager.Instance.RequestGetMdCode(GameUtility.ExportTransferBackup(), ok, failed, false)));
		string code = World.OnServer(uid, u => u.MdCode);
		// The code dialog takes it (DialogManager.ShowInputMdCodeDialog).
		Assert.True(GameUtility.IsValidMdCodeString(code));

		// The new device: the shown user ID and the code (TitleController.OnSubmitUserId, OnSubmitMdCode, OnConfirmTransfer).
		World.Boot();
		int userId = GameUtility.UserIdDecode(GameUtility.UserIdEncode(uid));
		var certified = World.Answer<CertifyMdCodeResultModel>((ok, failed) => MenuManager.Instance.RequestCertifyMdCode(userId, code, ok, failed, false));
		Assert.Equal(user.Name, certified.name);
		var moved = World.Answer<MoveDeviceResultModel>((ok, failed) => MenuManager.Instance.RequestMoveDevice(userId, code, certified.hash, ok, failed, false));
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
		var (_, code) = World.Ask<CertifyMdCodeResultModel>((ok, failed) => MenuManager.Instance.RequestCertifyMdCode(1, "NOSUCHCODE", ok, failed, false));
		Assert.Equal(WWW_ERROR_CODE.MdCodeNotFound, code);
	}
}
