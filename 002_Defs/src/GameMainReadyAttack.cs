/*
 * Prepares the board for an attack. It locks input, stops unit sound effects on a player turn,
 * marks the model as attacking, and hides the strong icon, move range and ability guides. It then
 * queues field item pickup, item absorption and the nested start step, in that order. The start
 * step resets the chain skill stack and hides skill ranges and move icons. On a manual turn that
 * is not the enemy's, it finishes only after the attack target mark has been shown and hidden
 * again.
 */
using System.Collections;
using UnityEngine;

public class GameMainReadyAttack : GameMainModule
{
	public GameMainReadyAttack()
	{
	}

	protected override void DoAction()
	{
		base.handler.OnInputLock();
		if (UnityUtility.isPlayer(base.CurrentTurn))
		{
			base.handler.UnitStopSEPlay();
		}
		this.gameMainModel.isAttacking = true;
		base.handler.UnitRoot.HideStrongIcon();
		base.handler.MoveRange.HideMoveRange(true);
		base.handler.AbilityRange.ClearGuides();
		base.Enqueue(typeof(GameMainGetFieldItem), false);
		base.Enqueue(typeof(GameMainItemAbsorb), false);
		base.Enqueue(typeof(GameMainReadyAttack.GameMainStartAttack), false);
		base.Finish();
	}

	private class GameMainStartAttack : GameMainModule
	{
		public GameMainStartAttack()
		{
		}

		private IEnumerator StartHideAttackTargetMark()
		{
			yield return new WaitForSeconds(0.1f);
			// The returned value is the hide duration in seconds. Waiting it out makes Finish run
			// only once the mark is gone.
			float single = base.handler.HideAttackTargetMark(true);
			yield return new WaitForSeconds(single);
			this.Finish();
		}

		protected override void DoAction()
		{
			base.ChainSkillStackCount = 0;
			base.handler.HideSkillRange();
			base.handler.StopTargetMoveIcon();
			// During auto play or an enemy turn the mark is never shown, so the step finishes at
			// once.
			if (AutoPlayModule.Instance.isAutoPlaying || UnityUtility.isEnemy(base.CurrentTurn))
			{
				this.Finish();
			}
			else
			{
				base.handler.ShowAttackTargetMark(base.CurrentTurn);
				base.handler.RunCoroutine(this.StartHideAttackTargetMark());
			}
		}
	}
}
