using UnityEngine;

public class time_uvs3 : MonoBehaviour {

	private float v;
	private float u = -0.01f;

	// Use this for initialization
	void Start () {
		u = -0.01f;
		v=0.0f;

	}

	// Update is called once per frame
	void Update () {
		GetComponent<Renderer>().material.mainTexture.wrapMode =TextureWrapMode.Repeat;//変更点
		GetComponent<Renderer>().material.mainTextureOffset=new Vector2(u,v);
		if(u<=3){
			// Going from -0.01 to past 3 at 0.0028 per frame takes about 1075 frames.
			u+= 0.0028f;
		}else{
			u = -0.01f;
		}
		
	}
}
