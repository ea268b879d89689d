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
		if (!keepSave)
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		}
		else
		{
			Application.persistentDataPath = Application.persistentDataPath;
		}
		FirstScene.Load(Server.Domain);
		Tick(3);
	}

	public static void Tick(int frames)
	{
		for (int i = 0; i < frames; i++) EngineLoop.Tick();
	}

	/// <summary>Runs frames until done() holds; fails the test after the timeout.</summary>
	public static void Wait(Func<bool> done, float seconds = 20f)
	{
		Assert.True(EngineLoop.RunUntil(done, seconds), "timed out waiting");
	}
}
