// Stand-in for the game's server: the HTTP transport on 127.0.0.1 (paths, forms, sessions, replies) and the console start.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServerStandIn;

/// <summary>Thrown by a handler to answer with one of the client's error codes (WWW_ERROR_CODE).</summary>
public sealed class ApiError : Exception
{
	public readonly int Code;
	public ApiError(int code) : base("code " + code) { Code = code; }
}

/// <summary>What a request carries: its fields (the POST form, or cv/uid/sid from the GET path), the path
/// parts after sid, and the user of the session.</summary>
public sealed class Req
{
	public Dictionary<string, string> F = new();
	public string[] Extra = Array.Empty<string>();
	public User U;

	public string S(string k) => F.TryGetValue(k, out var v) ? v : "";
	public int I(string k) => int.TryParse(S(k), out var v) ? v : 0;
	public long L(string k) => long.TryParse(S(k), out var v) ? v : 0;
	public string X(int i) => i < Extra.Length ? Extra[i] : "";
	/// <summary>A list sent as "[a,b]" (or "[" when empty).</summary>
	public int[] Ints(string k) => Regex.Matches(S(k), "-?\\d+").Select(m => int.Parse(m.Value)).ToArray();
}

/// <summary>The game server stand-in. Start it on a port (0 picks a free one), point the client's domain at
/// <see cref="Domain"/>, and dispose it to stop. The state is public for tests: <see cref="Users"/>,
/// <see cref="Guilds"/>, guarded by <see cref="Lock"/>.</summary>
public sealed partial class GameServer : IDisposable
{
	HttpListener listener;
	readonly Dictionary<string, (bool Session, Func<Req, JsonNode> Run)> api = new();

	public int Port { get; private set; }
	public string Domain => $"http://127.0.0.1:{Port}/";
	public readonly object Lock = new();
	public readonly Dictionary<int, User> Users = new();
	public readonly Dictionary<long, Guild> Guilds = new();
	/// <summary>The news every user's data carries (lmsg); none by default.</summary>
	public string News = "";
	/// <summary>Checks a purchase receipt (signed_data, signature). Unset, every receipt is refused as
	/// invalid: the stand-in cannot verify one; only a test's own code may set it.</summary>
	public Func<string, string, bool> VerifyReceipt;

	public static GameServer Start(int port, string dataJson = null)
	{
		var server = new GameServer();
		server.LoadData(dataJson ?? ReadEmbeddedData());
		server.Register();
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		server.Port = port;
		server.listener = new HttpListener();
		server.listener.Prefixes.Add(server.Domain);
		server.listener.Start();
		Task.Run(server.Loop);
		return server;
	}

	static string ReadEmbeddedData()
	{
		using var stream = typeof(GameServer).Assembly.GetManifestResourceStream("data.json");
		using var reader = new StreamReader(stream);
		return reader.ReadToEnd();
	}

	public void Dispose()
	{
		try { listener?.Close(); } catch (ObjectDisposedException) { }
	}

	void On(string name, Func<Req, JsonNode> run, bool session = true) => api[name] = (session, run);

	async Task Loop()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
			_ = Task.Run(() => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		string body = "", type = "application/json; charset=utf-8";
		int status = 200;
		try {
			string[] seg = ctx.Request.RawUrl.Split('?')[0].Split('/').Select(Uri.UnescapeDataString).ToArray();
			int a = Array.IndexOf(seg, "api");
			if (a < 0 || a + 1 >= seg.Length) {
				// Asset bundles (…/res/…) answer with an empty body: the art is missing.
				type = "application/octet-stream";
				if (!seg.Contains("res")) status = 404;
			} else {
				string name = seg[a + 1];
				var r = new Req();
				if (ctx.Request.HttpMethod == "POST") {
					using var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8);
					foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)) {
						int eq = pair.IndexOf('=');
						string k = eq < 0 ? pair : pair[..eq], v = eq < 0 ? "" : pair[(eq + 1)..];
						r.F[Unescape(k)] = Unescape(v);
					}
				} else {
					// GET: …/api/{name}/{csum}/{cv}/{uid}/{sid}[/extra…]
					string[] rest = seg.Skip(a + 2).ToArray(), keys = { "csum", "cv", "uid", "sid" };
					for (int i = 0; i < keys.Length && i < rest.Length; i++) r.F[keys[i]] = rest[i];
					r.Extra = rest.Skip(keys.Length).ToArray();
				}
				if (name is "getUserStoneHis" or "getCredit" or "moveDeviceGuide") {
					type = "text/html; charset=utf-8";
					lock (Lock) body = Page(name, r);
				} else {
					body = Call(name, r);
				}
			}
		} catch (Exception e) {
			Console.Error.WriteLine("GameServer: " + e);
			body = Reply(10000004, null);
		}
		try {
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes);
			ctx.Response.Close();
		} catch (Exception) { }
	}

	static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

	string Call(string name, Req r)
	{
		if (!api.TryGetValue(name, out var h)) return Reply(Err.UnKnown, null);
		lock (Lock) {
			try {
				if (h.Session) r.U = Session(r);
				return Reply(0, h.Run(r));
			} catch (ApiError e) {
				return Reply(e.Code, null);
			}
		}
	}

	/// <summary>A later call names its user by uid and sid; anything else is a timed-out session, which
	/// the client answers by logging in again.</summary>
	User Session(Req r)
	{
		if (Users.TryGetValue(r.I("uid"), out var u) && u.Sid != "" && u.Sid == r.S("sid")) {
			u.AccessedAt = DateTime.Now;
			return u;
		}
		throw new ApiError(Err.SessionTimeOut);
	}

	static readonly JsonSerializerOptions json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static string Reply(int code, JsonNode vals) => new JsonObject { ["code"] = code, ["vals"] = vals ?? new JsonObject() }.ToJsonString(json);
}

/// <summary>The client's error codes (WWW_ERROR_CODE) that this stand-in answers with.</summary>
static class Err
{
	public const int Exception = 10000001, UnKnown = 10000002, SessionTimeOut = 20000001, AddedUserData = 20010001,
		FailedBreakDungeon = 20020001, FailedDecStamina = 20020002, FailedClearDungeon = 20030001, FailedDungeonAlreadyCleared = 20030002,
		CompositeFailed = 20040001, EvolutionFailed = 20050001, SellFailed = 20060001, GachaPointFailed = 20070002,
		GachaStoneFailed = 20070003, GachaMonsterBoxFull = 20070004, GachaNotFound = 20070006, NameChangeFailed = 20080001,
		GuildCreateFailed = 20090001, GuildNotFound = 20090002, GuildMemberFull = 20090003, GuildJoinCancelFailed = 20090004,
		GuildAcceptFailed = 20090005, GuildNameChangeFailed = 20090006, GuildChangeMasterFailed = 20090008,
		GuildMasterKickFailed = 20090009, GuildAlreadyJoined = 20090011, GuildMasterInviteFailed = 20090012,
		GuildUserAlreadyRequested = 20090013, GuildUserAlreadyRecruited = 20090014, GuildMasterInviteCancelFailed = 20090017,
		GuildMasterDissolveFailed = 20090018, GuildUserLeaveFailed = 20090019, GuildNurturePointFailed = 20090020,
		GuildMasterAcceptFailed = 20090023, GuildAutoRequestFailed = 20090024, GuildHasGone = 20090026,
		BattleLackOfVsTicket = 20100003, BattleCantStart = 20100004, BattleCantClear = 20100005,
		RecoverStaminaLackOfMstone = 20300001, RecoverStaminaFull = 20300002, RecoverStaminaLackOfDrug = 20300003,
		ExtendBoxLackOfMstone = 20400001, ExtendBoxLimit = 20400002, DungeonEscapeFailure = 20500001,
		PurchaseAlreadyDone = 20600001, PurchaseInvalidReceipt = 20600002, MailBonusNoInformation = 20900001,
		MailBonusAlreadyReceived = 20900002, MailBonusAlreadyExpired = 20900003, ExploreFailed = 21000001,
		ExploreDataNotFound = 21000002, ExploreAlreadyDone = 21000003, ExploreNowProcessing = 21000004,
		MdCodeAlreadyUsed = 22000002, MdCodeNotFound = 22000003, MdCodeHashExpired = 22000005,
		ReviewBonusAlreadyReceived = 24000001, SlateRewardAlreadyReceived = 25000001, SlateLackError = 25000002;
}

public static class Program
{
	/// <summary>Runs the stand-in until Ctrl+C. Port: --port N, else GAME_SERVER_PORT, else 8642.</summary>
	public static void Main(string[] args)
	{
		int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 8642;
		int i = Array.IndexOf(args, "--port");
		if (i >= 0 && i + 1 < args.Length) port = int.Parse(args[i + 1]);
		using var server = GameServer.Start(port);
		Console.WriteLine("Game server stand-in listening at " + server.Domain);
		var stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
		stop.Wait();
	}
}
