/*
 * Contract for tutorial visuals during play: starting and stopping unit pop effects, attaching and
 * detaching arrows, and showing or hiding move ranges, addressed by grid column and row or by unit
 * stand.
 */
using UnityEngine;

public interface IGameTutorial
{
	void PlayOnStop ();
	void PlayOnPlay ();
	void PlayPopUnit (int col, int row);
	void PlayPopUnits (GameUtility.UnitStand stand);
	void PlayPopLeaderUnit (GameUtility.UnitStand stand);
	void StopPopUnits ();
	void PlayPumpArrow ();
	void StopPumpArrow ();
	void AttachPlayerHpArrow ();
	void AttachStunArrow ();
	void AttachDoubleTap ();
	void AttachSkillReadyArrow ();
	void AttachSkillLeaderArrow ();
	void AttachFormArrow (int flg);
	void DetachTutorialArrow ();
	void AttachFieldArrow (int col, int row);
	void ShowMoveRange (int col, int row, GameUtility.UnitStand stand);
	void HideMoveRange ();
}
