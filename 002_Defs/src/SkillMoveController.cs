/*
 * Hands a movement skill's range work to the field's SkillMoveExecController. PlayAction fetches
 * that controller from fieldRoot, sets it up with the model, the caster and the target stand,
 * clears its range field, calls base.PlayAction and then starts it. The range overrides here only
 * forward col and row to it. FinishSkill polls IsEnd every 0.1 s and then calls Finish(true). If
 * fieldRoot has no SkillMove, every override does nothing and the skill finishes at once.
 */
using System.Collections;
using UnityEngine;

// 移動系
public class SkillMoveController : SkillController
{
	private const float DEFAULT_DELAY_TIME = 0.3f;
	/// <summary>
	/// Fetched again in each PlayAction; while it is null, all range overrides are skipped.
	/// </summary>
	private SkillMoveExecController skillMove;

	#region public functions

	/// <summary>
	/// Start delay passed to InitPlayAction: 0.3 s, or 0 for a secondary play.
	/// </summary>
	protected float delayTime = DEFAULT_DELAY_TIME;

	public override void Play(System.Action<int[]> m, int[] param = null)
	{
		base.Play(m, param);

		if (!secondary)
		{
			// Large casters use PlayLargeSkillAnimation instead of PlaySkillAnimation.
			if (UnityUtility.isLarge(playUnit.Size))
			{
				handler.PlayLargeSkillAnimation(true);
			}
			else
			{
				handler.PlaySkillAnimation(true);
			}
		}
		delayTime = secondary ? 0.0f : DEFAULT_DELAY_TIME;
		StartCoroutine(InitPlayAction(model.cid, delayTime, 0.0f));
	}
	#endregion

	#region protected functions

	#region override

	protected override void PlayAction(float _delayTime = 0.0f)
	{
		// Setup comes before base.PlayAction so any range calls made during it reach a prepared
		// controller; StartSkill comes after.
		skillMove = fieldRoot.SkillMove;
		if (skillMove != null)
		{
			skillMove.Setup(model, playUnit);
			skillMove.SetTargetUnits(targetStand, false);
			skillMove.ClearRangeField();
		}

		base.PlayAction (0.0f);

		if (skillMove != null)
		{
			skillMove.StartSkill ();
		}

		StartCoroutine (FinishSkill ());
	}

	protected IEnumerator FinishSkill()
	{
		if (skillMove != null) {
			var wait = new WaitForSeconds (0.1f);
			// Checks IsEnd every 0.1 s, reusing one WaitForSeconds. With no skillMove,
			// Finish(true) runs as soon as the coroutine starts.
			while (!skillMove.IsEnd) {
				yield return wait;
			}
		}
		Finish (true);
	}

	protected override void SelfAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.SelfAction (col, row);
		}
	}

	/// <summary>
	/// None of these overrides passes option on to skillMove.
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.TLAction(col, row);
		}
	}
	protected override void TAction(int col, int row, int option = 0)
	{
		 if (skillMove != null)
		{
			skillMove.TAction(col, row);
		}
	}
	protected override void TRAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.TRAction(col, row);
		}
	}
	protected override void LAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.LAction(col, row);
		}
	}
	protected override void RAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.RAction(col, row);
		}
	}
	protected override void LBAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.LBAction(col, row);
		}
	}
	protected override void BAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.BAction(col, row);
		}
	}
	protected override void RBAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.RBAction(col, row);
		}
	}
	protected override void VAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.VAction(col, row);
		}
	}
	protected override void HAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.HAction(col, row);
		}
	}
	protected override void HActionL3(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.HActionL3(col, row);
		}
	}
	protected override void HActionR3(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.HActionR3(col, row);
		}
	}
	protected override void HActionL1(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.HActionL1(col, row);
		}
	}
	protected override void HActionR1(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.HActionR1(col, row);
		}
	}
	protected override void CLAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.CLAction(col, row);
		}
	}
	protected override void CRAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.CRAction(col, row);
		}
	}
	protected override void AllAction(int col, int row, int option = 0)
	{
		if (skillMove != null)
		{
			skillMove.AllAction(col, row);
		}
	}
	#endregion override

	#endregion protected functions

	private static string TAG = "SkillMoveController";
}
