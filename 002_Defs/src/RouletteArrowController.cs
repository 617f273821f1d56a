using UnityEngine;

/// <summary>
/// Arrow kick that decays by g each frame; rot and vy return to zero once vy is spent.
/// </summary>
public class RouletteArrowController : MonoBehaviour
{
	float rot;
	float vy;
	float g = 0.7f;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (vy > 0) {
			vy -= g;
		} else {
			vy = 0;
			rot = 0;
		}

		rot += vy;
		transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -rot));
	}

	public void Snap (float power)
	{
		if (rot <= 0 && power > 2) {
		}
	}
}
