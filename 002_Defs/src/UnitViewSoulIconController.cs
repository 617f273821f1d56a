/*
 * Plays a short pulse effect on a skill icon and sets which icon sprite it shows. Play shows the
 * mask and starts a timer, Update advances it each frame, and once the time is up the scales and
 * mask alpha are restored and the callback runs once. Awake caches the sprites, so it must run
 * before Play or SetSprite.
 */
using UnityEngine;
using System;

/// <summary>
/// 魂スキルアイコン.
/// </summary>
public class UnitViewSoulIconController : MonoBehaviour {

    /// <summary>
    /// アイコン
    /// </summary>
    public GameObject IconObj;
    private tk2dSprite iconSprite;

    /// <summary>
    /// マスクオブジェクト
    /// </summary>
    public GameObject MaskObj;
    private tk2dSprite maskSprite;

    /// <summary>
    /// エフェクト解除までの時間
    /// </summary>
    private readonly float animationTime = 0.3f;
    /// <summary>
    /// エフェクト用SpriteのArray(なんかGetComponentとか使えなかった)
    /// </summary>
    private tk2dSprite[] sprites;

    /// <summary>
    /// エフェクト中
    /// </summary>
    private bool isAnimation = false;

    /// <summary>
    /// エフェクト時間。
    /// </summary>
    private float animationTimer;

    private Action whenEnd;

    public bool Playing {
        get { return isAnimation; }
    }

	void Awake(){
		iconSprite = IconObj.GetComponent<tk2dSprite> ();		
        maskSprite = MaskObj.GetComponent<tk2dSprite>();
        sprites = gameObject.GetComponentsInChildren<tk2dSprite>();
        OffMask();
	}

    void Update()
    {
        DoAnimation(Time.deltaTime);
    }

    private void DoAnimation(float delaTime)
    {
        if (!isAnimation)
            return;
        animationTimer += delaTime;
        if (animationTimer < animationTime)
        {
            // n rises from 0 to 1 and back to 0 over animationTime. For example, at 0.15 s of 0.3
            // s the angle is 90°, so n is 1, the scale is 1.6 and the mask is fully opaque.
            float n = Mathf.Sin(180 * animationTimer / animationTime * Mathf.Deg2Rad);

            float scale = Mathf.Lerp(1f, 1.6f, n);

            maskSprite.color = new Color(1, 1, 1, n);
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.scale = Vector3.one * scale;
            }
        }
        else
        {
            maskSprite.color = new Color(1, 1, 1, 0);
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.scale = Vector3.one;
            }
            // The callback is cleared after it runs, so it fires once per Play.
            if(whenEnd != null)
            {
                whenEnd();
                whenEnd = null;
            }

            animationTimer = 0f;
            isAnimation = false;

        }
    }
    public void Play(Action _whenEnd)
    {
        // Calling Play during a running effect restarts the timer and replaces the callback
        // without calling the previous one.
        whenEnd = _whenEnd;
        if(MaskObj != null)
        {
            UnityUtility.Active(MaskObj);
        }
        // The mask starts transparent, so it fades in instead of flashing at its last alpha.
        maskSprite.color = new Color(1, 1, 1, 0);
        animationTimer = 0f;
        isAnimation = true;
    }

	/// <summary>
	/// マスクを非表示にする
	/// </summary>
	public void OffMask(){
		if (MaskObj != null) {
			UnityUtility.Deactive (MaskObj);
		}
	}

	public void SetSprite(int type){
        // Only an already-active icon gets its sprite changed.
        if (!gameObject.activeSelf)
            return;
        //アイコン用Objがアクティブだったらアイコンを表示する
        UnityUtility.Active(gameObject);
        // For example, type 3 gives the name ico_lskill03.
        string spriteName = string.Format("ico_lskill0{0}", type);

        if (!string.IsNullOrEmpty(spriteName))
        {
            iconSprite.spriteId = iconSprite.GetSpriteIdByName(spriteName);
        }		
	}
}
