// Stand-in for the game's server: its data file, the plain rules (levels, classes, stamina) and the reply shapes the client reads.
using System.Text.Json.Nodes;

namespace GameServerStandIn;

public sealed partial class GameServer
{
	JsonObject data;
	readonly Dictionary<int, JsonObject> unitM = new(), skillM = new(), dungM = new(), gachaM = new();
	readonly Dictionary<int, (JsonObject Dung, JsonObject Floor)> floorM = new();
	int nextUid = 100, nextMail = 1;
	long nextGuild = 100, nextMailId = 1;
	static readonly string[] dungeonKinds = { "t_dungeon", "n_dungeon", "s_dungeon", "g_dungeon" };

	JsonArray A(string key) => data[key].AsArray();
	JsonObject Rules => data["rules"].AsObject();
	int Rule(string key) => (int)Rules[key];
	static int I(JsonNode o, string key) => o?[key] is JsonNode n ? (int)n : 0;
	static JsonArray Arr(IEnumerable<int> xs) => new(xs.Select(x => (JsonNode)x).ToArray());
	static JsonArray Arr(IEnumerable<JsonNode> xs) => new(xs.ToArray());
	static string Date(DateTime t) => t.ToString("yyMMddHHmmss");
	static long LDate(DateTime t) => long.Parse(Date(t));
	static string Hash() => Guid.NewGuid().ToString("N");

	/// <summary>Reads the data file and completes every record from "defaults", so each reply carries every
	/// field of the client's model.</summary>
	void LoadData(string json)
	{
		data = JsonNode.Parse(json).AsObject();
		var def = data["defaults"].AsObject();
		void Fill(JsonObject o, string kind, int seq)
		{
			if (seq > 0 && !o.ContainsKey("seq")) o["seq"] = seq;
			foreach (var kv in def[kind].AsObject())
				if (!o.ContainsKey(kv.Key)) o[kv.Key] = kv.Value?.DeepClone();
		}
		int n = 0;
		foreach (JsonObject u in A("units")) { Fill(u, "unit", ++n); unitM[I(u, "id")] = u; }
		foreach (JsonObject s in A("skills")) { Fill(s, "skill", 0); skillM[I(s, "id")] = s; }
		foreach (JsonObject s in A("largeSkills")) Fill(s, "skill", 0);
		foreach (JsonObject s in A("leaderSkills")) Fill(s, "leaderSkill", 0);
		foreach (string kind in new[] { "battleRewards", "classRewards", "guildRewards" })
			foreach (JsonObject r in A(kind)) Fill(r, "reward", 0);
		foreach (JsonObject l in A("loginItems")) Fill(l, "loginItem", 0);
		foreach (JsonObject l in A("totalLoginItems")) Fill(l, "loginItem", 0);
		foreach (JsonObject g in A("gachas")) gachaM[I(g, "id")] = g;
		foreach (string kind in dungeonKinds) {
			n = 0;
			foreach (JsonObject d in A(kind)) {
				Fill(d, "dungeon", ++n);
				dungM[I(d, "id")] = d;
				int f = 0;
				foreach (JsonObject fl in d["floors"].AsArray()) {
					++f;
					if (!fl.ContainsKey("nFid")) fl["nFid"] = f;
					Fill(fl, "floor", f);
					fl["areaCnt"] = fl["areas"].AsArray().Count;
					foreach (JsonObject area in fl["areas"].AsArray()) {
						Fill(area, "area", 0);
						foreach (JsonObject e in area["units"].AsArray()) Fill(e, "enemy", 0);
					}
					floorM[I(fl, "id")] = (d, fl);
				}
			}
		}
		foreach (JsonObject s in A("users")) {
			var u = new User { Uid = I(s, "uid"), Duid = (string)s["duid"], Name = (string)s["name"], Attr = I(s, "attr"), SetUp = true,
				Tutorial = -1, Lv = I(s, "lv"), RgeBPoint = I(s, "rgeBPoint"), AvblBPoint = I(s, "avblBPoint"), MonMax = I(data["newUser"], "monMax"), AccessedAt = DateTime.Now };
			u.Exp = PlayerLvExp(u.Lv);
			u.BClass = ClassOf(u.RgeBPoint);
			foreach (JsonArray pair in s["units"].AsArray()) {
				var unit = NewUnit(u, (int)pair[0]);
				unit.Lv = Math.Min((int)pair[1], I(unitM[unit.Mid], "lvMax"));
				unit.Exp = UnitLvExp(unit.Mid, unit.Lv);
			}
			for (int i = 0; i < u.Deck.Length && i < u.Units.Count; i++) u.Deck[i] = u.Units[i].Muid;
			Users[u.Uid] = u;
			nextUid = Math.Max(nextUid, u.Uid + 1);
		}
		foreach (JsonObject s in A("guilds")) {
			var g = new Guild { Id = I(s, "id"), Name = (string)s["name"], MasterUid = I(s, "master"), CreatedAt = DateTime.Now };
			foreach (JsonNode m in s["members"].AsArray()) Join(g, Users[(int)m]);
			Guilds[g.Id] = g;
			nextGuild = Math.Max(nextGuild, g.Id + 1);
		}
	}

	// ---- plain rules ----

	/// <summary>Experience a unit has at a level, as the client computes it (UnitMasterModel.GetExpOfLv).</summary>
	int UnitLvExp(int mid, int lv) => (int)((float)Math.Pow(lv + 1, 3) * (I(unitM[mid], "cexp") * 0.01f) + 0.5f);
	static int PlayerLvExp(int lv) => 20 * (lv - 1) * lv;
	static int StaMax(int lv) => 20 + lv;
	static int CostMax(int lv) => 20 + 2 * lv;
	/// <summary>Battle points needed for a PvP class (1..16).</summary>
	static int ClassBP(int c) => 50 * (c - 1) * c;
	static int ClassOf(int bp) { int c = 1; while (c < 16 && ClassBP(c + 1) <= bp) c++; return c; }
	/// <summary>Guild nurture experience needed for a level (1..33).</summary>
	static int NurtureExp(int lv) => 50 * (lv - 1) * lv;

	static int Stamina(User u)
	{
		var now = DateTime.Now;
		return u.StaFull <= now ? StaMax(u.Lv) : StaMax(u.Lv) - (int)Math.Ceiling((u.StaFull - now).TotalMinutes / 6);
	}

	void UnitLevel(Unit x)
	{
		int max = I(unitM[x.Mid], "lvMax");
		while (x.Lv < max && UnitLvExp(x.Mid, x.Lv + 1) <= x.Exp) x.Lv++;
	}

	Unit NewUnit(User u, int mid)
	{
		var x = new Unit { Muid = u.NextMuid++, Mid = mid, Exp = UnitLvExp(mid, 1) };
		u.Units.Add(x);
		u.Books[mid] = 2;
		return x;
	}

	User NewUser(string duid)
	{
		var n = data["newUser"];
		var u = new User { Uid = nextUid++, Duid = duid, Coin = I(n, "coin"), Point = I(n, "point"), Mstone = I(n, "mstone"),
			BTicket = I(n, "bTicket"), StaDrug = I(n, "staDrug"), MonMax = I(n, "monMax"), AccessedAt = DateTime.Now };
		u.Dungeons[I(A("n_dungeon")[0], "id")] = new() { [I(A("n_dungeon")[0]["floors"][0], "id")] = new FloorState() };
		foreach (var m in n["mails"].AsArray()) PostMail(u, I(m, "type"), I(m, "bonusId"), I(m, "cnt"), (string)m["title"], (string)m["msg"]);
		Users[u.Uid] = u;
		return u;
	}

	/// <summary>The daily login bonus of a login count (1, 2, …): the login items in turn.</summary>
	JsonNode LoginItem(int cnt) => A("loginItems")[(cnt - 1) % A("loginItems").Count];

	/// <summary>The welcome bonus day of a login count: the count while a welcome item has that day, else 0.</summary>
	int WelcomeDay(int cnt) => A("welcomeItems").Any(x => I(x, "days") == cnt) ? cnt : 0;

	/// <summary>On a total-login day (a login count that a total-login item has), that item and the next; else none.</summary>
	JsonArray TotalLoginItems(int cnt) => Arr(A("totalLoginItems").SkipWhile(x => I(x, "days") != cnt).Take(2).Select(x => x.DeepClone()));

	Mail PostMail(User u, int type, int bonusId, int cnt, string title, string msg, int sUid = 0)
	{
		var m = new Mail { Id = nextMail++, Type = type, BonusId = bonusId, Cnt = cnt, Title = title ?? "", Msg = msg ?? "", SUid = sUid, CreatedAt = DateTime.Now };
		u.Mails.Add(m);
		return m;
	}

	/// <summary>Gives a bonus by its code (GameUtility.LoginBonusType: 400 point, 500 coin, 700 battle ticket,
	/// 800 stone, 900 stamina drug, 901 box space; above 10000 a unit id).</summary>
	void Give(User u, int code, int cnt, List<Unit> units)
	{
		switch (code) {
		case 400: u.Point += cnt; break;
		case 500: u.Coin += cnt; break;
		case 700: u.BTicket += cnt; break;
		case 800: u.Mstone += cnt; break;
		case 900: u.StaDrug += cnt; break;
		case 901: u.MonMax += cnt * Rule("boxStep"); break;
		default:
			if (unitM.ContainsKey(code)) for (int i = 0; i < Math.Max(cnt, 1); i++) units.Add(NewUnit(u, code));
			break;
		}
	}

	/// <summary>Gives a reward row {reNType, reNId, reNCnt} (GameUtility.RewardType: 1 unit, 2 coin, 3 point, 4 battle points).</summary>
	void GiveRewards(User u, JsonNode row, List<Unit> units)
	{
		for (int i = 1; i <= 5; i++) {
			int type = I(row, $"re{i}Type"), id = I(row, $"re{i}Id"), cnt = I(row, $"re{i}Cnt");
			if (type == 1) Give(u, id, cnt, units);
			else if (type == 2) u.Coin += cnt;
			else if (type == 3) u.Point += cnt;
			else if (type == 4) u.AvblBPoint += cnt;
		}
	}

	// ---- reply shapes ----

	static JsonObject UnitJ(Unit x) => new() {
		["mid"] = x.Mid, ["muid"] = x.Muid, ["monExp"] = x.Exp, ["monLv"] = x.Lv, ["monSlv"] = x.Slv,
		["bAttrExp"] = Arr(new int[5]), ["aAttrExp"] = Arr(new int[5]), ["sub1Attr"] = x.Sub1Attr, ["sub2Attr"] = x.Sub2Attr };

	static JsonArray UnitsJ(IEnumerable<Unit> xs) => Arr(xs.Select(x => (JsonNode)UnitJ(x)));

	/// <summary>The player's battle period (rewardRge): it runs from yesterday for 30 days.</summary>
	static (DateTime Begin, DateTime End) Period() => (DateTime.Today.AddDays(-1), DateTime.Today.AddDays(30));

	/// <summary>The LoadUserModel of getUserData.</summary>
	JsonObject UserData(User u)
	{
		var now = DateTime.Now;
		JsonArray Dungeons(Func<int, bool> kind) => Arr(u.Dungeons.Where(d => kind(d.Key)).Select(d => (JsonNode)new JsonObject {
			["dungId"] = d.Key,
			["floors"] = Arr(d.Value.Select(f => (JsonNode)new JsonObject { ["fid"] = f.Key, ["breaked"] = f.Value.Breaked ? 1 : 0, ["cleared"] = f.Value.Cleared ? 1 : 0 })) }));
		JsonObject Bonuses() => new() { ["bonuses"] = new JsonArray() };
		return new JsonObject {
			["name"] = u.Name, ["lv"] = u.Lv, ["exp"] = u.Exp, ["attr"] = u.Attr, ["costMax"] = CostMax(u.Lv), ["staMax"] = StaMax(u.Lv),
			["staRecTime"] = u.StaFull > now ? Date(u.StaFull) : "", ["staDrug"] = u.StaDrug, ["coin"] = u.Coin, ["point"] = u.Point,
			["mstone"] = u.Mstone, ["reviews"] = u.Reviews, ["slate"] = u.Slate, ["bTicket"] = u.BTicket, ["bDeck"] = Arr(u.Deck),
			["nowLvExp"] = PlayerLvExp(u.Lv), ["nextLvExp"] = PlayerLvExp(u.Lv + 1), ["rewardRge"] = new JsonObject { ["beginAt"] = Date(Period().Begin), ["endAt"] = Date(Period().End) },
			["slateReHis"] = Arr(u.SlateReHis), ["synBonuses"] = new JsonArray(),
			["lmsg"] = News, ["nLmsg"] = "", ["nLmsgDate"] = "", ["imsg"] = new JsonArray(), ["gmsg"] = "", ["nGmsg"] = "", ["nGmsgDate"] = "",
			["emsg"] = "", ["emsgBegin"] = "", ["emsgEnd"] = "",
			["fGacha"] = new JsonObject { ["id"] = 12131024, ["bonuses"] = new JsonArray() }, ["rGacha"] = Bonuses(), ["rEGacha"] = Bonuses(), ["eGacha"] = null,
			// The login items are the daily bonus in turn (lgcItems: today's and the next); in the first logins the welcome
			// items (lgwCnt: the day), and on a total-login day its item and the next (lgItems).
			["lgwCnt"] = WelcomeDay(u.LgCnt), ["lgwItems"] = A("welcomeItems").DeepClone(), ["lgcCnt"] = u.LgCnt,
			["lgcItems"] = u.LgCnt == 0 ? new JsonArray() : new JsonArray(LoginItem(u.LgCnt).DeepClone(), LoginItem(u.LgCnt + 1).DeepClone()),
			["lgCnt"] = u.LgCnt, ["lgItems"] = TotalLoginItems(u.LgCnt),
			["ver"] = A("ver").DeepClone(),
			["books"] = Arr(u.Books.Select(b => (JsonNode)new JsonObject { ["mid"] = b.Key, ["status"] = b.Value })),
			["units"] = UnitsJ(u.Units), ["monMax"] = u.MonMax,
			["dHash"] = u.Run?.Hash ?? "", ["dDungId"] = u.Run?.Dung ?? 0, ["dFid"] = u.Run?.Floor ?? 0,
			["bHash"] = u.Fight?.Hash ?? "", ["cDHash"] = u.ContHash ?? "",
			["gRules"] = new JsonArray(),
			["nDung"] = Dungeons(id => id < 1100000), ["sDung"] = Dungeons(id => id >= 1100000 && id < 1200000), ["gDung"] = Dungeons(id => id >= 1200000) };
	}

	/// <summary>The leader: the first unit of the last deck, else the first unit owned.</summary>
	static Unit Leader(User u) => u.GetUnit(u.Deck[0]) ?? u.Units.FirstOrDefault();
	int LeaderMid(User u) => Leader(u)?.Mid ?? 0;

	/// <summary>A user's last deck as PvP enemies (EnemyModel[], id 0 for an empty slot).</summary>
	JsonArray DeckEnemies(User u)
	{
		var units = u.Deck.Select(u.GetUnit).ToList();
		if (units.All(x => x == null)) units = u.Units.Take(4).ToList();
		return Arr(units.Select((x, i) => (JsonNode)new JsonObject {
			["id"] = x?.Mid ?? 0, ["lv"] = x?.Lv ?? 0, ["slv"] = x?.Slv ?? 0, ["pos"] = i, ["sub1Attr"] = x?.Sub1Attr ?? 0,
			["sub2Attr"] = x?.Sub2Attr ?? 0, ["award"] = 0, ["aType"] = 0, ["num"] = 0 }));
	}
}
