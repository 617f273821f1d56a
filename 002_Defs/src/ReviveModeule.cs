/*
 * Revives units in graves for one side. DoReviveTeamUnits collects the side's dead units and
 * revives each grave unit that still has a controller. It waits 2 s if any were revived, then
 * finishes once the units are ready. GameMainRevive picks the enemy side when firstAttacking is
 * set and the current turn otherwise; GameMainForcePlayerRevive revives the player side in both
 * cases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameMainReviveBase : GameMainModule
{
  private List<GameUnitModel> deadunits = new List<GameUnitModel>();

  protected void DoReviveTeamUnits(GameUtility.UnitStand stand)
  {
    deadunits.Clear();

    if (UnityUtility.isPlayer(stand))
    {
      handler.UnitRoot.GetPlayerDeadUnits(this.deadunits);
    }
    else {
      handler.UnitRoot.GetEnemyDeadUnits(this.deadunits);
    }

    int cnt = 0;
    for (int ii = 0; this.deadunits != null && ii < this.deadunits.Count; ii++)
    {
      if (deadunits[ii].Grave)
      {
        UnitController unit = handler.UnitRoot.GetUnitController(deadunits[ii].Uid);
        if (unit != null)
        {
          // Read before the revive calls, so it holds the value from before revival.
          bool isRevivePanel = unit.HasReviveBuff;
          // The model is revived with max HP and the revive recovery amount; the resulting model
          // Hp is then passed to AddRecoveredHp.
          deadunits[ii].Revive(false, (int)unit.MaxHp, (int)unit.GetRecoverHpByRevived);
          unit.DoRevive(CurrentTurn, isRevivePanel, IsResume);
          unit.ResetParamHpRecoveryAtkUp();
          unit.AddRecoveredHp(deadunits[ii].Hp, 0.25f);
          cnt++;
        }
      }
    }

    // Example: one unit revived gives a 2 s wait; none revived gives 0.
    float waitTime = (cnt == 0) ? 0 : 2;

    handler.RunCoroutine(DoReviveNextAction(waitTime));
  }

  private IEnumerator DoReviveNextAction(float delayTime)
  {
    yield return new WaitForSeconds(delayTime);

    handler.UnitWaitToRun(Finish, false);
  }
}

public class GameMainRevive : GameMainReviveBase
{
  protected override void DoAction()
  {
    if (gameMainModel.firstAttacking)
    {
      DoReviveTeamUnits(GameUtility.UnitStand.Enemy);
    }
    else
    {
      DoReviveTeamUnits(CurrentTurn);
    }
  }
}

public class GameMainForcePlayerRevive : GameMainReviveBase
{
  protected override void DoAction()
  {
    if (gameMainModel.firstAttacking)
    {
      DoReviveTeamUnits(GameUtility.UnitStand.Player);
    }
    else
    {
      DoReviveTeamUnits(GameUtility.UnitStand.Player);
    }
  }
}
