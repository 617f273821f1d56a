using UnityEngine;
using static GameUtility;

/// <summary>
/// Works out and shows where a unit may move. A unit moves in a straight line along each of its
/// arrows (the 3x3 ValidMvRge table, indexed [col, row] with the unit in the centre), as far as
/// the arrow's length, and stops at the board's edge, at an object it cannot cross or at an
/// opposing unit. It may stop on any cell of such a line, and on its own cell; stopping on a
/// cell held by one of its own side swaps the two.
/// </summary>
public class MoveRangeHelper
{
	/// <summary>
	/// What a cell is to the unit whose range is worked out. The order matters: cells from
	/// MOVE_IN_ROOT_IN up are cells the unit may stop on.
	/// </summary>
	public enum MoveAREA
	{
		NONE,
		/// <summary>On a line of the unit, but it cannot stop here (a large unit or a grave of its own side holds it).</summary>
		ROOT_IN,
		/// <summary>On a line of the unit, and it may stop here.</summary>
		MOVE_IN_ROOT_IN,
		/// <summary>It may stop here, but the cell's object hurts it.</summary>
		ROOT_IN_DAMAGE,
	}

	/// <summary>
	/// What stands on a cell, as seen by one unit.
	/// </summary>
	public enum ObjType
	{
		None,
		CanNotMove,
		Damage,
		Unit,
	}

	private UnitRootController unitRoot;
	private FieldRootController fieldRoot;

	private MoveAREA[,] currentMoveRange = new MoveAREA[GamePlayManager.F_COL, GamePlayManager.F_ROW];

	private MoveRangeHelper()
	{
	}

	public static MoveRangeHelper Build(UnitRootController _unitRoot, FieldRootController _fieldRoot)
	{
		return new MoveRangeHelper()
		{
			unitRoot = _unitRoot,
			fieldRoot = _fieldRoot
		};
	}

	/// <summary>
	/// The range last set by SetMoveRange; all NONE after HideMoveRange(true).
	/// </summary>
	public MoveAREA[,] CurrentMoveRange
	{
		get { return this.currentMoveRange; }
	}

	/// <summary>
	/// Works out the range of the unit into CurrentMoveRange and, if show, draws it: as a move
	/// range when canMove (the unit of the side whose turn it is), else as a range it cannot use
	/// now.
	/// </summary>
	public void SetMoveRange(int uid, bool show, bool canMove)
	{
		this.currentMoveRange = this.GetMoveRange(uid);
		if (!show)
		{
			return;
		}
		UnitController unit = this.unitRoot.GetUnitController(uid);
		if (unit == null)
		{
			return;
		}
		this.fieldRoot.HideMoveRange();
		for (int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if (this.currentMoveRange[c, r] < MoveAREA.MOVE_IN_ROOT_IN)
				{
					continue;
				}
				if (canMove)
				{
					this.fieldRoot.ShowMoveRange(c, r, unit.Stand);
				}
				else
				{
					this.fieldRoot.ShowNotMoveRange(c, r, unit.Stand);
				}
			}
		}
	}

	/// <summary>
	/// Hides the drawn range; with clearRange CurrentMoveRange is emptied too.
	/// </summary>
	public void HideMoveRange(bool clearRange)
	{
		if (this.fieldRoot != null)
		{
			this.fieldRoot.HideMoveRange();
		}
		if (clearRange)
		{
			this.currentMoveRange = new MoveAREA[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		}
	}

	/// <summary>
	/// The range of the unit with this uid, in a new table. A large unit is placed by its top
	/// left cell; every cell it would cover at a place it can reach is marked.
	/// </summary>
	public MoveAREA[,] GetMoveRange(int uid)
	{
		MoveAREA[,] range = new MoveAREA[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		UnitController unit = this.unitRoot.GetUnitController(uid);
		if (unit == null)
		{
			return range;
		}
		Number2 index = this.unitRoot.GetIndexFromUid(uid, false);
		if (!GamePlayManager.IsInArea(index.col, index.row))
		{
			return range;
		}
		ObjType[,] map = this.GetFieldMap(uid, unit.Stand);
		this.Mark(range, map, unit, index.col, index.row);
		if (!unit.MoveOK)
		{
			return range;
		}
		int[,] mvRge = unit.ValidMvRge;
		for (int dc = -1; dc <= 1; dc++)
		{
			for (int dr = -1; dr <= 1; dr++)
			{
				if (dc == 0 && dr == 0)
				{
					continue;
				}
				int length = mvRge[dc + 1, dr + 1];
				for (int k = 1; k <= length; k++)
				{
					int c = index.col + dc * k;
					int r = index.row + dr * k;
					if (!this.Mark(range, map, unit, c, r))
					{
						break;
					}
				}
			}
		}
		return range;
	}

	/// <summary>
	/// Marks the cell (or the cells a large unit covers from it). False when the unit cannot go
	/// on past it.
	/// </summary>
	private bool Mark(MoveAREA[,] range, ObjType[,] map, UnitController unit, int col, int row)
	{
		int size = UnityUtility.isLarge(unit.Size) ? 2 : 1;
		MoveAREA area = MoveAREA.MOVE_IN_ROOT_IN;
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				int c = col + i;
				int r = row + j;
				if (!GamePlayManager.IsInArea(c, r) || map[c, r] == ObjType.CanNotMove)
				{
					return false;
				}
				if (map[c, r] == ObjType.Unit)
				{
					UnitController other = this.unitRoot.GetUnitController(c, r);
					if (size > 1 || other == null || other.Grave || UnityUtility.isLarge(other.Size))
					{
						area = MoveAREA.ROOT_IN;
					}
				}
				else if (map[c, r] == ObjType.Damage && area != MoveAREA.ROOT_IN)
				{
					area = MoveAREA.ROOT_IN_DAMAGE;
				}
			}
		}
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				if (range[col + i, row + j] < area)
				{
					range[col + i, row + j] = area;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The board as the unit with this uid sees it: cells it cannot enter (objects it cannot
	/// cross, opposing units), cells that hurt it, and cells held by its own side. Its own cells
	/// read None. With ignoreUnits, units are left out.
	/// </summary>
	public ObjType[,] GetFieldMap(int uid, UnitStand stand, bool ignoreUnits = false)
	{
		ObjType[,] map = new ObjType[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		UnitController unit = this.unitRoot.GetUnitController(uid);
		bool isFlying = unit != null && unit.HasAbility(Ability.Flying);
		for (int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				FieldController field = this.fieldRoot.GetFieldController(c, r);
				FieldObjController fieldObj = (field != null) ? field.FieldObj : null;
				if (fieldObj != null && !(isFlying ? fieldObj.CanFlyingMove : fieldObj.CanMove))
				{
					map[c, r] = ObjType.CanNotMove;
					continue;
				}
				if (!ignoreUnits)
				{
					UnitController other = this.unitRoot.GetUnitController(c, r);
					if (other != null && other.Uid != uid)
					{
						map[c, r] = (other.Stand == stand) ? ObjType.Unit : ObjType.CanNotMove;
						continue;
					}
				}
				if (unit != null && field != null && field.GetDamage(unit) > 0)
				{
					map[c, r] = ObjType.Damage;
				}
			}
		}
		return map;
	}

	/// <summary>
	/// True when the unit, standing on (col, row), has at least one cell next to it that one of
	/// its arrows lets it step onto. map is GetFieldMap's table (made here when null; with
	/// ignoreUnits the units are left out of it).
	/// </summary>
	public bool CanMove(UnitController unit, int col, int row, bool ignoreUnits, ObjType[,] map)
	{
		if (map == null)
		{
			map = this.GetFieldMap(unit.Uid, unit.Stand, ignoreUnits);
		}
		int size = UnityUtility.isLarge(unit.Size) ? 2 : 1;
		for (int dc = -1; dc <= 1; dc++)
		{
			for (int dr = -1; dr <= 1; dr++)
			{
				if ((dc == 0 && dr == 0) || !unit.CanValidNearMove(dc, dr))
				{
					continue;
				}
				bool free = true;
				for (int i = 0; i < size && free; i++)
				{
					for (int j = 0; j < size && free; j++)
					{
						int c = col + dc + i;
						int r = row + dr + j;
						free = GamePlayManager.IsInArea(c, r) && map[c, r] != ObjType.CanNotMove;
					}
				}
				if (free)
				{
					return true;
				}
			}
		}
		return false;
	}
}
