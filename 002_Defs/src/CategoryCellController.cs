/*
 * Sets up one category cell from its dungeon type. Build records the type, points the scroll cell
 * at the list, and sets the button sprite. It then decides whether the cell can be chosen, which
 * drives the mask, the locked label and the NEW marker. HasNewDungeon asks UserManager for the
 * dungeons shown under the type, using one static list, and reports whether any of them is new.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエストの種類の一覧の一つのセル。種類のボタンの絵、新しいダンジョンがある時の NEW、
/// 開放前の道場の案内（押せない）を出す。
/// </summary>
public class CategoryCellController : MonoBehaviour
{
	[SerializeField] private tk2dSprite buttonSprite;
	[SerializeField] private GameObject newObj;
	[SerializeField] private GameObject mask;
	[SerializeField] private tk2dTextMesh disableLabel;

	private GameUtility.HomeDungeonType type;
	/// <summary>
	/// Stays true until Build decides otherwise.
	/// </summary>
	private bool enabled_ = true;
	/// <summary>
	/// The same list is shared by all cells and reused by every HasNewDungeon call.
	/// </summary>
	private static readonly List<int> dungeons = new List<int>();

	public GameUtility.HomeDungeonType Type
	{
		get { return type; }
	}

	/// <summary>
	/// 選べるか（道場はランク不足の間は選べない）
	/// </summary>
	public bool Enabled
	{
		get { return enabled_; }
	}

	/// <summary>
	/// target（一覧）のセルにする
	/// </summary>
	public void Build(GameUtility.HomeDungeonType type, GameObject target)
	{
		this.type = type;
		UIScrollCellController cell = GetComponent<UIScrollCellController>();
		if (cell != null)
		{
			cell.targetObject = target;
		}
		if (buttonSprite != null)
		{
			buttonSprite.SetSprite(SpriteNameHelper.GetHomeDungeonButton(type));
		}

		// Only Challenge can be disabled; every other type is always selectable.
		enabled_ = (type != GameUtility.HomeDungeonType.Challenge) || UserManager.Instance.IsChallengeDungeonUnlocked();
		UnityUtility.Active(mask, !enabled_);
		if (disableLabel != null)
		{
			UnityUtility.Active(disableLabel.gameObject, !enabled_);
			UnityUtility.SetText(disableLabel, enabled_ ? string.Empty : StringUtility.DUNGEON_CHALLENGE_DISABLE);
		}
		// NEW is shown only on a selectable cell, so a locked Challenge cell never shows it, even
		// when it has new dungeons.
		UnityUtility.Active(newObj, enabled_ && HasNewDungeon(type));
	}

	/// <summary>
	/// 種類の中にまだ入っていないダンジョンがあるか（協力は別の画面が数える）
	/// </summary>
	private static bool HasNewDungeon(GameUtility.HomeDungeonType type)
	{
		UserManager user = UserManager.Instance;
		switch (type)
		{
		case GameUtility.HomeDungeonType.Normal:
			user.GetShowNormalDungeons(dungeons);
			break;
		case GameUtility.HomeDungeonType.Event:
			System.DateTime nextUpdateAt;
			// Event dungeons are checked against the server time from WWWManager. The next update
			// time is not used here.
			user.GetShowSpecialDungeons(WWWManager.Instance.Now, dungeons, null, out nextUpdateAt);
			break;
		case GameUtility.HomeDungeonType.Technical:
			user.GetShowTechnicalDungeons(dungeons);
			break;
		case GameUtility.HomeDungeonType.Challenge:
			user.GetShowChallengeDungeons(dungeons);
			break;
		// Coop and any other unlisted type never show NEW.
		default:
			return false;
		}
		// Stops at the first new dungeon. An empty list gives false.
		for (int i = 0; i < dungeons.Count; i++)
		{
			if (user.IsNewDungeon(dungeons[i]))
			{
				return true;
			}
		}
		return false;
	}
}
