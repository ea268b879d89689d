/*
 * Holds the delegates a menu item reads: its title, touch action, optional badge count and
 * optional icon visibility. The values come from calling these delegates each time the item
 * refreshes, not from stored data. The three-argument constructor leaves icon null.
 */
using UnityEngine;
using System;

public class MenuItemDescription
{
	public System.Func<string> title;
	public System.Action onTouch;
	public System.Func<int> notify;
	public System.Func<bool> icon;

	public MenuItemDescription(System.Func<string> _title, System.Action _onTouch, System.Func<int> _notify = null)
	{
		title = _title;
		onTouch = _onTouch;
		notify = _notify;
	}

	public MenuItemDescription(System.Func<string> _title, System.Action _onTouch, System.Func<int> _notify, System.Func<bool> _icon)
	{
		title = _title;
		onTouch = _onTouch;
		notify = _notify;
		icon = _icon;
	}
}
