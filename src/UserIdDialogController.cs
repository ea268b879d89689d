/*
 * Shows the player's encoded user id as a comma-grouped number, with one button that copies it to
 * the clipboard. Setup hides the first button, centres the second and labels it. ReceivedMessage
 * copies on index 1 and then hands every index to the base handler.
 */
using UnityEngine;

public class UserIdDialogController : UIDialogViewController
{
	#region Definition
	private const string TAG = "UserIdDialogController";
	#endregion
	
	#region Properties
	#endregion
	
	#region Member Variables
	// ユーザーID
	public GameObject	userIdLabelObj;
	private tk2dTextMesh	userIdLabel;

	// ボタン
	public	GameObject[]	buttonObjs;

	public	GameObject				buttonLabelObj;
	#endregion
	
	#region Functions
	private void OnDisable()
	{
	}
	
	private void OnEnable()
	{
	}
	
	private void OnDestroy()
	{
	}

	private void Awake()
	{
		userIdLabel = userIdLabelObj.GetComponent<tk2dTextMesh>();
    }

	protected override void Start()
	{
		base.Start();
	}
	#endregion
	
	#region Methods
	public void	Setup(int userId)
	{
		// D9 pads the encoded id to at least nine digits. The comma at 6 goes in before the one at
		// 3, so the first insertion doesn't shift the second position. Example: 123456789 becomes
		// "123456,789" and then "123,456,789".
		string tmp = string.Format("{0:D9}", GameUtility.UserIdEncode(userId));
		tmp = tmp.Insert(6, ",");
		tmp = tmp.Insert(3, ",");
		userIdLabel.text = tmp;
		userIdLabel.Commit();

		// Only the second button remains, moved to horizontal centre.
		buttonObjs[0].SetActive(false);
		Vector3 got = buttonObjs[1].transform.localPosition;
		got.x = 0;
		buttonObjs[1].transform.localPosition = got;

		tk2dTextMesh	buttonLabel;
		buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();
		buttonLabel.text = StringUtility.YES;
		buttonLabel.Commit();

	}

	public override void ReceivedMessage(int index)
	{
		if(index == 1)
		{
			// Copies the label as displayed, commas included, and only when the label is not
			// empty.
			if(!string.IsNullOrEmpty(userIdLabel.text))
			{
				GameUtility.CopyToClipBoard(userIdLabel.text);
			}
		}
		base.ReceivedMessage(index);
	}
	#endregion
}
