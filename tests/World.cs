// Test helper: the server stand-in in-process, a fresh first scene, and the frame loop driven until a job is done.
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
	static GameServer server;

	public static GameServer Server
	{
		get
		{
			if (server == null) server = GameServer.Start(0);
			return server;
		}
	}

	/// <summary>Clears the engine and the saved data, and loads the first scene against the server stand-in.</summary>
	public static void Boot(bool keepSave = false)
	{
		EngineLoop.Reset();
		// A new start of the program: the device id that the process keeps is read again.
		typeof(WWWSessionOperation).GetField("uuid", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		// Setting the folder reads its saved data again: a fresh folder for a new device, the same one for a restart.
		Application.persistentDataPath = keepSave ? Application.persistentDataPath : Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		FirstScene.Load(Server.Domain);
		Tick(3);
	}

	public static void Tick(int frames)
	{
		for (int i = 0; i < frames; i++) EngineLoop.Tick();
	}

	/// <summary>
	/// A new player signed in on a fresh device, as the title does it: register, log in, the first
	/// attribute set, the tutorial marked done on the server, then the user, master and guild-user data loaded (LoadUser).
	/// A setUp given then changes the player's state on the server, and the data is loaded again.
	/// </summary>
	public static int SignIn(GameUtility.Attr attr = GameUtility.Attr.Fire, Action<GameServerStandIn.User> setUp = null)
	{
		Boot();
		WWWManager m = WWWManager.Instance;
		Assert.Equal(WWW_ERROR_CODE.Normal, Send(WWWManager.GetOperation<WWWRegisterOperation>(Call.None)));
		Assert.Equal(WWW_ERROR_CODE.Normal, Run(d => m.StartLogin(d)));
		var info = WWWManager.GetOperation<WWWSetUserInfoOperation>(Call.None);
		info.Build(attr);
		Assert.Equal(WWW_ERROR_CODE.Normal, Send(info));
		// A player past the tutorial.
		OnServer(m.Uid, u => u.Tutorial = (int)GameUtility.TutorialState.Finish);
		Assert.Equal(WWW_ERROR_CODE.Normal, Run(d => m.StartLogin(d)));
		LoadUser();
		if (setUp != null)
		{
			OnServer(m.Uid, setUp);
			LoadUser();
		}
		return m.Uid;
	}

	/// <summary>
	/// User data, then the master data it finds outdated, through UserManager; and the guild user,
	/// which the title loads with them (the units' buffs read it).
	/// </summary>
	public static void LoadUser()
	{
		UserManager.Instance.SetOperation();
		WWWManager.Instance.StartOperations(UserManager.Instance);
		Wait(() => !WWWManager.Instance.IsLoading);
		UserManager.Instance.SetUpUserModel();
		Assert.NotNull(UserManager.Instance.User);
		bool guild = false;
		GuildManager.Instance.RequestGuildUser(r => guild = true, e => guild = true, null, true, false);
		Wait(() => guild);
		Assert.NotNull(GuildManager.Instance.User);
	}

	/// <summary>Runs a manager's request (success, failure callbacks) to its answer; returns the error code.</summary>
	public static WWW_ERROR_CODE Reply(Action<Action, Action<WWW_ERROR_CODE>> request)
	{
		bool done = false;
		WWW_ERROR_CODE code = WWW_ERROR_CODE.Normal;
		request(() => done = true, e => { code = e; done = true; });
		Wait(() => done);
		return code;
	}

	/// <summary>Runs a manager's request to its answer; returns the reply model and the error code.</summary>
	public static (T, WWW_ERROR_CODE) Ask<T>(Action<Action<T>, Action<WWW_ERROR_CODE>> request)
	{
		T got = default(T);
		WWW_ERROR_CODE? code = null;
		request(r => { got = r; code = WWW_ERROR_CODE.Normal; }, e => code = e);
		Wait(() => code != null);
		return (got, code.Value);
	}

	/// <summary>Runs a manager's request that must succeed; returns the reply model.</summary>
	public static T Answer<T>(Action<Action<T>, Action<WWW_ERROR_CODE>> request)
	{
		var (got, code) = Ask(request);
		Assert.Equal(WWW_ERROR_CODE.Normal, code);
		return got;
	}

	/// <summary>Sets up or reads a user's state on the server stand-in.</summary>
	public static void OnServer(int uid, Action<GameServerStandIn.User> act)
	{
		lock (Server.Lock) act(Server.Users[uid]);
	}

	/// <summary>Reads a user's state on the server stand-in.</summary>
	public static T OnServer<T>(int uid, Func<GameServerStandIn.User, T> read)
	{
		lock (Server.Lock) return read(Server.Users[uid]);
	}

	/// <summary>Queues the operations on WWWManager and runs them to the end; returns the error code.</summary>
	public static WWW_ERROR_CODE Send(params WWWOperation[] ops)
	{
		return Run(d =>
		{
			foreach (WWWOperation op in ops) WWWManager.Instance.SetOperation(op);
			WWWManager.Instance.StartOperations(d);
		});
	}

	public static WWW_ERROR_CODE Run(Action<WWWManagerDelegate> start)
	{
		var call = new Call();
		start(call);
		Wait(() => call.Done);
		return call.Result == WWW_RESULT.Success ? WWW_ERROR_CODE.Normal : call.Code;
	}

	public sealed class Call : WWWManagerDelegate, WWWOperationDelegate
	{
		public static readonly Call None = new Call();
		public bool Done;
		public WWW_RESULT Result;
		public WWW_ERROR_CODE Code;
		public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) { Result = rCode; Code = errorCode; Done = true; }
		public void WWWSuccess(WWWOperation op) { }
		public void WWWFailed(WWWOperation op) { }
		public void WWWCancel(WWWOperation op) { }
	}

	/// <summary>
	/// Dialogs are prefabs, which are not shipped. This puts a dialog on screen that the player
	/// dismisses at once: DialogManager refuses new dialogs while it is up, and its Hide runs the
	/// caller's follow-up straight away, so the flows behind the dialogs go on.
	/// </summary>
	public static void DismissDialogs()
	{
		var dialog = new GameObject("PassDialog").AddComponent<PassDialog>();
		Field("targetDialog").SetValue(DialogManager.Instance, dialog);
	}

	static System.Reflection.FieldInfo Field(string name)
	{
		return typeof(DialogManager).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
	}

	public sealed class PassDialog : UIDialogViewController
	{
		public override void Show() { }
		public override void Hide()
		{
			var hidden = (Action)Field("hideCallback").GetValue(DialogManager.Instance);
			Field("hideCallback").SetValue(DialogManager.Instance, null);
			if (hidden != null) hidden();
		}
	}

	/// <summary>The scene SceneManager is taking the game to.</summary>
	public static SceneController NextScene
	{
		get
		{
			return (SceneController)typeof(SceneManager).GetField("nextScene", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(SceneManager.Instance);
		}
	}

	/// <summary>Runs frames until done() holds; fails the test after the timeout.</summary>
	public static void Wait(Func<bool> done, float seconds = 20f)
	{
		Assert.True(EngineLoop.RunUntil(done, seconds), "timed out waiting");
	}
}
