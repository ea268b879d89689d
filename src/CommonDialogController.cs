/*
 * Fills a generic dialog with a title, an explanation and one of three prebuilt button groups.
 * ButtonObjects is indexed by layout: slot 0 is the one-button group, slot 1 the two-button group
 * and slot 2 the three-button group. Each group carries a DialogButtonController whose Buttons
 * array lists its buttons. A setup method activates and labels only its own group.
 */
using UnityEngine;

public class CommonDialogController : UIDialogViewController
{
		public GameObject titleLabelObj;
		private UIShadowTextController titleLabel;
		public GameObject explainLabelObj;
		private tk2dTextMesh explainLabel;
		public GameObject[] ButtonObjects;

		public CommonDialogController()
		{
		}

		/// <summary>
		/// This is virtual so ErrorDialogController can extend it, and an override must call base
		/// to keep these references set.
		/// </summary>
		protected virtual void Awake()
		{
				this.titleLabel = this.titleLabelObj.GetComponent<UIShadowTextController>();
				this.explainLabel = this.explainLabelObj.GetComponent<tk2dTextMesh>();
		}

		protected override void Start()
		{
				base.Start();
		}

		public void SetupSingle(string title, string explain, string button1)
		{
				// When this group is not assigned, the method returns before touching the title or
				// the text.
				if (this.ButtonObjects[0] == null) {
						return;
				}
				this.SetTitleText(title);
				this.SetExplainText(explain);
				this.ButtonObjects[0].SetActive(true);
				DialogButtonController dialogBtnCtrl_t = this.ButtonObjects[0].GetComponent<DialogButtonController>();
				CommonDialogButtonController ctrl_t = dialogBtnCtrl_t.Buttons[0].GetComponent<CommonDialogButtonController>();
				ctrl_t.SetLabel(button1);
		}

		public void SetupDouble(string title, string explain, string buttonYes, string buttonNo)
		{
				if (this.ButtonObjects[1] == null) {
						return;
				}
				this.SetTitleText(title);
				this.SetExplainText(explain);
				this.ButtonObjects[1].SetActive(true);
				DialogButtonController dialogBtnCtrl_t = this.ButtonObjects[1].GetComponent<DialogButtonController>();
				// Buttons[0] takes the No label and Buttons[1] takes the Yes label, the reverse of
				// the parameter order.
				CommonDialogButtonController ctrl_t = dialogBtnCtrl_t.Buttons[0].GetComponent<CommonDialogButtonController>();
				ctrl_t.SetLabel(buttonNo);
				CommonDialogButtonController ctrl2_t = dialogBtnCtrl_t.Buttons[1].GetComponent<CommonDialogButtonController>();
				ctrl2_t.SetLabel(buttonYes);
		}

		public void SetupTriple(string title, string explain, string button1, string button2, string button3, bool button1Enabled, bool button2Enabled, bool button3Enabled)
		{
				if (this.ButtonObjects[2] == null) {
						return;
				}
				this.SetTitleText(title);
				this.SetExplainText(explain);
				this.ButtonObjects[2].SetActive(true);
				DialogButtonController dialogBtnCtrl_t = this.ButtonObjects[2].GetComponent<DialogButtonController>();
				CommonDialogButtonController ctrl_t = dialogBtnCtrl_t.Buttons[0].GetComponent<CommonDialogButtonController>();
				ctrl_t.SetLabel(button1);
				// Disable is the inverse of the flag, so passing false disables that button while
				// its label is still set.
				dialogBtnCtrl_t.Buttons[0].GetComponent<tk2dUIButton>().Disable = !button1Enabled;
				CommonDialogButtonController ctrl2_t = dialogBtnCtrl_t.Buttons[1].GetComponent<CommonDialogButtonController>();
				ctrl2_t.SetLabel(button2);
				dialogBtnCtrl_t.Buttons[1].GetComponent<tk2dUIButton>().Disable = !button2Enabled;
				CommonDialogButtonController ctrl3_t = dialogBtnCtrl_t.Buttons[2].GetComponent<CommonDialogButtonController>();
				ctrl3_t.SetLabel(button3);
				dialogBtnCtrl_t.Buttons[2].GetComponent<tk2dUIButton>().Disable = !button3Enabled;
		}

		public void SetupTriple(string title, string explain, string button1, string button2, string button3)
		{
				// This overload leaves all three buttons enabled.
				this.SetupTriple(title, explain, button1, button2, button3, true, true, true);
		}

		private void SetTitleText(string title)
		{
				this.titleLabel.Text = title;
		}

		private void SetExplainText(string explain)
		{
				this.explainLabel.text = explain;
				this.explainLabel.Commit();
		}
}
