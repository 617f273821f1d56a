/*
 * Bounces its object once: Play records the current local position, Update offsets y along a half
 * sine of up to 40 units over 0.2 s, and the recorded position is then restored. Calls made during
 * a bounce are ignored.
 */
using UnityEngine;

public class PopTextController: MonoBehaviour
{
	private bool isAnimation;
	private float animationTimer;
	private static readonly float animationTime = 0.2f;
	
	private Vector3 pos = Vector3.zero;
	
	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		if(!isAnimation)
			return;
		
		animationTimer += Time.deltaTime;
		
		if(animationTimer < animationTime)
		{
			float tx = Mathf.Sin(180.0f * animationTimer / animationTime * Mathf.Deg2Rad);
            tx *= 40;
			gameObject.transform.localPosition = new Vector3(pos.x, pos.y + tx, pos.z);
		}
		else
		{
			gameObject.transform.localPosition = pos;
			animationTimer = 0.0f;
			isAnimation = false;
		}
	}
	
	public void Play()
	{
		if(isAnimation) return;
		
		pos = gameObject.transform.localPosition;
		animationTimer = 0.0f;
		isAnimation = true;
	}
}
