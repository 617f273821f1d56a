/*
 * Gives a view controller timed show and hide transitions. StartShowAnimation and
 * StartHideAnimation stop any running transition by coroutine name, store the completion action
 * and duration, and start a coroutine. Each frame the coroutine passes a 0 to 1 progress value to
 * ShowAnimation or HideAnimation, applies exactly 1.0 at the end, and then invokes the stored
 * action. Both transitions share animationDuration.
 */
using UnityEngine;
using System.Collections;
using Ext;

/// <summary>
/// 表示されるときと消えるときにアニメーション演出が走るビューコントローラ
/// </summary>
public class UIAnimationViewController : UIViewController
{
    /// <summary>
    /// デフォルトのアニメーション時間
    /// </summary>
    protected const float DefaultAnimationDuration = 0.2f;

    /// <summary>
    /// 表示演出が完了した時のアクション
    /// </summary>
    protected System.Action onShown;

    /// <summary>
    /// 非表示演出が完了した時のアクション
    /// </summary>
    protected System.Action onHidden;

    /// <summary>
    /// アニメーションの演出時間
    /// </summary>
    protected float animationDuration = DefaultAnimationDuration;

    /// <summary>
    /// 毎フレーム呼ばれるメソッド
    /// </summary>
    protected override void Update()
    {
    }

    /// <summary>
    /// 表示アニメを開始
    /// </summary>
    protected void StartShowAnimation(System.Action onCompleted, float duration = DefaultAnimationDuration)
    {
        // Stopping both coroutines by name means only one transition runs at a time, and a hide
        // interrupted by a show never calls its completion action.
        this.StopCoroutine("ShowAnimationExec");
        this.StopCoroutine("HideAnimationExec");
        this.onShown = onCompleted;
        this.animationDuration = duration;
        this.StartCoroutine("ShowAnimationExec");
    }

    /// <summary>
    /// 非表示アニメを開始
    /// </summary>
    protected void StartHideAnimation(System.Action onCompleted, float duration = DefaultAnimationDuration)
    {
        this.StopCoroutine("ShowAnimationExec");
        this.StopCoroutine("HideAnimationExec");
        this.onHidden = onCompleted;
        this.animationDuration = duration;
        this.StartCoroutine("HideAnimationExec");
    }

    /// <summary>
    /// 表示アニメ進行処理。
    /// 1が完全に表示された状態で、0が表示し切っていない状態。2.0秒かけて完了させるとき、進捗率は時間と同じく1秒なら0.5。2.0にすると最後は1.0に。
    /// </summary>
    private IEnumerator ShowAnimationExec()
    {
        // With a duration of 0.2 the first frame applies 0, and later frames apply t/0.2 while t
        // stays below 0.2. A duration of 0 or less skips the loop and goes straight to 1.0, so
        // there is no division by zero.
        var t = 0.0f;
        while (t < this.animationDuration)
        {
            this.ShowAnimation(t / this.animationDuration);
            yield return null;
            t += Time.deltaTime;
        }

        // The loop stops before reaching 1, so this call is what lands the final state exactly at
        // full progress.
        this.ShowAnimation(1.0f);
        ActionUtility.SafeInvoke(this.onShown);
    }

    /// <summary>
    /// 非表示アニメ進行処理。
    /// 1が完全に表示された状態で、0が表示し切っていない状態。2.0秒かけて完了させるとき、進捗率は時間と同じく1秒なら0.5。2.0にすると最後は1.0に。
    /// </summary>
    private IEnumerator HideAnimationExec()
    {
        var t = 0.0f;
        while (t < this.animationDuration)
        {
            this.HideAnimation(t / this.animationDuration);
            yield return null;
            t += Time.deltaTime;
        }

        this.HideAnimation(1.0f);
        ActionUtility.SafeInvoke(this.onHidden);
    }
}
