/*
 * Confirms joining a guild. Setup stores the model and the join callback and shows the guild
 * entry. Button index 1 runs the callback once the dialog raises HidEvent, and other indices go
 * straight to the base.
 */
using System;
using UnityEngine;

public class GuildJoinDialogController : UIDialogViewController
{
		private const string TAG = "GuildJoinDialogController";
		public GameObject guildListItemObj;
		private GuildListItemController guildListItem;
		private Action whenJoined;
		private GuildListModel model;

		public GuildJoinDialogController()
		{
		}

		private void Awake()
		{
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

		public void Setup(GuildListModel _model, Action _whenJoined)
		{
				this.model = _model;
				this.whenJoined = _whenJoined;
				this.guildListItem.Setup(_model);
		}

		public override void ReceivedMessage(int index)
		{
				if (index == 1) {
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
