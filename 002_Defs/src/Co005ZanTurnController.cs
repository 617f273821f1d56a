/*
 * Shows the remaining turn count with a background that switches to a warning sprite and a
 * fast-flickering two-digit decoration. Setup stores the warning threshold, and SetZanTurn only
 * stores the count. Update, skipped while paused, writes the count to the display every frame and
 * swaps the background only when the warning state actually changes.
 */
using UnityEngine;

/// <summary>
/// 残りタイム
/// </summary>
public class Co005ZanTurnController : MonoBehaviour, IZanTurn
{
    /// <summary>
    /// 背景スプライト(黄色:通常/赤色:警告 切り替え用)
    /// </summary>
    [SerializeField]
    tk2dSprite bgSprite;

    /// <summary>
    /// タイムの数値変更用
    /// </summary>
    [SerializeField]
    UINumberSpriteController number;

    /// <summary>
    /// 下3桁の数値変更用
    /// </summary>
    [SerializeField]
    UINumberSpriteController decoNumber;

    /// <summary>
    /// 警告状態か
    /// </summary>
    bool warning;

    /// <summary>
    /// 残りターン
    /// </summary>
    int zanTurn;

    /// <summary>
    /// 警告ターン
    /// </summary>
    int warningTurn;

    /// <summary>
    /// 位置設定
    ///     UnityをGUI上で切り替えたいので。
    /// </summary>
    [SerializeField]
    bool left;

    /// <summary>
    /// ポーズ中か
    /// </summary>
    bool isPause;

    /// <summary>
    /// left
    /// </summary>
    public bool Left
    {
        get { return left; }
    }

    /// <summary>
    /// ポーズ
    /// </summary>
    public void Pause(bool flag)
    {
        // While paused, Update returns early, so neither the display nor the flicker timer
        // advances.
        isPause = flag;
    }
    /// <summary>
    /// 開始
    /// </summary>
    public void Setup(int _warningTurn)
    {
        warningTurn = _warningTurn;
    }

    /// <summary>
    /// 残りターン数を設定
    /// </summary>
    public void SetZanTurn(int _zanTurn, bool forceUpdateUI = false)
    {
        // Only stored here; the display picks it up on the next unpaused Update.
        zanTurn = _zanTurn;
    }

    //裏の数値
    float intervalTimer;
    int d1;
    int d2;
    readonly float interval = 0.05f;

    /// <summary>
    /// 起動時処理。
    /// </summary>
    void Awake()
    {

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
        if (isPause)
        {
            return;
        }
        number.Number = zanTurn;
        // The warning includes equality: with warningTurn 10, a count of 11 shows the normal base
        // and 10 shows the warning base.
        if (zanTurn > warningTurn)
        {
            if (warning)
            {
                bgSprite.SetSprite("co005_tgbase");
                warning = false;
            }
        }
        else
        {
            //警告
            if (!warning)
            {
                bgSprite.SetSprite("co005_tgbase02");
                warning = true;
            }
        }

        // At zero the decoration freezes at 0; otherwise new digits appear each time more than
        // 0.05 s has built up, about 20 times a second.
        if (zanTurn == 0)
        {
            decoNumber.Number = 0;
        }
        else
        {
            intervalTimer += Time.deltaTime;
            if (intervalTimer > interval)
            {
                //前回と違う値を出す
                while (true)
                {
                    // d1 always differs from its previous value, and d2 differs from its own
                    // previous value and from the new d1, so both digits change every tick and
                    // never match.
                    int n = Random.Range(0, 10);
                    if (n != d1)
                    {
                        d1 = n;
                        break;
                    }
                }
                //前回/今回と違う値を出す
                while (true)
                {
                    int n = Random.Range(0, 10);
                    if (n != d2 && n != d1)
                    {
                        d2 = n;
                        break;
                    }
                }
                // d2 is the tens digit: d1 = 3 and d2 = 7 show 73.
                decoNumber.Number = d1 + d2 * 10;
                intervalTimer = 0.0f;
            }
        }
    }
}
