/*
 * Overlay view for a boss warning. Awake builds the animation object under AnimRoot and caches an
 * AnimationController from its children and an IBossWarning from its root. Show uses the
 * IBossWarning when one exists, handing it the callback and a sound hook. Otherwise Show plays the
 * AnimationController, adds SE unless the animation carries its own sound, and calls back at once.
 * HasMask and AnimPlaying consult the same two components.
 */
using UnityEngine;

public class BossWarningViewController : MonoBehaviour, IGameOverlayView
{
    [SerializeField]
    AudioClip SE = null;

    [SerializeField]
    GameObject AnimPrefab;
    [SerializeField]
    GameObject AnimRoot;

    AnimationController anim;
    IBossWarning bossAnim;

    GameObject animObj;

    /// <summary>生成したユーザーデータをキャッシュするか</summary>
    bool cached;

    #region IGameOverlayView
    readonly string TAG = "BossWarningViewController";
    /// <summary>
    /// Build data.
    /// </summary>
    /// <param name="helper">Helper.</param>
    public void Build(IGameMain helper,bool _cached)
    {
        cached = _cached;
    }
    #endregion

    /// <summary>
    /// False when the animation object has a child named "nomask"; when an IBossWarning exists, its
    /// own HasMask must also be true. With no animation object the result is true.
    /// </summary>
    public bool HasMask
    {
        get
        {
            if (bossAnim != null)
            {
                bool f = true;
                if (animObj != null)
                {
					Transform tr = animObj.gameObject.transform.Find("nomask");
					f = tr == null;
                }
                return f && bossAnim.HasMask;
            }
            bool f2 = true;
            if (animObj != null)
            {
				Transform tr = animObj.gameObject.transform.Find("nomask");
				f2 = tr == null;
            }
            return f2;
        }
    }

    //アニメの再生中であるか
    public bool AnimPlaying
    {
        // The AnimationController is checked before the IBossWarning, so when both exist only the
        // first one's state counts.
        get 
        {
            if (anim != null)
            {
                return anim.Playing;
            }
            if (bossAnim != null)
            {
                return bossAnim.Playing;
            }
            return false;
        }
    }

    /// <summary>生成したユーザーデータをキャッシュするか </summary>
    public bool Cached
    {
        get
        {
            return cached;
        }
    }

    void Awake()
    {
        // Without an assigned prefab, the stage warning object from GameFactory is used.
        if (AnimPrefab == null)
        {
            animObj = GameFactory.Instance.CreateStageWarning();
        }
        else
        {
            animObj = Instantiate(AnimPrefab);
        }

        animObj.transform.parent = AnimRoot.transform;
        animObj.transform.localPosition = Vector3.zero;

        // Components are looked up before deactivating, since GetComponentInChildren skips
        // inactive children by default.
        anim = animObj.GetComponentInChildren<AnimationController>();
        bossAnim = animObj.GetComponent(typeof(IBossWarning)) as IBossWarning;
        animObj.SetActive(false);
    }
	
	// Use this for initialization
	void Start () 
    {
	
	}

	void OnDestroy()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void Show(System.Action callback, bool animated, System.Action effectCallback)
    {
        if (bossAnim != null)
        {
            bossAnim.Show(callback,
                (_se)=>
                {
                    // The IBossWarning may pass its own clip; a null clip falls back to the
                    // serialized SE.
                    if(_se != null)
                    {
                        SoundManager.Instance.PlayOneShot(_se);
                    }
                    else
                    {
                        SoundManager.Instance.PlayOneShot(SE);
                    }
                }
                );
        }
        else
        {
            if (anim != null)
            {
                // Plays with no callbacks, so the callback below fires immediately rather than
                // when the animation finishes.
                anim.PlayToDisable(null , null);

                // SE is played only when the animation reports no sound of its own, which avoids a
                // double sound.
                if(anim.HasSe == false)
                {
                    SoundManager.Instance.PlayOneShot(SE);
                }
            }

            if (callback != null)
            {
                System.Action tmpCallbak = callback;
                callback = null;

                tmpCallbak();
            }
        }
    }

    public void Hide(System.Action callback)
    {
        // Nothing is animated on hide; the callback runs straight away.
        if (callback != null)
        {
            System.Action tmpCallbak = callback;
            callback = null;

            tmpCallbak();
        }
    }
}
