/*
 * Wraps one dialog button: Awake caches its label mesh and, when one is assigned, its sprite, and
 * SetLabel replaces and commits the label text.
 */
using UnityEngine;

public class CommonDialogButtonController : MonoBehaviour
{
		public GameObject buttonLabelObj;
		private tk2dTextMesh buttonLabel;
		public GameObject buttonSpriteObj;
		private tk2dSprite buttonSprite;

		public CommonDialogButtonController()
		{
		}

		private void Awake()
		{
				this.buttonLabel = this.buttonLabelObj.GetComponent<tk2dTextMesh>();
				// buttonSpriteObj is optional, and buttonSprite stays null when it is not
				// assigned.
				if (this.buttonSpriteObj != null) {
						this.buttonSprite = this.buttonSpriteObj.GetComponent<tk2dSprite>();
				}
		}

		public void SetLabel(string label)
		{
				this.buttonLabel.text = label;
				this.buttonLabel.Commit();
		}
}
