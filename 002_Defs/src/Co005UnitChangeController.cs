using System.Collections;
using UnityEngine;

/// <summary>
/// アニメ演出用のコントローラ Co005
/// </summary>
public class Co005UnitChangeController : MonoBehaviour, IUnitChange
{
    /// <summary>
    /// 各文字コントローラ
    /// </summary>
    [SerializeField]
    Co005UnitChangePanelController[] panels;

    /// <summary>
    /// SE
    /// </summary>
    [SerializeField]
    AudioClip se;

    /// <summary>
    /// 表示中か;
    /// </summary>
    bool showing;

    /// <summary>
    /// 表示完了
    /// </summary>
    System.Action whenShow;

    /// <summary>
    /// 必殺前に終了
    /// </summary>
    System.Action whenEnd;

    /// <summary>
    /// 起動時処理。
    /// </summary>
    void Awake()
    {
        // Panels start hidden; each one is switched on only by its own Show call.
        for (int i = 0; i < panels.Length; ++i)
        {
            UnityUtility.Deactive(panels[i].gameObject);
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
    }





    /// <summary>
    /// 表示する
    /// </summary>
    public void Show(System.Action callback, System.Action<AudioClip> playOneShot)
    {
        whenShow = callback;
        UnityUtility.Active(gameObject);
        showing = true;
        // Panel 0 plays the sound cue through this callback, and the showing check keeps it silent
        // once Hide has started.
        panels[0].Show(() =>
        {
            if (showing && playOneShot != null)
            {
                playOneShot(se);
            }
        });
        panels[1].Show();

        // Panels 3, 2, 4 and 5 come in at staggered delays from 2.0 to 2.4 seconds, long after the
        // 0.6-second completion callback.
        StartCoroutine(ShowPanelDelay(3, 2.0f));
        StartCoroutine(ShowPanelDelay(2, 2.2f));
        StartCoroutine(ShowPanelDelay(4, 2.2f));
        StartCoroutine(ShowPanelDelay(5, 2.4f));
        // The caller hears "shown" after 0.6 seconds, whatever the staggered panels are still
        // doing.
        Invoke("Showed", 0.6f);
    }


    /// <summary>
    /// 表示完了
    /// </summary>
    void Showed()
    {
        if (whenShow != null)
        {
            whenShow();
            // Cleared so a second Invoke cannot run the same callback twice.
            whenShow = null;
        }
    }
    /// <summary>
    /// 遅延して表示
    /// </summary>
    IEnumerator ShowPanelDelay(int index, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // A Hide issued before the delay runs out clears showing, so this panel stays hidden.
        if (!showing)
        {
            yield break;
        }
        panels[index].Show();
    }
    /// <summary>
    /// 終了
    /// </summary>
    public void Hide(System.Action callback)
    {
        whenEnd = callback;
        showing = false;
        // Hide runs in roughly the reverse order of Show: panel 5 first, then 2 and 4, then 3, and
        // 0 and 1 last at 0.7 seconds.
        panels[5].Hide(null);
        StartCoroutine(HidePanelDelay(2, 0.2f));
        StartCoroutine(HidePanelDelay(4, 0.2f));
        StartCoroutine(HidePanelDelay(3, 0.4f));
        StartCoroutine(HidePanelDelay(1, 0.7f));
        StartCoroutine(HidePanelDelay(0, 0.7f));
    }
    /// <summary>
    /// 終了
    /// </summary>
    IEnumerator HidePanelDelay(int index, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        panels[index].Hide(() =>
        {
            // Only panel 0's finish reports the end, which is why panel 0 is given the longest
            // delay.
            if (index == 0 && whenEnd != null)
            {
                whenEnd();
                whenEnd = null;
            }
        });
    }

}
