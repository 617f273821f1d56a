/*
 * Sets the texture tiling every frame so that one cell of a u by v grid shows. Setting
 * Animation_Start runs the sec coroutine once and then clears the flag.
 */
using UnityEngine;
using System.Collections;

public class mesh_vfx_anim : MonoBehaviour {
		
	[Header("▼テクスチャのタイリングスケールを設定します")]
	[Tooltip("U側のスケール"), Range(1, 8)]
	public int u;
	[Tooltip("V側のスケール"), Range(1, 8)]
	public int v;
	
	[Header("▼再生時間の感覚と繰り返しの設定を行います")]
	[Tooltip ("再生感覚の設定")]
	public int step_sec;
	[Tooltip("繰り返し回数を設定")]
	public int loop_count;
	[Tooltip ("アニメーション再生の有効")]
	public bool Animation_Start;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Animation_Start==true){
			StartCoroutine("sec");
			Animation_Start=false;
		}	
		
		
		int sc_u=u;
		int sc_v=v;
		
		float sc_uu=sc_u*sc_u;
		float sc_uv=sc_v*sc_v;
		
		// u/(u*u) equals 1/u, so u 4 gives tiling 0.25, a quarter of the texture. Range(1, 8)
		// keeps u from being 0 in the inspector.
		float sc_uvdata_u=sc_u/sc_uu;
		float sc_uvdata_v=sc_v/sc_uv;
		
		float u_tiling=sc_uvdata_u;
		float v_tiling=sc_uvdata_v;
		
		GetComponent<Renderer>().material.mainTextureScale = new Vector2(u_tiling,v_tiling);
		
		// Offsetting V by 1 minus the tiling selects the top row; with v 4 the offset is 0.75.
		float sctmv=1-v_tiling;
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0,sctmv);
			
	}
	
	IEnumerator sec()
	{
		int count=1;
		
		// The loop waits loop_count + 1 times, step_sec seconds each.
		for(int i=0;i <= loop_count;i++){
			
			yield return new WaitForSeconds (step_sec);
			count+=1;
		
		}
		
		int total_num = loop_count * step_sec;
		
		int sec_time = total_num % (60);
		int minute_time = total_num / (60);
		
		if(minute_time == 0)
		{
			if(sec_time>0 && sec_time<59)
			{
			}
		}
		else
		{
			if(sec_time==0)
			{
			}
		}
	}
}
