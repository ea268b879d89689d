/*
 * Confirms a gacha draw paid in points, offering either a multi-draw sized from the points
 * available or a single draw. Setup fixes the draw count and fills the cost table. When the points
 * cannot cover one draw, Setup reduces the dialog to a centred Back button. Button index 1 passes
 * the multi-draw count to the callback and index 2 passes 1, both after the dialog hides.
 */
using System;
using UnityEngine;

public class GachaDialogController : UIDialogViewController
{
		public GameObject titleLabelObj;
		private UIShadowTextController titleLabel;
		public GameObject explainLabelObj;
		private tk2dTextMesh explainLabel;
		public GameObject explainLabel2Obj;
		private tk2dTextMesh explainLabel2;
		public GameObject infoTitle1Obj;
		private UIShadowTextController infoTitle1;
		public GameObject infoTitle2Obj;
		private UIShadowTextController infoTitle2;
		public GameObject infoTitle3Obj;
		private UIShadowTextController infoTitle3;
		public GameObject infoLabel1Obj;
		private UIShadowTextController infoLabel1;
		public GameObject infoLabel2Obj;
		private UIShadowTextController infoLabel2;
		public GameObject infoLabel3Obj;
		private UIShadowTextController infoLabel3;
		public GameObject[] buttonObjs;
		private CommonDialogButtonController[] buttons;
		private Action<int> whenGacha;
		private int gachaCount;

		public GachaDialogController()
		{
		}

		protected virtual void Awake()
		{
				// buttons mirrors buttonObjs index for index. Setup uses three slots: 0 is Back, 1
				// the multi-draw and 2 the single draw.
				this.buttons = new CommonDialogButtonController[this.buttonObjs.Length];
				for (int i = 0; i < this.buttonObjs.Length; i++) {
						this.buttons[i] = this.buttonObjs[i].GetComponent<CommonDialogButtonController>();
				}
				this.titleLabel = this.titleLabelObj.GetComponent<UIShadowTextController>();
				this.explainLabel = this.explainLabelObj.GetComponent<tk2dTextMesh>();
				this.explainLabel2 = this.explainLabel2Obj.GetComponent<tk2dTextMesh>();
				this.infoTitle1 = this.infoTitle1Obj.GetComponent<UIShadowTextController>();
				this.infoTitle2 = this.infoTitle2Obj.GetComponent<UIShadowTextController>();
				this.infoTitle3 = this.infoTitle3Obj.GetComponent<UIShadowTextController>();
				this.infoLabel1 = this.infoLabel1Obj.GetComponent<UIShadowTextController>();
				this.infoLabel2 = this.infoLabel2Obj.GetComponent<UIShadowTextController>();
				this.infoLabel3 = this.infoLabel3Obj.GetComponent<UIShadowTextController>();
		}

		protected override void Start()
		{
				base.Start();
		}

		public void Setup(int gp, int gachaCost, Action<int> _whenGacha)
		{
				this.whenGacha = _whenGacha;
				// The count is gp divided by the cost, held between 1 and 10. For example, gp 350
				// at cost 100 gives 3, gp 5000 gives 10, and gp 50 gives 0, which is raised to 1.
				this.gachaCount = Math.Max(Math.Min(gp / gachaCost, 10), 1);
				this.SetTitleText(StringUtility.DIALOG_GACHA_TITLE);
				this.SetExplainText(StringUtility.DIALOG_GACHA_EXPLAIN);
				this.infoTitle1.Text = StringUtility.DIALOG_GACHA_ONCE;
				this.infoLabel1.Text = gachaCost + StringUtility.POINT_UNIT;
				this.infoTitle2.Text = this.gachaCount.ToString() + StringUtility.CONTINUOUS;
				// The total is count times cost, so 3 draws at 100 show 300.
				this.infoLabel2.Text = (this.gachaCount * gachaCost).ToString() + StringUtility.POINT_UNIT;
				this.infoTitle3.Text = StringUtility.DIALOG_GACHA_OWNED_GP;
				// The owned amount is read from UserManager, not from the gp argument.
				this.infoLabel3.Text = UserManager.Instance.User.Point.ToString() + StringUtility.POINT_UNIT;
				// When one draw is unaffordable, Back moves to x = 0 and both draw buttons are
				// hidden, so Back is the only choice.
				if (gp < gachaCost) {
						this.SetExplain2Text(StringUtility.DIALOG_LACK_OF_GACHA_POINT);
						Vector3 pos_t = this.buttonObjs[0].transform.localPosition;
						pos_t.x = 0f;
						this.buttonObjs[0].transform.localPosition = pos_t;
						this.buttons[0].SetLabel(StringUtility.BACK);
						this.buttonObjs[1].SetActive(false);
						this.buttonObjs[2].SetActive(false);
				}
				else {
						this.SetExplain2Text(StringUtility.ARE_YOU_SURE);
						this.buttons[0].SetLabel(StringUtility.BACK);
						this.buttons[1].SetLabel(this.gachaCount.ToString() + StringUtility.CONTINUOUS);
						this.buttons[2].SetLabel(StringUtility.GACHA_SUBMIT);
				}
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

		private void SetExplain2Text(string explain)
		{
				this.explainLabel2.text = explain;
				this.explainLabel2.Commit();
		}

		public override void ReceivedMessage(int index)
		{
				// Index 0 (Back) adds no handler and only reaches the base call.
				if (index == 1) {
						base.HidEvent += delegate(UIDialogViewController source) {
								if (this.whenGacha != null) {
										this.whenGacha(this.gachaCount);
								}
						};
				}
				else if (index == 2) {
						base.HidEvent += delegate(UIDialogViewController source) {
								if (this.whenGacha != null) {
										this.whenGacha(1);
								}
						};
				}
				base.ReceivedMessage(index);
		}
}
