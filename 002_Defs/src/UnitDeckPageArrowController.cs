/*
 * Plays a short sideways bump of anchor, then snaps it back to zero; Play restarts it, and
 * disabling cancels it.
 */
using UnityEngine;

public class UnitDeckPageArrowController : MonoBehaviour {

	private bool isPlaying;
	private float animationTime = 0.2f;
	private float animationTimer = 0;
	public int len = 10;
	public GameObject anchor;
	// Use this for initialization
	void Start () {
	}

	void OnDisable()
	{
		animationTimer = 0;
		isPlaying = false;
	}

	// Update is called once per frame
	void Update () {
		if( !isPlaying ){
			return;
		}

		animationTimer += Time.deltaTime;

		if( animationTimer < animationTime ){
			// x = len·sin(180°·t/0.2). Example: at t = 0.1 the angle is 90°, so x = len = 10.
			float rad3 = Mathf.Sin( (180.0f*animationTimer/animationTime)*Mathf.Deg2Rad);
			anchor.transform.localPosition = new Vector3( len*rad3, 0, 0 );
		} else {
			anchor.transform.localPosition = Vector3.zero;
			isPlaying = false;
		}
	}

	public void Play()
	{
		// Ignored on an inactive object.
		if (!gameObject.activeSelf) {
			return;
		}

		animationTimer = 0;
		isPlaying = true;
	}
}
