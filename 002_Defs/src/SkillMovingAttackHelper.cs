/*
 * Holds the per-unit dash record and the geometry rules for moving attacks. MovingAtkInfo is
 * filled one square at a time during path calculation and later handed to the unit root to play
 * the dash. SkillMovingAttackHelper turns a direction constant and a unit's stand into column and
 * row steps, with rows mirrored for the enemy stand. It also answers bounds, blocking, occupancy
 * and sprite-rotation questions. Throughout, y or col is the first board index and x or row the
 * second.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value type, so copies share the same targetsUid and targetsIndex lists, since only references
/// are copied. Init must run before Add, because the lists start out null.
/// </summary>
public struct MovingAtkInfo
{
    public int attacker_uid;            // 攻撃者
    public GameUtility.Number2 beginPos;// 攻撃開始位置
    public GameUtility.Number2 endPos;  // 攻撃終了位置
    public GameUtility.Number2 lastEmptyPos; // 侵入できる最終地点
    public List<int> targetsUid;        // ヒットするUID
    public List<int> targetsIndex;      // ヒットする巨大ユニットの時のindex
    public int move_dir;                // 移動方向
    /// <summary>
    /// Init sets this to 0; CalcAttackPath sets 15 on the isCo015n path.
    /// </summary>
    public int colId;                   // 超攻撃呪文
    public GameObject colSkillObj;      // 超攻撃呪文のスキルオブジェクト

    /// <summary>
    /// The start, end and last empty positions all begin at the unit's own square, so a dash that
    /// records nothing leaves all three equal.
    /// </summary>
    public void Init(int atker_uid, int firstCol, int firstRow, int dir)
    {
        this.attacker_uid = atker_uid;
        this.targetsUid = new List<int>();
        this.targetsIndex = new List<int>();
        this.beginPos = new GameUtility.Number2(firstCol, firstRow);
        this.endPos = new GameUtility.Number2(firstCol, firstRow);
        this.lastEmptyPos = new GameUtility.Number2(firstCol, firstRow);
        this.move_dir = dir;
        this.colId = 0;
        this.colSkillObj = null;
    }
    public void UpdateEndPos(int newEndCol, int newEndRow)
    {
        this.endPos = new GameUtility.Number2(newEndCol, newEndRow);
    }
    public void Add(int onUnitUid, int index, int newEndCol, int newEndRow, bool isEdgeWithUnit, bool onMyStand)
    {
        this.targetsUid.Add(onUnitUid);
        this.targetsIndex.Add(index);
        this.UpdateEndPos(newEndCol, newEndRow);

        // lastEmptyPos advances only over squares with no counted opposing unit and no ally, and
        // not over a unit square at the field edge, so it holds the last such square along the
        // path.
        if (onUnitUid == 0 && !isEdgeWithUnit && !onMyStand)
        {
            this.lastEmptyPos = new GameUtility.Number2(newEndCol, newEndRow);
        }
    }

    /// <summary>
    /// Left and right are judged from the raw direction, not adjusted for stand.
    /// </summary>
    public bool IsMoveL { get { switch (this.move_dir) { case SkillMovingAttackHelper.L: case SkillMovingAttackHelper.TL: case SkillMovingAttackHelper.BL: return true; default: return false; } } }
    public bool IsMoveR { get { switch (this.move_dir) { case SkillMovingAttackHelper.R: case SkillMovingAttackHelper.TR: case SkillMovingAttackHelper.BR: return true; default: return false; } } }

    [System.Diagnostics.Conditional("DEBUG")]
    public void DBG_Out()
    {
    }
}

public class SkillMovingAttackHelper
{
    public const int None = -1;
    //---------------
    public const int TL = 0b000000001;
    public const int T = 0b000000010;
    public const int TR = 0b000000100;
    //---------------
    public const int L = 0b000001000;
    public const int R = 0b000010000;
    //---------------
    public const int BL = 0b000100000;
    public const int B = 0b001000000;
    public const int BR = 0b010000000;

    protected UnitRootController unitRoot = null;
    protected FieldRootController fieldRoot = null;

    public SkillMovingAttackHelper(UnitRootController uroot, FieldRootController froot)
    {
        this.unitRoot = uroot;
        this.fieldRoot = froot;
    }

    //---------------------------------------------------------------------

    public UnitController GetUnit(int col, int row, UnitRootController unitRoot)
    {
        return unitRoot.GetUnitController(col, row);
    }

    /// <summary>
    /// Row step for a direction: left moves give -1 for the ally stand and +1 for the enemy stand,
    /// right moves the reverse, and vertical moves 0.
    /// </summary>
    public int GetMoveDirX(GameUtility.UnitStand stand, int dir)
    {
        if (dir == L || dir == TL || dir == BL)
            return UnityUtility.isEnemy(stand) ? +1 : -1;
        else if (dir == R || dir == TR || dir == BR)
            return UnityUtility.isEnemy(stand) ? -1 : +1;
        return 0;
    }

    /// <summary>
    /// Column step: top directions give -1 and bottom directions +1, regardless of stand.
    /// </summary>
    public int GetMoveDirY(GameUtility.UnitStand stand, int dir)
    {
        if (dir == TL || dir == T || dir == TR)
            return -1;
        else if (dir == BL || dir == B || dir == BR)
            return +1;
        return 0;
    }
    //-------------------------------------------------------------------
    public static bool CanMovingAttackState(UnitController unit)
    {
        return !unit.Dead && !unit.Grave && !unit.SkillCharging && !unit.IsStun && !unit.HasBuff(BuffType.Paralysis) && !unit.IsSleep;
    }

    /// <summary>
    /// A field object ends a walker's path if it does not allow walking, or a flyer's path if it
    /// does not allow flying. A square without a field object never ends the path.
    /// </summary>
    public bool IsTerminal(UnitController unit, int y, int x, FieldRootController fieldRoot)
    {
        FieldObjController f = fieldRoot.GetFieldObj(y, x);
        if (f != null)
        {
            if (!f.CanMove && !unit.HasAbility(GameUtility.AbilityType.Fly))
                return true;
            if (!f.CanFlyingMove && unit.HasAbility(GameUtility.AbilityType.Fly))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the uid of an opposing unit on the square, or 0. With checkGrave false, a dead unit
    /// counts only if it is a grave; with checkGrave true, any non-grave unit counts.
    /// </summary>
    public int GetOnUnitUid(UnitController atker_unit, int col, int row, bool checkGrave)
    {
        UnitController unit = unitRoot.GetUnitController(col, row);
        if (unit != null)
        {
            // 敵陣のユニットのみ対象とする
            if (unit.Stand != atker_unit.Stand)
            {
                bool canAdd = false;
                if (checkGrave)
                {
                    if (!unit.Grave)
                        canAdd = true;
                }
                else
                {
                    if (!unit.Dead || unit.Grave)
                        canAdd = true;
                }
                return canAdd ? unit.Uid : 0; // ユニットのUIDを返答する
            }
        }
        return 0; // ユニットのUIDを返答しない
    }

    /// <summary>
    /// Gives -1 for an empty square, otherwise the unit root's index for that square.
    /// </summary>
    public int GetOnUnitIndex(UnitController atker_unit, int col, int row)
    {
        UnitController unit = unitRoot.GetUnitController(col, row);
        if (unit != null)
        {
            return unitRoot.GetUnitIndex(col, row);
        }
        return -1; // ユニットのUIDを返答しない
    }

    /// <summary>
    /// True when one more step in dir from (y, x) leaves the field.
    /// </summary>
    public bool IsEdge(UnitController atker, int x, int y, int dir)
    {
        int next_x = x + GetMoveDirX(atker.Stand, dir);
        int next_y = y + GetMoveDirY(atker.Stand, dir);
        return !InStage(next_y, next_x);
    }

    public bool InStage(int y, int x)
    {
        return y >= 0 && y < GamePlayManager.F_COL && x >= 0 && x < GamePlayManager.F_ROW;
    }

    /// <summary>
    /// Ignores size and returns prm3.
    /// </summary>
    public int GetMoveDir(SkillMasterModel skill, GameUtility.Size size)
    {
        return skill.prm3;
    }

    /// <summary>
    /// Angle in degrees for a dash sprite. Ally TL gives 315 and enemy TL 225; ally R gives 180 and
    /// enemy R 0. L and unknown values keep the default of 0 for ally and 180 for enemy.
    /// </summary>
    public static int GetSpriteRot(int move_dir, GameUtility.UnitStand move_stand)
    {
        int rot = UnityUtility.isEnemy(move_stand) ? 180 : 0;
        switch (move_dir)
        {
            case SkillMovingAttackHelper.TL:
                rot = (UnityUtility.isEnemy(move_stand) ? 225 : 315);
                break;
            case SkillMovingAttackHelper.T:
                rot = 270;
                break;
            case SkillMovingAttackHelper.TR:
                rot = (UnityUtility.isEnemy(move_stand) ? 315 : 225);
                break;
            case SkillMovingAttackHelper.R:
                rot = UnityUtility.isEnemy(move_stand) ? 0 : 180;
                break;
            case SkillMovingAttackHelper.BR:
                rot = (UnityUtility.isEnemy(move_stand) ? 45 : 135);
                break;
            case SkillMovingAttackHelper.B:
                rot = 90;
                break;
            case SkillMovingAttackHelper.BL:
                rot = (UnityUtility.isEnemy(move_stand) ? 135 : 45);
                break;
        }
        return rot;
    }
}
