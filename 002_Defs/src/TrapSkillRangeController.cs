/*
 * Draws a trap skill's reach as a base sprite, a center marker and up to eight direction arrows.
 * Setup looks up the skill by id, hides everything and reads skill.rge as a bit mask whose bit
 * positions follow the Range enum. Each handled bit turns on the base and center plus one or two
 * arrows, with short-range art for single neighbours and long-range art for lines. Several of
 * these choices are mirrored left to right when the trap user is not on the player side. Update
 * then recolours the visible parts every frame, either steadily or, when isBlinkSet, by blending a
 * field-wide blink rate with a stompable brightness factor.
 */
using UnityEngine;

public class TrapSkillRangeController : MonoBehaviour
{
    /// <summary>
    /// Arrow slot indices into arrowObjs and arrowSprites, running clockwise from UP = 0 to UP_L =
    /// 7.
    /// </summary>
    static int UP_R = 1;
    static int R    = 2;
    static int DOWN_R = 3;
    static int DOWN   = 4;
    static int DOWN_L = 5;
    static int L      = 6;
    static int UP_L   = 7;
    static int UP = 0;
    /// <summary>
    /// Range.Num is 18, so Num is 8, one per arrow slot; arrowObjs must hold at least that many
    /// entries.
    /// </summary>
    static int Num = (int)Range.Num - 10;

    /// <summary>
    /// Bit positions in skill.rge. For example, T is bit 2 (value 4) and V is bit 9 (value 512).
    /// </summary>
    enum Range : int
    {
        Self,
        TL,
        T,
        TR,
        L,
        R,
        LB,
        B,
        RB,
        V,
        H,
        CL,
        CR,
        All,
        HL3,
        HR3,
        HL1,
        HR1,

        Num,
    }
    [SerializeField]
    bool isBlinkSet;    // 点滅指定
    [SerializeField]
    GameObject baseObj; // 基礎
    tk2dSprite baseSprite;
    [SerializeField]
    GameObject centerObj;   // 中心点
    tk2dSprite centerSprite;
    [SerializeField]
    GameObject[] arrowObjs; // 射程矢印
    tk2dSprite[] arrowSprites;
    /// <summary>
    /// External visibility toggle for the blink mode; it has no effect when isBlinkSet is false.
    /// </summary>
    bool showBlink = true;

    /// <summary>
    /// Update returns early until Setup assigns this, so nothing is recoloured before the first
    /// Setup.
    /// </summary>
    FieldRootController fieldRoot; //スキルの秒数を取る為にしか使ってない（クリアまで）
    /// <summary>
    /// In blink mode this gives a brightness factor of 1 when true and 0.5 when false.
    /// </summary>
    bool isStompable;

    public bool ShowBlink
    {
        set
        {
            showBlink = value;
        }
    }

    string prefix { get { return "trapskill_icon"; } }
    /// <summary>
    /// Sprite names are prefix + part id + suffix, for example "trapskill_icon01a" for the base in
    /// steady mode.
    /// </summary>
    string suffix { get { return isBlinkSet ? "b" : "a"; } }
    string base_fileid { get { return "01"; } }
    string shortRange_fileid { get { return "02"; } }
    string longRange_fileid { get { return "03"; } }
    string center_fileid { get { return "04"; } }

    /// <summary>
    /// 更新に関する初期化
    /// </summary>
    public void Awake()
    {
        // Awake hides the base and every arrow but leaves the center sprite as authored until Hide
        // runs.
        baseSprite = baseObj.GetComponent<tk2dSprite>();
        centerSprite = centerObj.GetComponent<tk2dSprite>();
        // Reads Num entries from arrowObjs, so a shorter array fails here.
        arrowSprites = new tk2dSprite[Num];
        UnityUtility.Deactive(baseObj);
        for (int i = 0; i < Num; i++)
        {
            arrowSprites[i] = arrowObjs[i].GetComponent<tk2dSprite>();
            UnityUtility.Deactive(arrowObjs[i]);
        }
    }

    public void Stompable ()
    {
        isStompable = true;
    }

    public void NoStompable ()
    {
        isStompable = false;
    }

    private void ActiveBase()
    {
        UnityUtility.Active(baseSprite.gameObject);
        // Runs once per matched bit; repeat calls re-activate the sprites and set the same sprite
        // ids again.
        baseSprite.spriteId = baseSprite.GetSpriteIdByName(prefix + base_fileid + suffix);

        UnityUtility.Active(centerSprite.gameObject);
        centerSprite.spriteId = centerSprite.GetSpriteIdByName(prefix + center_fileid + suffix);
    }

    public void Hide()
    {
        // Hides the base, the center and all eight arrows; Setup relies on this to clear the
        // previous skill's arrows.
        UnityUtility.Deactive(baseSprite.gameObject);
        UnityUtility.Deactive(centerSprite.gameObject);
        for (int i = 0; i < Num; i++ )
        {
            UnityUtility.Deactive(arrowSprites[i].gameObject);
        }
    }
    /// <summary>
    /// 射程設定
    /// </summary>
    public void Setup(FieldRootController _fieldRoot, GameUtility.UnitStand trapUserStand, int skill_id)
    {
        SkillMasterModel skill = MasterManager.Instance.GetSkill(skill_id);
        fieldRoot = _fieldRoot;
        // Hides before checking the skill, so an unknown id or a Self-only range leaves everything
        // hidden.
        Hide();

        if (skill != null)
        {
            // Value 1 is the Self bit alone, so nothing is shown.
            if (skill.rge == 1)
            {
                return;
            }
            int rangeIndex = 0;
            // Bits are read in ascending order, and a bit with no case below shows nothing.
            for (int i = 0; i < (int)Range.Num; ++i)
            {
                // Later bits overwrite earlier art on a shared slot. For rge = 516 (T plus V), UP
                // first gets short art, then V replaces it with long art and adds DOWN.
                if ((skill.rge & (1 << i)) != 0)
                {
                    switch(i)
                    {
                        // Player users get the upper-left slot; other users get the mirrored
                        // upper-right slot.
                        case (int)Range.TL:
                            // 敵なら向きは反転
                            rangeIndex = UnityUtility.isPlayer(trapUserStand) ? UP_L : UP_R;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Mirror of TL: upper-right for player users, upper-left otherwise.
                        case (int)Range.TR:
                            // 敵なら向きは反転
                            rangeIndex = UnityUtility.isPlayer(trapUserStand) ? UP_R : UP_L;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Straight up needs no mirroring, so UP is used for either side.
                        case (int)Range.T:
                            rangeIndex = UP;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Lower-left for player users, lower-right otherwise.
                        case (int)Range.LB:
                            // 敵なら向きは反転
                            rangeIndex = UnityUtility.isPlayer(trapUserStand) ? DOWN_L : DOWN_R;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Lower-right for player users, lower-left otherwise.
                        case (int)Range.RB:
                            // 敵なら向きは反転
                            rangeIndex = UnityUtility.isPlayer(trapUserStand) ? DOWN_R : DOWN_L;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Straight down is also side-independent.
                        case (int)Range.B:
                            rangeIndex = DOWN;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Plain R and L map to their own slots for either side, with short-range
                        // art.
                        case (int)Range.R:
                            rangeIndex = R;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        case (int)Range.L:
                            rangeIndex = L;
                            ActiveBase();
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + shortRange_fileid + suffix);
                            break;
                        // Two long arrows on one diagonal: upper-right and lower-left for player
                        // users, lower-right and upper-left otherwise.
                        case (int)Range.CR:
                            {
                                // 敵なら向きは反転
                                ActiveBase();
                                rangeIndex = UnityUtility.isPlayer(trapUserStand) ? UP_R : DOWN_R;
                                UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                                arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                                rangeIndex = UnityUtility.isPlayer(trapUserStand) ? DOWN_L : UP_L;
                                UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                                arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                                break;
                            }
                        // The opposite diagonal to CR: lower-right and upper-left for player
                        // users, upper-right and lower-left otherwise.
                        case (int)Range.CL:
                            {
                                // 敵なら向きは反転
                                ActiveBase();
                                rangeIndex = UnityUtility.isPlayer(trapUserStand) ? DOWN_R : UP_R;
                                UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                                arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                                rangeIndex = UnityUtility.isPlayer(trapUserStand) ? UP_L : DOWN_L;
                                UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                                arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                                break;
                            }
                        // Long arrows both up and down, independent of side.
                        case (int)Range.V:
                            ActiveBase();
                            rangeIndex = UP;
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                            rangeIndex = DOWN;
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                            break;
                        // Long arrows both left and right, independent of side.
                        case (int)Range.H:
                            ActiveBase();
                            rangeIndex = L;
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                            rangeIndex = R;
                            UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                            arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                            break;
                        // One long arrow, left for player users and right otherwise.
                        case (int)Range.HL1:
                            {
                                ActiveBase();
                                rangeIndex = UnityUtility.isPlayer(trapUserStand) ? L : R;
                                UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                                arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                                break;
                            }
                        // One long arrow, right for player users and left otherwise.
                        case (int)Range.HR1:
                            {
                                ActiveBase();
                                rangeIndex = UnityUtility.isPlayer(trapUserStand) ? R : L;
                                UnityUtility.Active(arrowSprites[rangeIndex].gameObject);
                                arrowSprites[rangeIndex].spriteId = arrowSprites[rangeIndex].GetSpriteIdByName(prefix + longRange_fileid + suffix);
                                break;
                            }
                    }
                }
            }
        }

    }

    private void Update()
    {
        // Stays at 1 in steady mode, so steady sprites are plain white.
        float showBlend = 1.0f;
        float stompableColorxRate = isStompable ? 1f : 0.5f;

        // フィールド管理が無ければなにもしない
        if((fieldRoot == null) || (baseSprite == null) || (centerSprite == null) || (arrowSprites == null))
        {
            return;
        }
        // 点滅指定
        if (isBlinkSet)
        {
            // 非表示なら何もしない
            if (!showBlink || !fieldRoot.GetShowTrapRangeBlink())
            {
                // 基礎の表示
                if (baseSprite.gameObject.activeSelf)
                {
                    // Multiplying Color.white by 0 also zeroes alpha, because Color multiplication
                    // scales all four channels.
                    baseSprite.color = Color.white * 0.0f;
                }
                // 中央の表示
                if (centerSprite.gameObject.activeSelf)
                {
                    centerSprite.color = Color.white * 0.0f;
                }
                // 射程の矢印
                for (int i = 0; i < Num; ++i)
                {
                    if (arrowSprites[i].gameObject.activeSelf)
                    {
                        arrowSprites[i].color = Color.white * 0.0f;
                    }
                }
                return;
            }
            // 通常色との合成率
            showBlend = fieldRoot.GetTrapRangeAnimRate();
            // 基礎の表示
            if (baseSprite.gameObject.activeSelf)
            {
                // In blink mode the base is always transparent; only the center and the arrows
                // show.
                baseSprite.color = Color.white * 0.0f;
            }
            // 中央の表示
            if (centerSprite.gameObject.activeSelf)
            {
                // Example: a blend of 0.5 gives 0.825 when stompable and 0.5 when not; alpha is
                // scaled by the same factor.
                centerSprite.color = Color.white * (0.35f * showBlend + 0.65f * stompableColorxRate);
            }
            // 射程の矢印
            for (int i = 0; i < Num; ++i)
            {
                if (arrowSprites[i].gameObject.activeSelf)
                {
                    arrowSprites[i].color = Color.white * (0.35f * showBlend + 0.65f * stompableColorxRate);
                }
            }
        }
        // 常時表示の設定
        else
        {
            // 基礎の表示
            if (baseSprite.gameObject.activeSelf)
            {
                baseSprite.color = Color.white * showBlend;
            }
            // 中央の表示
            if (centerSprite.gameObject.activeSelf)
            {
                centerSprite.color = Color.white * showBlend;
            }
            // 射程の矢印
            for (int i = 0; i < Num; ++i)
            {
                if (arrowSprites[i].gameObject.activeSelf)
                {
                    arrowSprites[i].color = Color.white * showBlend;
                }
            }
        }
    }
}
