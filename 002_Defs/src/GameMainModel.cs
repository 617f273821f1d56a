/*
 * Holds the state shared by the game-main modules: the end result, attack flags, the acting unit
 * id, the last selected cell, and the queues and stacks for auto skills, chain skills and
 * field-object stomps. ChainSkillStackCount is not stored here; it forwards to GamePlayManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GameMainModel
{
	public enum GameEndType
	{
		Normal,
		GameClear,
		GameOver,
		TurnLimitOver,
		NextArea,
    DeadToChangeUnit,
    EnduranceOver,
	}

	/// <summary>
	/// Defaults to Normal, the first enum value; GameMainModule.Finish treats any other value as
	/// the end of the game.
	/// </summary>
	public GameEndType gameEndType;
	public bool isFirstTargetMoveAction;
	public bool execAttack;
  public int cuid;
  public bool isAttacking;
  public bool firstAttacking;
  public GameUtility.Number2 lastSelectedIndex = GameUtility.Number2.zero;

  public bool doingTurnAutoSkill;
  public Queue<StSkillQueue> autoSkillQueue = new Queue<StSkillQueue>();
  /// <summary>
  /// Untyped, so popped items are cast back to UnitController.
  /// </summary>
  public Stack skillUnitStack = new Stack();
  public Stack<UnitController> fieldObjStompStack = new Stack<UnitController>();
  public HashSet<int> fieldObjDoubleStompStack = new HashSet<int>();
  public bool stompObjActionWaiting;
  public bool isObjectStompAfterSkillStomp;

  /// <summary>
  /// Clears the stomp state and the chain-skill stack, but leaves gameEndType, cuid and the
  /// auto-skill queue as they are.
  /// </summary>
  public void ResetInArea()
  {
    this.stompObjActionWaiting = false;
    this.skillUnitStack.Clear();
    this.fieldObjStompStack.Clear();
    this.fieldObjDoubleStompStack.Clear();
    this.isObjectStompAfterSkillStomp = false;
  }

  public int ChainSkillStackCount {
    get { return GamePlayManager.Instance.ChainSkillStackCount; }
    set { GamePlayManager.Instance.ChainSkillStackCount = value; }
  }

  public void ClearChainSkillOrder()
  {
    this.ChainSkillStackCount = 0;
    this.skillUnitStack.Clear();
  }
}
