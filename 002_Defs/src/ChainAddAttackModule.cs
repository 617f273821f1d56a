/*
 * Runs chain add-attacks phase by phase. GameMainChainAddAttack prepares the unit root and queues
 * GameMainDoChainAddAttack. That module fires the first phase below 3 that has attackers, then
 * queues an end check, a skill-pillar step and itself again.
 */
using UnityEngine;

public class GameMainChainAddAttack : GameMainAttackBase
{
  override protected void DoAction()
  {
    handler.UnitRoot.PrepareChainAddAttack();
    Enqueue(typeof(GameMainDoChainAddAttack), false);
    this.Finish();
  }
}

public class GameMainDoChainAddAttack : GameMainAttackBase
{
  override protected void DoAction() {

    var unitRoot = handler.UnitRoot;
    // Skips phases that have no attackers. Going past phase 2 means none are left, so the counter
    // phase and the attacker list are reset. Example: phases 0 and 1 empty, phase 2 filled, so the
    // phase stops at 2.
    while (!unitRoot.HasChainAddAttacker(unitRoot.ChainAddAttackPhase))
    {
      unitRoot.ChainAddAttackPhase++;
      if (unitRoot.ChainAddAttackPhase >= 3)
      {
        unitRoot.CounterPhase = UnitRootController.CounterPhaseType.None;
        unitRoot.ClearChainAddAttackers();
        this.Finish();
        return;
      }
    }

    handler.RemoveDeadUnits(false);
    // Only phase 1 runs as a counter; phases 0 and 2 run with no counter phase.
    unitRoot.CounterPhase = (unitRoot.ChainAddAttackPhase == 1) ? UnitRootController.CounterPhaseType.Counter : UnitRootController.CounterPhaseType.None;
    unitRoot.DoChainAddAttack(unitRoot.ChainAddAttackPhase, AttackChainAddAttackCallback);
  }

  void AttackChainAddAttackCallback()
  {
    Enqueue(typeof(GameMainIsEnd), true);
    Enqueue(typeof(GameMainDoSkillPillar), false);
    // Re-queues itself so the same phase is checked again; the phase only moves on once
    // HasChainAddAttacker reports no attackers for it.
    Enqueue(typeof(GameMainDoChainAddAttack), false);
    this.Finish();
  }
}
