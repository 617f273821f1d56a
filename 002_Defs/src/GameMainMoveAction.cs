/*
 * Runs the AI's move and chain-skill choice for the side whose turn it is. It builds a seed per
 * unit from that unit's move range and lets the matching AI pick the acting unit into cuid. It
 * then shows field guides, plays chain skills, and runs GameMainSkillDmgCounter as a separate step
 * before restoring that unit's move range and finishing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMainMoveAction : GameMainModule
{
  protected override void DoAction()
  {
    List<UnitController> unitList = UnityUtility.isPlayer(CurrentTurn) ? handler.UnitRoot.GetPlayerUnits(false, false) : handler.UnitRoot.GetEnemyUnits(false, false);

    GameAISeed[] seeds = new GameAISeed[unitList.Count];

    for (int ii = 0; ii < unitList.Count; ii++)
    {
      UnitController unit = unitList[ii];
      // Must run before the seed is built, because the seed reads CurrentMoveRange.
      handler.MoveRange.SetMoveRange(unit.Uid, false, true);
      GameAISeed seed = new GameAISeed(unit, this.CurrentMoveRange);
      seeds[ii] = seed;
    }

    GameAIController[] aiList = new GameAIController[] { handler.PlayerAI, handler.EnemyAI };
    // Indexes by the turn's integer value: slot 0 is the player AI and slot 1 the enemy AI.
    GameAIController ai = aiList[(int)this.CurrentTurn];

    gameMainModel.cuid = UnityUtility.isPlayer(CurrentTurn) ? ai.StartMoveAndChainAI(seeds, GamePlayManager.Instance.IsPlayerFirstTurn) : ai.StartMoveAndChainAI(seeds, GamePlayManager.Instance.IsEnemyFirstTurn);

    // Passes -1 when the AI does not move.
    handler.AbilityRange.ShowFieldGuide(this.CurrentTurn, ai.IsMove ? gameMainModel.cuid : -1);

    ai.PlayChainSkill(() => {
      GameMainModule anotherModule = handler.GetModule(typeof(GameMainSkillDmgCounter));
      anotherModule.DoAction(()=>{
        handler.MoveRange.SetMoveRange(gameMainModel.cuid, true, true);
        handler.AbilityRange.ShowFieldGuide(this.CurrentTurn, ai.IsMove ? gameMainModel.cuid : -1);
        Finish();
      }, true);
    });
  }
}
