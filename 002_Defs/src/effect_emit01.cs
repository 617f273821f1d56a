/*
 * Spawns particle effect clones on mouse clicks and draws timing labels. A left click clones
 * effect_data_A and a right click clones effect_data_B. Each clone is queued, passed to
 * UnityUtility.Active, played and destroyed after Clone_Duration_time seconds. OnGUI shows the
 * current time, drtime and bs while gui_menu is set.
 */
using UnityEngine;
using System.Collections;

public class effect_emit01 : MonoBehaviour {

	public GameObject effect_data_A;
	public GameObject effect_data_B;

	public bool gui_menu=true;
	public float Clone_Duration_time=1.0f;

	private System.Collections.Generic.Queue<GameObject> effectQueue = new System.Collections.Generic.Queue<GameObject>();
	private GameObject timerGUI;
	private GameObject durationGUI;
	private GameObject paramGUI;

	public GUIStyle Text1;
	public GUIStyle Text2;
	public GUIStyle Text3;

	private int i;

	// Use this for initialization
	void Start ()
	{
		Tmm=-Time.time;
	}

	private float drtime;
	private float Tmm;

	// Update is called once per frame
	void Update () {

		if(Input.GetMouseButtonDown(0)) {
			GameObject t = GameObject.Instantiate(effect_data_A);
			effectQueue.Enqueue(t);
			UnityUtility.Active(t, true);


			ParticleSystem ps =t.GetComponent<ParticleSystem>();
			ps.Play();

			i++;
			Destroy(t, Clone_Duration_time);

		}

		if(Input.GetMouseButtonDown(1)) {
			GameObject t = GameObject.Instantiate(effect_data_B);
			effectQueue.Enqueue(t);
			UnityUtility.Active(t, true);
 
			ParticleSystem ps =t.GetComponent<ParticleSystem>();
			ps.Play();
	
			// The counter never drops below zero, so a right click at 0 leaves it at 0.
			if(i>=1){
				i--;
			}

			Destroy(t, Clone_Duration_time);

		}

		// This runs only while Tmm is negative, and Start sets Tmm from the start time. bs then
		// holds drtime minus the click time, which the third label shows.
		if(Input.GetMouseButtonDown(0) && Tmm<0f)
		{
			bs = drtime - Time.time;
			if (paramGUI != null)
				paramGUI.GetComponent<GUIText>().text = string.Empty + bs;
		}
		
	}


	private float bs;
	void OnGUI()
	{
		if (gui_menu)
		{
				GUI.Label(new Rect(10.0f, 10.0f, 150, 20), "現時点での経過時間: "+ Time.time ,Text1);
				GUI.Label(new Rect(10.0f, 30.0f, 150, 20), "Target Particle Duration: "+ drtime , Text2);
				GUI.Label(new Rect(10.0f, 50.0f, 150, 20), string.Empty+bs , Text3);

		}
	}

}
