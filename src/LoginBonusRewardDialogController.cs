/*
 * A single-reward dialog: Setup fills the title, explanation and button text and hands the item
 * type and count to a LoginBonusItemController.
 */
using UnityEngine;

public class LoginBonusRewardDialogController : UIDialogViewController {
	public GameObject titleLabelObj;
	private UIShadowTextController titleLabel;
	public GameObject explainLabelObj;
	private tk2dTextMesh explainLabel;
	public GameObject submitLabelObject;
	private tk2dTextMesh submitLabel;
	public GameObject rewardObject;
	private LoginBonusItemController rewardItem;

	/// <summary>
	/// Caches the label and reward components; Setup uses them all.
	/// </summary>
	void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		submitLabel = submitLabelObject.GetComponent<tk2dTextMesh>();
		rewardItem = rewardObject.GetComponent<LoginBonusItemController>();
	}

	protected override void Start() {
		base.Start();
	}

	/// <summary>
	/// The reward display follows LoginBonusItemController.Setup(type, count), so it requires that
	/// item to have a number label.
	/// </summary>
	public void Setup(int itemType, int itemCount, string title, string explain, string button)
	{
		SetTitleText(title);
		SetExplainText(explain);
		SetButtonText(button);
		rewardItem.Setup(itemType, itemCount);
	}

	private void SetTitleText(string title)
	{
		titleLabel.Text = title;
	}

	private void SetExplainText(string explain)
	{
		explainLabel.text = explain;
		explainLabel.Commit();
	}

	private void SetButtonText(string button)
	{
		submitLabel.text = button;
		submitLabel.Commit();
	}
}
