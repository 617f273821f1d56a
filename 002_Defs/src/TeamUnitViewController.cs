/*
 * Holds the unit and callback set by TeamDeckViewController. On a long-press message it passes
 * that unit to the callback when both are set.
 */
using UnityEngine;
using System;

public class TeamUnitViewController : MonoBehaviour {
	private UnitModel model = null;
	private Action<UnitModel> whenLongReceived = null;

	public void SetUnitDetailViewDelegate(UnitModel _model, Action<UnitModel> _whenLongReceived)
	{
		this.model = _model;
		this.whenLongReceived = _whenLongReceived;
	}

	//長押しされたときの反応
	public void RecievedCellLongMessage(GameObject obj)
	{
		if(this.whenLongReceived == null) return;

		if(this.model == null) return;

		this.whenLongReceived(this.model);
	}
}
