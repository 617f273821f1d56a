/*
 * Fires auto skills for the side whose turn it is. GameMainAutoSkill refills autoSkillQueue with
 * every unit that can fire and hands over to GameMainDoAutoSkill. That module pops one entry,
 * applies ability buffs and starts the unit's auto skill; its callback then queues the after-skill
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMainAutoSkill : GameMainModule
{
  protected override void DoAction()
  {
    PrepareTurnAutoSkill();

    Enqueue(typeof(GameMainDoAutoSkill), false);
    Finish();
  }

  private void PrepareTurnAutoSkill()
  {
    // Cleared first, so entries left from an earlier call are dropped.
    this.gameMainModel.autoSkillQueue.Clear();
    List<UnitController> unitList = UnityUtility.isPlayer(CurrentTurn) ? handler.UnitRoot.GetPlayerUnits(false, false) : handler.UnitRoot.GetEnemyUnits(false, false);
    for (int ii = 0; ii < unitList.Count; ii++)
    {
      UnitController unit = unitList[ii];
      if (unit.CanFireAutoSkill)
      {
        // Auto-skill entries carry no handler and are neither awaken skills nor second skills.
        StSkillQueue queue;
        queue.unit = unit;
        queue.handler = null;
        queue.isAwaken = false;
        queue.isSecondSkill = false;
        this.gameMainModel.autoSkillQueue.Enqueue(queue);
      }
    }
  }

  public class GameMainDoAutoSkill : GameMainModule
  {
    protected override void DoAction()
    {
      gameMainModel.isAttacking = true;

      // Fires only one entry per run. This module never queues itself, so the other entries stay
      // in autoSkillQueue.
      if (this.gameMainModel.autoSkillQueue.Count == 0)
      {
        Finish();
      }
      else {
        StSkillQueue queue = gameMainModel.autoSkillQueue.Dequeue();
        handler.SetAbilityBuff();
        queue.unit.OnAutoSkill(SkillActionCallBack);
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

      // Set before Finish so it is already in place when the queued steps run,
      // GameMainDoSkillPillar among them.
      AwakenSkillPillar.CurrentSkillType = AwakenSkillPillar.SkillType.Auto;

      Finish();
    }
  }
}
