using UnityEngine;

public class tex_scr : MonoBehaviour {

	private bool withChildren;
	private float u;
	private float v=0.15f;

	// Use this for initialization
	void Start () {
		v=0.15f;

	}

	// Update is called once per frame
	void Update () {
		if(v>=-1.0f){
			GetComponent<Renderer>().material.mainTextureOffset=new Vector2(u,v);
			// This moves per frame, so going from 0.15 to below -1 takes about 959 frames.
			v-=0.0012f;
		}else{
			v=0.15f;
		}
	}

}
