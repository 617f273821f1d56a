/*
 * Starts an attack turn: resets execAttack, judges attacks from the last selected cell and applies
 * ability buffs. On auto play or the enemy turn, it shows target marks for 0.3 s if there is a
 * target, waits for the marks to hide, then finishes. A manual player turn finishes at once.
 */
using System.Collections;
using UnityEngine;

public class GameMainJudge : GameMainModule
{
  private static readonly float ShowAttackTargetTime = 0.3f;

  protected override void DoAction()
  {
    GameUtility.UnitStand cturn = this.CurrentTurn;

    handler.UnitRoot.StartAttack(cturn);

    gameMainModel.execAttack = false;
    handler.JudgeHelper.Judge(cturn, gameMainModel.lastSelectedIndex.col, gameMainModel.lastSelectedIndex.row);

    handler.SetAbilityBuff();

    if (AutoPlayModule.Instance.isAutoPlaying || UnityUtility.isEnemy(this.CurrentTurn))
    {
      handler.RunCoroutine(this.StartAutoAttack());
    }
    else
    {
      Finish();
    }
  }

  private IEnumerator StartAutoAttack()
  {
    gameMainModel.isFirstTargetMoveAction = true;
    handler.ShowAttackTargetMark(CurrentTurn);
    float delayTime = handler.HasAttackTarget ? ShowAttackTargetTime : 0.0f;
    yield return new WaitForSeconds(delayTime);
    delayTime = handler.HideAttackTargetMark(true);
    yield return new WaitForSeconds(delayTime);
    Finish();
  }
}
