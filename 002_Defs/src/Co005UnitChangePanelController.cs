/*
 * Animates one panel of a banner that a parent controller shows and hides. Type B panels flip into
 * view by rotating about X from 90° to 0° over 0.2 s, while type A panels appear at once and then
 * pulse their sprites' alpha every 1.5 s, calling the sound callback at each restart. Hide folds
 * either type to 90°, deactivates it and reports completion 0.2 s later through Finish. Update
 * drives both animations every frame, and trans records which flip, if any, is running.
 */
using UnityEngine;

/// <summary>
/// Co005縁キャラ変身/必殺
/// </summary>
public class Co005UnitChangePanelController : MonoBehaviour
{
    public enum Type
    {
        A,
        B,
    }
    public Type type;
    static readonly float transTime = 0.2f;
    static readonly float intervalTime = 1.5f;
    /// <summary>
    /// スプライト
    /// </summary>
    tk2dSprite[] sprites;

    /// <summary>
    /// トランジションフラグ
    /// </summary>
    Transition trans;
    enum Transition
    {
        None,
        Show,
        Hide,
    }

    /// <summary>
    /// トランジションタイマック
    /// </summary>
    float transTimer;

    /// <summary>
    /// SE待機時間タイマー
    /// </summary>
    float intervalTimer;

    /// <summary>
    /// SEコールバック
    /// </summary>
    System.Action onPlaySe;

    /// <summary>
    /// トランジション終了
    /// </summary>
    System.Action whenEnd;

    /// <summary>
    /// 起動時処理。
    /// </summary>
    void Awake()
    {
        // Collected once here; with the default GetComponentsInChildren call, sprites on children
        // that are inactive at this point are never collected and so are never faded.
        sprites = gameObject.GetComponentsInChildren<tk2dSprite>();
    }

    /// <summary>
    /// アルファ指定
    /// </summary>
    void SetAlpha(float alpha)
    {
        if (sprites == null)
        {
            return;
        }
        for (int i = 0; i < sprites.Length; ++i)
        {
            tk2dSprite s = sprites[i];
            if (s == null || !s.gameObject.activeInHierarchy)
            {
                continue;
            }
            Color c = s.color;
            s.color = new Color(c.r, c.g, c.b, alpha);
        }
    }


    /// <summary>
    /// 開始時処理。
    /// </summary>
    void Start()
    {
    }


    /// <summary>
    /// 毎フレーム更新。
    /// </summary>
    void Update()
    {
        TransAnimation();
        IntervalAnimation();
    }


    /// <summary>
    /// トランジションアニメーション
    /// </summary>
    void TransAnimation()
    {
        if (trans == Transition.None)
        {
            return;
        }

        //90°前提

        transTimer += Time.deltaTime;
        if (transTimer < transTime)
        {
            // Worked value: at transTimer 0.05 the fold angle is 22.5°, so a hide shows 22.5° and
            // a show shows 67.5°, both moving toward their end over 0.2 s.
            float x = Mathf.Lerp(0.0f, 90.0f, transTimer / transTime);
            if (trans == Transition.Show)
            {
                x = 90.0f - x;
            }
            gameObject.transform.localRotation = Quaternion.Euler(new Vector3(x, 0.0f, 0.0f));
        }
        else
        {
            // Once 0.2 s has passed the rotation is not written again; Finish is invoked by its
            // name string 0.2 s later, so renaming that method would silently drop the end
            // callback.
            if (trans == Transition.Hide)
            {
                UnityUtility.Deactive(gameObject);
            }
            transTimer = 0.0f;
            trans = Transition.None;
            Invoke("Finish", 0.2f);
        }
    }
    /// <summary>
    /// Show/Hide間のアニメーション
    /// </summary>
    void IntervalAnimation()
    {
        if (type != Type.A)
        {
            return;
        }
        intervalTimer += Time.deltaTime;
        if(intervalTimer < intervalTime)
        {
            // Alpha falls from 1 to 0.2 across each 1.5 s cycle, e.g. 0.6 at 0.75 s; it then snaps
            // back to 1 and onPlaySe fires, so the sound repeats every cycle while the panel is
            // active.
            float alpha = Mathf.Lerp(1.0f, 0.2f, intervalTimer/ intervalTime);
            SetAlpha(alpha);
        }
        else
        {
            intervalTimer = 0.0f;
            SetAlpha(1.0f);
            if (onPlaySe != null)
            {
                onPlaySe();
            }
        }
    }
    /// <summary>
    /// 表示する
    /// </summary>
    public void Show(System.Action _onPlaySe=null)
    {
        UnityUtility.Active(gameObject);
        onPlaySe = _onPlaySe;
        if (type == Type.A)
        {
            //角度が90では無いので、直接指定して継続しているので開始時に角度を元に戻す
            gameObject.transform.localRotation = Quaternion.identity;
            intervalTimer = 0.0f;
            // Type A plays the sound once right at show, then again at each pulse restart.
            if (onPlaySe != null)
            {
                onPlaySe();
            }
        }
        else
        {
            // Type B starts edge-on at 90°, so it is unseen until TransAnimation turns it toward
            // 0°.
            gameObject.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
            trans = Transition.Show;
            transTimer = 0.0f;
        }
    }
    /// <summary>
    /// 終了する(折られる)
    /// </summary>
    public void Hide(System.Action _whenEnd)
    {
        whenEnd = _whenEnd;
        // Both types fold the same way; a second Hide replaces any pending end callback and
        // restarts the fold timer.
        if (type == Type.A)
        {
            trans = Transition.Hide;
            transTimer = 0.0f;
        }
        else
        {
            trans = Transition.Hide;
            transTimer = 0.0f;
        }
    }
    /// <summary>
    /// 終了
    /// </summary>
    void Finish()
    {
        // The callback is cleared after one call, so a repeated Finish does nothing.
        if(whenEnd != null)
        {
            whenEnd();
            whenEnd = null;
        }
    }
}
