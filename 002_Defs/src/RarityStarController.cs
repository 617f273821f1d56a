// レアリティ星制御 v1 ★
using UnityEngine;

public class RarityStarController : MonoBehaviour {
	[SerializeField]
	private GameObject[] starSprites = null; // 星スプライトアクター配列

	/// <summary>
	/// This array runs parallel to starSprites, and a null sprite leaves a null slot that SetRarity
	/// skips.
	/// </summary>
	private Renderer[] starSpriteRenderers; 

	void Awake() {
		if(starSprites != null){
			int StarMax = starSprites.Length;
			starSpriteRenderers = new Renderer[ StarMax ];
			for(int i=0;i<StarMax;i++){
				if(starSprites[i] != null){ starSpriteRenderers[i] = starSprites[i].GetComponent<Renderer>(); }
			}
		}else{ starSpriteRenderers = new Renderer[]{}; }
	}

	// レアリティ星表示切替
	public void SetRarity(int rarity){
		// This shows the first rarity stars: rarity 3 with five stars lights indices 0 to 2, and a
		// rarity of zero or less hides all stars.
		int StarMax = starSpriteRenderers.Length;
		for(int i=0;i<StarMax;i++){
			if(starSpriteRenderers[i] != null){ starSpriteRenderers[i].enabled = (i < rarity); }
		}
	}
}
