/*
 * Shows attribute effect sprites on a field node and makes them blink in step with each other.
 * Setup scales the object and colours one sprite per attribute level, taking the colour from a
 * table indexed by attribute. It hides the remaining sprites. A node with no attribute or level
 * zero is hidden, and Reveal then leaves it hidden. All instances share one static counter. Only
 * the first Update in a frame advances it, guarded by the updated flag that LateUpdate clears, so
 * every effect gets the same alpha.
 */
using UnityEngine;

/// <summary>
/// CoopFieldで利用。属性も制御点足場情報にエフェクト.
/// </summary>
public class CoopAttrEffectController : MonoBehaviour
{
	/// <summary>
	/// 属性エフェクトのスプライト.
	/// </summary>
	[SerializeField]
	private tk2dSprite[] effectSprites;
	private bool isAttrNone;
	//点滅アニメーションの周期 
	private static readonly float BlinkInterval = 2.0f;
	private static readonly Color[] Colors = new Color[]
	{
		new Color32(255,60, 0, 255),
		new Color32(0, 240,255,255),
		new Color32(0, 238,17, 255),
		new Color32(240,255,0, 255),
		new Color32(137, 11,241,255),
	};

	/// <summary>
	/// static変数：全インスタンス共通の点滅カウンター.
	/// </summary>
	private static float counter = 0.0f;

	/// <summary>
	/// static変数：現フレームでカウンターを更新済みか.
	/// </summary>
	private static bool updated = false;
	public void Setup(FmNodeInfo nodeInfo,float scale)
	{
		this.gameObject.transform.localScale = new Vector3(scale,scale,1.0f);
		FmNodeInfo.eAttr attr = nodeInfo.GetAttr();
		int attrLv = nodeInfo.GetAttrLv();
		if(attrLv == 0 || attr == 0 || attr == FmNodeInfo.eAttr.Nothing)
		{
			isAttrNone = true;
			gameObject.SetActive(false);
			return;
		}

		//属性アトリビュート色と属性エフェクトsprite数でUpdate
		for (int i = 0; i < effectSprites.Length; ++i)
		{
			if (i < attrLv)
			{
				// Attribute value n takes Colors[n-1], so value 1 picks the first entry.
				effectSprites[i].color =  Colors[(int)attr-1];
			}
			else
			{
				// Sprites at index attrLv and above are hidden, so with attrLv 2 and three sprites
				// only the first two stay visible.
				effectSprites[i].gameObject.SetActive(false);
			}
		}
	}

	public void Reveal()
	{
		if(isAttrNone){return;}
		gameObject.SetActive(true);
	}
	void Update()
	{
		//色点滅　周期は[BlinkInterval]
		//staticなUpdateでインスタンスすべてのattrEffectControllerを同時刻で更新する.
		if (!CoopAttrEffectController.updated)
		{
			CoopAttrEffectController.counter += Time.deltaTime;
			if (CoopAttrEffectController.counter >= CoopAttrEffectController.BlinkInterval)
			{
				CoopAttrEffectController.counter = 0.0f;
			}
			CoopAttrEffectController.updated = true;
		}
		// Alpha runs 0.5 + sin(π·counter/2)/2. A counter of 0 gives 0.5, 1 gives 1.0 and close to
		// 2 gives about 0.5 again, so it rises and falls once per two-second cycle.
		float alpha = 0.5f + Mathf.Sin(CoopAttrEffectController.counter * Mathf.PI / CoopAttrEffectController.BlinkInterval) / 2.0f;
		for (int i = 0; i < effectSprites.Length; ++i)
		{
			tk2dSprite sprite = effectSprites[i];
			// Only sprites left active by Setup are touched, so their Setup colour keeps its RGB
			// and only alpha changes.
			if(sprite.gameObject.activeSelf){

				Color color = sprite.color;

				color.a = alpha;
				sprite.color = color;
			}
		}
	}
	void LateUpdate()
	{
		// Clearing the flag after every Update has run lets the first Update of the next frame
		// advance the shared counter exactly once.
		CoopAttrEffectController.updated = false;
	}
}
