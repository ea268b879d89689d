// Stand-in for the game's server: the user, master data, unit, gacha, dungeon, explore, mail, transfer and shop calls.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn;

public sealed partial class GameServer
{
	void Register()
	{
		// ---- login and user ----
		On("login", Login, false);
		On("register", r => {
			if (Users.Values.Any(x => x.Duid == r.S("duid"))) throw new ApiError(Err.AddedUserData);
			NewUser(r.S("duid"));
			return null;
		}, false);
		On("setUserInfo", SetUserInfo, false);
		On("getUserData", r => UserData(r.U));
		On("changeName", r => {
			if (r.S("name").Trim() == "") throw new ApiError(Err.NameChangeFailed);
			r.U.Name = r.S("name");
			if (r.F.ContainsKey("tutorial")) r.U.Tutorial = r.I("tutorial");
			return null;
		});
		On("recoverData", r => {
			// The device lost its resume data: the cut-off run or fight named by its hash is given up.
			if (r.U.Run != null && r.U.Run.Hash == r.S("dHash")) { r.U.Run = null; r.U.ContHash = null; }
			if (r.U.Fight != null && r.U.Fight.Hash == r.S("bHash")) r.U.Fight = null;
			return null;
		});
		On("getSecretCode", r => new JsonObject { ["sCode"] = r.U.SecretCode ??= Code(10) });
		On("recoverSta", RecoverStamina);
		On("extMonsterBox", r => {
			var u = r.U;
			if (u.Mstone < Rule("boxStones")) throw new ApiError(Err.ExtendBoxLackOfMstone);
			if (u.MonMax + Rule("boxStep") > Rule("boxLimit")) throw new ApiError(Err.ExtendBoxLimit);
			u.Mstone -= Rule("boxStones");
			u.MonMax += Rule("boxStep");
			return new JsonObject { ["monMax"] = u.MonMax };
		});
		On("receiveGift", r => {
			if ((r.U.Reviews & 1) != 0) throw new ApiError(Err.ReviewBonusAlreadyReceived);
			r.U.Reviews |= 1;
			r.U.Mstone += Rule("reviewStones");
			return new JsonObject { ["mstone"] = r.U.Mstone };
		});

		// ---- master data ----
		On("getAllMaster", r => {
			var o = new JsonObject();
			foreach (string kind in dungeonKinds) o[kind] = A(kind).DeepClone();
			foreach (string kind in new[] { "units", "largeUnits", "skills", "largeSkills", "leaderSkills", "fieldItems", "slateRewards", "asset", "bonuses" })
				o[kind] = data[kind].DeepClone();
			return o;
		});
		On("getDungeonData", r => {
			string kind = r.X(0) switch { "0" => "n_dungeon", "1" => "s_dungeon", "2" => "g_dungeon", _ => null };
			return kind == null ? null : new JsonObject { [kind] = A(kind).DeepClone() };
		});
		On("getUnitData", r => new JsonObject { ["units"] = A("units").DeepClone() });
		On("getLUnitOptData", r => new JsonObject { ["units"] = A("largeUnits").DeepClone() });
		On("getSkillData", r => new JsonObject { ["skills"] = A("skills").DeepClone() });
		On("getLargeSkillData", r => new JsonObject { ["skills"] = A("largeSkills").DeepClone() });
		On("getLeaderSkillData", r => new JsonObject { ["skills"] = A("leaderSkills").DeepClone() });
		On("getFieldItemData", r => new JsonObject { ["fieldItems"] = A("fieldItems").DeepClone() });
		On("getSlateReward", r => new JsonObject { ["slateRewards"] = A("slateRewards").DeepClone() });
		On("getAssetVer", r => data["asset"].DeepClone());
		On("getLimitedBonusData", r => new JsonObject { ["bonuses"] = A("bonuses").DeepClone() });

		// ---- units and gacha ----
		On("synthesisUnit", Synthesis);
		On("evolveUnit", Evolve);
		On("sellUnit", r => {
			var units = r.Ints("muids").Select(r.U.GetUnit).ToList();
			if (units.Count == 0 || units.Any(x => x == null) || units.Distinct().Count() != units.Count) throw new ApiError(Err.SellFailed);
			foreach (var x in units) {
				r.U.Coin += I(unitM[x.Mid], "sellk") * x.Lv;
				r.U.Units.Remove(x);
			}
			return new JsonObject { ["coin"] = r.U.Coin };
		});
		On("runGacha", Gacha);

		// ---- dungeons ----
		On("breakDungeon", BreakDungeon);
		On("breakDungeonRes", r => {
			var run = r.U.Run;
			if (run == null || run.Hash != r.S("hash") || run.Dung != r.I("dung") || run.Floor != r.I("floor")) throw new ApiError(Err.FailedBreakDungeon);
			return BreakReply(r.U);
		});
		On("clearDungeon", ClearDungeon);
		On("doContinue", r => {
			var u = r.U;
			if (u.Run == null || u.Run.Hash != r.S("dHash") || u.Mstone < Rule("continueStones")) throw new ApiError(Err.Exception);
			u.Mstone -= Rule("continueStones");
			u.ContHash = r.S("hash");
			return null;
		});
		On("quitDungeon", r => {
			if (r.U.Run == null || r.U.Run.Hash != r.S("hash")) throw new ApiError(Err.DungeonEscapeFailure);
			// area is the one the player quit or fell in (1, 2, …): the enemies of the areas up to it enter the book as Checked (1).
			foreach (var e in floorM[r.U.Run.Floor].Floor["areas"].AsArray().Take(r.I("area")).SelectMany(a => a["units"].AsArray()))
				if (unitM.ContainsKey(I(e, "id"))) r.U.Books.TryAdd(I(e, "id"), 1);
			r.U.Run = null;
			r.U.ContHash = null;
			return null;
		});

		// ---- explore ----
		On("getExploreState", r => new JsonObject { ["eTab"] = Arr(r.U.Explores.Select(e => (JsonNode)new JsonObject {
			["seq"] = e.Seq, ["hour"] = e.Hour, ["muid"] = e.Muid, ["hash"] = e.Hash, ["beginAt"] = e.BeginAt, ["endAt"] = e.EndAt, ["gFlg"] = e.GFlg })) });
		On("goExplore", r => {
			var e = r.U.Explores.FirstOrDefault(x => x.Seq == r.I("seq"));
			if (e == null || e.GFlg == 0 || r.I("hour") < 1 || r.U.GetUnit(r.I("muid")) == null
				|| r.U.Explores.Any(x => x.GFlg == 0 && x.Muid == r.I("muid"))) throw new ApiError(Err.ExploreFailed);
			var now = DateTime.Now;
			e.Hour = r.I("hour"); e.Muid = r.I("muid"); e.Hash = Hash(); e.GFlg = 0;
			e.End = now.AddHours(e.Hour); e.BeginAt = Date(now); e.EndAt = Date(e.End);
			return new JsonObject { ["hash"] = e.Hash, ["endAt"] = e.EndAt };
		});
		On("acquireExplore", AcquireExplore);

		// ---- mail and slates ----
		On("getUserMails", r => {
			DateTime since = ClientTime(r.X(0));
			int limit = int.TryParse(r.X(1), out var l) && l > 0 ? l : 100;
			return new JsonObject { ["mails"] = Arr(r.U.Mails.Where(m => m.CreatedAt >= since).OrderBy(m => m.CreatedAt).Take(limit).Select(m => (JsonNode)new JsonObject {
				["id"] = m.Id, ["type"] = m.Type, ["sUid"] = m.SUid, ["title"] = m.Title, ["msg"] = m.Msg, ["bonusId"] = m.BonusId,
				["cnt"] = m.Cnt, ["offered"] = m.Offered, ["createdAt"] = Date(m.CreatedAt) })) };
		});
		On("receiveNoticeBonus", ReceiveMail);
		On("receiveSlateReward", r => {
			var u = r.U;
			var reward = A("slateRewards").FirstOrDefault(s => I(s, "id") == r.I("reId")) ?? throw new ApiError(Err.Exception);
			if (u.SlateReHis.Contains(r.I("reId"))) throw new ApiError(Err.SlateRewardAlreadyReceived);
			if (u.Slate < I(reward, "sCnt")) throw new ApiError(Err.SlateLackError);
			var units = new List<Unit>();
			Give(u, I(reward, "reType"), I(reward, "reCnt"), units);
			u.SlateReHis.Add(r.I("reId"));
			return new JsonObject { ["slate"] = u.Slate, ["coin"] = (int)u.Coin, ["point"] = u.Point, ["mstone"] = u.Mstone, ["bTicket"] = u.BTicket,
				["staDrug"] = u.StaDrug, ["monMax"] = u.MonMax, ["unit"] = units.Count > 0 ? UnitJ(units[0]) : null };
		});

		// ---- transfer to another device ----
		On("getMdCode", r => {
			r.U.MdCode = Code(10);
			r.U.MdData = r.S("mData");
			r.U.MdHash = null;
			PostMail(r.U, 8, 0, 0, "", r.U.MdCode);
			return null;
		});
		On("certifyMdCode", r => {
			var u = MdUser(r);
			u.MdHash = Hash();
			return new JsonObject { ["hash"] = u.MdHash, ["name"] = u.Name, ["lv"] = u.Lv, ["mstone"] = u.Mstone };
		}, false);
		On("moveDevice", r => {
			var u = MdUser(r);
			if (u.MdHash == null || u.MdHash != r.S("hash")) throw new ApiError(Err.MdCodeHashExpired);
			u.Duid = r.S("duid");
			foreach (var other in Users.Values.Where(x => x != u && x.Duid == u.Duid)) other.Duid = "";
			u.Sid = "";
			u.MdCode = "used:" + u.MdCode;
			u.MdHash = null;
			return new JsonObject { ["mCv"] = r.I("cv"), ["mData"] = u.MdData ?? "" };
		}, false);

		// ---- shop ----
		On("getPurchaseList", r => {
			// The path ends with the monthly limit of the player's age band (0 for none): a product that would take
			// what the user paid this month past it is not purchasable (status 0).
			var now = DateTime.Now;
			int limit = int.TryParse(r.X(1), out var l) ? l : 0;
			int paid = r.U.Paid.Where(p => p.At.Year == now.Year && p.At.Month == now.Month).Sum(p => p.Yen);
			var list = A("purchases").DeepClone().AsArray();
			foreach (var p in list) if (limit > 0 && paid + I(p, "price") > limit) p["status"] = 0;
			return new JsonObject { ["purchases"] = list };
		});
		On("adrPurchaseMstone", Purchase);
		On("iosPurchaseMstone", Purchase);

		RegisterSocial();
	}

	/// <summary>Logs a device in; a device not seen before gets a new user (not yet set up: tutorial 0).</summary>
	JsonNode Login(Req r)
	{
		var u = Users.Values.FirstOrDefault(x => x.Duid != "" && x.Duid == r.S("duid")) ?? NewUser(r.S("duid"));
		var now = DateTime.Now;
		u.Sid = Hash();
		u.AccessedAt = now;
		if (u.SetUp && u.LastLogin.Date != now.Date) {
			// A new day: the login count goes up and that day's login bonus arrives by mail (type 7).
			u.LgCnt++;
			u.DailyBPoint = 0;
			// So do the day's welcome bonus in the first logins, and the total-login bonus on its day.
			foreach (var w in A("welcomeItems").Where(x => I(x, "days") == u.LgCnt)) PostMail(u, 7, I(w, "bonusType"), I(w, "cnt"), "", "");
			foreach (var t in A("totalLoginItems").Where(x => I(x, "days") == u.LgCnt)) PostMail(u, 7, I(t, "bonusType1"), I(t, "cnt1"), "", "");
			var item = LoginItem(u.LgCnt);
			PostMail(u, 7, I(item, "bonusType1"), I(item, "cnt1"), "", "");
			u.LastLogin = now;
		}
		return new JsonObject { ["uid"] = u.Uid, ["sid"] = u.Sid, ["time"] = Date(now), ["stg2"] = 0, ["tutorial"] = u.Tutorial };
	}

	/// <summary>Sets up the device's user: name, attribute and the first unit of that attribute. The tutorial
	/// field is UserTutorialModel.UserTutorialFlag: INIT (the lowest flag, 0 or 1) while the tutorial plays,
	/// TYPE_LAST (a higher flag) when it is skipped, which finishes it.</summary>
	JsonNode SetUserInfo(Req r)
	{
		var u = Users.Values.FirstOrDefault(x => x.Duid != "" && x.Duid == r.S("duid")) ?? NewUser(r.S("duid"));
		if (u.SetUp) throw new ApiError(Err.AddedUserData);
		int attr = Math.Clamp(r.I("attr"), 0, 4);
		u.SetUp = true;
		u.Name = r.S("name");
		u.Attr = attr;
		u.Tutorial = r.I("tutorial") <= 1 ? Math.Max(u.Tutorial, 200) : -1;
		var first = data["newUser"]["firstUnits"].AsArray();
		NewUnit(u, (int)first[Math.Min(attr, first.Count - 1)]);
		u.Deck[0] = u.Units[0].Muid;
		return null;
	}

	void Tutorial(Req r)
	{
		if (r.F.ContainsKey("tutorial") && r.U.Tutorial >= 0) r.U.Tutorial = Math.Max(r.U.Tutorial, r.I("tutorial"));
	}

	JsonNode RecoverStamina(Req r)
	{
		var u = r.U;
		if (Stamina(u) >= StaMax(u.Lv)) throw new ApiError(Err.RecoverStaminaFull);
		if (r.I("rType") == 1) {
			if (u.StaDrug < 1) throw new ApiError(Err.RecoverStaminaLackOfDrug);
			u.StaDrug--;
		} else {
			if (u.Mstone < Rule("recoverStones")) throw new ApiError(Err.RecoverStaminaLackOfMstone);
			u.Mstone -= Rule("recoverStones");
		}
		u.StaFull = DateTime.Now;
		return null;
	}

	/// <summary>Fusion: the materials are eaten, their experience goes to the base (1.2 times for the same
	/// attribute), a material with the base's skill raises its skill level, and coin is taken.</summary>
	JsonNode Synthesis(Req r)
	{
		var u = r.U;
		var b = u.GetUnit(r.I("base"));
		var mats = r.Ints("muids").Select(u.GetUnit).ToList();
		if (b == null || mats.Count == 0 || mats.Any(x => x == null || x == b) || mats.Distinct().Count() != mats.Count) throw new ApiError(Err.CompositeFailed);
		long cost = (long)b.Lv * 100 * mats.Count;
		if (u.Coin < cost) throw new ApiError(Err.CompositeFailed);
		var bm = unitM[b.Mid];
		int upExp = 0, upSlv = 0;
		foreach (var m in mats) {
			int exp = I(unitM[m.Mid], "mexp") * m.Lv;
			upExp += I(unitM[m.Mid], "attr") == I(bm, "attr") ? (int)(exp * 1.2f + 0.5f) : exp;
			if (I(bm, "skill") != 0 && I(unitM[m.Mid], "skill") == I(bm, "skill")) upSlv++;
			u.Units.Remove(m);
		}
		int lv = b.Lv, slv = b.Slv;
		b.Exp += upExp;
		UnitLevel(b);
		if (skillM.TryGetValue(I(bm, "skill"), out var skill)) b.Slv = Math.Min(b.Slv + upSlv, Math.Max(I(skill, "maxLv"), b.Slv));
		u.Coin -= cost;
		return new JsonObject { ["upExp"] = upExp, ["upLv"] = b.Lv - lv, ["upSlv"] = b.Slv - slv, ["bAttrExp"] = Arr(new int[5]),
			["aAttrExp"] = Arr(new int[5]), ["sub1Attr"] = b.Sub1Attr, ["sub2Attr"] = b.Sub2Attr, ["coin"] = u.Coin, ["bonus"] = 0 };
	}

	/// <summary>Evolution: the unit whose gupm is the base's id replaces the base; its gup1..4 are the
	/// materials; coin by the new unit's rarity (as UnitModel.GetUnitEvolutionCost).</summary>
	JsonNode Evolve(Req r)
	{
		var u = r.U;
		var b = u.GetUnit(r.I("base"));
		var mats = r.Ints("muids").Select(u.GetUnit).ToList();
		if (b == null || !unitM.TryGetValue(r.I("evo"), out var evo) || I(evo, "gupm") != b.Mid || mats.Any(x => x == null || x == b)
			|| mats.Distinct().Count() != mats.Count) throw new ApiError(Err.EvolutionFailed);
		var need = Enumerable.Range(1, 4).Select(i => I(evo, "gup" + i)).Where(x => x != 0).OrderBy(x => x);
		if (!need.SequenceEqual(mats.Select(x => x.Mid).OrderBy(x => x))) throw new ApiError(Err.EvolutionFailed);
		int rarity = I(evo, "rarity");
		int cost = rarity <= 2 ? 1000 : rarity == 3 ? 3000 : rarity == 4 ? 7000 : 10000;
		if (u.Coin < cost) throw new ApiError(Err.EvolutionFailed);
		u.Coin -= cost;
		u.Units.Remove(b);
		foreach (var m in mats) u.Units.Remove(m);
		var x = NewUnit(u, I(evo, "id"));
		for (int i = 0; i < u.Deck.Length; i++) if (u.Deck[i] == b.Muid) u.Deck[i] = x.Muid;
		return new JsonObject { ["coin"] = u.Coin, ["unit"] = UnitJ(x) };
	}

	/// <summary>Draws units of the master data at random for the gacha ids the client hard-codes; the point
	/// gacha takes points per draw (gCnt), the others stones.</summary>
	JsonNode Gacha(Req r)
	{
		var u = r.U;
		if (!gachaM.TryGetValue(r.I("gType"), out var g)) throw new ApiError(Err.GachaNotFound);
		if (u.Units.Count >= u.MonMax) throw new ApiError(Err.GachaMonsterBoxFull);
		int draws = I(g, "point") > 0 ? Math.Max(r.I("gCnt"), 1) : I(g, "draws");
		if (I(g, "point") > 0) {
			if (u.Point < I(g, "point") * draws) throw new ApiError(Err.GachaPointFailed);
			u.Point -= I(g, "point") * draws;
		} else {
			if (u.Mstone < I(g, "mstone")) throw new ApiError(Err.GachaStoneFailed);
			u.Mstone -= I(g, "mstone");
		}
		var pool = unitM.Values.Where(m => I(m, "rarity") >= I(g, "minRarity") && I(m, "rarity") <= I(g, "maxRarity")).ToList();
		var units = Enumerable.Range(0, draws).Select(_ => NewUnit(u, I(pool[Random.Shared.Next(pool.Count)], "id"))).ToList();
		Tutorial(r);
		return new JsonObject { ["point"] = u.Point, ["mstone"] = u.Mstone, ["units"] = UnitsJ(units) };
	}

	/// <summary>Starts a floor: stamina is spent (6 minutes a point) and a run with its hash is kept.</summary>
	JsonNode BreakDungeon(Req r)
	{
		var u = r.U;
		if (!floorM.TryGetValue(r.I("floor"), out var f) || I(f.Dung, "id") != r.I("dung")) throw new ApiError(Err.FailedBreakDungeon);
		// A normal floor must have been unlocked (the first one, or the one after a cleared floor).
		if (r.I("dung") < 1100000 && !(u.Dungeons.TryGetValue(r.I("dung"), out var open) && open.ContainsKey(r.I("floor")))) throw new ApiError(Err.FailedBreakDungeon);
		int sta = I(f.Floor, "sta");
		if (Stamina(u) < sta) throw new ApiError(Err.FailedDecStamina);
		var now = DateTime.Now;
		u.StaFull = (u.StaFull > now ? u.StaFull : now).AddMinutes(6 * sta);
		if (!u.Dungeons.TryGetValue(r.I("dung"), out var floors)) u.Dungeons[r.I("dung")] = floors = new();
		if (!floors.TryGetValue(r.I("floor"), out var fs)) floors[r.I("floor")] = fs = new FloorState();
		fs.Breaked = true;
		u.Run = new Run { Dung = r.I("dung"), Floor = r.I("floor"), Hash = Hash() };
		u.ContHash = null;
		SaveDeck(u, r.Ints("deck"));
		Tutorial(r);
		return BreakReply(u);
	}

	void SaveDeck(User u, int[] deck)
	{
		if (deck.Length == 0) return;
		for (int i = 0; i < u.Deck.Length; i++) u.Deck[i] = i < deck.Length && u.GetUnit(deck[i]) != null ? deck[i] : 0;
	}

	/// <summary>A limited bonus (getLimitedBonusData) that is on now for the dungeon, if any.</summary>
	JsonNode ActiveBonus(int dung)
	{
		string now = Date(DateTime.Now);
		return A("bonuses").FirstOrDefault(b => I(b, "dungId") == dung && string.CompareOrdinal((string)b["beginAt"], now) <= 0
			&& string.CompareOrdinal(now, (string)b["endAt"]) < 0);
	}

	JsonObject BreakReply(User u)
	{
		var bonus = ActiveBonus(u.Run.Dung);
		return new JsonObject { ["hash"] = u.Run.Hash, ["bType"] = I(bonus, "type"), ["bArgs"] = I(bonus, "arg"),
			["staRecTime"] = Date(u.StaFull > DateTime.Now ? u.StaFull : DateTime.Now), ["dungeon"] = dungM[u.Run.Dung].DeepClone() };
	}

	/// <summary>Clears the running floor: experience and coin from its enemies (expUp and coinUp times their
	/// level, with the dungeon's bonus), the slates picked up, on the first clear a stone and the floor's
	/// drops; the next floor (or the next dungeon's first) is unlocked; the enemies met enter the book as Checked (1).</summary>
	JsonNode ClearDungeon(Req r)
	{
		var u = r.U;
		if (u.Run == null || u.Run.Hash != r.S("hash") || u.Run.Dung != r.I("dung") || u.Run.Floor != r.I("floor"))
			throw new ApiError(u.LastClearHash == r.S("hash") ? Err.FailedDungeonAlreadyCleared : Err.FailedClearDungeon);
		var (dung, floor) = floorM[u.Run.Floor];
		int dungId = u.Run.Dung, fid = u.Run.Floor;
		var enemies = floor["areas"].AsArray().SelectMany(a => a["units"].AsArray()).Where(e => unitM.ContainsKey(I(e, "id"))).ToList();
		int gainExp = enemies.Sum(e => I(unitM[I(e, "id")], "expUp") * I(e, "lv"));
		int gainCoin = enemies.Sum(e => I(unitM[I(e, "id")], "coinUp") * I(e, "lv"));
		var bonus = ActiveBonus(dungId);
		if (I(bonus, "type") == 1) gainExp = gainExp * I(bonus, "arg") / 100;
		if (I(bonus, "type") == 2) gainCoin = gainCoin * I(bonus, "arg") / 100;
		int gainSlate = Math.Clamp(r.I("slate"), 0, I(floor, "slateMax"));
		var fs = u.Dungeons[dungId][fid];
		int gainMstone = fs.Cleared ? 0 : Rule("firstClearStones");
		var units = new List<Unit>();
		if (!fs.Cleared && data["floorDrops"][fid.ToString()] is JsonArray drops)
			foreach (var mid in drops) units.Add(NewUnit(u, (int)mid));
		fs.Cleared = true;
		foreach (var e in enemies) u.Books.TryAdd(I(e, "id"), 1);

		int oldLv = u.Lv;
		u.Exp += gainExp;
		while (PlayerLvExp(u.Lv + 1) <= u.Exp) u.Lv++;
		if (u.Lv > oldLv) u.StaFull = DateTime.Now;
		u.Coin += gainCoin;
		u.Slate += gainSlate;
		u.Mstone += gainMstone;

		// The next floor, or the first floor of the next dungeon of the same kind; the same floor at the end.
		int nDung = dungId, nFid = fid;
		var fl = dung["floors"].AsArray();
		int at = fl.IndexOf(floor);
		string kind = dungeonKinds.First(k => A(k).Contains(dung));
		int di = A(kind).IndexOf(dung);
		if (at + 1 < fl.Count) nFid = I(fl[at + 1], "id");
		else if (di + 1 < A(kind).Count) { nDung = I(A(kind)[di + 1], "id"); nFid = I(A(kind)[di + 1]["floors"][0], "id"); }
		if (!u.Dungeons.TryGetValue(nDung, out var nf)) u.Dungeons[nDung] = nf = new();
		if (!nf.ContainsKey(nFid)) nf[nFid] = new FloorState();

		u.Run = null;
		u.LastClearHash = r.S("hash");
		u.ContHash = null;
		SaveDeck(u, r.Ints("deck"));
		Tutorial(r);
		int gainLv = u.Lv - oldLv;
		// Every bpFeverClears-th clear in the battle period starts the BP fever for bpFeverMinutes, to the period's end at most.
		var (begin, end) = Period();
		var now = DateTime.Now;
		bool fever = ++u.Clears % Rule("bpFeverClears") == 0 && begin <= now && now < end;
		var feverEnd = new[] { now.AddMinutes(Rule("bpFeverMinutes")), end }.Min();
		var bonuses = gainLv == 0 ? new JsonArray() : new JsonArray(
			new JsonObject { ["bonusId"] = 6001, ["cnt"] = StaMax(u.Lv) - StaMax(oldLv) },
			new JsonObject { ["bonusId"] = 6002, ["cnt"] = CostMax(u.Lv) - CostMax(oldLv) });
		return new JsonObject {
			["bpBonusFlg"] = fever ? 1 : 0, ["bpBonusEnd"] = fever ? Date(feverEnd) : "", ["gainLv"] = gainLv, ["bonuses"] = bonuses, ["gainExp"] = gainExp, ["gainCoin"] = gainCoin,
			["gainSlate"] = gainSlate, ["gainMstone"] = gainMstone, ["gainBTicket"] = 0, ["lv"] = u.Lv, ["exp"] = u.Exp, ["coin"] = u.Coin,
			["slate"] = u.Slate, ["mstone"] = u.Mstone, ["bTicket"] = u.BTicket, ["staMax"] = StaMax(u.Lv), ["costMax"] = CostMax(u.Lv),
			["upExp"] = Arr(Enumerable.Range(oldLv, gainLv + 2).Select(PlayerLvExp)), ["nDungId"] = nDung, ["nFid"] = nFid, ["units"] = UnitsJ(units) };
	}

	/// <summary>Ends an explore: per hour coin and points, experience for the unit, and every fifth hour a
	/// common unit of the master data.</summary>
	JsonNode AcquireExplore(Req r)
	{
		var u = r.U;
		var e = u.Explores.FirstOrDefault(x => x.Seq == r.I("seq"));
		if (e == null || e.Hash != r.S("hash") || e.Hash == "") throw new ApiError(Err.ExploreDataNotFound);
		if (e.GFlg != 0) throw new ApiError(Err.ExploreAlreadyDone);
		if (DateTime.Now < e.End) throw new ApiError(Err.ExploreNowProcessing);
		var commons = unitM.Values.Where(m => I(m, "rarity") <= 2).ToList();
		var rewards = new JsonArray();
		for (int h = 1; h <= e.Hour; h++) {
			u.Coin += Rule("exploreCoin");
			u.Point += Rule("explorePoint");
			Unit got = h % 5 == 0 && commons.Count > 0 ? NewUnit(u, I(commons[Random.Shared.Next(commons.Count)], "id")) : null;
			rewards.Add(new JsonObject { ["coin"] = Rule("exploreCoin"), ["point"] = Rule("explorePoint"), ["ticket"] = 0, ["unit"] = got == null ? UnitJ(new Unit { Lv = 0, Slv = 0 }) : UnitJ(got) });
		}
		var x = u.GetUnit(e.Muid);
		if (x != null) {
			x.Exp += Rule("exploreExp") * e.Hour;
			UnitLevel(x);
		}
		e.GFlg = 1;
		e.Hour = 0;
		return new JsonObject { ["coin"] = (int)u.Coin, ["point"] = u.Point, ["bTicket"] = u.BTicket, ["muid"] = e.Muid, ["lv"] = x?.Lv ?? 0,
			["exp"] = x?.Exp ?? 0, ["explore"] = rewards };
	}

	/// <summary>Takes a mail's bonus: types 5..7 carry one bonus (bonusId, cnt), types 2..4 a reward row in msg.</summary>
	JsonNode ReceiveMail(Req r)
	{
		var u = r.U;
		var m = u.Mails.FirstOrDefault(x => x.Id == r.I("mid"));
		bool reward = m != null && m.Type >= 2 && m.Type <= 4;
		if (m == null || (!reward && m.BonusId <= 0)) throw new ApiError(Err.MailBonusNoInformation);
		if (m.Offered == 1) throw new ApiError(Err.MailBonusAlreadyReceived);
		if (m.Offered == 2) throw new ApiError(Err.MailBonusAlreadyExpired);
		var units = new List<Unit>();
		if (reward) GiveRewards(u, JsonNode.Parse(m.Msg), units);
		else Give(u, m.BonusId, m.Cnt, units);
		m.Offered = 1;
		return new JsonObject { ["coin"] = (int)u.Coin, ["point"] = u.Point, ["mstone"] = u.Mstone, ["bTicket"] = u.BTicket, ["staDrug"] = u.StaDrug, ["units"] = UnitsJ(units) };
	}

	/// <summary>The client's 15-digit time (yyMMddHHmmssfff); anything else reads as the beginning.</summary>
	static DateTime ClientTime(string s) =>
		s.Length >= 12 && DateTime.TryParseExact(s[..12], "yyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out var t) ? t : DateTime.MinValue;

	static string Code(int length) => new(Enumerable.Range(0, length).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Shared.Next(32)]).ToArray());

	User MdUser(Req r)
	{
		if (!Users.TryGetValue(r.I("uid"), out var u) || u.MdCode == null) throw new ApiError(Err.MdCodeNotFound);
		if (u.MdCode == "used:" + r.S("mCode")) throw new ApiError(Err.MdCodeAlreadyUsed);
		if (u.MdCode != r.S("mCode")) throw new ApiError(Err.MdCodeNotFound);
		return u;
	}

	/// <summary>A stone purchase: refused as an invalid receipt unless <see cref="VerifyReceipt"/> accepts it;
	/// then the product named by signed_data's productId gives its stones once per orderId, and its bonus,
	/// until the bonus ends, by mail (type 6, a purchase bonus: the client gives it its title and text).</summary>
	JsonNode Purchase(Req r)
	{
		string signed = r.S("signed_data");
		if (VerifyReceipt == null || !VerifyReceipt(signed, r.S("signature"))) throw new ApiError(Err.PurchaseInvalidReceipt);
		JsonNode receipt;
		try { receipt = JsonNode.Parse(signed); } catch (JsonException) { throw new ApiError(Err.PurchaseInvalidReceipt); }
		var product = A("purchases").FirstOrDefault(p => (string)p["key"] == (string)receipt?["productId"]) ?? throw new ApiError(Err.PurchaseInvalidReceipt);
		string order = (string)receipt["orderId"] ?? signed;
		if (!r.U.Orders.Add(order)) throw new ApiError(Err.PurchaseAlreadyDone);
		r.U.Mstone += I(product, "mstone");
		r.U.Paid.Add((DateTime.Now, I(product, "price")));
		var bonus = product["bonus"];
		bool bFlg = bonus != null && string.CompareOrdinal(Date(DateTime.Now), (string)bonus["endAt"]) < 0;
		if (bFlg) PostMail(r.U, 6, I(bonus, "bId"), I(bonus, "prm"), "", "");
		return new JsonObject { ["mstone"] = r.U.Mstone, ["bFlg"] = bFlg ? 1 : 0 };
	}

	/// <summary>The web views: plain pages.</summary>
	string Page(string name, Req r)
	{
		Users.TryGetValue(r.I("uid"), out var u);
		string text = name switch {
			"getUserStoneHis" => u == null ? "No user." : $"Stones held: {u.Mstone}",
			"moveDeviceGuide" => "Issue a transfer code on the old device, then enter your user ID and the code on the new one.",
			_ => "Game server stand-in." };
		return $"<html><head><meta charset=\"utf-8\"><title>{name}</title></head><body><p>{System.Net.WebUtility.HtmlEncode(text)}</p></body></html>";
	}
}
