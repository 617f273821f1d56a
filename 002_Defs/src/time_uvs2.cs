using UnityEngine;

public class time_uvs2 : MonoBehaviour {

	private float u;
	private float v;

	// Use this for initialization
	void Start () {
		u=0.0f;
		v=0.0f;
	}

	// Update is called once per frame
	void Update () {
		GetComponent<Renderer>().material.mainTexture.wrapMode =TextureWrapMode.Repeat;//変更点
		GetComponent<Renderer>().material.mainTextureOffset=new Vector2(u,v);
		if(u<=1){
			// At 0.0006 per frame, one sweep past 1 takes about 1667 frames.
			u+= 0.0006f;
		}else{
			u=0.0f;
		}

	}
}
