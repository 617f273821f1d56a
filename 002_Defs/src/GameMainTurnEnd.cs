/*
 * Ends an attack turn: removes dead units and clears isAttacking. It then queues a revive and a
 * drop-item step, both after units settle, and an end check.
 */
using UnityEngine;

public class GameMainTurnEnd : GameMainModule
{
  protected override void DoAction()
  {
    handler.RemoveDeadUnits(false);

    // 攻撃実行終了
    gameMainModel.isAttacking = false;

    //ユニットの死亡レンダリングを行ってからリバイブを行うため、WaitToRunのモードを変更
    Enqueue(typeof(GameMainRevive), true);

    Enqueue(typeof(GameMainGetDropItem), true);

    Enqueue(typeof(GameMainIsEnd), false);
    Finish();
  }

}
