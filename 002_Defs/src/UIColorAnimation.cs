/*
 * Fades or tints every tk2d sprite and text mesh under this object by multiplying each one's saved
 * original color with a color interpolated between two endpoints. Awake calls SaveOriginalColor,
 * which snapshots plain sprite colors, text colors and, for custom sprites, a copy of their
 * per-vertex quad colors. ShowAnimation lerps from the start color to the end color, HideAnimation
 * goes the other way, and both hand the result to MultiplyColor. Because the multiply always
 * starts from the snapshot, repeated calls never compound.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIColorAnimation : MonoBehaviour, UIAnimation
{
    // スプライト
	private tk2dBaseSprite[] sprites;
	private tk2dTextMesh[] texts;

	// スプライトの元の色
	private Color[] spritesOriginal;
    
    // カスタムスプライト
    private List<tk2dCustomSprite> customSprites;
    
    // カスタムスプライトの元とするQuadVertex
	private List<Color[]> customSpritesQuadVertexOriginal;

	// テキストの元の色
	private Color[] textsOriginal;

	// 色変更の開始カラー
	// 終了カラー
	private Color fromColor = Color.white;
	/// <summary>
	/// Both default to white, so animating before Setup multiplies by white and leaves the saved
	/// colors as they are.
	/// </summary>
	private Color toColor   = Color.white;

    
    // 現在のカラーを元の状態として保存
	public void SaveOriginalColor()
	{
        // Cleared first so a repeat call rebuilds the custom sprite lists instead of appending to
        // the old ones; they stay null when no custom sprite is found.
        customSprites = null;
        customSpritesQuadVertexOriginal = null;
        
		// 以下で各スプライトの元の色を保存しています
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
		// sprites and spritesOriginal share indices; slots that belong to custom sprites keep the
		// default color and are never read.
		spritesOriginal = new Color[sprites.Length];

		for (int i=0; i<sprites.Length; i++)
        {
            // tk2dCustomSprite(quad頂点色が変更可能)
            var customSprite = sprites[i] as tk2dCustomSprite;
            if (customSprite != null)
            {
                if (customSprites == null)
                {
                    customSprites = new List<tk2dCustomSprite>();
                    customSpritesQuadVertexOriginal = new List<Color[]>();
                }
                customSprites.Add(customSprite);
                
                // 元のデータをコピー
                Color[] quadVertexOriginal = new Color[customSprite.quadVertexColors.Length];
                for (int q=0;q<quadVertexOriginal.Length;q++)
                {
                    quadVertexOriginal[q] = customSprite.quadVertexColors[q];
                }
                customSpritesQuadVertexOriginal.Add(quadVertexOriginal);
            }
            else
            {
                // 通常のスプライト
                spritesOriginal[i] = sprites[i].color;
            }
        }

		texts = gameObject.GetComponentsInChildren<tk2dTextMesh>(true);   
		textsOriginal = new Color[texts.Length];

		for (int i=0; i<texts.Length; i++)
			textsOriginal[i] = texts[i].color;
	}
    

    //==========================================================================
    // UIAnimationの実装

    // 変更時のカラーを設定
	public void Setup(Color fromColor_, Color toColor_)
	{
		fromColor = fromColor_;
		toColor   = toColor_;
	}


    // 非透過->透明
    public void SetupAlphaOut()
    {
        Setup(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f));
    }


    // 透明->非透過
    public void SetupAlphaIn()
    {
        Setup(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f));
    }

    public void ShowAnimation(float normalizedTime)
    {
		// Example: after SetupAlphaOut at time 0.5 the color is (1,1,1,0.5), so a sprite saved as
		// (1,0.8,0.6,1) becomes (1,0.8,0.6,0.5).
		Color newColor = UnityEngine.Color.Lerp(fromColor, toColor, normalizedTime);
        MultiplyColor(newColor);
    }


    public void HideAnimation(float normalizedTime)
    {
		Color newColor = UnityEngine.Color.Lerp(toColor, fromColor, normalizedTime);
        MultiplyColor(newColor);
    }

    
    //==========================================================================
    
    void Awake()
    {
        SaveOriginalColor();
    }
    
    
    private void MultiplyColor(Color col)
    {
		if (sprites != null)
		{
            // このオブジュクトのスプライトに対して色変更を適応
			for (int i=0; i<sprites.Length; i++)
			{
				tk2dBaseSprite s = sprites[i];

				// Custom sprites are skipped here and tinted per vertex below.
				if (s != null && !(s is tk2dCustomSprite))
					s.color = spritesOriginal[i] * col;
			}
		}

		if (texts != null)
		{
            // テキストに対して色変更を適応
			for (int i=0; i<texts.Length; i++)
			{
				tk2dTextMesh t = texts[i];

				t.color = textsOriginal[i] * col;
				t.Commit();
			}
		}
        
        if (customSprites != null)
        {
            for (int i=0;i<customSprites.Count;i++)
            {
                var customSprite = customSprites[i];
                Color[] quadVertexOriginal = customSpritesQuadVertexOriginal[i];
                for (int q=0;q<customSprite.quadVertexColors.Length;q++)
                {
                    // The same index i is used in both lists, which SaveOriginalColor filled
                    // together.
                    customSprite.quadVertexColors[q] = quadVertexOriginal[q] * col;
                }
                customSprite.Commit();
            }
        }
    }
}
