/*
 * Plays a hop animation on one object and passes it along a chain of linked objects of the same
 * type, each starting a short delay after the one before. Play starts the state machine and
 * schedules the next link's Play through Invoke. Update then runs whichever step the action
 * delegate holds: the high jump, one small bounce, and then an empty end step. Every height is
 * added to the local position captured in Start.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class ChainJumperController : MonoBehaviour
{
	public float sendToNextTime = 0.08f;
	public GameObject nextObj;

	public bool wakeOnStart;
	public float wakeOnDelay = 1f;
	Action action;
	float timer;
	float animTime = 1f;

	public void Play(){
		// Clearing the flag lets this object be scheduled again by the previous link on a later
		// run.
		reserved = false;
		action = JumpInit;
		if(this.nextObj != null){
			ChainJumperController next = this.nextObj.GetComponent<ChainJumperController>();
			if(next != null){ next.ReserveInvoke(sendToNextTime); }
		}
	}
	void ReserveInvoke(float chaintime)
	{
		// The flag blocks a second pending Invoke if several calls reach this object before it
		// plays.
		if (reserved == false) {
			reserved = true;
			Invoke ("Play", chaintime);
		}
	}
	Vector3 defpos;
	float bounceRate = 8f;
	float bounceCount = 0;
	private bool reserved;
	void Start(){
		defpos = transform.localPosition;
		if(this.wakeOnStart){ Invoke ("Play", this.wakeOnDelay); }
	}
	void Update()
	{
		if(action != null){ action ();}
	}
	void JumpInit(){
		timer = 0;
		animTime = 0.5f;
		action = Jumping;
	}
	void Jumping(){
		timer+=Time.deltaTime;
		// The sine goes from 0 up to 1 and back to 0 over animTime. For example, at timer 0.25 of
		// 0.5 it is 1, giving a height of 48. Mathf.Lerp clamps the slightly negative last value,
		// so the object lands exactly on defpos.
		float degrees = Mathf.Sin(timer/animTime*180*Mathf.Deg2Rad);
		float height = Mathf.Lerp(0,48f,degrees);
		transform.localPosition = new Vector3(defpos.x,defpos.y+height,defpos.z);
		if(timer > animTime){
			timer = 0;
			action = JumpBounce;
			bounceRate = 8f;
			bounceCount = 0;
			// The bounce takes half the jump time, 0.25 seconds, and peaks at bounceRate, 8.
			animTime *= 0.5f;
		}
	}
	void JumpBounce(){
		timer+=Time.deltaTime;
		float degrees = Mathf.Sin(timer/animTime*180*Mathf.Deg2Rad);
		float height = Mathf.Lerp(0,bounceRate,degrees);
		transform.localPosition = new Vector3(defpos.x,defpos.y+height,defpos.z);
		if(timer > animTime){
			// bounceCount starts at 0, so only one bounce plays before JumpEnd.
			if(bounceCount > 0){
				bounceCount--;
				bounceRate*=0.5f;
				timer = 0;
			}
			else{
				action = JumpEnd;
			}
		}
	}
	void JumpEnd(){
	}
}
