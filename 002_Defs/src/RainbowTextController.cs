/*
 * Cycles a text mesh and/or sprite through colorTable. Color, timer and step endpoints live in
 * static fields, so every instance shows the same color. Only the first Update in a frame advances
 * the shared timer, guarded by onUpdate, which LateUpdate sets again. Alpha and scale stay per
 * instance.
 */
using UnityEngine;

public class RainbowTextController : MonoBehaviour
{
	private tk2dTextMesh textMesh;
	private tk2dSprite sprite;
	private static readonly Color[] colorTable = new Color[]{
		new Color(0f, 0f, 0f),
		new Color(1f, 0f, 0f),
		new Color(1f, 0f, 1f),
		new Color(1f, 1f, 1f),
		new Color(0f, 1f, 1f),
		new Color(0f, 0f, 1f),
		new Color(0f, 0f, 0f),
		
		new Color(0f, 1f, 0f),
		new Color(1f, 1f, 0f),
		new Color(1f, 1f, 1f),
		new Color(1f, 0f, 1f),
		new Color(1f, 0f, 0f),
		new Color(0f, 0f, 0f),
		
		new Color(0f, 0f, 1f),
		new Color(0f, 1f, 1f),
		new Color(1f, 1f, 1f),
		new Color(1f, 1f, 0f),
		new Color(0f, 1f, 0f),
	};
	private static Color baseColor = new Color(0f, 0f, 0f);
	private static Color nextColor = new Color(1f, 0f, 0f);
	private static Color color = new Color(0f, 0f, 0f);
	/// <summary>
	/// Each step between table entries lasts 1/30 s, so the 18 entries cycle in 0.6 s.
	/// </summary>
	private static readonly float time = 1f / 30f;
	private static float timer = 0f;
	private static bool onUpdate = true;
	/// <summary>
	/// Per instance: whichever instance advances the shared timer takes the next colors from its
	/// own index.
	/// </summary>
	private int index = 0; 
	private float alpha = 1f;
	
	// Use this for initialization
	void Awake ()
	{
		textMesh = GetComponent<tk2dTextMesh>();
		sprite = GetComponent<tk2dSprite>();
	}

	// Update is called once per frame
	void Update ()
	{
		if(textMesh != null)
		{
			textMesh.color = new Color(color.r, color.g, color.b, alpha);
			textMesh.Commit();
			textMesh.ForceBuild();
		}
		
		if(sprite != null)
		{
			sprite.color = new Color(color.r, color.g, color.b, alpha);
		}
		
		if(onUpdate)
		{
			timer += Time.deltaTime;
			
			if(timer < time)
			{
				float a = Mathf.Sin(90.0f * timer / time * Mathf.Deg2Rad);
				color = Color.Lerp(baseColor, nextColor, a);
			}
			else
			{
				// At the end of a step, the shared color is set to the entry at index, and the
				// next step aims at the entry after it, wrapping to 0.
				color = baseColor = colorTable[index];
				
				index++;
				if(index >= colorTable.Length)
				{
					index = 0;
				}
				
				nextColor = colorTable[index];
				timer = 0;
			}
			
			onUpdate = false;
		}
	}
	
	private void LateUpdate()
	{
		onUpdate = true;
	}
	
	public void SetAlpha(float _alpha)
	{
		alpha = _alpha;
	}
	
	public void SetText(string str)
	{
		if(textMesh != null)
		{
			textMesh.text = str;
		}
	}
	
	public void SetScale(float s)
	{
		if(textMesh != null)
		{
			textMesh.scale = Vector3.one * s;
		}
		
		if(sprite != null)
		{
			sprite.scale = Vector3.one * s;
		}
	}
}
