/*
 * Runs chain skills for the side whose turn it is. GameMainChainSkill sorts that side's units with
 * SkillReadyComparer, pushes each ready unit not already stacked onto skillUnitStack, then queues
 * an end check and GameMainDoChainSkill. That module pops units until one can fire its ready
 * skill, runs it and queues the after-skill steps.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameMainChainSkill : GameMainModule
{
  protected override void DoAction()
  {
    List<UnitController> unitList = UnityUtility.isPlayer(CurrentTurn) ? handler.UnitRoot.GetPlayerUnits(false, false) : handler.UnitRoot.GetEnemyUnits(false, false);

    SkillReadyComparer comparer = new SkillReadyComparer();

    unitList.Sort(comparer);

    if (unitList != null)
    {
      for (int ii = 0; ii < unitList.Count; ii++)
      {
        UnitController unit = unitList[ii];
        // Units are pushed in sorted order, so the last ready unit in that order is popped first.
        if (unit.SkillReady > 0 && !gameMainModel.skillUnitStack.Contains(unit))
        {
          gameMainModel.skillUnitStack.Push(unit);
        }
      }
    }

    Enqueue(typeof(GameMainIsEnd), false);
    Enqueue(typeof(GameMainDoChainSkill), false);
    Finish();
  }

  public class GameMainDoChainSkill : GameMainModule
  {
    protected override void DoAction()
    {
      if (gameMainModel.skillUnitStack.Count > 0)
      {
        UnitController unit = (UnitController)gameMainModel.skillUnitStack.Pop();

        // The readiness flag picks the check: SkillOK for a normal ready skill, AwakenSkillOK for
        // an awaken one, and SkillReady must also be above zero. A unit that fails is dropped and
        // the next one is popped by a direct recursive call.
        if (((!unit.SkillReadyIsAwaken && unit.SkillOK) || (unit.SkillReadyIsAwaken && unit.AwakenSkillOK)) && unit.SkillReady > 0)
        {
          handler.SetAbilityBuff();
          handler.UnitSkillAction(unit, SkillActionCallBack, unit.Model.SkillReadyIsAwaken);
        }
        else DoAction();
      }
      else {
        Finish();
      }
    }

    private void SkillActionCallBack(UnitController unit)
    {
      Enqueue(typeof(GameMainAbilityCounterAfterKnockback), true);
      Enqueue(typeof(GameMainSkillDmgCounter), true);
      Enqueue(typeof(GameMainTrapRelease), false);
      Enqueue(typeof(GameMainGetFieldItem), false);
      Enqueue(typeof(GameMainItemAbsorb), false);
      Enqueue(typeof(GameMainStompOnFieldSkill), false);
      Enqueue(typeof(GameMainStompOnFieldObj), false);
      Enqueue(typeof(GameMainStompMoveFlagReset), false);
      Enqueue(typeof(GameMainIsEnd), false);
      Enqueue(typeof(GameMainDoSkillPillar), false);

      // As with auto skills, the pillar type is set before Finish starts the queued steps.
      // DoChainSkill is not queued again, so units not yet popped stay on the stack.
      AwakenSkillPillar.CurrentSkillType = AwakenSkillPillar.SkillType.Chain;

      Finish();
    }
  }
}
