/*
 * Offers one button per bet count in GameUtility.BetCounts and disables those the player's ticket
 * count can't cover. Awake caches the buttons. Setup writes the title and explanation, labels each
 * button with its count, sets the button's Index to that count and decides whether it is enabled.
 */
using UnityEngine;

public class TicketSelectDialogController : UIDialogViewController
{
	#region Definition

	#endregion

	#region Properties

	#endregion

	#region Member Variables

	// タイトルラベル
	public	GameObject				titleLabelObj;
	
	private	UIShadowTextController	titleLabel;

	// 説明ラベル
	public	GameObject				explainLabelObj;
	
	private	tk2dTextMesh			explainLabel;

	// チケットボタン
	public	GameObject[]			buttonObjs;
	
	private	tk2dUIButton[]			buttons;
	#endregion

	#region Functions

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// タイトルラベル
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
        
		// 説明ラベル
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
        
		// チケットボタン
		buttons       = new tk2dUIButton[buttonObjs.Length];
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i]       = buttonObjs[i].GetComponent<tk2dUIButton>();
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	#endregion

	#region Methods

	/// <summary>
	/// Setup the specified ownedVsTicket.
	/// </summary>
	/// <param name="ownedVsTicket">Owned vs ticket.</param>
	public void Setup(int ownedVsTicket)
	{
		titleLabel.Text = StringUtility.TICKET_SELECT_DIALOG_TITLE;

		explainLabel.text = StringUtility.TICKET_SELECT_DIALOG_EXPLAIN;
		explainLabel.Commit();

		// GameUtility.BetCounts needs at least as many entries as there are buttons.
		for(int i = 0; i < buttons.Length; i++)
		{
			tk2dTextMesh nLabel = buttonObjs[i].GetComponentInChildren<tk2dTextMesh>();
			nLabel.text = string.Format(StringUtility.LOGIN_BONUS_TYPE_BTICKET_NUM_FORMAT, GameUtility.BetCounts[i]);
			nLabel.Commit();

			buttons[i].Index = GameUtility.BetCounts[i];

			// 最初のボタンはそのままにする
			if(i == 0)
			{
				continue;
			}

			// 持ってるBチケの枚数よりボタンの数字が多かったらボタン無効
			buttons[i].Disable = (ownedVsTicket < GameUtility.BetCounts[i]);
		}
	}
	#endregion

}
