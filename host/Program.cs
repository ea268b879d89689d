// The start: loads the first scene and runs the engine stand-in's frame loop until the game quits.
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		string url = FirstScene.ServerUrl;
		Debug.Log("Game server: " + url);
		FirstScene.Load(url);
		EngineLoop.Run();
	}
}
