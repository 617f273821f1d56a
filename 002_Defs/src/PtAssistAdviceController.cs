/*
 * Fades an advice panel's sprites and label in or out over 0.2 seconds, following the flag set by
 * SetActive. Update moves the shared alpha toward 1 or 0 once per frame and stops changing it when
 * the target is reached. The anchor is placed 60 units to one side by GameManager's isLeftHand,
 * once at Start and again each time the panel turns active. UpdatePtAssistAdvice only replaces the
 * label text.
 */
using UnityEngine;

public class PtAssistAdviceController : MonoBehaviour
{
    private static readonly float FadeTime = 0.2f;  // 点滅アニメーションの周期.

    private GameObject anchor;
    private tk2dBaseSprite[] sprites;
    private tk2dTextMesh label;

    private bool isActive;
    /// <summary>
    /// Current alpha from 0 to 1, shared by all sprites and the label.
    /// </summary>
    private float activeOnOff;

    private float offsetX = 60f;

    public void SetActive(bool isActive_)
    {
        // A repeated call with the same state changes nothing, so the anchor is moved only on a
        // real change to active.
        if (isActive == isActive_) return;
        isActive = isActive_;

        if (isActive)
        {   // アンカー変更.
            if (GameManager.Instance.isLeftHand)
                anchor.transform.SetLocalPositionX(offsetX);
            else
                anchor.transform.SetLocalPositionX(-offsetX);
        }
    }

    public void UpdatePtAssistAdvice()
    {
        UnityUtility.SetText(label, PtAssistUtility.GetAdvice());
    }

    private void Awake()
    {
        anchor = transform.Find("Anchor").gameObject;
        // Sprites and the label are collected once in Awake, and only those are faded.
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
        label = gameObject.GetComponentInChildren<tk2dTextMesh>();
    }

    private void Start()
    {
        // activeOnOff starts at 0, so the panel stays invisible until SetActive(true) starts the
        // fade-in.
        SetAlpha(activeOnOff);

        if (GameManager.Instance.isLeftHand)
            anchor.transform.SetLocalPositionX(offsetX);
        else
            anchor.transform.SetLocalPositionX(-offsetX);
    }

    private void Update()
    {
        if (isActive && activeOnOff != 1f)
        {   // 状態は有効 & フェードインが終わっていない場合.
            // Adds deltaTime / 0.2 each frame, capped at 1. At 60 frames per second that is about
            // 0.083 a frame, about 12 frames for a full fade.
            activeOnOff = Mathf.Min(activeOnOff + (Time.deltaTime / FadeTime),1f);
            SetAlpha(activeOnOff);
            return;
        }
        if (!isActive && activeOnOff != 0f)
        {   // 状態は無効 & フェードアウトが終わっていない場合.
            activeOnOff = Mathf.Max(activeOnOff - (Time.deltaTime / FadeTime),0f);
            SetAlpha(activeOnOff);    
            return;
        }
        if (!isActive)
        {   // 状態は無効 & フェードアウトが終了している場合.
            return;
        }
    }

    private void SetAlpha(float alpha)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            var c = sprites[i].color;
            c.a = alpha;
            sprites[i].color = c;
        }

        var col = label.color;
        col.a = alpha;
        label.color = col;
        // Commit is needed for the text mesh to show the new alpha.
        label.Commit();
    }
}
