/*
 * Runs show, hide or looping transitions on a list of UIAnimation objects, each driven with a
 * normalized time from 0 to 1. All show and loop starts go through StartShowAnimationInternal,
 * which stops both coroutines by name and stores the list, completion action, duration and loop
 * count in shared fields. The running coroutine reads those fields, so any new start replaces what
 * an unfinished one was using. Hide always runs once and then calls onHidden. Show repeats the
 * timed pass loopCount times, where 0 means endlessly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Ext;

/// <summary>
/// 表示されるときと消えるときにアニメーション演出が走るビューコントローラ
/// </summary>
public class UIAnimator : MonoBehaviour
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
    /// アニメーションのリスト
    /// </summary>
    protected IList<UIAnimation> uiAnimations;

    /// <summary>
    /// アニメーションの演出時間
    /// </summary>
    protected float animationDuration = DefaultAnimationDuration;

    /// <summary>
    /// アニメーションのループ回数
    /// </summary>
    protected int loopCount = 1;

    /// <summary>
    /// 表示アニメを開始
    /// </summary>
    /// <param name="uiAnimations">アニメーションのリスト</param>
    public void StartShowAnimation(IList<UIAnimation> uiAnimations_, System.Action onCompleted, float duration = DefaultAnimationDuration)
    {
        // A loop count of 1 makes ShowAnimationExec run a single pass and then complete.
        this.StartShowAnimationInternal(uiAnimations_, onCompleted, duration, 1);
    }

    /// <summary>
    /// 表示アニメを開始
    /// </summary>
    /// <param name="uiAnim">単独アニメーション</param>
    public void StartShowAnimation(UIAnimation uiAnim, System.Action onCompleted, float duration = DefaultAnimationDuration)
    {
        // A single animation is wrapped in a one-element array so it uses the same list path.
        this.StartShowAnimation(new UIAnimation[] { uiAnim }, onCompleted, duration);
    }

    /// <summary>
    /// 非表示アニメを開始
    /// </summary>
    /// <param name="uiAnimations">アニメーションのリスト</param>
    public void StartHideAnimation(IList<UIAnimation> uiAnimations_, System.Action onCompleted, float duration = DefaultAnimationDuration)
    {
        this.StopCoroutine("ShowAnimationExec");
        this.StopCoroutine("HideAnimationExec");
        // The list is shared with the show path, so starting a hide replaces the animations a
        // running show was driving.
        this.uiAnimations = uiAnimations_;
        this.onHidden = onCompleted;
        this.animationDuration = duration;
        // Hide ignores loopCount, but resetting it here keeps a value left by an earlier loop from
        // carrying over.
        this.loopCount = 1;
        this.StartCoroutine("HideAnimationExec");
    }

    /// <summary>
    /// 非表示アニメを開始
    /// </summary>
    /// <param name="uiAnim">単独アニメーション</param>
    public void StartHideAnimation(UIAnimation uiAnim, System.Action onCompleted, float duration = DefaultAnimationDuration)
    {
        this.StartHideAnimation(new UIAnimation[] { uiAnim }, onCompleted, duration);
    }

    public void StartLoopAnimation(IList<UIAnimation> uiAnimations_, float loopTime, int loopCount_ = 0)
    {
        // loopTime becomes the duration of each pass and no completion action is stored. With the
        // default count of 0, the loop never ends and stops only when another start call stops it.
        this.StartShowAnimationInternal(uiAnimations_, null, loopTime, loopCount_);
    }

    public void StartLoopAnimation(UIAnimation uiAnim, float loopTime, int loopCount_ = 0)
    {
        this.StartShowAnimationInternal(new UIAnimation[] { uiAnim }, null, loopTime, loopCount_);
    }

    /// <summary>
    /// 表示アニメを開始
    /// </summary>
    /// <param name="uiAnimations">アニメーションのリスト</param>
    /// <param name="onCompleted">表示完了時の動作</param>
    /// <param name="duration">表示完了までのアニメーション時間</param>
    /// <param name="loopCount_">アニメーションのループ回数(0なら無限ループ)</param>
    private void StartShowAnimationInternal(IList<UIAnimation> uiAnimations_, System.Action onCompleted, float duration, int loopCount_)
    {
        // Stopping both coroutines first means only one transition runs at a time.
        this.StopCoroutine("ShowAnimationExec");
        this.StopCoroutine("HideAnimationExec");
        this.uiAnimations = uiAnimations_;
        this.onShown = onCompleted;
        this.animationDuration = duration;
        this.loopCount = loopCount_;
        this.StartCoroutine("ShowAnimationExec");
    }

    /// <summary>
    /// アニメーションを適用
    /// </summary>
    /// <param name="normalizedTime">現在の時間(正規化済み)</param>
    private void ShowAnimation(float normalizedTime)
    {
        // A null list makes both apply methods do nothing, so the coroutines can still run their
        // timing and completion.
        if (null == this.uiAnimations)
        {
            return;
        }
        for (var i = 0; i < this.uiAnimations.Count; ++i)
        {
            this.uiAnimations[i].ShowAnimation(normalizedTime);
        }
    }

    /// <summary>
    /// 非表示アニメを適用
    /// </summary>
    /// <param name="normalizedTime">現在の時間(正規化済み)</param>
    private void HideAnimation(float normalizedTime)
    {
        if (null == this.uiAnimations)
        {
            return;
        }
        for (var i = 0; i < this.uiAnimations.Count; ++i)
        {
            this.uiAnimations[i].HideAnimation(normalizedTime);
        }
    }

    /// <summary>
    /// 表示アニメ進行処理。
    /// 1が完全に表示された状態で、0が表示し切っていない状態。2.0秒かけて完了させるとき、進捗率は時間と同じく1秒なら0.5。2.0にすると最後は1.0に。
    /// </summary>
    private IEnumerator ShowAnimationExec()
    {
        // Because of short-circuit evaluation, loopCount 0 skips the decrement and repeats
        // forever. A loopCount of 1 decrements to 0 and exits after one pass. A loopCount of 3
        // runs three passes. Each pass restarts t at 0, so the animation jumps back to the start.
        do
        {
            var t = 0.0f;
            while (t < this.animationDuration)
            {
                this.ShowAnimation(t / this.animationDuration);
                yield return null;
                t += Time.deltaTime;
            }
        } while (0 == this.loopCount || 0 < --this.loopCount);

        // This is reached only for finite loop counts. It applies exactly 1.0 once and then calls
        // onShown, which is null for loop starts and skipped by SafeInvoke.
        this.ShowAnimation(1.0f);
        ActionUtility.SafeInvoke(this.onShown);
    }

    /// <summary>
    /// 非表示アニメ進行処理。
    /// 1が完全に表示された状態で、0が表示し切っていない状態。2.0秒かけて完了させるとき、進捗率は時間と同じく1秒なら0.5。2.0にすると最後は1.0に。
    /// </summary>
    private IEnumerator HideAnimationExec()
    {
        // The hide path is a single pass. A duration of 0 or less skips the loop and applies 1.0
        // at once.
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
