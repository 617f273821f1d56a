/*
 * Makes every instance blink in step by sharing one static counter. In Update the first instance
 * to run each frame advances the counter and wraps it every 0.6 seconds; the updated flag blocks
 * the others. In LateUpdate each instance clears that flag for the next frame and sets its
 * sprite's alpha from the shared counter. ResetCounter restarts the phase for all instances at
 * once.
 */
using UnityEngine;

public class PerfectBlinker : MonoBehaviour
{
    private static readonly float TotalTime = 0.6f;  // 完全適正ポイント表記の点滅周期
    private static readonly float MinAlpha = 0.2f; // 点滅時の透明度
    private static readonly float MaxAlpha = 0.5f; // 点滅時の透明度

    private static float counter;  // 点滅すべき時間を保持するカウンタ
    private static bool updated;   // 1フレームにこのスクリプトが複数回updateを実行してしまわないように、フラグで制御

    private tk2dSprite sprite;     // スプライトクラス

    /// <summary>
    /// 点滅制御用のカウンタを初期化。 
    /// 複数箇所で点滅表記を行う際に、アニメーションを同期させるために使用。
    /// </summary>
    public static void ResetCounter()
    {
        counter = 0f;
    }

    private void Awake()
    {
        // The first tk2dSprite in this object or its children is the only one that blinks.
        sprite = gameObject.GetComponentInChildren<tk2dSprite>();
    }
	
    private void Update()
    {
        if (!updated)
        {
            updated = true;
            counter += Time.deltaTime;
            if (TotalTime <= counter)
            {
                // Subtracting keeps the overshoot so the cycle keeps its timing: a counter of 0.61
                // becomes 0.01 rather than 0.
                counter -= TotalTime;
            }
        }
    }

    /// <summary>
    /// 現在のカウンタから透明度を計算し、セットする
    /// </summary>
    /// <param name="val"></param>
    private void SetBlink(float val)
    {
        // 時に合わせて透明度を変化
        float t = 1.0f - (Mathf.Cos(2 * Mathf.PI * val / TotalTime) + 1) / 2;
        // t follows a raised cosine from 0 to 1 and back over one cycle. At counter 0 the alpha is
        // 0.2, and at 0.3 the cosine is -1, so t is 1 and the alpha is 0.5.
        float alpha = MinAlpha + t * (MaxAlpha - MinAlpha);
        SetSpriteAlpha(alpha);
    }

    /// <summary>
    /// スプライトの透明度をセットする
    /// </summary>
    /// <param name="alpha">透明度</param>
    private void SetSpriteAlpha(float alpha)
    {
        var c = sprite.color;
        c.a = alpha;
        sprite.color = c;
    }

    private void LateUpdate()
    {
        // Cleared after every instance's Update, so exactly one advance happens in the next frame.
        updated = false;
        SetBlink(counter);
    }
}
