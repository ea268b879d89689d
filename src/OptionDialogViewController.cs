/*
 * Saves the option settings on any button message before the base dialog handling.
 */
using UnityEngine;
using System;

public class OptionDialogViewController : UIDialogViewController {
	private OptionController option;
	private Action<int> hideCallBack;

	void Awake()
	{
		option = gameObject.GetComponentInChildren<OptionController>();
	}

	public override void ReceivedMessage(int index)
	{
		option.Save();
		base.ReceivedMessage(index);
	}
}
