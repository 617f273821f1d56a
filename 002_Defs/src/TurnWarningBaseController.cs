/*
 * Base for turn-count warnings. It holds the warning turn, a remaining-turn count and a pause flag
 * for subclasses to display. In Setup it passes either its first two backgrounds to the upper and
 * lower anchor callbacks or its own GameObject to the center callback, depending on attachAnchor.
 */
using System;
using UnityEngine;

/// <summary>
/// ターン数警告オブジェクトのベースクラス.
/// ターン数の表現方法はサブクラスで実装する.
/// </summary>
public abstract class TurnWarningBaseController : MonoBehaviour
{
    [SerializeField]
    protected GameObject[] backgrounds;

    [SerializeField]
    private bool attachAnchor; // true: 上下にアンカー(アタッチ)する false: 上だけアンカー(アタッチ)する

    protected bool isPause; // ポーズフラグ(忍法帖の時にポーズさせる)
    protected int warningTurn; // ターン
    protected int zanTurn; // 忍法帖の残りターン

    /// <summary>
    /// ポーズのON/OFF
    /// </summary>
    public void Pause(bool flag)
    {
        // This only stores the flag; subclasses decide what pausing means.
        this.isPause = flag;
    }

    /// <summary>
    /// 設定.
    /// </summary>
    public void Setup(int _warningTurn, Action<GameObject> upperAnchor, Action<GameObject> lowerAnchor, Action<GameObject> centerAnchor)
    {
        this.warningTurn = _warningTurn;

        if (this.attachAnchor)
        {
            // With attachAnchor set, backgrounds needs at least two entries, or indexing [1]
            // throws. The callbacks for the chosen branch must be non-null.
            if (backgrounds != null && backgrounds.Length > 0)
            {
                upperAnchor(backgrounds[0]);
                lowerAnchor(backgrounds[1]);
            }
        }
        else
        {
            centerAnchor(this.gameObject);
        }
    }

    /// <summary>
    /// 忍法帖の残りターン
    /// </summary>
    public void SetZanTurn(int _zanTurn)
    {
        // This stores the count for subclasses to read; nothing here validates it.
        this.zanTurn = _zanTurn;
    }
}
