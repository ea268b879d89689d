/*
 * Pages through the tutorial texts in StringUtility.TUTORIAL_BATTLE_ATTR_EXPLAIN, with receiveCnt
 * as the index of the page on screen. Start shows page 0, and each ReceiveMessage call advances by
 * one page. The button reads NEXT until the last page, where it reads OK.
 */
using UnityEngine;

public class ExplainAttrDialogController : UIDialogViewController
{
		public GameObject btnObj;
		private tk2dTextMesh btnText;
		public GameObject explainObj;
		private tk2dTextMesh explainText;
		private int receiveCnt;

		public ExplainAttrDialogController()
		{
		}

		private void Awake()
		{
				this.btnText = this.btnObj.GetComponent<tk2dTextMesh>();
				this.explainText = this.explainObj.GetComponent<tk2dTextMesh>();
		}

		protected override void Start()
		{
				this.explainText.text = StringUtility.TUTORIAL_BATTLE_ATTR_EXPLAIN[this.receiveCnt];
				this.explainText.Commit();
				// If the array has a single entry, the first page already shows OK.
				this.btnText.text = ((this.receiveCnt + 1 != StringUtility.TUTORIAL_BATTLE_ATTR_EXPLAIN.Length) ? StringUtility.NEXT : StringUtility.OK);
				this.btnText.Commit();
				base.Start();
		}

		private void ReceiveMessage(int index)
		{
				this.receiveCnt++;
				// With three pages, presses take receiveCnt to 1, 2 and then 3. At 3 the count
				// equals Length, so the index goes to ReceivedMessage instead of drawing another
				// page.
				if (StringUtility.TUTORIAL_BATTLE_ATTR_EXPLAIN.Length == this.receiveCnt) {
						this.ReceivedMessage(index);
				}
				else {
						this.explainText.text = StringUtility.TUTORIAL_BATTLE_ATTR_EXPLAIN[this.receiveCnt];
						this.explainText.Commit();
						if (this.receiveCnt + 1 == StringUtility.TUTORIAL_BATTLE_ATTR_EXPLAIN.Length) {
								this.btnText.text = StringUtility.OK;
								this.btnText.Commit();
						}
				}
		}
}
