/// <summary>
/// Decides whether the AI should use a charge skill for the unit with Uid skillPlayer; it returns
/// false for awakened requests, units already charging, or a chain-type mismatch, and otherwise
/// rolls a near-even chance when the primary or secondary master skill has cid 8.
/// </summary>
public class GameAISkillCharge : GameAISkill
{
	public GameAISkillCharge(UnitRootController uniRoot, FieldRootController fldRoot)
	{
	}

	/// <summary>
	/// スキルを使う
	/// </summary>
	override public bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill)
	{
		//スキル使用者を探す
		for (int col = 0; col < GamePlayManager.F_COL; col++)
		{
			for (int row = 0; row < GamePlayManager.F_ROW; row++)
			{
				AIUnit unit = units[col, row];
				if (unit == null)
				{
					continue;
				}
				UnitController playUnit = unit.unit;
				if (playUnit.Uid != skillPlayer)
				{
					continue;
				}
				if (playUnit.SkillCharging)
				{
					return false;
				}

				if (isAwakenSkill)
				{
					//覚醒スキル使用不可なので終わり
					return false;
				}

				if (isChain)
				{
					if (playUnit.SType != SkillType.Chain)
					{
						return false;
					}
				}
				else
				{
					if (playUnit.SType == SkillType.Chain)
					{
						return false;
					}
				}

				if (playUnit.Skill != 0 && playUnit.SkillPoint == 0)
				{
					//スキルデータ IDからスキルデータ内のcidを確認する
					SkillMasterModel skill = MasterManager.Instance.GetSkill(playUnit.Model.SkillSrc);
					if (skill != null && skill.cid == 8)
					{
						//スキル他
						return (UnityEngine.Random.Range(0, 1000) > (1000 * 1 / 2));
					}
					SkillMasterModel skill2 = MasterManager.Instance.GetSkill(playUnit.Model.Skill2Src);
					if (skill2 != null && skill2.cid == 8)
					{
						//スキル他
						return (UnityEngine.Random.Range(0, 1000) > (1000 * 1 / 2));
					}
					return false;
				}
			}
		}

		return false;
	}
}
