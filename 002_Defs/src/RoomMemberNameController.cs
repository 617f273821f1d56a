/*
 * Puts a room member's name into its shadowed text label.
 */
using UnityEngine;
using Ext;

public class RoomMemberNameController : MonoBehaviour
{
	[SerializeField] private UIShadowTextController nameLabel = null;
	
	
	public void Setup(string name)
	{
		UnityUtility.SetText(this.nameLabel, name);
	}
}
