/*
 * Shows one guild entry with a title, three explanation lines and yes/no labels, all supplied by
 * the caller. Setup fills every field and stores the callback. ReceivedMessage runs the callback
 * when the dialog hides after button index 1; other indices are just passed on. Show and Hide only
 * forward to the base.
 */
using System;
using UnityEngine;

public class GuildJoinCancelDialogController : UIDialogViewController
{
		private const string TAG = "GuildJoinCancelDialogController";
		public GameObject titleLabelObj;
		private UIShadowTextController titleLabel;
		public GameObject explainLabelObj;
		private tk2dTextMesh explainLabel;
		public GameObject explainLabel2Obj;
		private tk2dTextMesh explainLabel2;
		public GameObject explainLabel3Obj;
		private tk2dTextMesh explainLabel3;
		public GameObject yesLabelObj;
		private tk2dTextMesh yesLabel;
		public GameObject noLabelObj;
		private tk2dTextMesh noLabel;
		public GameObject guildListItemObj;
		private GuildListItemController guildListItem;
		private Action whenJoined;

		public GuildJoinCancelDialogController()
		{
		}

		private void Awake()
		{
				this.titleLabel = this.titleLabelObj.GetComponent<UIShadowTextController>();
				this.explainLabel = this.explainLabelObj.GetComponent<tk2dTextMesh>();
				this.explainLabel2 = this.explainLabel2Obj.GetComponent<tk2dTextMesh>();
				this.explainLabel3 = this.explainLabel3Obj.GetComponent<tk2dTextMesh>();
				this.yesLabel = this.yesLabelObj.GetComponent<tk2dTextMesh>();
				this.noLabel = this.noLabelObj.GetComponent<tk2dTextMesh>();
				this.guildListItem = this.guildListItemObj.GetComponent<GuildListItemController>();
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

		public void Setup(GuildListModel model, string title, string explain, string explain2, string explain3, string buttonYes, string buttonNo, Action _whenJoined)
		{
				this.guildListItem.Setup(model);
				this.titleLabel.Text = title;
				this.explainLabel.text = explain;
				this.explainLabel.Commit();
				this.explainLabel2.text = explain2;
				this.explainLabel2.Commit();
				this.explainLabel3.text = explain3;
				this.explainLabel3.Commit();
				this.yesLabel.text = buttonYes;
				this.yesLabel.Commit();
				this.noLabel.text = buttonNo;
				this.noLabel.Commit();
				// ReceivedMessage reads whenJoined when index 1 arrives, so Setup must have run
				// before that press.
				this.whenJoined = _whenJoined;
		}

		public override void ReceivedMessage(int index)
		{
				if (index == 1) {
						// The handler is attached before the base call, so it is in place whatever
						// the base does with index 1, and it fires when the dialog raises
						// HidEvent.
						base.HidEvent += delegate(UIDialogViewController source) {
								this.whenJoined();
						};
						base.ReceivedMessage(1);
				}
				else {
						base.ReceivedMessage(index);
				}
		}
}
