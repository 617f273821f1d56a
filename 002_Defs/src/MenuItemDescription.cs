/*
 * Describes one menu entry for MenuItemController. The delegates are called by that controller on
 * every Update, so they return live values. The title comes from either a title delegate or a
 * fixed titleDefault, depending on the constructor used. type and disabled change how Setup styles
 * the background and frame, and bgColor tints it, starting as white.
 */
using UnityEngine;

using System;

public class MenuItemDescription
{
	public enum ItemType
	{
		Normal,
		Package,
		/// <summary>
		/// RoomExit gets the restyled tip frame and Package gets the alternate background sprite.
		/// </summary>
		RoomExit
	}

	public Func<string> title;

	public string titleDefault;

	public Action onTouch;

	/// <summary>
	/// Its result is passed to the notification's Setup; when it is null the notification is
	/// disabled.
	/// </summary>
	public Func<int> notify;

	public Func<bool> icon;

	public Func<bool> newIcon;

	public Func<string> leftTip;

	public Func<string> rightTip;

	public ItemType type;

	public bool disabled;

	public Color bgColor = Color.white;

	public MenuItemDescription(Func<string> _title, Action _onTouch, Func<int> _notify = null)
	{
		title = _title;
		onTouch = _onTouch;
		notify = _notify;
	}

	public MenuItemDescription(Func<string> _title, Action _onTouch, Func<int> _notify, Func<bool> _icon)
	{
		title = _title;
		onTouch = _onTouch;
		notify = _notify;
		icon = _icon;
	}

	public MenuItemDescription(Func<string> _title, Action _onTouch, Func<int> _notify, Func<bool> _icon, Func<bool> _newIcon, Func<string> _leftTip = null, Func<string> _rightTip = null)
	{
		title = _title;
		onTouch = _onTouch;
		notify = _notify;
		icon = _icon;
		newIcon = _newIcon;
		leftTip = _leftTip;
		rightTip = _rightTip;
	}

	/// <summary>
	/// Takes a fixed title and leaves the title delegate null, so the label keeps titleDefault.
	/// </summary>
	public MenuItemDescription(string titleDefault_, Action _onTouch, Func<int> _notify, Func<bool> _icon, Func<bool> _newIcon, Func<string> _leftTip = null, Func<string> _rightTip = null)
	{
		titleDefault = titleDefault_;
		onTouch = _onTouch;
		notify = _notify;
		icon = _icon;
		newIcon = _newIcon;
		leftTip = _leftTip;
		rightTip = _rightTip;
	}
}
