/*
 * Shows a co-op room code: Setup writes the given code into its label, and Start fills the title
 * label once with the RoomCode menu string.
 */
using UnityEngine;
using Ext;

public class RoomCodeController : MonoBehaviour
{
	[SerializeField] private UIShadowTextController titleLabel = null;
	[SerializeField] private UIShadowTextController roomCodeLabel = null;
	
	
	public void Setup(string roomCode)
	{
		UnityUtility.SetText(this.roomCodeLabel, roomCode);
	}
	
	
	
	//============================================================
	// private methods
	//============================================================
	// Use this for initialization
	private void Start()
	{
		UnityUtility.SetText(this.titleLabel, StringUtility.Menu.Coop.RoomCode);
	}
}
