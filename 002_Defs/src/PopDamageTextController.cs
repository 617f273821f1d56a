/*
 * Pops a number digit by digit. Play puts each character on its own child text mesh, centered, and
 * queues that mesh's PopTextController. Update then starts one bounce every 0.1 s and, once the
 * queue is empty, schedules Finish to destroy the whole object after 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameUtility;

public class PopDamageTextController : MonoBehaviour
{

	private Queue<PopTextController> textQue = new Queue<PopTextController>();
	private tk2dTextMesh[] textMeshs;
	private bool playing;
	private float delayTime;
	
	// Use this for initialization
	void Awake ()
	{
		textMeshs = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(var tm in textMeshs)
		{
			tm.gameObject.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!playing) return;
        
        if(delayTime > 0)
        {
            delayTime -= Time.deltaTime;
            // Clamped to exactly 0 so the Approximately checks below fire.
            if(delayTime < 0)
            {
                delayTime = 0;
            }
        }
        
		if(textQue.Count > 0 && Mathf.Approximately(delayTime, 0f))
		{
			textQue.Dequeue().Play();
            delayTime = 0.1f;
		}
        
        if(textQue.Count == 0 && Mathf.Approximately(delayTime, 0f))
        {
            Invoke("Finish", 0.5f);
        }
    }
    
    void Finish()
    {
        Destroy(gameObject);
    }
	
	public void Play(long val)
	{
		string str = val.ToString();
		int len = str.Length;

		float width = 24.0f;
		// Centers the digits 24 units apart: for 345, startX is -24 and the digits sit at -24, 0
		// and 24.
		float startX = (len - 1) * -width * .5f;
		
		for(int i = 0; i < len; ++i)
		{
			// Digits beyond the number of child meshes are dropped.
			if(i >= textMeshs.Length)
				break;
			
			var tm = textMeshs[i];
			tm.gameObject.SetActive(true);
			tm.text = str[i].ToString();
			tm.Commit();
			tm.gameObject.transform.localPosition = new Vector3(startX + width * i, 0f, 0f);
			
			textQue.Enqueue(tm.gameObject.GetComponent<PopTextController>());
		}
		
		delayTime = 0f;
		playing = true;
	}
}
