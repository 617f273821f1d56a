/*
 * Draws where skills reach on the battle field. For each unit with a ready skill, it reads a range
 * bit mask in which each set bit picks a direction handler. Each handler walks board cells and
 * calls ShowRange. ShowRange decides per cell, from the skill model, the user's stand, trap and
 * field object checks and the CheckRangeMask area mask, whether to highlight the cell, mark it as
 * a valid target, or skip it. It then draws through FieldRootController.ShowSkillRange. Instances
 * must come from Build so both controllers are set, and a full redraw always clears every cell
 * first.
 */
using System;
using UnityEngine;

public class SkillRangeHelper
{
	/// <summary>
	/// Assigned only in Build. CheckRangeMask allows it to be null, but the drawing methods call
	/// into it directly.
	/// </summary>
	private UnitRootController unitRoot;

	private FieldRootController fieldRoot;

	/// <summary>
	/// Indexed by the integer value of the skill kind. It gives the starting answer for whether an
	/// occupied cell counts as a hit, before ShowRange flips it for opposing stand and the reverse
	/// target option.
	/// </summary>
	private readonly static bool[] hitCheckByKinds;

	/// <summary>
	/// Built on first use for a player unit and reused afterwards. Entry i runs when bit i of the
	/// range mask is set.
	/// </summary>
	private SkillRangeHelper.ShowSkillRangeHandler[] showrange_actions_player;

	/// <summary>
	/// Holds the same handlers as the player table with left/right pairs swapped (TL/TR, L/R,
	/// LB/RB, CL/CR, L3/R3, L1/R1), so a given range bit points the mirrored way for enemies.
	/// </summary>
	private SkillRangeHelper.ShowSkillRangeHandler[] showrange_actions_enemy;

	static SkillRangeHelper()
	{
		SkillRangeHelper.hitCheckByKinds = new bool[] { false, true, true, false, false, true, true, true, true, false, true, true, true, true, false, true, true };
	}

	public SkillRangeHelper()
	{
	}

	/// <summary>
	/// Factory that fills in both controllers. The parameterless constructor leaves them null.
	/// </summary>
	public static SkillRangeHelper Build(UnitRootController unit, FieldRootController field)
	{
		return new SkillRangeHelper()
		{
			unitRoot = unit,
			fieldRoot = field
		};
	}

	/// <summary>
	/// Runs callbackHit only if the cell passes the skill's area mask. A null model, a mask of 0 or
	/// less, or a missing unitRoot all run the callback unconditionally. Otherwise the bit at the
	/// cell's grid index must be set in the mask.
	/// </summary>
	public void CheckRangeMask(ISkillHandler user, SkillMasterModel model, int c, int r, Action callbackHit)
	{
		int absoRge;
		if (model == null)
		{
			if (callbackHit != null)
			{
				callbackHit();
			}
			return;
		}
		// A cid of 18 forces the mask to 0, so every cell it is asked about passes.
		if (model.cid == 18)
		{
			absoRge = 0;
		}
		else
		{
			absoRge = SkillController.GetAbsoRge(user, model);
		}
		if (absoRge <= 0 || !(this.unitRoot != null))
		{
			if (callbackHit != null)
			{
				callbackHit();
			}
		}
		else
		{
			int indexFromNumber = this.unitRoot.GetIndexFromNumber(c, r);
			// The grid index picks one bit. For example, if GetIndexFromNumber returns 5, the cell
			// passes only when absoRge has bit 5 (value 32) set; indices past 31 wrap because of
			// the & 31.
			if ((absoRge & 1 << (indexFromNumber & 31)) > 0 && callbackHit != null)
			{
				callbackHit();
			}
		}
	}

	/// <summary>
	/// True when any of the given bits is set in optionbit, not necessarily all of them.
	/// </summary>
	public bool IsActiveOptBit(SkillMasterModel model, int bit)
	{
		return (model.optionbit & bit) > 0;
	}

	/// <summary>
	/// Both flag variants of each cell are cleared, so neither kind of skill range drawing is left
	/// behind.
	/// </summary>
	public void HideSkillRange()
	{
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				this.fieldRoot.HideSkillRange(i, j, true);
				this.fieldRoot.HideSkillRange(i, j, false);
			}
		}
	}

	private bool HasFieldObj(SkillMasterModel skl)
	{
		return skl != null && skl.kind == SkillKind.CreateFieldObj;
	}

	/// <summary>
	/// A trap counts only for Atk or Gravity skills that SkillController also reports as
	/// trap skills.
	/// </summary>
	private bool HasTrap(SkillMasterModel skl)
	{
		if (skl != null && (skl.kind == SkillKind.Atk || skl.kind == SkillKind.Gravity))
		{
			return SkillController.HasTrapSkill(skl);
		}
		return false;
	}

	/// <summary>
	/// Atk or Gravity skills with prm2 equal to 8. ShowRange uses this to force the hit flag off
	/// when the skill also has a trap.
	/// </summary>
	private bool IsSetTrapWithoutDmg(SkillMasterModel m)
	{
		if (m == null)
		{
			return false;
		}
		if ((m.kind == SkillKind.Atk || m.kind == SkillKind.Gravity) && m.prm2 == 8)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides and draws one cell for one skill. It first drops secondary player skills that the
	/// chain has not yet unlocked. Empty cells are handled next, then occupied ones, where the hit
	/// flag is worked out and, in all-range mode, drawing is routed through the area mask.
	/// </summary>
	private void ShowRange(UnitController user, int c, int r, SkillKind sKind, GameUtility.UnitStand stand, bool isSecondary, bool isAwakenSkill, bool isAllRange = false)
	{
		SkillMasterModel skillMasterModel = SkillController.GetSkillMasterModel(user, isAwakenSkill, isSecondary);
		if (skillMasterModel == null)
		{
			return;
		}
		// This is the chain gate for player secondary skills. For example, with chainPlus 3 and no
		// ready count, a stack of 1 gives 1+1 < 3 and the cell is hidden, while a stack of 2 gives
		// 3 < 3, which is false, so the cell is shown. With a ready count, that count itself must
		// reach chainPlus.
		if (isSecondary && stand == GameUtility.UnitStand.Player && skillMasterModel.chainPlus > 0)
		{
			if (user.SkillReady <= 0)
			{
				GameMainController gameMain = this.unitRoot.GameMain as GameMainController;
				if (gameMain != null)
				{
					if (gameMain.ChainSkillStackCount + 1 < skillMasterModel.chainPlus)
					{
						return;
					}
				}
			}
			else if (user.SkillReady < skillMasterModel.chainPlus)
			{
				return;
			}
		}
		UnitController unitController = this.unitRoot.GetUnitController(c, r);
		// The trap mark goes on the unit either when the skill has the trap-on-unit option bit, or
		// when the user has HasForceSetTrapLSFS and the skill has a trap.
		bool isTrapOnUnit = ((skillMasterModel.optionbit & GameUtility.SKILL_OPTBIT_TRAP_ONUNIT) != 0 ? true : user.HasForceSetTrapLSFS && SkillController.HasTrapSkill(skillMasterModel));
		// An empty cell is never drawn as a valid target: the hit argument is always false here.
		if (unitController == null)
		{
			// Skills with cid 18 draw nothing on empty cells.
			if (skillMasterModel.cid == 18)
			{
				return;
			}
			// The only case that passes true as the last argument is an awaken skill pillar item
			// of the user's stand in this cell together with a skill that targets it. It still
			// goes through the area mask.
			if (AwakenItemGenerate.GetAwakenFieldItem(c, r, (int)stand, FieldItemAim.AwkSkillPillar) != null && AwakenSkillPillar.IsTargetSkill(skillMasterModel))
			{
				Action action = () => this.fieldRoot.ShowSkillRange(c, r, false, this.HasTrap(skillMasterModel), isTrapOnUnit, this.HasFieldObj(skillMasterModel), false, sKind, true);
				this.CheckRangeMask(user, skillMasterModel, c, r, action);
				return;
			}
			int absoRge = SkillController.GetAbsoRge(user, skillMasterModel);
			// The large and normal branches make the same call, so any positive mask routes the
			// draw through CheckRangeMask whatever the unit's size.
			if (UnityUtility.isLarge(user.Size) && skillMasterModel != null && absoRge > 0)
			{
				Action action1 = () => this.fieldRoot.ShowSkillRange(c, r, false, this.HasTrap(skillMasterModel), isTrapOnUnit, this.HasFieldObj(skillMasterModel), false, sKind, false);
				this.CheckRangeMask(user, skillMasterModel, c, r, action1);
				return;
			}
			if (skillMasterModel != null && absoRge > 0)
			{
				Action action2 = () => this.fieldRoot.ShowSkillRange(c, r, false, this.HasTrap(skillMasterModel), isTrapOnUnit, this.HasFieldObj(skillMasterModel), false, sKind, false);
				this.CheckRangeMask(user, skillMasterModel, c, r, action2);
				return;
			}
			// With no area mask the empty cell is drawn directly, with no mask test.
			this.fieldRoot.ShowSkillRange(c, r, false, this.HasTrap(skillMasterModel), isTrapOnUnit, this.HasFieldObj(skillMasterModel), false, sKind, false);
			return;
		}
		bool isHitTarget = SkillRangeHelper.hitCheckByKinds[(int)sKind];
		// When this rge flag is set, the user's own cell is left blank.
		if ((skillMasterModel.rge & 1073741824) > 0 && user == unitController)
		{
			return;
		}
		// The flips combine. For example, a table value of true on an opposing unit becomes false,
		// and with the reverse target option it becomes true again.
		if (unitController.Stand != stand)
		{
			isHitTarget = (isHitTarget ? false : true);
		}
		if (this.IsActiveOptBit(skillMasterModel, GameUtility.SKILL_OPTBIT_REVERSE_TARGET))
		{
			isHitTarget = (isHitTarget ? false : true);
		}
		bool hasTrap = this.HasTrap(skillMasterModel);
		bool hasFieldObj = this.HasFieldObj(skillMasterModel);
		// In all-range mode, occupied cells are drawn only if they count as hits or the skill has
		// a trap or field object, and always through the area mask; any other unit's cell stays
		// blank.
		if (isAllRange)
		{
			if (isHitTarget)
			{
				Action action3 = () => {
					// Target kind and type validation runs inside the callback, so it is done only
					// for cells that pass the mask.
					bool isValid = SkillRangeHelper.ValidateTargetKindsAndTypes(user, unitController, isAwakenSkill, isSecondary);
					if (hasTrap && this.IsSetTrapWithoutDmg(skillMasterModel))
					{
						isValid = false;
					}
					this.fieldRoot.ShowSkillRange(c, r, isValid, hasTrap, isTrapOnUnit, hasFieldObj, true, sKind, false);
				};
				this.CheckRangeMask(user, skillMasterModel, c, r, action3);
				return;
			}
			if (hasTrap || hasFieldObj)
			{
				Action action4 = () => this.fieldRoot.ShowSkillRange(c, r, false, hasTrap, isTrapOnUnit, hasFieldObj, true, sKind, false);
				this.CheckRangeMask(user, skillMasterModel, c, r, action4);
				return;
			}
		}
		else
		{
			// Directional handlers draw occupied cells right away with no area mask test. The hit
			// flag needs both the table and stand result and a passing target validation.
			bool isHit = (!isHitTarget ? false : SkillRangeHelper.ValidateTargetKindsAndTypes(user, unitController, isAwakenSkill, isSecondary));
			if (hasTrap && this.IsSetTrapWithoutDmg(skillMasterModel))
			{
				isHit = false;
			}
			this.fieldRoot.ShowSkillRange(c, r, isHit, hasTrap, isTrapOnUnit, this.HasFieldObj(skillMasterModel), true, sKind, false);
		}
	}

	/// <summary>
	/// Ignores col, row and size and calls ShowRange in all-range mode for every cell on the board.
	/// </summary>
	private void ShowSkillRange4ALL(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				this.ShowRange(user, i, j, sKind, stand, isSecondary, isAwakenSkill, true);
			}
		}
	}

	/// <summary>
	/// Draws one step toward higher col. A large unit, being two cells wide, steps two and covers
	/// both of its rows.
	/// </summary>
	private void ShowSkillRange4B(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col + 1, row, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col + 2, row, sKind, stand, isSecondary, isAwakenSkill, false);
			this.ShowRange(user, col + 2, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Walks the main diagonal both ways from the unit until it leaves the board: first
	/// (col-1,row-1), (col-2,row-2) and so on, then (col+1,row+1) onward.
	/// </summary>
	private void ShowSkillRange4CL(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		int stepBack = 0;
		while (true)
		{
			int checkCol = col - (stepBack + 1);
			int checkRow = row - (stepBack + 1);
			if (checkCol < 0 || checkRow < 0)
			{
				break;
			}
			// Of the diagonal steps, only the first forward one of a large unit, (col+1,row+1),
			// matches this test. That cell is part of the unit's own 2×2 footprint, so it is
			// skipped without drawing.
			if (UnityUtility.isLarge(size) && (checkCol == col && checkRow == row + 1 || checkCol == col + 1 && checkRow == row + 1))
			{
				stepBack++;
			}
			else
			{
				this.ShowRange(user, checkCol, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				stepBack++;
			}
		}
		int stepForward = 0;
		while (true)
		{
			int checkCol = col + (stepForward + 1);
			int checkRow = row + (stepForward + 1);
			if (checkCol >= GamePlayManager.F_COL || checkRow >= GamePlayManager.F_ROW)
			{
				break;
			}
			if (UnityUtility.isLarge(size) && (checkCol == col && checkRow == row + 1 || checkCol == col + 1 && checkRow == row + 1))
			{
				stepForward++;
			}
			else
			{
				this.ShowRange(user, checkCol, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				stepForward++;
			}
		}
	}

	/// <summary>
	/// Walks the anti-diagonal both ways until it leaves the board: toward lower col and higher
	/// row, then toward higher col and lower row.
	/// </summary>
	private void ShowSkillRange4CR(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			int stepBack = 0;
			while (true)
			{
				int checkCol = col - (stepBack + 1);
				int checkRow = row + (stepBack + 1);
				if (checkCol < 0 || checkRow >= GamePlayManager.F_ROW)
				{
					break;
				}
				this.ShowRange(user, checkCol, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				stepBack++;
			}
			int stepForward = 0;
			while (true)
			{
				int checkCol = col + (stepForward + 1);
				int checkRow = row - (stepForward + 1);
				if (checkCol >= GamePlayManager.F_COL || checkRow < 0)
				{
					break;
				}
				this.ShowRange(user, checkCol, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				stepForward++;
			}
		}
		else
		{
			// A large unit starts the walk from the corners of its footprint: from row+1 going
			// toward lower col, and from col+1 going toward lower row.
			int stepBack = 0;
			while (true)
			{
				int checkCol = col - (stepBack + 1);
				int checkRow = row + 1 + (stepBack + 1);
				if (checkCol < 0 || checkRow >= GamePlayManager.F_ROW)
				{
					break;
				}
				this.ShowRange(user, checkCol, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				stepBack++;
			}
			int stepForward = 0;
			while (true)
			{
				int checkCol = col + 1 + (stepForward + 1);
				int checkRow = row - (stepForward + 1);
				if (checkCol >= GamePlayManager.F_COL || checkRow < 0)
				{
					break;
				}
				this.ShowRange(user, checkCol, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				stepForward++;
			}
		}
	}

	/// <summary>
	/// Covers every row of the unit's column (both columns for a large unit) except the rows the
	/// unit stands on.
	/// </summary>
	private void ShowSkillRange4H(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		for (int i = 0; i < GamePlayManager.F_ROW; i++)
		{
			if (!UnityUtility.isNormal(size))
			{
				if (i == row || i == row + 1)
				{
					continue;
				}
				this.ShowRange(user, col, i, sKind, stand, isSecondary, isAwakenSkill, false);
				this.ShowRange(user, col + 1, i, sKind, stand, isSecondary, isAwakenSkill, false);
			}
			else
			{
				if (i == row)
				{
					continue;
				}
				this.ShowRange(user, col, i, sKind, stand, isSecondary, isAwakenSkill, false);
			}
		}
	}

	/// <summary>
	/// Draws one step toward lower row, in one column for a normal unit and two for a large one.
	/// </summary>
	private void ShowSkillRange4L(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
			this.ShowRange(user, col + 1, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Draws one cell toward higher col and lower row. A large unit starts from its far column,
	/// col+2.
	/// </summary>
	private void ShowSkillRange4LB(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col + 1, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col + 2, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Draws one step toward higher row. A large unit is two rows deep, so the step is to row+2, in
	/// both of its columns.
	/// </summary>
	private void ShowSkillRange4R(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col, row + 2, sKind, stand, isSecondary, isAwakenSkill, false);
			this.ShowRange(user, col + 1, row + 2, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Draws one diagonal cell toward higher col and row. A large unit uses (col+2,row+2), just
	/// beyond its footprint.
	/// </summary>
	private void ShowSkillRange4RB(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col + 1, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col + 2, row + 2, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Draws the unit's own cell, or all four cells of a large unit's footprint.
	/// </summary>
	private void ShowSkillRange4Self(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col, row, sKind, stand, isSecondary, isAwakenSkill, false);
			return;
		}
		this.ShowRange(user, col, row, sKind, stand, isSecondary, isAwakenSkill, false);
		this.ShowRange(user, col, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
		this.ShowRange(user, col + 1, row, sKind, stand, isSecondary, isAwakenSkill, false);
		this.ShowRange(user, col + 1, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
	}

	/// <summary>
	/// Draws one step toward lower col, covering both rows for a large unit.
	/// </summary>
	private void ShowSkillRange4T(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col - 1, row, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col - 1, row, sKind, stand, isSecondary, isAwakenSkill, false);
			this.ShowRange(user, col - 1, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Draws the single cell at (col-1,row-1) for either size.
	/// </summary>
	private void ShowSkillRange4TL(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col - 1, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col - 1, row - 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Draws one cell toward lower col and higher row. A large unit uses row+2 to clear its own
	/// second row.
	/// </summary>
	private void ShowSkillRange4TR(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		if (UnityUtility.isNormal(size))
		{
			this.ShowRange(user, col - 1, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
		}
		else
		{
			this.ShowRange(user, col - 1, row + 2, sKind, stand, isSecondary, isAwakenSkill, false);
		}
	}

	/// <summary>
	/// Covers every column in the unit's row (both rows for a large unit) except the columns the
	/// unit stands on.
	/// </summary>
	private void ShowSkillRange4V(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			if (!UnityUtility.isNormal(size))
			{
				if (i == col || i == col + 1)
				{
					continue;
				}
				this.ShowRange(user, i, row, sKind, stand, isSecondary, isAwakenSkill, false);
				this.ShowRange(user, i, row + 1, sKind, stand, isSecondary, isAwakenSkill, false);
			}
			else
			{
				if (i == col)
				{
					continue;
				}
				this.ShowRange(user, i, row, sKind, stand, isSecondary, isAwakenSkill, false);
			}
		}
	}

	/// <summary>
	/// Draws every cell in the unit's column with a row lower than row, in both columns for a large
	/// unit. The large branch breaks early once it reaches row.
	/// </summary>
	private void ShowSkillRangeL1(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		int checkRow = 0;
		while (checkRow < GamePlayManager.F_ROW)
		{
			if (!UnityUtility.isNormal(size))
			{
				if (checkRow >= row)
				{
					break;
				}
				this.ShowRange(user, col, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
				this.ShowRange(user, col + 1, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
			}
			else if (checkRow < row)
			{
				this.ShowRange(user, col, checkRow, sKind, stand, isSecondary, isAwakenSkill, false);
			}
			checkRow++;
		}
	}

	/// <summary>
	/// Draws a band three columns wide (col-1 to col+1) for every row below row, down to 0,
	/// skipping columns off either edge. It draws only for normal-size units; a large unit gets
	/// nothing.
	/// </summary>
	private void ShowSkillRangeL3(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		for (int i = row - 1; i >= 0; i--)
		{
			if (UnityUtility.isNormal(size))
			{
				if (i != row)
				{
					if (col - 1 >= 0)
					{
						this.ShowRange(user, col - 1, i, sKind, stand, isSecondary, isAwakenSkill, false);
					}
					if (col >= 0)
					{
						this.ShowRange(user, col, i, sKind, stand, isSecondary, isAwakenSkill, false);
					}
					if (col + 1 >= GamePlayManager.F_COL)
					{
						continue;
					}
					this.ShowRange(user, col + 1, i, sKind, stand, isSecondary, isAwakenSkill, false);
				}
			}
		}
	}

	/// <summary>
	/// Draws every cell in the unit's column beyond the unit: rows after row, or after row+1 for a
	/// large unit.
	/// </summary>
	private void ShowSkillRangeR1(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		for (int i = 0; i < GamePlayManager.F_ROW; i++)
		{
			if (!UnityUtility.isNormal(size))
			{
				if (i <= row + 1)
				{
					continue;
				}
				this.ShowRange(user, col, i, sKind, stand, isSecondary, isAwakenSkill, false);
				this.ShowRange(user, col + 1, i, sKind, stand, isSecondary, isAwakenSkill, false);
			}
			else
			{
				if (i <= row)
				{
					continue;
				}
				this.ShowRange(user, col, i, sKind, stand, isSecondary, isAwakenSkill, false);
			}
		}
	}

	/// <summary>
	/// Mirror of ShowSkillRangeL3 toward higher rows, starting at row+1. It also draws only for
	/// normal-size units.
	/// </summary>
	private void ShowSkillRangeR3(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		for (int i = row + 1; i < GamePlayManager.F_COL; i++)
		{
			if (UnityUtility.isNormal(size))
			{
				if (i != row)
				{
					if (col - 1 >= 0)
					{
						this.ShowRange(user, col - 1, i, sKind, stand, isSecondary, isAwakenSkill, false);
					}
					if (col >= 0)
					{
						this.ShowRange(user, col, i, sKind, stand, isSecondary, isAwakenSkill, false);
					}
					if (col + 1 >= GamePlayManager.F_COL)
					{
						continue;
					}
					this.ShowRange(user, col + 1, i, sKind, stand, isSecondary, isAwakenSkill, false);
				}
			}
		}
	}

	/// <summary>
	/// Full redraw. It clears the board, then shows the range of every unit whose skill is ready.
	/// It can also show one forced cell's unit even when its skill is not ready.
	/// </summary>
	public void ShowSkillRange(bool isForce = false, int forceCol = 0, int forceRow = 0, bool enemyOnly = false)
	{
		this.HideSkillRange();
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				UnitController unitController = this.unitRoot.GetUnitController(i, j);
				if (unitController == null)
				{
					continue;
				}
				// The && operators bind first, so this reads as "SkillReady > 0, or (tech or
				// battle mode, and isForce, and the cell is exactly forceCol,forceRow)".
				if (unitController.SkillReady > 0 || (GamePlayManager.Instance.IsTech || GamePlayManager.IsBattle) && isForce && i == forceCol && j == forceRow)
				{
					if (!enemyOnly)
					{
						// The awaken variant is shown only when the skill is actually ready and
						// flagged as awaken. A forced unit that is not ready shows its normal
						// skill.
						this.ShowUnitSkillRange(unitController.Uid, (unitController.SkillReady <= 0 ? false : unitController.SkillReadyIsAwaken));
					}
					else if (enemyOnly && UnityUtility.isEnemy(unitController.Stand))
					{
						this.ShowUnitSkillRange(unitController.Uid, false);
						this.ShowUnitSkillRange(unitController.Uid, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the board, marks the unit's cell as current, and shows only that unit's range.
	/// </summary>
	public void ShowTargetSkillRange(int uid, bool isAwakenSkill)
	{
		this.HideSkillRange();
		GameUtility.Number2 indexFromUid = this.unitRoot.GetIndexFromUid(uid, false);
		this.fieldRoot.OnCurrent(indexFromUid.col, indexFromUid.row, false);
		this.ShowUnitSkillRange(uid, isAwakenSkill);
	}

	/// <summary>
	/// Undoes ShowTargetSkillRange. It unmarks the cell and then restores the normal all-units
	/// display, not the previous board state.
	/// </summary>
	public void HideTargetSkillRange(int uid)
	{
		GameUtility.Number2 indexFromUid = this.unitRoot.GetIndexFromUid(uid, false);
		this.fieldRoot.OffCurrent(indexFromUid.col, indexFromUid.row);
		this.ShowSkillRange(false, 0, 0, false);
	}

	/// <summary>
	/// Draws the secondary range first and the primary range second, each with its own kind. The
	/// awaken flag switches both to the AWK_ fields.
	/// </summary>
	public void ShowUnitSkillRange(int uid, bool isAwakenSkill)
	{
		UnitController unitController = this.unitRoot.GetUnitController(uid);
		GameUtility.Number2 indexFromUid = this.unitRoot.GetIndexFromUid(uid, false);
		if (isAwakenSkill)
		{
			this.ShowUnitSkillRangeExec(unitController, unitController.AWK_SkillRange2, indexFromUid.col, indexFromUid.row, unitController.Stand, unitController.AWK_SKind2, unitController.Size, true, isAwakenSkill);
			this.ShowUnitSkillRangeExec(unitController, unitController.AWK_SkillRange, indexFromUid.col, indexFromUid.row, unitController.Stand, unitController.AWK_SKind, unitController.Size, false, isAwakenSkill);
			return;
		}
		this.ShowUnitSkillRangeExec(unitController, unitController.SkillRange2, indexFromUid.col, indexFromUid.row, unitController.Stand, unitController.SKind2, unitController.Size, true, isAwakenSkill);
		this.ShowUnitSkillRangeExec(unitController, unitController.SkillRange, indexFromUid.col, indexFromUid.row, unitController.Stand, unitController.SKind, unitController.Size, false, isAwakenSkill);
	}

	/// <summary>
	/// Turns a range bit mask into handler calls, using the table for the user's stand.
	/// </summary>
	private void ShowUnitSkillRangeExec(UnitController user, int range, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill)
	{
		// Move skills ignore their stored range. 8192 sets only bit 13, which selects
		// ShowSkillRange4ALL in both tables, so the whole board is drawn.
		if (sKind == SkillKind.MoveSelf || sKind == SkillKind.MoveOpposite)
		{
			range = 8192;
		}
		if (UnityUtility.isPlayer(stand) && this.showrange_actions_player == null)
		{
			this.showrange_actions_player = new SkillRangeHelper.ShowSkillRangeHandler[] { new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4Self), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4TL), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4T), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4TR), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4L), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4R), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4LB), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4B), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4RB), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4V), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4H), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4CL), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4CR), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4ALL), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeL3), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeR3), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeL1), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeR1) };
		}
		if (UnityUtility.isEnemy(stand) && this.showrange_actions_enemy == null)
		{
			this.showrange_actions_enemy = new SkillRangeHelper.ShowSkillRangeHandler[] { new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4Self), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4TR), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4T), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4TL), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4R), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4L), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4RB), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4B), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4LB), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4V), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4H), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4CR), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4CL), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRange4ALL), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeR3), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeL3), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeR1), new SkillRangeHelper.ShowSkillRangeHandler(this.ShowSkillRangeL1) };
		}
		// Any stand that is not a player's uses the enemy table.
		SkillRangeHelper.ShowSkillRangeHandler[] showSkillRangeHandlerArray = (UnityUtility.isPlayer(stand) ? this.showrange_actions_player : this.showrange_actions_enemy);
		for (int i = 0; i < showSkillRangeHandlerArray.Length; i++)
		{
			// Each set bit runs its handler in ascending bit order. For example, range 3 (bits 0
			// and 1) runs Self and then TL for a player, or Self and then TR for an enemy.
			if ((range & 1 << (i & 31)) > 0)
			{
				showSkillRangeHandlerArray[i](user, col, row, stand, sKind, size, isSecondary, isAwakenSkill);
			}
		}
	}

	/// <summary>
	/// Returns whether target is a legal target for skill used by user. A null skill is never
	/// legal. Two cid values add their own checks before the shared type and attribute test.
	/// </summary>
	public static bool ValidateTargetKindsAndTypes(SkillMasterModel skill, UnitController user, UnitController target)
	{
		if (skill == null)
		{
			return false;
		}
		// For cid 10, the target must also pass the moving attack state check.
		if (skill.cid == 10)
		{
			if (!SkillMovingAttackHelper.CanMovingAttackState(target))
			{
				return false;
			}
		}
		else if (skill.cid == 18)
		{
			// For cid 18, the user may target itself only when prm2 is 1 and rge is exactly 8192.
			if (target.Uid == user.Uid && (skill.prm2 != 1 || skill.rge != 8192))
			{
				return false;
			}
			// For cid 18, a normal-size user cannot target a large unit if the user is a player,
			// or if prm4 is not 1.
			if (UnityUtility.isLarge(target.Size) && UnityUtility.isNormal(user.Size) && (UnityUtility.isPlayer(user.Stand) || skill.prm4 != 1))
			{
				return false;
			}
		}
		// Every other case, and any cid 10 or 18 skill that got past its checks, is decided by the
		// skill's target type, target, and pair and type conditions.
		return GameUtility.IsTargetByTypeAttr(target.Model, skill.targetType, skill.target, 0, (GameUtility.Condition)skill.pairCond, (GameUtility.Condition)skill.typeCond, false);
	}

	/// <summary>
	/// Convenience overload that looks up the user's skill model for the given awaken and secondary
	/// flags and delegates. A missing model yields false.
	/// </summary>
	public static bool ValidateTargetKindsAndTypes(UnitController user, UnitController target, bool isAwakenSkill, bool isSecondary)
	{
		SkillMasterModel skillMasterModel = SkillController.GetSkillMasterModel(user, isAwakenSkill, isSecondary);
		return SkillRangeHelper.ValidateTargetKindsAndTypes(skillMasterModel, user, target);
	}

	/// <summary>
	/// Common signature of every direction handler, so ShowUnitSkillRangeExec can call them by bit
	/// index. Some handlers, such as ShowSkillRange4ALL, ignore the position and size arguments.
	/// </summary>
	private delegate void ShowSkillRangeHandler(UnitController user, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size, bool isSecondary, bool isAwakenSkill);
}
