// The start: loads the first scene and runs the engine stand-in's frame loop until the game quits.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string url = args.Length > 0 ? args[0] : FirstScene.ServerUrl;
		Debug.Log("Game server: " + url);
		FirstScene.Load(url);
		EngineLoop.Run();
	}
}
