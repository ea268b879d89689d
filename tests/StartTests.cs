// The start. The host's first scene boots and SceneManager takes the Title scene to CreateScene.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstSceneBootsTitleToCreateScene()
	{
		var log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try
		{
			World.Boot();
			// The title's background prefab, the first it needs, is not shipped: the scene stops there.
			World.Wait(() => log.ToString().Contains("TitleSceneController.CreateScene"));
		}
		finally
		{
			Console.SetOut(stdout);
		}
		Assert.Equal(SceneName.Title, SceneManager.Instance.Scene);
		Assert.NotNull(GameObject.Find("/ManagerCollection"));
		Assert.NotNull(GameObject.Find("/Initializer"));
	}
}
