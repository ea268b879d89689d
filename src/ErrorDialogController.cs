/*
 * Extends the common dialog with an error-code line. Each setup overload writes the code first and
 * then hands the remaining arguments to the matching base layout.
 */
using System.Text;
using UnityEngine;

public class ErrorDialogController : CommonDialogController
{
		public GameObject ErrorCodeObj;
		private tk2dTextMesh errorCodeText;

		public ErrorDialogController()
		{
		}

		protected override void Awake()
		{
				base.Awake();
				// base.Awake runs first so the title and text references exist alongside the
				// error-code mesh.
				this.errorCodeText = this.ErrorCodeObj.GetComponent<tk2dTextMesh>();
		}

		public void SetupSingle(string title, string explain, string button1, int errorCode)
		{
				this.SetErrorCode(errorCode);
				this.SetupSingle(title, explain, button1);
		}

		public void SetupDouble(string title, string explain, string buttonYes, string buttonNo, int errorCode)
		{
				this.SetErrorCode(errorCode);
				this.SetupDouble(title, explain, buttonYes, buttonNo);
		}

		public void SetupTriple(string title, string explain, string button1, string button2, string button3, int errorCode)
		{
				this.SetErrorCode(errorCode);
				this.SetupTriple(title, explain, button1, button2, button3);
		}

		private void SetErrorCode(int errorCode)
		{
				StringBuilder sb_t = new StringBuilder();
				// Error 500 with a Uid of 0 gives "CODE:500"; with a positive Uid, a space and the
				// encoded id follow.
				sb_t.AppendFormat("CODE:{0}", errorCode);
				int uId_t = WWWManager.Instance.Uid;
				if (uId_t > 0) {
						sb_t.AppendFormat(" {0}", GameUtility.UserIdEncode(uId_t));
				}
				this.errorCodeText.text = sb_t.ToString();
				this.errorCodeText.Commit();
		}
}
