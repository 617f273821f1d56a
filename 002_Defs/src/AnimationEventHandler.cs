/*
 * Maps string event names to callbacks and runs them on request, and runs delayed callbacks as
 * coroutines. Dispatch invokes a named callback if one is registered. EventTimer counts frame time
 * up to the given seconds and then calls the action, unless the shared abort flag is set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
	#region Public method

	public void AddHandle(string eventName, System.Action act)
	{
		// Registering a name that already exists replaces its callback rather than adding to it.
		if ( eventDispatcher.ContainsKey( eventName ) )
		{
			eventDispatcher[eventName] = act ;
		}
		else
		{
			eventDispatcher.Add( eventName, act ) ;
		}
	}


	public void Dispatch( string eventName )
	{
		if ( eventDispatcher.ContainsKey( eventName ) && eventDispatcher[eventName] != null )
		{
			eventDispatcher[eventName].Invoke() ;
		}
	}

	#endregion

	private void OnDisable()
	{
		// Running timer coroutines check this flag each frame and end without calling their
		// action.
		abort = true;
	}

	#region Private Method

	private Dictionary<string, Action> eventDispatcher = new Dictionary<string, Action>( UnityUtility.StringComparer );

	#endregion

	public void EventTimer( float timer, System.Action evt )
	{
		// The flag is shared, so clearing it here also lets older timers that are still running
		// continue.
		abort = false;

		StartCoroutine( EventTimerProcess( timer, evt ) );
	}

	private IEnumerator EventTimerProcess( float timer, System.Action evt )
	{
		if( evt == null ) yield break;

		float time = 0.0f;
		// Time is added only after the first yield, so the action runs at the earliest on the
		// frame after the call.
		while( time < timer )
		{
			yield return null;

			if( abort )
				yield break;

			time += Time.deltaTime;
		}

		if( evt != null ) evt();
	}

	#region Field

	private bool						abort;

	#endregion
}
