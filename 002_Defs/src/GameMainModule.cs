/*
 * Base class for the steps of the game-main flow. Each instance owns a queue of step types. Finish
 * pops the next type, gets an instance from the handler and runs it with this instance's Finish as
 * its end callback, so a step's own queued steps all run before control returns to the parent's
 * queue. With the queue empty, the instance calls its end callback and hands itself to
 * CacheModule. Setup must run before DoAction, because every step reads handler and gameMainModel.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GameMainModule
{
  public struct StModule
  {
    public System.Type type;
    /// <summary>
    /// When true, the step waits on handler.UnitWaitToRun before it starts.
    /// </summary>
    public bool unitWaitToRun;

    public StModule(System.Type _type, bool _unitWaitToRun = false)
    {
      type = _type;
      unitWaitToRun = _unitWaitToRun;
    }

    public static StModule Empty
    {
      get { return new StModule(null, false); }
    }

    public bool IsEmpty
    {
      get { return this.type == null; }
    }
  }

  private Queue<StModule> modules = new Queue<StModule>();

  protected GameMainModel gameMainModel;
  protected IGameMainModuleHandler handler;

  private System.Action whenEnd;

  public void Setup(IGameMainModuleHandler _handler, GameMainModel _model)
  {
    this.handler = _handler;
    this.gameMainModel = _model;
  }
  protected GameUtility.UnitStand CurrentTurn
  {
    get { return GamePlayManager.Instance.CurrentTurn; }
    set { GamePlayManager.Instance.CurrentTurn = value; }
  }

  protected int ChainSkillStackCount
  {
    get { return GamePlayManager.Instance.ChainSkillStackCount; }
    set { GamePlayManager.Instance.ChainSkillStackCount = value; }
  }

  protected MoveRangeHelper.MoveAREA[,] CurrentMoveRange
  {
    get { return handler.MoveRange.CurrentMoveRange; }
  }

  public bool IsResume
  {
    get { return GamePlayManager.Instance.IsResume; }
  }

  public void DoAction(System.Action _whenEnd, bool unitWaitToRun = false)
  {
    // Stored before the step starts, because Dispose calls it once this step's queue is done.
    whenEnd = _whenEnd;
    if (unitWaitToRun)
    {
      handler.UnitWaitToRun(() => {
        DoAction();
      }, false);
    }
    else
    {
      DoAction();
    }
  }

  private StModule GetNext()
  {
    if (this.modules.Count == 0)
    {
      return StModule.Empty;
    }
    else {
      return modules.Dequeue();
    }
  }

  protected void Enqueue(System.Type type, bool unitWaitToRun = false)
  {
    modules.Enqueue(new StModule(type, unitWaitToRun));
  }

  /// <summary>
  /// Once gameEndType is no longer Normal, the queue is dropped and the end callback runs. The
  /// parent's Finish sees the same value, so the whole chain unwinds without starting any new step.
  /// </summary>
  protected void Finish()
  {
    if (gameMainModel.gameEndType != GameMainModel.GameEndType.Normal)
    {
      modules.Clear();
      Dispose();
      return;
    }

    StModule nextModule = GetNext();
    if (nextModule.IsEmpty)
    {
      Dispose();
    }
    else {
      GameMainModule next = handler.GetModule(nextModule.type);
      next.DoAction(Finish, nextModule.unitWaitToRun);
    }
  }

  /// <summary>
  /// The end callback runs before the instance is cached, so the parent resumes first.
  /// </summary>
  private void Dispose()
  {
    if (whenEnd != null)
    {
      whenEnd();
    }
    handler.CacheModule(this);
  }

  protected abstract void DoAction();
}
