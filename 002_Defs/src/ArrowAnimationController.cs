/*
 * Moves an arrow back and forth along local x in a repeating cycle: wait, then two out-and-back
 * pushes, then wait again. Update drives a small state machine. ChangeStatus resets the shared
 * counter on every transition, so each state measures its own duration from zero. Setting Disabled
 * stops the cycle and puts the arrow back at its starting position.
 */
using UnityEngine;

public class ArrowAnimationController : MonoBehaviour
{
	public GameObject arrowObj;
	
	/// <summary>
	/// Captured in Awake. Every movement is an offset from this position, and every state change
	/// returns the arrow to it.
	/// </summary>
	private Vector3 originalPosition = Vector3.zero;
	
	private float waitTime = 0.6f;
	public float WaitTime {
		get { return waitTime; }
		set { waitTime = value; }
	}
	
	private float moveTime = 0.4f;
	public float MoveTime {
		get { return moveTime; }
		set { moveTime = value; }
	}

	private float moveAmount = 10.0f;


	private Status status;
	private float counter = 0f;

	private bool disabled = false;
	public bool Disabled {
		get { return this.disabled; }
		set {
			// Any change of the flag snaps the arrow home and restarts the cycle from Wait.
			if (this.disabled != value) {
				this.arrowObj.transform.localPosition = originalPosition;
				this.ChangeStatus(Status.Wait);
			}
			this.disabled = value;
		}
	}

	enum Status
	{
		Wait,
		Move1,
		Move2
	}

	// Use this for initialization
	void Awake() {
		originalPosition = arrowObj.transform.localPosition;
	}

	// Update is called once per frame
	void Update ()
	{
		if (this.disabled) return;

		counter += Time.deltaTime;

		switch (status) {
			case Status.Wait:
				if (waitTime < counter) {
					this.ChangeStatus(Status.Move1);
				}
				break;
			case Status.Move1:
				if ( moveTime < counter ) {
					this.arrowObj.transform.localPosition = originalPosition;
					this.ChangeStatus(Status.Move2);
				}
				else {
					Vector3 pos = originalPosition;
					// CalcMoveRatio rises from 0 to 1 and falls back to 0 as counter/moveTime goes
					// from 0 through 0.5 to 1. With the defaults, the arrow is 10 units out at 0.2
					// s.
					pos.x += moveAmount * CalcMoveRatio(counter / moveTime);
					this.arrowObj.transform.localPosition = pos;
				}
				break;
			case Status.Move2:
				if ( moveTime < counter ) {
					this.arrowObj.transform.localPosition = originalPosition;
					this.ChangeStatus(Status.Wait);
				}
				else {
					Vector3 pos = originalPosition;
					pos.x += moveAmount * CalcMoveRatio(counter / moveTime);
					this.arrowObj.transform.localPosition = pos;
				}
				break;
			default:
				break;
		}
	}

	private void ChangeStatus(Status st) {
		this.status = st;
		this.counter = 0.0f;
	}

	/// <summary>
	/// Computes 1 − |cos(πv)|: v = 0 gives 0, v = 0.5 gives 1, and v = 1 gives 0.
	/// </summary>
	private static float CalcMoveRatio(float val) {
		return 1.0f - Mathf.Abs(Mathf.Cos(val * Mathf.PI));
	}


}
