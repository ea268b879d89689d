/*
 * A yes/no dialog that shows one unit through a GuildRecruitUnitController together with a name
 * and a rank. Setup fills the unit view and the texts and stores the two callbacks. A button
 * message then hooks the matching callback onto HidEvent, so it runs after the dialog hides.
 */
using UnityEngine;
using System;

public class GuildRecruitGameDialogController : UIDialogViewController {
	#region DEBUG
	private const string TAG = "GuildRecruitGameDialogController";
	#endregion

	public GameObject guildRecruitUnitControllerObj;
	private GuildRecruitUnitController guildRecruitController;

	public GameObject titleTextObj;
	private UIShadowTextController titleText;
	public GameObject explainTextObj;
	private tk2dTextMesh explainText;
	public GameObject yesLabelObj;
	private tk2dTextMesh yesLabel;
	public GameObject noLabelObj;
	private tk2dTextMesh noLabel;

	private Action whenYes;
	private Action whenNo;
	private UnitModel model;
	
	void Awake()
	{
		guildRecruitController = guildRecruitUnitControllerObj.GetComponent<GuildRecruitUnitController>();
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
		yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
		noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start() {
		base.Start();
	}

	public override void Show()
	{
		base.Show();
	}

	public override void Hide()
	{
		base.Hide();
	}
	
	/// <summary>
	/// Must run before any button message, because ReceivedMessage calls the stored actions without
	/// null checks.
	/// </summary>
	public void Setup(UnitModel _model, string name, string rank, string title, string explain, string yesLabel, string noLabel, Action _whenYes, Action _whenNo)
	{
		this.model = _model;
		this.whenYes = _whenYes;
		this.whenNo = _whenNo;
		guildRecruitController.Build(_model, name, rank);

		SetTitle(title);
		SetExplain(explain);
		SetYesLabel(yesLabel);
		SetNoLabel(noLabel);
	}

	public void SetTitle(string title)
	{
		titleText.Text = title;
	}

	public void SetExplain(string explain)
	{
		explainText.text = explain;
		explainText.Commit();
	}


	public void SetYesLabel(string label)
	{
		yesLabel.text = label;
		yesLabel.Commit();
	}

	public void SetNoLabel(string label)
	{
		noLabel.text = label;
		noLabel.Commit();
	}

	/// <summary>
	/// Only index 1 means yes. Any other index, including 0 or an unexpected value, schedules
	/// whenNo before the base handling runs.
	/// </summary>
	public override void ReceivedMessage(int index)
	{
		if (index == 1)
		{
			this.HidEvent += (UIDialogViewController source) =>
			{
				this.whenYes();
			};
			base.ReceivedMessage(1);
		}
		else
		{
			this.HidEvent += (UIDialogViewController source) =>
			{
				this.whenNo();
			};
			base.ReceivedMessage(index);
		}
	}
}
