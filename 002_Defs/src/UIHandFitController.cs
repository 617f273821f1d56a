/*
 * Each frame, this shows LeftObjects and hides RightObjects when GameManager reports left-hand
 * mode, or the reverse otherwise; the activeSelf checks skip redundant SetActive calls.
 */
using UnityEngine;

public class UIHandFitController : MonoBehaviour {
	public GameObject[] LeftObjects;
	public GameObject[] RightObjects;
	

	void Update () {
		if( GameManager.Instance.isLeftHand ){
			foreach(var f in LeftObjects){ if( !f.activeSelf ) f.SetActive( true ); }
			foreach(var f in RightObjects){ if( f.activeSelf ) f.SetActive( false ); }
		}else{
			foreach(var f in LeftObjects){ if( f.activeSelf ) f.SetActive( false ); }
			foreach(var f in RightObjects){ if( !f.activeSelf ) f.SetActive( true ); }
		}
	}
}
