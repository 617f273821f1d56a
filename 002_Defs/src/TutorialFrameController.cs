using UnityEngine;

/// <summary>
/// チュートリアル枠コントローラ.
/// </summary>
[RequireComponent(typeof(tk2dSlicedSprite))]
public class TutorialFrameController : MonoBehaviour 
{
    /// <summary>
    /// 1周期にかかる時間.
    /// </summary>
    private const float AnimationTime = 1.0f;

    /// <summary>
    /// 点滅アニメーション用のスプライト.
    /// </summary>
    private tk2dSlicedSprite sprite;

    /// <summary>
    /// Animation counter.
    /// </summary>
    private float counter;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        this.sprite = this.gameObject.GetComponent<tk2dSlicedSprite>();
    }

	/// <summary>
    /// 点滅アニメーションを行う.
    /// </summary>
	private void Update () 
    {
        this.counter += Time.deltaTime;
        // The counter is wrapped into the range 0 to 1 second. A while loop is used so that one
        // long frame spanning several periods still ends in range.
        while (AnimationTime < this.counter)
        {
            this.counter -= AnimationTime;
        }

        // 80% 〜 100%の間の透明度で点滅を繰り返す.
        this.sprite.color = new Color(1, 1, 1, 0.8f + (0.2f * Mathf.Cos(2.0f * Mathf.PI * this.counter / AnimationTime)));
	}   
}
