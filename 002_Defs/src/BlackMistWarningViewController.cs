/*
 * Overlay view that spawns a black-mist effect under EffectRoot on Show and reports AnimPlaying
 * while that effect is alive. Show and Hide both invoke their callback at once, without waiting
 * for the effect.
 */
using UnityEngine;

public class BlackMistWarningViewController : MonoBehaviour ,IGameOverlayView
{
    [SerializeField]
    GameObject EffectRoot;
    /// <summary>
    /// The most recently spawned effect; each Show creates a new one and replaces this reference.
    /// </summary>
    EffectController effect;

    /// <summary>生成したユーザーデータをキャッシュするか</summary>
    bool cached = true;
    #region IGameOverlayView
    readonly string TAG = "BlackMistWarningViewController";
    /// <summary>
    /// Build data.
    /// </summary>
    /// <param name="helper">Helper.</param>
    public void Build(IGameMain helper, bool _cached)
    {
        cached = _cached;
    }
    //エフェクトの再生中であるか

    public bool AnimPlaying
    {
        get
        {
            if (effect != null)
            {
                // Only the latest effect is checked, and before any Show this reports false.
                return effect.IsAlive;
            }
            return false;
        }
    }
    //生成したユーザーデータをキャッシュするか

    public bool Cached
    {
        get
        {
            return cached;
        }
    }
    #endregion


    /// <summary>
    /// 表示.
    /// </summary>
    /// <param name="callback">コールバック.</param>
    public void Show(System.Action callback, bool animated, System.Action effectCallback)
    {
        GameObject obj = GameFactory.Instance.CreateEffect(GameEffect.BlackMist);

        obj.transform.parent = EffectRoot.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(false);
        effect = obj.GetComponent<EffectController>();

        // 演出の再生
        if (effect != null)
        {
            effect.Play();
        }

        // The callback runs right after Play starts, not when the effect ends; callers that need
        // the end must poll AnimPlaying.
        if (callback != null)
        {
            System.Action tmpCallBack = callback;
            callback = null;

            tmpCallBack();
        }
    }

    /// <summary>
    /// 非表示.
    /// </summary>
    /// <param name="callback">コールバック.</param>
    public void Hide(System.Action callback)
    {
        if (callback != null)
        {
            System.Action tmpCallBack = callback;
            callback = null;

            tmpCallBack();
        }
    }
}
