using UnityEngine;

public class effect_emit : MonoBehaviour {

	public GameObject effect_box;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetMouseButtonDown(0))
		{
			// The clone is discarded, so Play and Stop act on effect_box itself.
			GameObject.Instantiate(effect_box);

			effect_box.GetComponent<ParticleSystem>().Play();
		}

		if (Input.GetMouseButtonDown(1))
		{
			effect_box.GetComponent<ParticleSystem>().Stop();
		}
	}
	
	public static readonly string TAG = "effect_emit";
}
