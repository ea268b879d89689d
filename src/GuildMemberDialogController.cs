/*
 * Shows one guild member entry with a title, an explanation and yes/no labels. Three setup methods
 * accept a full member, a join-request member or a simple list member. They differ only in which
 * GuildMemberItemController method receives the model, and they label the dialog the same way.
 * ReceivedMessage is not overridden, so presses go straight to the base with no callbacks
 * attached.
 */
using UnityEngine;

public class GuildMemberDialogController : UIDialogViewController
{
		private const string TAG = "GuildMemberDialogController";
		public GameObject guildMemberItemObj;
		private GuildMemberItemController guildMemberItem;
		public GameObject titleTextObj;
		private UIShadowTextController titleText;
		public GameObject explainTextObj;
		private tk2dTextMesh explainText;
		public GameObject yesLabelObj;
		private tk2dTextMesh yesLabel;
		public GameObject noLabelObj;
		private tk2dTextMesh noLabel;
		private long mailId;

		public GuildMemberDialogController()
		{
		}

		private void Awake()
		{
				this.guildMemberItem = this.guildMemberItemObj.GetComponent<GuildMemberItemController>();
				this.titleText = this.titleTextObj.GetComponent<UIShadowTextController>();
				this.explainText = this.explainTextObj.GetComponent<tk2dTextMesh>();
				this.yesLabel = this.yesLabelObj.GetComponent<tk2dTextMesh>();
				this.noLabel = this.noLabelObj.GetComponent<tk2dTextMesh>();
		}

		protected override void Start()
		{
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

		public void Setup(GuildMemberModel model, string title, string explain, string yesLabel, string noLabel)
		{
				this.guildMemberItem.Setup(model);
				this.SetTitle(title);
				this.SetExplain(explain);
				this.SetYesLabel(yesLabel);
				this.SetNoLabel(noLabel);
		}

		public void SetupRequest(GuildRequestMemberModel model, string title, string explain, string yesLabel, string noLabel)
		{
				// A join request is shown through SetupRequestMember on the same item view, not a
				// separate one.
				this.guildMemberItem.SetupRequestMember(model);
				this.SetTitle(title);
				this.SetExplain(explain);
				this.SetYesLabel(yesLabel);
				this.SetNoLabel(noLabel);
		}

		public void SetupSimple(GuildSimpleMemberListModel model, string title, string explain, string yesLabel, string noLabel)
		{
				// The simple list model goes through SetupSimple, and the labels follow in the
				// same order as in Setup.
				this.guildMemberItem.SetupSimple(model);
				this.SetTitle(title);
				this.SetExplain(explain);
				this.SetYesLabel(yesLabel);
				this.SetNoLabel(noLabel);
		}

		public void SetTitle(string title)
		{
				this.titleText.Text = title;
		}

		public void SetExplain(string explain)
		{
				// tk2dTextMesh needs Commit after its text changes to rebuild the shown mesh,
				// whereas the title goes through UIShadowTextController.Text.
				this.explainText.text = explain;
				this.explainText.Commit();
		}

		public void SetYesLabel(string label)
		{
				this.yesLabel.text = label;
				this.yesLabel.Commit();
		}

		public void SetNoLabel(string label)
		{
				this.noLabel.text = label;
				this.noLabel.Commit();
		}
}
