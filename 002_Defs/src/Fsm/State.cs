namespace Fsm
{
  /// <summary>
  /// A state of StateMachine: entered on Transition, run on each Update, left on the next Transition.
  /// </summary>
  public interface IState
  {
    void OnEntry();

    void OnAction();

    void OnExit();
  }

  /// <summary>
  /// What SimpleStateMachine tells a State: Enter on transition, Execute on each Update, Exit when left.
  /// </summary>
  public enum Signal
  {
    Enter,
    Execute,
    Exit
  }

  /// <summary>
  /// A state of SimpleStateMachine: one method that handles every Signal.
  /// </summary>
  public delegate void State( Signal signal );
}
