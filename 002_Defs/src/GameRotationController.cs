using UnityEngine;

public class GameRotationController : MonoBehaviour {

	public bool isLeft;
    public float Speed = 1;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Angle comes from real time since startup, so it ignores timeScale and pauses; Speed is
		// degrees per second, and isLeft turns it counter-clockwise.
		gameObject.transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, isLeft ? Time.realtimeSinceStartup * Speed : Time.realtimeSinceStartup * -Speed ) );
	}
}
