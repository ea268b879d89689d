using UnityEngine;
using System;

/// <summary>
/// SimpleListViewController.
/// </summary>
public class SimpleListViewController : MonoBehaviour {
	private const string TAG = "SimpleListViewController";

	public enum ButtonType {
		Refresh
	}

	//Button
	public GameObject buttonObj;
	private tk2dSprite button;

	//TextBox
	public GameObject textBoxObj;
	public GameObject textBoxTitleObj;
	private UIShadowTextController textBoxTitle;
	public GameObject textBoxLabelObj;
	private UIShadowTextController textBoxLabel;

	//Param
	public Action onButton;

	//Animation
	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;

	void Awake()
	{
		button = buttonObj.GetComponent<tk2dSprite>();
		textBoxTitle = textBoxTitleObj.GetComponent<UIShadowTextController> ();
		textBoxLabel = textBoxLabelObj.GetComponent<UIShadowTextController> ();
		// The alpha animation is optional; without it the appear and disappear calls complete at
		// once.
		if (alphaAnimationObj != null) alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
	}

	public bool Button {
		set { buttonObj.SetActive(value); }
	}

	public bool TextBox {
		set { textBoxObj.SetActive(value); }
	}

	/// <summary>
	/// Sets the button sprite.
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	public void SetButtonSprite(string spriteName)
	{
		button.spriteId = button.GetSpriteIdByName(spriteName);
	}

	/// <summary>
	/// Setup the specified textBox.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="label">Label.</param>
	public void SetupTextBox(string title, string label)
	{
		// A text box and a button are exclusive; showing one hides the other.
		Button = false;
		TextBox = true;
		textBoxTitle.Text = title;
		textBoxLabel.Text = label;
	}

	/// <summary>
	/// Setup the specified button.
	/// </summary>
	/// <param name="buttonType">Button type.</param>
	public void SetupButton(ButtonType buttonType)
	{
		//Button
		TextBox = false;
	}

	/// <summary>
	/// Setup this instance.
	/// </summary>
	public void SetupSimple()
	{
		Button = false;
		TextBox = false;
	}
	
	/// <summary>
	/// Button response
	/// </summary>
	private void ButtonMessage()
	{
		// Invoked by name as a UI message, so the signature must stay as it is.
		if (onButton != null) onButton();
	}

	/// <summary>
	/// Starts the appear.
	/// </summary>
	/// <param name="whenEnd">When end.</param>
	public void StartAppear(System.Action whenEnd = null)
	{
		// whenEnd always runs, either after the animation or straight away.
		if (alphaAnimation != null) alphaAnimation.StartAppear(whenEnd);
		else if (whenEnd != null) whenEnd();
	}

	/// <summary>
	/// Starts the disappear.
	/// </summary>
	/// <param name="whenEnd">When end.</param>
	public void StartDisappear(System.Action whenEnd = null)
	{
		if (alphaAnimation != null) alphaAnimation.StartDisappear(whenEnd);
		else if (whenEnd != null) whenEnd();
	}

	/// <summary>
	/// Sets the alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void SetAlpha(float alpha)
	{
		// Without an alpha animation the alpha is left unchanged.
		if (alphaAnimation != null) alphaAnimation.SetAlpha(alpha);
	}
}
