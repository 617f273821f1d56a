/*
 * Plays an iron-wall guard animation and, about halfway in, invokes a crash callback once. Awake
 * prepares the effect hidden. StartCrash or StartGuard starts the animation and a per-frame state
 * action. locked blocks further starts until Unlock, which also returns to the idle state.
 */
using UnityEngine;
using System;

public class IronWallController : MonoBehaviour
{
    [SerializeField]
    private GameObject objWall;

    private Action<float> stateAction;
    private float stateTime;
    private AnimationController ac;
    private Action<GameObject> crashCallback;
    private bool locked;

    private void Awake()
    {
        if (objWall != null)
        {
            UnityUtility.Deactive(objWall);
        }

        GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.IronWall);
        if (effectObj != null)
        {
            effectObj.transform.parent = gameObject.transform;
            effectObj.transform.localPosition = new Vector3(0f, 0f, -1f);
            ac = effectObj.GetComponent<AnimationController>();
            ac.Stop();
            UnityUtility.Deactive(ac.gameObject);
        }
    }

    public void Unlock()
    {
        locked = false;
        GotoNoneState();
    }

    void Start()
    {
    }

    void Update()
    {
        if (stateAction != null)
        {
            stateAction(Time.deltaTime);
        }
    }

    public void StartCrash(Action<GameObject> crashCallback)
    {
        this.crashCallback = crashCallback;
        StartGuard();
    }

    public void StartGuard()
    {
        // Ignored while an animation is running or until Unlock clears the lock.
        if (stateAction != null || locked)
        {
            return;
        }

        locked = true;

        if (ac != null)
        {
            UnityUtility.Active(ac.gameObject);
            ac.Play();

            if (ac.SE != null)
            {
                SoundManager.Instance.PlayOneShot(ac.SE);
            }
        }

        stateTime = 0f;
        stateAction = StateAction_GuardAnimation;
    }

    void StateAction_GuardAnimation(float deltaTime)
    {
        stateTime += deltaTime;

        // rate reaches 0.5 after 0.135 s, when the crash callback fires. Without a callback, as
        // after a direct StartGuard, the state keeps running until Unlock.
        float rate = stateTime / 0.27f;

        if (rate >= 0.5f)
        {
            if (crashCallback != null)
            {
                crashCallback(gameObject);
                crashCallback = null;

                GotoNoneState();
            }
        }
    }

    private void GotoNoneState()
    {
        stateAction = null;
        stateTime = 0f;

        if (ac != null)
        {
            ac.Stop();
            UnityUtility.Deactive(ac.gameObject);
        }

        if (objWall != null)
        {
            UnityUtility.Deactive(objWall);
        }

        crashCallback = null;
    }
}
