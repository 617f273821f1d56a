/*
 * Provides the shared base for the board AI, where each move decision is a GameAIResult that pairs
 * a unit with a from cell and a to cell, and subclasses return arrays of them from DoAction. SetUp
 * must run before the helpers are used, because they read the fields and stand it stores.
 * GetCanMoveArea turns a move-range grid into a yes/no grid of cells the unit may end on, then
 * narrows it with the unit's CanMovPos bit mask. The counting and lookup helpers scan the AIUnit
 * grid and treat only cells whose index is 0 as a unit's own cell. MoveUnits shifts one or four
 * grid entries in place to simulate a move.
 */
using UnityEngine;

public struct GameAIResult
{
    public UnitController unit;
    public GameUtility.Number2 fromIndex;
    public GameUtility.Number2 toIndex;
    /// <summary>
    /// Only Empty sets this true, so a default-constructed struct reads as not empty; callers
    /// should test IsEmpty rather than a null unit to recognise "no action".
    /// </summary>
    private bool isEmpty;

    public GameAIResult(UnitController unit, int fCol, int fRow, int tCol, int tRow)
    {
        this.unit = unit;
        this.fromIndex = new GameUtility.Number2(fCol, fRow);
        this.toIndex = new GameUtility.Number2(tCol, tRow);
        this.isEmpty = false;
    }
    
    public static GameAIResult Empty
    {
        get{
            // Every field is assigned before the return, which C# requires before an unassigned
            // struct local can be returned.
            GameAIResult rs;
            rs.unit = null;
            rs.fromIndex = GameUtility.Number2.zero;
            rs.toIndex = GameUtility.Number2.zero;
            rs.isEmpty = true;
            return rs;
        }
    }

    public bool IsEmpty{
        get{
            return isEmpty;
        }
    }
}

public abstract class GameAI
{
	protected bool[,] items;
	protected FieldController[,] fields;
	protected GameUtility.UnitStand stand;

    public abstract GameAIResult[] DoAction (GameAISeed[] seeds, AIUnit[,] units);
    public abstract GameAIResult[] DoAction (GameAIResult[] seeds, AIUnit[,] units);

    protected GameAI(){}

    public virtual void SetUp(bool[,] _items, FieldController[,] _fields, GameUtility.UnitStand _stand)
    {
        this.items = _items;
        this.fields = _fields;
        this.stand = _stand;
    }

    /// <summary>
    /// Flattens the cell column by column; for example, with an F_ROW of 5, col 2 and row 3 give
    /// 2*5+3 = 13, which is the bit index later tested in CanMovPos.
    /// </summary>
    private int GetPosFromCR(int col, int row) {
        return (col) * GamePlayManager.F_ROW + (row); 
    }

    /// <summary>
    /// Each cell is first tested against moveRange, and the result is an F_COL by F_ROW grid. When
    /// CanMovPos is nonzero, that grid is then cut down to cells whose bit is set in the mask.
    /// okDamage lets ROOT_IN_DAMAGE cells through only when the field's damage would leave the unit
    /// alive.
    /// </summary>
    protected bool[,] GetCanMoveArea(MoveRangeHelper.MoveAREA[,] moveRange, UnitController unit, AIUnit[,] units, bool okDamage = false)
    {
        // Checks one anchor cell. A large unit covers a 2x2 block from the anchor, at the offsets
        // listed in sizeRangeLarge.
        var CheckCanMoveFunc = new System.Func<int,int,bool>((col,row) => {
            int[,] sizeRangeLarge = new int[,]{
                {0, 0},
                {0, 1},
                {1, 0},
                {1, 1}
            };

            if ( UnityUtility.isNormal(unit.Size) ) {
                // Relies on the order of MoveAREA: any value below MOVE_IN_ROOT_IN is not a valid
                // place to end a move.
                if ( moveRange[col,row] < MoveRangeHelper.MoveAREA.MOVE_IN_ROOT_IN ) {
                    return false;
                } else if ( moveRange[col,row] == MoveRangeHelper.MoveAREA.ROOT_IN_DAMAGE ) {
                    if ( okDamage == false ) {
                        return false;
                    }
                    else {
                        // Damage counts as 0 when the cell has no field controller. The test is
                        // >=, so a unit with 100 Hp facing 100 damage is refused.
                        long damage = (fields[col,row] == null) ? 0 : fields[col,row].GetDamage(unit);
                        if ( damage >= unit.Hp ) {
                            return false;
                        }
                    }
                }

            } else {
                bool bError = false;
                // The anchor (i == 0) must be a valid endpoint, just as for a normal unit, while
                // the other three cells only need to rank above ROOT_IN. Any covered cell that
                // lies off the board rejects the anchor, and field damage is not checked for large
                // units.
                for (int i = 0; i < 4; i++) {
                    int currCol = col + sizeRangeLarge[i, 0];
                    int currRow = row + sizeRangeLarge[i, 1];
                    if ( GamePlayManager.IsInArea(currCol, currRow) == false ) {
                        bError = true;
                        break;
                    }
                    if ( i == 0 ) {
                        // 定位置の情報が
                        if ( moveRange[currCol, currRow] < MoveRangeHelper.MoveAREA.MOVE_IN_ROOT_IN ) {
                            bError = true;
                            break;
                        }
                    } else {
                        // 定位置以外に
                        if ( moveRange[currCol, currRow] <= MoveRangeHelper.MoveAREA.ROOT_IN ){
                            bError = true;
                            break;
                        }
                    }
                }
                if ( bError ) {
                    return false; 
                }
            }
            return true;
        });

        bool[,] canMove = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];
        for (int moveCol = 0; moveCol < GamePlayManager.F_COL; moveCol++) {
            for (int moveRow = 0; moveRow < GamePlayManager.F_ROW; moveRow++) {
                canMove[moveCol, moveRow] = CheckCanMoveFunc(moveCol, moveRow);
            }
        }

        // A zero mask means no restriction, so the unrestricted grid is returned.
        if ( unit.CanMovPos == 0) {
            return canMove;
        }

        // Bit 30 makes the restriction conditional: when fewer than two units of this AI's stand
        // are left, the unit moves freely.
        if ( ( unit.CanMovPos & (1 << 30)) > 0) {
            if ( ZanEnemyUnitCount(units) < 2) {
                return canMove;
            }
        }

        bool[,] canMoveRestrict = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];
        bool canMoveFlag = false;
        for (int moveCol = 0; moveCol < GamePlayManager.F_COL; moveCol++) {
            for (int moveRow = 0; moveRow < GamePlayManager.F_ROW; moveRow++) {
                if ( canMove[moveCol, moveRow] == false ) {
                    canMoveRestrict[moveCol, moveRow] = false;
                    continue;
                }
                
                int position = GetPosFromCR(moveCol, moveRow);
                // Position p is tested as bit 1 << p; for example, position 13 needs the bit worth
                // 8192 set in CanMovPos.
                if ( (unit.CanMovPos & (1 << position)) > 0 ) {
                    canMoveRestrict[moveCol, moveRow] = true;
                    canMoveFlag = true;
                }
                else {
                    canMoveRestrict[moveCol, moveRow] = false;
                }
            }
        }
        // The restricted grid is used only when at least one allowed cell is reachable; otherwise
        // the code falls through to the unrestricted grid.
        if ( canMoveFlag ) {
            return canMoveRestrict;
        }
        
        // 指定移動不可の場合でも一応移動できるようにする。
        // 但しその地点は動けないように。
        GameUtility.Number2 unitIndex = GetCurrentIndex(unit.Uid, units);
        canMove[unitIndex.col, unitIndex.row] = false;
        return canMove;
    }

    /// <summary>
    /// Counts units whose Stand equals this AI's stand. Index 0 marks a unit's own cell, so a large
    /// unit spread over four cells is counted once.
    /// </summary>
    protected int ZanEnemyUnitCount(AIUnit[,] units) {
        int count = 0;
        for (int col = 0; col < GamePlayManager.F_COL; col++) {
            for (int row = 0; row < GamePlayManager.F_ROW; row++) {
                var aiUnit = units[col, row];
                if ( aiUnit != null && 
                    aiUnit.index == 0 &&
                    aiUnit.unit.Stand == stand) {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Scans column by column and returns the anchor cell of the unit with this uid, or
    /// Number2.Empty when no anchor matches.
    /// </summary>
    protected GameUtility.Number2 GetCurrentIndex(int uid, AIUnit[,] units)
    {
        for (int col = 0; col < GamePlayManager.F_COL; col++) {
            for (int row = 0; row < GamePlayManager.F_ROW; row++) {
                var aiUnit = units[col, row];
                if (aiUnit != null && 
                    aiUnit.index == 0 &&
                    aiUnit.unit.Uid == uid ) {
                    return new GameUtility.Number2(col, row);
                }
            }
        }
        return GameUtility.Number2.Empty;
    }

    /// <summary>
    /// Makes a new grid but shares the AIUnit objects. Moving entries in the copy therefore leaves
    /// the source grid as it was, while changes made to a unit object show in both grids.
    /// </summary>
    protected AIUnit[,] CopyUnits(AIUnit[,] units)
    {
        AIUnit[,] copy = new AIUnit[GamePlayManager.F_COL, GamePlayManager.F_ROW];
        for (int col=0; col<GamePlayManager.F_COL; col++) {
            for (int row = 0; row < GamePlayManager.F_ROW; row++) {
                copy[col, row] = units[col, row];
            }
        }

        return copy;
    }

    /// <summary>
    /// Counts units of any stand other than this AI's, once per unit by the index 0 rule.
    /// </summary>
    protected int GetPlayerUnitNum(AIUnit[,] units)
    {
        int playerUnitNum = 0;
        for (int col = 0; col < GamePlayManager.F_COL; col++) {
            for (int row = 0; row < GamePlayManager.F_ROW; row++) {
                var aiUnit = units[col, row];
                if (aiUnit != null && 
                    aiUnit.index == 0 &&
                    aiUnit.unit.Stand != stand) {
                    playerUnitNum++;
                }
            }
        }

        return playerUnitNum;
    }

    /// <summary>
    /// Mutates the grid in place. For large units all four cells are read before any is cleared, so
    /// a destination that overlaps the source, such as a shift of one column, loses no entry. Each
    /// part keeps the same relative offset from the anchor.
    /// </summary>
    public static void MoveUnits(AIUnit[,] units, int fCol, int fRow, int tCol, int tRow, GameUtility.Size size)
    {
        if (UnityUtility.isNormal(size)) {
            var unit = units[fCol, fRow];
            units[fCol, fRow] = null;
            units[tCol, tRow] = unit;
        } else {
            var unitList = new AIUnit[] { units[fCol, fRow], units[fCol, fRow + 1], units[fCol + 1, fRow], units[fCol + 1, fRow + 1] };
            units[fCol, fRow] = null;
            units[fCol, fRow + 1] = null;
            units[fCol + 1, fRow] = null;
            units[fCol + 1, fRow + 1] = null;
            units[tCol, tRow] = unitList[0];
            units[tCol, tRow + 1] = unitList[1];
            units[tCol + 1, tRow] = unitList[2];
            units[tCol + 1, tRow + 1] = unitList[3];
        }
    }
}
