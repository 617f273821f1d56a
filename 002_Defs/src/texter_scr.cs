/*
 * Scrolls the main texture offset over time from a random start. Start sets the wrap mode from
 * Mode and picks a start offset. OnEnable picks a new offset on each enable.
 */
using UnityEngine;

public class texter_scr : MonoBehaviour {
	
	[Header("Texture Position")]
	public float u;
	public float v;
	
	[Header("Move Time")]
	public float scr_speed_u;
	public float scr_speed_v;
	
	[Header("StartRandom")]
	public float StartRandom_u;
	public float StartRandom_v;
	
	[Header("TextureType")]
	[Tooltip("[ON = Repeat]  [OFF = Clamp]")]
	public bool Mode;
	
	private float uset=0;
	private float vset=0;
	
	void SetRandom()
	{
		// Random.Range gives 0.1 to 1, so the start is 10 to 100 percent of StartRandom_u; a value
		// of 0 means no random start.
		uset = Random.Range(0.1f,1f)*StartRandom_u;
		vset = Random.Range(0.1f,1f)*StartRandom_v;
	}
	
	// Use this for initialization
	void Start ()
	{
		if(Mode == true)
		{
		GetComponent<Renderer>().material.mainTexture.wrapMode=TextureWrapMode.Repeat;
		}
		else
		{
		GetComponent<Renderer>().material.mainTexture.wrapMode=TextureWrapMode.Clamp;
		}
		
		SetRandom();
	}
	
	// Update is called once per frame
	void Update ()
	{

		float Sec = Time.deltaTime; //how long time;
		
		if(v>=-1.0f){	
			// The offset is applied before the increment, so the first frame shows the random
			// start.
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(uset,vset);
		
		uset+= scr_speed_u*Sec;
		vset+= scr_speed_v*Sec;
		}
	
	}
	
	void OnEnable()
	{
		SetRandom();
	}
	
}
