/*
 * Stores the game-end result; any value other than Normal makes Finish stop every queued chain.
 */
using UnityEngine;

public class GameMainIsEnd : GameMainModule
{
  protected override void DoAction()
  {
    gameMainModel.gameEndType = this.handler.IsGameEnd(true);
    Finish();
  }
}
