/*
 * Has no fields of its own. Start only runs the base dialog's Start, and Setup does nothing.
 */
using UnityEngine;

public class TimeSelectDialogController : UIDialogViewController
{
	#region Definition
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	#endregion

	#region Functions
	protected override void Start()
	{
		base.Start();
	}
	#endregion

	#region Methods
	public void Setup()
	{
		
	}
	#endregion
}
