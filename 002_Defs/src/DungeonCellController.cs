/*
 * Build fills the cell from a dungeon master record and the user's state and settles the end time;
 * after that Update rewrites the remaining time about once a second through SetLimit. An endAt of
 * DateTime.MaxValue means the dungeon has no limit, and the label is hidden. Id reads the stored
 * dungeon, so it works only after Build.
 */
using System;
using UnityEngine;

/// <summary>
/// ダンジョン一覧の一つのセル：名前、アイコン、NEW かクリア、期間のあるものは残り時間（交換で開放したものはその期間）。
/// </summary>
public class DungeonCellController : MonoBehaviour
{
	[SerializeField] private tk2dTextMesh nameLabel;
	[SerializeField] private tk2dSpriteAnimator dungeonIconAnim;
	[SerializeField] private GameObject newObj;
	[SerializeField] private GameObject clearObj;
	[SerializeField] private tk2dTextMesh limitLabel;

	private DungeonMasterModel dungeon;
	private DateTime endAt = DateTime.MaxValue;
	private float waitTime = 0f;

	public int Id
	{
		get { return dungeon.id; }
	}

	public void Build(DungeonMasterModel dungeon, bool isReleased)
	{
		this.dungeon = dungeon;
		UnityUtility.SetText(nameLabel, dungeon.name);
		if (dungeonIconAnim != null)
		{
			CommonFactory.Instance.SetStageIconAnimation(dungeonIconAnim, dungeon.stageIconId, dungeon.IconName);
			dungeonIconAnim.Play();
		}

		UserManager user = UserManager.Instance;
		bool isNew = user.IsNewDungeon(dungeon.id);
		UnityUtility.Active(newObj, isNew);
		// Clear is shown only when the dungeon is not new, so the two marks never show together.
		UnityUtility.Active(clearObj, !isNew && user.IsClearDungeon(dungeon.id));

		// Reset first so a cell built again does not keep an earlier end time. A released dungeon
		// without a trade record stays unlimited, and its master endAt is not used.
		endAt = DateTime.MaxValue;
		if (isReleased)
		{
			ReleasedDungeonModel released = TradeManager.Instance.GetReleasedDungeon(dungeon.id);
			if (released != null)
			{
				endAt = released.EndAt;
			}
		}
		else if (!string.IsNullOrEmpty(dungeon.endAt))
		{
			endAt = dungeon.EndAt;
		}
		// Zero makes the next Update refresh at once, not a second later.
		waitTime = 0f;
		SetLimit();
	}

	private void Update()
	{
		// 残り時間は一秒ごとに書き直す
		waitTime -= Time.deltaTime;
		if (0f < waitTime)
		{
			return;
		}
		waitTime = 1f;
		SetLimit();
	}

	private void SetLimit()
	{
		if (limitLabel == null)
		{
			return;
		}
		bool hasLimit = endAt != DateTime.MaxValue;
		UnityUtility.Active(limitLabel.gameObject, hasLimit);
		if (hasLimit)
		{
			UnityUtility.SetText(limitLabel, GameUtility.GetTimeLeft(endAt));
		}
	}
}
