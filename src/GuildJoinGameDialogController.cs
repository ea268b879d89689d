/*
 * Asks a yes/no question about a unit shown through GuildJoinUnitController, built from the model,
 * name and level passed to Setup. Index 1 runs the yes callback after the dialog hides. Every
 * other index runs the no callback, so any other button counts as no.
 */
using System;
using UnityEngine;

public class GuildJoinGameDialogController : UIDialogViewController
{
		private const string TAG = "GuildJoinGameDialogController";
		public GameObject guildJoinUnitControllerObj;
		private GuildJoinUnitController guildJoinController;
		private Action whenYes;
		private Action whenNo;
		private UnitModel model;

		public GuildJoinGameDialogController()
		{
		}

		private void Awake()
		{
				this.guildJoinController = this.guildJoinUnitControllerObj.GetComponent<GuildJoinUnitController>();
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

		public void Setup(UnitModel _model, string name, string level, Action _whenYes, Action _whenNo)
		{
				this.model = _model;
				this.whenYes = _whenYes;
				this.whenNo = _whenNo;
				this.guildJoinController.Build(_model, name, level);
		}

		public override void ReceivedMessage(int index)
		{
				if (index == 1) {
						base.HidEvent += delegate(UIDialogViewController source) {
								this.whenYes();
						};
						base.ReceivedMessage(1);
				}
				else {
						// Because this branch covers every index but 1, whenNo must be set for any
						// close that is not a yes.
						base.HidEvent += delegate(UIDialogViewController source) {
								this.whenNo();
						};
						base.ReceivedMessage(index);
				}
		}
}
