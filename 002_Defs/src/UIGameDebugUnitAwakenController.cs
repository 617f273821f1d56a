/*
 * Debug page for a unit's awaken state: Open stores the unit after the base page opens, and the
 * two weak-point buttons act on that unit right away, so Rollback does not undo them.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


// =========================================================

public class UIGameDebugUnitAwakenController : UIGameDebugPageController
{
	/// <summary>
	/// Stays null until Open is called, so the weak-point buttons need Open to have run first.
	/// </summary>
	private UnitController		unit;

	//-----------------------------------------------------------
	private void Start()
	{
		base.Start();
	}

	//-----------------------------------------------------------
	private void Update( )
	{
	}

	//-----------------------------------------------------------
	public void Open( UnitController _unit, Action _close )
	{
		Open( _close, null, null );
		
		unit				= _unit;
	}

	//-----------------------------------------------------------
	public void Commit()
	{
		Close();
	}
	
	public void Rollback()
	{
		Close();
	}

	//-----------------------------------------------------------
	public void WeakPointClear()
	{
		// Clears all weaknesses on the unit's weak-point controller immediately, not on Commit.
		unit.AwkCtrl.WeakPoint.AllClearWeakness();
	}

	//-----------------------------------------------------------
	public void WeakPointReset()
	{
		unit.AwkCtrl.WeakPoint.ResetWeaknessDir();
	}
}
