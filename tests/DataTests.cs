// Master and user data downloaded into MasterManager and UserManager, all at once and by type.
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStandIn;
using Xunit;

public class DataTests
{
	static GameServer newer;

	/// <summary>A server whose data is newer than the seed's: normal dungeons (ver[0]) and units (ver[4]) at version 2,
	/// and stage 1's asset bundle at version 3.</summary>
	static GameServer Newer
	{
		get
		{
			if (newer != null) return newer;
			using var stream = typeof(GameServer).Assembly.GetManifestResourceStream("data.json");
			JsonNode data = JsonNode.Parse(stream);
			data["ver"][0] = 2;
			data["ver"][4] = 2;
			data["asset"]["stages"][0]["ver"] = 3;
			return newer = GameServer.Start(0, data.ToJsonString());
		}
	}

	/// <summary>A new device started against the server and logged in (its user set up with a first unit when asked):
	/// a session and no master or user data yet.</summary>
	static void LogIn(GameServer server, bool setUp = false)
	{
		World.Boot();
		WWWManager m = WWWManager.Instance;
		for (int i = 0; i < m.Domains.Length; i++) m.Domains[i] = m.AssetDomains[i] = server.Domain;
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => m.StartLogin(d)));
		if (setUp) Assert.Equal(WWW_ERROR_CODE.Normal, World.Send(WWWManager.GetOperation<WWWSetUserInfoOperation>(World.Call.None)));
	}

	/// <summary>The user data read (UserManager compares its ver[]), then the master operations UserManager queues.</summary>
	static string[] QueueOutdated()
	{
		UserManager.Instance.SetOperation();
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartOperations(d)));
		UserManager.Instance.UpdateMasterData();
		return WWWManager.Instance.pool.GetComponentsInChildren<WWWOperation>().Select(op => op.GetType().Name).ToArray();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MasterDataLandsAllAtOnceAndByType(bool allAtOnce)
	{
		LogIn(Newer, setUp: true);
		MasterManager master = MasterManager.Instance;
		if (allAtOnce)
		{
			// UserManager reads the user data; every client version is 0, so it loads the whole master data.
			UserManager.Instance.SetOperation();
			WWWManager.Instance.StartOperations(UserManager.Instance);
			World.Wait(() => !WWWManager.Instance.IsLoading);
		}
		else
		{
			UserManager.Instance.SetOperation();
			master.SetDungeonOperation(GameUtility.DungeonType.Normal);
			master.SetDungeonOperation(GameUtility.DungeonType.Special);
			master.SetDungeonOperation(GameUtility.DungeonType.Guerrilla);
			master.SetOperation<WWWFieldItemOperation>();
			master.SetOperation<WWWUnitOperation>();
			master.SetOperation<WWWLUnitOptOperation>();
			master.SetOperation<WWWSkillOperation>();
			master.SetOperation<WWWLeaderSkillOperation>();
			master.SetOperation<WWWLargeSkillOperation>();
			master.SetOperation<WWWSlateRewardOperation>();
			master.SetOperation<WWWAssetBundleMasterOperation>();
			master.SetOperation<WWWBonusDataOperation>();
			Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartOperations(d)));
		}
		Assert.Equal("Flame Pup", master.GetUnit(3000001).name);
		Assert.Equal(3000002, master.GetEvolutionUnit(3000001).id);
		Assert.Equal(new[] { 1000001, 1000002 }, master.GetDungeonList(GameUtility.DungeonType.Normal).Select(d => d.id));
		Assert.Equal(3, master.GetDungeon(1000001).floors.Length);
		Assert.Equal("Strike", master.GetSkill(4000001).name);
		Assert.Equal("Coin Up", master.GetLeaderSkill(4100001).name);
		Assert.Equal(2, master.GetFieldItem(3).term);
		Assert.Equal(3000010, master.GetSlateReward(3).reType);
		Assert.Equal(3, master.GetAssetBundleVersion(GameUtility.AssetBundleType.Stage, 1));
		Assert.NotNull(master.GetBonus(1000002, WWWManager.Instance.Now));
		Assert.Equal(new[] { 2, 1, 1, 1, 2, 1, 1, 1, 1, 1, 1 }, Enumerable.Range(0, (int)MasterDataType.Num).Select(i => master.GetVersion((MasterDataType)i)));

		UserManager users = UserManager.Instance;
		users.SetUpUserModel();
		Assert.Equal(StringUtility.DEFAULT_USER_NAME, users.User.Name);
		Assert.Equal(10000, users.User.Coin);
		Assert.Equal(10, users.User.Mstone);
		Assert.Equal(3000001, Assert.Single(users.User.Units).Id);
		Assert.Equal(users.User.Units[0].Uid, users.User.Deck.ActiveDeck[0]);
		Assert.Equal(GameUtility.BookStatus.Geted, users.GetBookStatus(3000001));
		Assert.Equal(21, users.GetStamina());
		Assert.False(users.GetDungeon(1000001).GetFloor(2000001).Cleared);
	}

	[Fact]
	public void OutdatedTypesChooseAllMasterOrOneOperationEach()
	{
		LogIn(World.Server);
		// Every client version is 0: the whole master data at once.
		Assert.Equal(new[] { "WWWAllMasterOperation" }, QueueOutdated());
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartOperations(d)));
		// The same versions: nothing is outdated, only the limited bonuses are read again.
		Assert.Equal(new[] { "WWWBonusDataOperation" }, QueueOutdated());
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartOperations(d)));
		// A server with newer normal dungeons and units: one operation for each, and the bonuses.
		WWWManager m = WWWManager.Instance;
		for (int i = 0; i < m.Domains.Length; i++) m.Domains[i] = Newer.Domain;
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => m.StartLogin(d)));
		Assert.Equal(new[] { "WWWDungeonOperation", "WWWUnitOperation", "WWWBonusDataOperation" }, QueueOutdated());
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => WWWManager.Instance.StartOperations(d)));
		Assert.Equal(2, MasterManager.Instance.GetVersion(MasterDataType.NDungeon));
		Assert.Equal(2, MasterManager.Instance.GetVersion(MasterDataType.Unit));
		Assert.Equal(1, MasterManager.Instance.GetVersion(MasterDataType.Skill));
	}
}

