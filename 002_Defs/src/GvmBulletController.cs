/*
 * After Play, moves its GameObject along GameUtility.BSplineCurve from a start point to an end
 * point, shaped by a third point, over a set time. It then deactivates, runs the optional end
 * callback once and destroys itself.
 */
using UnityEngine;
using System;

public class GvmBulletController : MonoBehaviour
{
	
	Vector3 startPositon;
	Vector3 endPosition;
	Vector3 offPosition;
	
	float shootTime;
	
	bool isAnimation = false;
	float animationTimer;
	
	Action whenEnd = null;
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!isAnimation)
			return;
		
		animationTimer += Time.deltaTime;
		if (animationTimer < shootTime)
		{
			// Progress is animationTimer / shootTime, rising from 0 toward 1. Once time runs out,
			// the object is hidden rather than placed at the curve's end.
			Vector3 pos = GameUtility.BSplineCurve(startPositon, endPosition, offPosition, animationTimer/shootTime);
			gameObject.transform.localPosition = pos;

			
		}
		else
		{

			// Stopping the animation before the callback means later frames do nothing while the
			// object waits to be destroyed.
			animationTimer = 0;
			isAnimation = false;
			gameObject.SetActive(false);
			Finish();
			
		}
		
	}
	
	private void Finish()
	{
		if(whenEnd != null) { 
			whenEnd(); 
			whenEnd = null;
		}
		Destroy(gameObject);
	}
	
	public void Play(Vector3 startPos, Vector3 endPos, Vector3 offPos, float sTime, Action _whenEnd = null)
	{		
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);


		whenEnd = _whenEnd;
		
		startPositon = startPos;
		endPosition = endPos;
		offPosition = offPos;
		
		gameObject.transform.localPosition = startPositon;

		shootTime = sTime;
		
		animationTimer = 0.0f;
		isAnimation = true;
	}
}
