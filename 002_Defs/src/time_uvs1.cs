using UnityEngine;

public class time_uvs1 : MonoBehaviour
{
    private float u;
    private float v;

    // Use this for initialization
    void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Repeat wrap lets offsets past 1 tile the image instead of clamping.
        GetComponent<Renderer>().material.mainTexture.wrapMode =TextureWrapMode.Repeat;//変更点
        GetComponent<Renderer>().material.mainTextureOffset=new Vector2(u,v);
        if (u<=1) {
            // The step is 0.2 per frame, and u resets to 0 once it passes 1.
            u += 0.2f;
        } else {
            u = 0.0f;
        }
    }
}
