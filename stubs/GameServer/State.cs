// Stand-in for the game's server: the state it keeps in memory (users, their units, runs, mails; guilds).
namespace GameServerStandIn;

/// <summary>A unit a user owns (AddUnit shape: mid, muid, monExp, monLv, monSlv, sub attributes).</summary>
public sealed class Unit
{
	public int Muid, Mid, Lv = 1, Exp, Slv = 1, Sub1Attr, Sub2Attr;
}

public sealed class FloorState
{
	public bool Breaked, Cleared;
}

/// <summary>A dungeon floor that was broken (started) and not yet cleared or quit.</summary>
public sealed class Run
{
	public int Dung, Floor;
	public string Hash;
}

/// <summary>A PvP fight that was started and not yet finished.</summary>
public sealed class Fight
{
	public int Buid, Bet;
	public string Hash;
}

/// <summary>One of the three explore slots (seq 1..3).</summary>
public sealed class Explore
{
	public int Seq, Hour, Muid, GFlg = 1;
	public string Hash = "", BeginAt = "", EndAt = "";
	public DateTime End;
}

public sealed class Mail
{
	public int Id, Type, SUid, BonusId, Cnt, Offered;
	public string Title = "", Msg = "";
	public DateTime CreatedAt;
}

public sealed class User
{
	public int Uid;
	public string Duid = "", Sid = "", Name = "";
	/// <summary>-1 until setUserInfo has chosen the attribute.</summary>
	public int Attr = -1;
	/// <summary>false until setUserInfo (the user then has a first unit).</summary>
	public bool SetUp;
	/// <summary>GameUtility.TutorialState: 0 at the start, the last step reported, -1 when finished.</summary>
	public int Tutorial;
	public int Lv = 1, Exp, Point, Mstone, Reviews, Slate, BTicket, StaDrug, MonMax, NextMuid = 1, LgCnt;
	/// <summary>The floors cleared, each clear counted.</summary>
	public int Clears;
	public long Coin;
	/// <summary>When stamina is full again (6 minutes a point).</summary>
	public DateTime StaFull, AccessedAt, LastLogin;
	public List<Unit> Units = new();
	public Dictionary<int, int> Books = new();
	/// <summary>Dungeon id → floor id → state; a floor present is unlocked.</summary>
	public SortedDictionary<int, SortedDictionary<int, FloorState>> Dungeons = new();
	public List<int> SlateReHis = new();
	/// <summary>The last deck sent with a dungeon or fight (muids, 0 for an empty slot).</summary>
	public int[] Deck = new int[4];
	public Run Run;
	public string LastClearHash, ContHash;
	public Fight Fight;
	public Explore[] Explores = { new() { Seq = 1 }, new() { Seq = 2 }, new() { Seq = 3 } };
	public List<Mail> Mails = new();
	public int AvblBPoint, RgeBPoint, DailyBPoint, BClass = 1;
	/// <summary>The guild joined, or the guild asked to join while GuildSt has the joining bit (1).</summary>
	public long GuildId;
	public int GuildSt;
	public string SecretCode, MdCode, MdData, MdHash;
	public HashSet<string> Orders = new();
	/// <summary>The stone purchases paid: when, and the price in yen.</summary>
	public List<(DateTime At, int Yen)> Paid = new();

	public Unit GetUnit(int muid) => Units.FirstOrDefault(x => x.Muid == muid);
}

public sealed class Guild
{
	public long Id;
	public string Name = "";
	public int MasterUid, Auto;
	public List<int> Members = new();
	/// <summary>Join requests and invitations: the user and the id the client sends back as mailId.</summary>
	public List<(int Uid, long MailId)> Requests = new(), Invites = new();
	/// <summary>Nurture levels and experience, indexed by NurtureType - 1 (HP, Atk, Crit).</summary>
	public int[] NLv = { 1, 1, 1 }, NExp = { 0, 0, 0 };
	public int BPoint;
	public DateTime CreatedAt;
}
