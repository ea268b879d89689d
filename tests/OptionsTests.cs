// Options. BGM, SE and left hand saved from the option view (OptionController) and applied at the next start (Initializer).
using System.Reflection;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	/// <summary>The option view as its prefab holds it: OptionController and its three switch buttons, which send it
	/// their on and off messages. After its Start the buttons show the saved options.</summary>
	static OptionController View()
	{
		var go = new GameObject("Option");
		var view = go.AddComponent<OptionController>();
		view.SoundBtnObj = Button(go, "Sound");
		view.SeBtnObj = Button(go, "SE");
		view.LeftHandBtnObj = Button(go, "LeftHand");
		World.Tick(1);
		return view;
	}

	static GameObject Button(GameObject view, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = view.transform;
		var button = go.AddComponent<tk2dUIButton>();
		button.Type = tk2dUIButton.SwitchType.switching;
		button.targetObject = view;
		button.onMessage = "On" + name;
		button.offMessage = "Off" + name;
		return go;
	}

	/// <summary>A touch on a switch button that is not yet in the state wanted: it flips and sends its message.</summary>
	static void Touch(GameObject obj, bool on)
	{
		var button = obj.GetComponent<tk2dUIButton>();
		if (button.Pressed == on) return;
		if (on) button.On(); else button.Off();
		button.targetObject.SendMessage(on ? button.onMessage : button.offMessage, button.Index);
	}

	static bool Muted(string flag)
	{
		return (bool)typeof(SoundManager).GetField(flag, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SoundManager.Instance);
	}

	[Theory]
	[InlineData(false, true, true)]
	[InlineData(true, false, false)]
	public void OptionsSavedAreAppliedAtNextStart(bool bgm, bool se, bool leftHand)
	{
		World.Boot();
		OptionController view = View();
		Touch(view.SoundBtnObj, bgm);
		Touch(view.SeBtnObj, se);
		Touch(view.LeftHandBtnObj, leftHand);
		view.Save();

		World.Boot(keepSave: true);
		Assert.Equal(!bgm, Muted("isMuteSound"));
		Assert.Equal(!se, Muted("isMuteSE"));
		Assert.Equal(leftHand, GameManager.Instance.isLeftHand);
		view = View();
		Assert.Equal(bgm, view.SoundBtnObj.GetComponent<tk2dUIButton>().Pressed);
		Assert.Equal(se, view.SeBtnObj.GetComponent<tk2dUIButton>().Pressed);
		Assert.Equal(leftHand, view.LeftHandBtnObj.GetComponent<tk2dUIButton>().Pressed);
	}
}
