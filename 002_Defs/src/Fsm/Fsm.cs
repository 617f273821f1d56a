//############################################################################################
//
/// FSMクラス
///
//
//############################################################################################

namespace Fsm
{
  /// <summary>
  /// A no-op state used when StateMachine is created without an initial state.
  /// </summary>
  public class DefaultState : IState
  {
    public void OnEntry()
    { }
    
    public void OnAction()
    { }
    
    public void OnExit()
    { }
  }

  public class StateMachine
  {
    protected IState state;

    public StateMachine()
    {
      this.state = new DefaultState();
    }
    
    public StateMachine( IState initialState )
    {
      this.state = initialState;
    }

    /// <summary>
    /// OnExit runs on the old state before the swap, then OnEntry on the new one. A state passed to
    /// the constructor never receives OnEntry.
    /// </summary>
    public virtual void Transition( IState newState )
    {
      state.OnExit();
      this.state = newState;
      this.state.OnEntry();
    }

    public void Update()
    {
      this.state.OnAction();
    }
  }


  //#############################
  // SimpleStateMachine
  //#############################
  public class SimpleStateMachine
  {
    protected State state;

    // default state
    public static void DefaultState( Signal signal )
    { }

    public SimpleStateMachine()
    {
      // The default state gets no Enter signal, unlike the initial state in the other constructor.
      this.state = DefaultState;
    }

    public SimpleStateMachine( State initialState )
    {
      this.state = initialState;

      // The initial state receives Enter right away in the constructor.
      this.state( Signal.Enter );
    }


    /// <summary>
    /// Exit is sent to the old state, then Enter to the new one; a transition to the same state
    /// still sends both.
    /// </summary>
    public virtual void Transition( State newState )
    {
      this.state( Signal.Exit );
      this.state = newState; 
      this.state( Signal.Enter );
    }

    public void Update()
    {
      // Sends Execute once per call, so the caller must call Update every frame.
      this.state( Signal.Execute );
    }
  }
  
}
