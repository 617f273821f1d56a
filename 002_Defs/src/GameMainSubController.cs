/*
 * Gives components placed under a GameMainController access to that controller. SetGameMain walks
 * up the transform parents to find it, starting with the component's own object. Awake and Start
 * both call it, and the call in Start does nothing once Awake has already found the controller.
 */
using UnityEngine;


public abstract class GameMainSubController : MonoBehaviour
{
	//------------------------------ field ----------------------
	protected IGameMain gameMain;

	//------------------------------ property ----------------------
	public IGameMain GameMain
	{
		get{
			return this.gameMain;
		}
	}

	public Vector2[,] FiledDefaultPos
	{
		get{ return this.gameMain.FieldDefaultPos; }
	}

	//----------------------------- constructor ----------------------
	protected GameMainSubController()
	{
	}

	//---------------------------- object ----------------------
	protected virtual void Awake()
	{
		SetGameMain();
	}

	protected virtual void Start()
	{
		SetGameMain();
	}

	//---------------------------- accessor ---------------
	protected void SetGameMain()
	{
		if(this.gameMain == null){
			Transform current = transform;
			// If no ancestor has the controller, current becomes null at the root and gameMain
			// stays null.
			while(current && current.GetComponent<GameMainController>() == null){
				current = current.parent;
			}

			if(current && current.GetComponent<GameMainController>() != null){
				this.gameMain = current.GetComponent<GameMainController>();
			}
		}
	}
}
