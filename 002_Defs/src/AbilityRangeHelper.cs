/*
 * Shows and applies grid-area abilities for units on the field. Four id groups (4–6, 44–46, 47–49,
 * 66–68) each map to delegate actions and to offset patterns. The search methods read those
 * patterns from the field root's offset tables, which have the shape GetAreaOffsets builds. They
 * walk living player units and then enemy units, find the ids each unit holds, add each offset to
 * the unit's cell and hand the resulting cell to the action. ShowFieldGuide runs all four searches
 * to mark cells, and SetAbilityBuff runs only the 4–6 search to add defence points.
 * GetTrapReleasePosList collects in-field cells under trap-release areas that hold a field skill.
 */
using UnityEngine;
using System.Collections.Generic;
using static GameUtility;

public class AbilityRangeHelper
{
	/// <summary>
	/// Builds both delegate maps before any search can run, and fixes each group's id list with the
	/// highest id first.
	/// </summary>
	public AbilityRangeHelper( UnitRootController _unitRoot, FieldRootController _fieldRoot )
	{
		unitRoot	= _unitRoot;
		fieldRoot	= _fieldRoot;
		areaGuideDelegates = GetAreaGuideDelegates();
		setBuffDelegates = GetSetBuffDelegates();
		// Order matters here: Search stops at the first id a unit holds, so a unit with both 6 and
		// 4 gets only the id 6 area.
		abiFilterDef = new int[] { 6, 5, 4 };
		abiFilterMeteorInvalid = new int[] { 46, 45, 44 };
		abiFilterTrapRelease = new int[] { 49, 48, 47 };
		abiFilterItemAbsorb = new int[] { 68, 67, 66 };
	}

	/// <summary>
	/// Returns the array itself rather than a copy, so a caller that writes into it changes the ids
	/// SearchItemAbsorb checks.
	/// </summary>
	public int[] AbiFilterItemAbsorb
	{
		get {
			return abiFilterItemAbsorb;
		}
	}

	/// <summary>
	/// Static factory that does nothing beyond calling the constructor.
	/// </summary>
	public static AbilityRangeHelper Build( UnitRootController _unitRoot, FieldRootController _fieldRoot )
	{
		return new AbilityRangeHelper( _unitRoot, _fieldRoot );
	}

	/// <summary>
	/// 範囲攻撃情報取得
	/// </summary>
	public int[,] CurrentActiveRange
	{
		// Returns the live array, sized F_COL by F_ROW and so indexed [col, row]; callers share it
		// with this helper.
		get {
			return currentActiveRange;
		}
	}

	/// <summary>
	/// Clears and refills the preallocated dlgtAreaGuide and returns that same instance, so
	/// areaGuideDelegates refers to it. All three ids of a group share one delegate, which receives
	/// the id to draw with.
	/// </summary>
	Dictionary<int, DelegateAbilityAction> GetAreaGuideDelegates()
	{
		dlgtAreaGuide.Clear();
		dlgtAreaGuide[6] = dlgtAreaGuide[5] = dlgtAreaGuide[4] = new DelegateAbilityAction( ShowAreaGuideDefUp );
		dlgtAreaGuide[44] = dlgtAreaGuide[45] = dlgtAreaGuide[46] = new DelegateAbilityAction( ShowAreaGuideMeteoInvalid );
		dlgtAreaGuide[47] = dlgtAreaGuide[48] = dlgtAreaGuide[49] = new DelegateAbilityAction( ShowAreaGuideTrapRelease );
		dlgtAreaGuide[66] = dlgtAreaGuide[67] = dlgtAreaGuide[68] = new DelegateAbilityAction( ShowAreaGuideItemAbsorb );
		return dlgtAreaGuide;
	}

	/// <summary>
	/// Only ids 4–6 get setters. The other groups have no entry, and every search checks
	/// ContainsKey before calling, so nothing would run for them with this map.
	/// </summary>
	Dictionary<int, DelegateAbilityAction> GetSetBuffDelegates()
	{
		dlgtBuffSetter.Clear();
		dlgtBuffSetter[6] = new DelegateAbilityAction( SetAbilityAreaDefUpL );
		dlgtBuffSetter[5] = new DelegateAbilityAction( SetAbilityAreaDefUpM );
		dlgtBuffSetter[4] = new DelegateAbilityAction( SetAbilityAreaDefUpS );
		return dlgtBuffSetter;
	}

	/// <summary>
	/// Builds a new table on every call, mapping an ability id to offsets from the user's cell. For
	/// example, id 5 without bBoss gives (-1,0), (0,-1), (0,0), (0,1), (1,0), a five-cell plus.
	/// </summary>
	public static Dictionary<int, Number2[]> GetAreaOffsets( bool bBoss = false )
	{	//  abilityId, Number2[] [0]dx [1]dy
		Dictionary<int, Number2[]> areaOffset = new Dictionary<int, Number2[]>( 64, UnityUtility.IntComparer );
		// In this branch the smallest pattern is the block from (0,0) to (1,1), and larger ones
		// extend it on every side. For example, id 48 spans -1 to 2 on both axes, 16 cells.
		if ( bBoss )
		{
			// Ids 4–6 all cover the same four-cell block here, so their sizes differ only in the
			// other branch.
			areaOffset[6] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[5] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[4] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[44] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[45] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[46] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[49] = new Number2[] {
				new Number2(-2, -2), new Number2(-2, -1), new Number2(-2, 0), new Number2(-2, 1), new Number2(-2, 2), new Number2(-2, 3),
				new Number2(-1, -2), new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2), new Number2(-1, 3),
				new Number2(0, -2), new Number2(0, -1), new Number2(0, 0), new Number2(0, 1), new Number2(0, 2), new Number2(0, 3),
				new Number2(1, -2), new Number2(1, -1), new Number2(1, 0), new Number2(1, 1), new Number2(1, 2), new Number2(1, 3),
				new Number2(2, -2), new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2), new Number2(2, 3),
				new Number2(3, -2), new Number2(3, -1), new Number2(3, 0), new Number2(3, 1), new Number2(3, 2), new Number2(3, 3)
			};
			areaOffset[48] = new Number2[] {
				new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2),
				new Number2(0, -1), new Number2(0, 0), new Number2(0, 1), new Number2(0, 2),
				new Number2(1, -1), new Number2(1, 0), new Number2(1, 1), new Number2(1, 2),
				new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2)
			};
			areaOffset[47] = new Number2[] {
				new Number2(0, 0), new Number2(0, 1), 
				new Number2(1, 0), new Number2(1, 1)
			};
			// Id 68 is the 6x6 block from -2 to 3 with the central 0..1 block left out: 36 - 4 =
			// 32 cells.
			areaOffset[68] = new Number2[] {
				new Number2(-2, -2), new Number2(-2, -1), new Number2(-2, 0), new Number2(-2, 1), new Number2(-2, 2), new Number2(-2, 3),
				new Number2(-1, -2), new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2), new Number2(-1, 3),
				new Number2(0, -2), new Number2(0, -1), new Number2(0, 2), new Number2(0, 3),
				new Number2(1, -2), new Number2(1, -1), new Number2(1, 2), new Number2(1, 3),
				new Number2(2, -2), new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2), new Number2(2, 3),
				new Number2(3, -2), new Number2(3, -1), new Number2(3, 0), new Number2(3, 1), new Number2(3, 2), new Number2(3, 3)
			};
			areaOffset[67] = new Number2[] {
				new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2),
				new Number2(0, -1), new Number2(0, 2),
				new Number2(1, -1), new Number2(1, 2),
				new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2)
			};
			// Id 66 is the eight cells orthogonally touching the 0..1 block, with no corners and
			// no inner cells.
			areaOffset[66] = new Number2[] {
				new Number2(-1, 0), new Number2(-1, 1),
				new Number2(0, -1), new Number2(0, 2),
				new Number2(1, -1), new Number2(1, 2),
				new Number2(2, 0), new Number2(2, 1)
			};
		}
		else
		{
			// Sizes grow with id: 6 is the 3x3 square (9 cells), 5 the five-cell plus and 4 the
			// user cell alone.
			areaOffset[6] = new Number2[] {
				new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1),
				new Number2(0, -1), new Number2(0, 0), new Number2(0, 1),
				new Number2(1, -1), new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[5] = new Number2[] {
				new Number2(-1, 0),
				new Number2(0, -1), new Number2(0, 0), new Number2(0, 1),
				new Number2(1, 0)
			};
			areaOffset[4] = new Number2[] {
				new Number2(0, 0)
			};
			// 46 is 5x5 (25 cells), 45 is 3x3 (9) and 44 the centre cell alone; 49, 48 and 47
			// repeat that scale.
			areaOffset[46] = new Number2[] {
				new Number2(-2, -2), new Number2(-2, -1), new Number2(-2, 0), new Number2(-2, 1), new Number2(-2, 2),
				new Number2(-1, -2), new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2),
				new Number2(0, -2), new Number2(0, -1), new Number2(0, 0), new Number2(0, 1), new Number2(0, 2),
				new Number2(1, -2), new Number2(1, -1), new Number2(1, 0), new Number2(1, 1), new Number2(1, 2),
				new Number2(2, -2), new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2)
			};
			areaOffset[45] = new Number2[] {
				new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1),
				new Number2(0, -1), new Number2(0, 0), new Number2(0, 1),
				new Number2(1, -1), new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[44] = new Number2[] {
				new Number2(0, 0)
			};
			areaOffset[49] = new Number2[] {
				new Number2(-2, -2), new Number2(-2, -1), new Number2(-2, 0), new Number2(-2, 1), new Number2(-2, 2),
				new Number2(-1, -2), new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2),
				new Number2(0, -2), new Number2(0, -1), new Number2(0, 0), new Number2(0, 1), new Number2(0, 2),
				new Number2(1, -2), new Number2(1, -1), new Number2(1, 0), new Number2(1, 1), new Number2(1, 2),
				new Number2(2, -2), new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2)
			};
			areaOffset[48] = new Number2[] {
				new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1),
				new Number2(0, -1), new Number2(0, 0), new Number2(0, 1),
				new Number2(1, -1), new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[47] = new Number2[] {
				new Number2(0, 0)
			};
			// 68, 67 and 66 match the 5x5, the 3x3 and the plus but drop (0,0), giving 24, 8 and 4
			// cells.
			areaOffset[68] = new Number2[] {
				new Number2(-2, -2), new Number2(-2, -1), new Number2(-2, 0), new Number2(-2, 1), new Number2(-2, 2),
				new Number2(-1, -2), new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1), new Number2(-1, 2),
				new Number2(0, -2), new Number2(0, -1), new Number2(0, 1), new Number2(0, 2),
				new Number2(1, -2), new Number2(1, -1), new Number2(1, 0), new Number2(1, 1), new Number2(1, 2),
				new Number2(2, -2), new Number2(2, -1), new Number2(2, 0), new Number2(2, 1), new Number2(2, 2)
			};
			areaOffset[67] = new Number2[] {
				new Number2(-1, -1), new Number2(-1, 0), new Number2(-1, 1),
				new Number2(0, -1), new Number2(0, 1),
				new Number2(1, -1), new Number2(1, 0), new Number2(1, 1)
			};
			areaOffset[66] = new Number2[] {
				new Number2(-1, 0), 
				new Number2(0, -1), new Number2(0, 1),
				new Number2(1, 0)
			};
		}
		return areaOffset;
	}
	/// <summary>
	/// Passes -1 to HideAbilityRange; ShowFieldGuide calls this first so earlier marks are gone
	/// before new ones are drawn.
	/// </summary>
	public void ClearGuides()
	{
		fieldRoot.HideAbilityRange( -1 );
	}
	/// <summary>
	/// Marks every offset cell, occupied or not, for units on the currentTurn side only.
	/// Trap-release and item-absorb guides also need the unit's Uid to equal pickupUid, so with the
	/// default -1 only a unit whose Uid is -1 would show them.
	/// </summary>
	public void ShowFieldGuide(GameUtility.UnitStand currentTurn, int pickupUid = -1)
	{
		ClearGuides();
		Search(  currentTurn, areaGuideDelegates, true, true );
		SearchTrapRelease(currentTurn, areaGuideDelegates, true, true, pickupUid);
		SearchMeteoInvalid(currentTurn, areaGuideDelegates, true, true);
		SearchItemAbsorb(currentTurn, areaGuideDelegates, true, true, pickupUid);
	}
	public void HideFieldGuide()
	{
		ClearGuides();
	}
	/// <summary>
	/// Visits only occupied cells of living units of both sides, whatever the turn.
	/// AddAbDefPoint(1) is called once per covering same-side unit, so an ally inside two areas
	/// gets two calls. For id 6 the user's own (0,0) cell is visited too.
	/// </summary>
	public void SetAbilityBuff( GameUtility.UnitStand currentTurn ) {
		Search( currentTurn, setBuffDelegates, false, false );
	}
	/// <summary>
	/// Tries the abiFilterDef ids in order and uses only the first one the unit holds, breaking
	/// even when the offset table lacks that id. With ignoreEmptyGrids true the action is called on
	/// every offset cell with null units. With false it is called only where GetUnitController
	/// finds a unit, passing both user and target.
	/// </summary>
	void Search( GameUtility.UnitStand currentTurn, Dictionary<int, DelegateAbilityAction> actions, bool ignoreEmptyGrids, bool isGuideJudge )
	{
		//  アビリティ持ちを探す
		for ( int i = 0; i < 2; i++ )
		{
			List<UnitController> units = (i == 0)? unitRoot.GetPlayerUnits( false, false ) : unitRoot.GetEnemyUnits( false, false );
			for ( int j = 0; j < units.Count; j++ )
			{
				UnitController unit = units[ j ];

				if ( unit.Dead || unit.Grave ) continue;

				for ( int index = 0; index < abiFilterDef.Length; index++ )
				{
					int id = abiFilterDef[ index ];
					// This test does not depend on id, so a unit of the other side skips every id.
					if ( isGuideJudge && ( currentTurn != unit.Stand ) ) continue;

					if ( unit.HasAbility( id ) ) {
						// UnityUtility.isLarge on the unit size picks between the field root's
						// large-unit and normal offset tables.
						Dictionary<int, Number2[]> offsets = UnityUtility.isLarge( unit.Size )? fieldRoot.AbilityAreaOffsetLarge : fieldRoot.AbilityAreaOffset;
						if ( offsets.ContainsKey( id ) )
						{
							Number2[] areaOffsets = offsets[ id ];
							foreach ( Number2 areaOffset in areaOffsets )
							{
								// The unit's cell plus the offset gives the target; for example,
								// cell (3,4) with offset (-1,0) gives (2,4).
								Number2 unitCell = unitRoot.GetIndexFromUid( unit.Uid );
								if ( ignoreEmptyGrids )
								{	//  空きマス込みで判定
									if ( actions.ContainsKey( id ) )
									{
										actions[ id ]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, null, null, id );
									}
								}
								else
								{	//  空きマスには何もしない
									UnitController targetUnit = unitRoot.GetUnitController( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row );
									if ( targetUnit != null )
									{
										if ( actions.ContainsKey( id ) )
										{
											actions[ id ]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, unit, targetUnit, id );
										}
									}
								}
							}
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Same walk as Search for ids 44–46 but without the break, so a unit holding several of these
	/// ids triggers the action for each id's pattern.
	/// </summary>
	void SearchMeteoInvalid( GameUtility.UnitStand currentTurn, Dictionary<int, DelegateAbilityAction> actions, bool ignoreEmptyGrids, bool isGuideJudge )
	{
		//  隕石エリアリリース持ちを探す
		for ( int i = 0; i < 2; i++ )
		{
			List<UnitController> units = (i == 0) ? unitRoot.GetPlayerUnits( false, false ) : unitRoot.GetEnemyUnits( false, false );
			for ( int j = 0; j < units.Count; j++ )
			{
				UnitController unit = units[j];
				if ( unit.Dead || unit.Grave ) continue;

				for ( int index = 0; index < abiFilterMeteorInvalid.Length; index++ )
				{
					int id = abiFilterMeteorInvalid[index];
					if ( isGuideJudge && ( currentTurn != unit.Stand ) ) continue;

					if ( unit.HasAbility( id ) )
					{
						Dictionary<int, Number2[]> offsets = UnityUtility.isLarge( unit.Size ) ? fieldRoot.AbilityAreaOffsetLarge : fieldRoot.AbilityAreaOffset;
						if ( offsets.ContainsKey( id ) )
						{
							Number2[] areaOffsets = offsets[id];
							foreach ( Number2 areaOffset in areaOffsets )
							{
								Number2 unitCell = unitRoot.GetIndexFromUid( unit.Uid );
								if ( ignoreEmptyGrids )
								{	//  空きマス込みで判定
									if ( actions.ContainsKey( id ) )
									{
										actions[id]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, null, null, id );
									}
								}
								else
								{	//  空きマスには何もしない
									UnitController targetUnit = unitRoot.GetUnitController( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row );
									if ( targetUnit != null )
									{
										if ( actions.ContainsKey( id ) )
										{
											actions[id]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, unit, targetUnit, id );
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Like SearchMeteoInvalid, here for ids 47–49. It is limited to units whose Uid equals
	/// pickupUid, and in the ignoreEmptyGrids case it passes the user unit with a null target.
	/// </summary>
	void SearchTrapRelease( GameUtility.UnitStand currentTurn, Dictionary<int, DelegateAbilityAction> actions, bool ignoreEmptyGrids, bool isGuideJudge, int pickupUid )
	{
		//  罠エリアリリース持ちを探す
		for( int i = 0 ; i < 2 ; i++ ) {
			List<UnitController> units = (i == 0)? unitRoot.GetPlayerUnits( false, false ) : unitRoot.GetEnemyUnits( false, false );
			for( int j = 0 ; j < units.Count ; j++ ) {
				UnitController unit = units[ j ];
				if ( unit.Uid != pickupUid ) continue;
				if ( unit.Dead || unit.Grave ) continue;

				for( int index = 0 ; index < abiFilterTrapRelease.Length ; index++ ) {
					int id = abiFilterTrapRelease[ index ];
					if ( isGuideJudge && ( currentTurn != unit.Stand ) ) continue;

					if ( unit.HasAbility( id ) ) {
						Dictionary<int, Number2[]> offsets = UnityUtility.isLarge( unit.Size )? fieldRoot.AbilityAreaOffsetLarge : fieldRoot.AbilityAreaOffset;
						if ( offsets.ContainsKey( id ) ) {
							Number2[] areaOffsets = offsets[ id ];
							foreach ( Number2 areaOffset in areaOffsets )
							{
								Number2 unitCell = unitRoot.GetIndexFromUid(unit.Uid);
								if ( ignoreEmptyGrids ) {	//  空きマス込みで判定
									if ( actions.ContainsKey( id ) ) {
										actions[ id ]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row , unit, null, id );
									}
								} else {	//  空きマスには何もしない
									UnitController targetUnit = unitRoot.GetUnitController( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row );
									if ( targetUnit != null ) {
										if ( actions.ContainsKey( id ) ) {
											actions[ id ]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, unit, targetUnit, id );
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same walk and Uid filter as SearchTrapRelease, applied to ids 66–68.
	/// </summary>
	void SearchItemAbsorb( GameUtility.UnitStand currentTurn, Dictionary<int, DelegateAbilityAction> actions, bool ignoreEmptyGrids, bool isGuideJudge, int pickupUid )
	{
		//  アイテムエリアアブソーブ持ちを探す
		for ( int i = 0; i < 2; i++ )
		{
			List<UnitController> units = (i == 0) ? unitRoot.GetPlayerUnits( false, false ) : unitRoot.GetEnemyUnits( false, false );
			for ( int j = 0; j < units.Count; j++ )
			{
				UnitController unit = units[j];
				if ( unit.Uid != pickupUid ) continue;
				if ( unit.Dead || unit.Grave ) continue;

				for ( int index = 0; index < abiFilterItemAbsorb.Length; index++ )
				{
					int id = abiFilterItemAbsorb[index];
					if ( isGuideJudge && ( currentTurn != unit.Stand ) ) continue;

					if ( unit.HasAbility( id ) )
					{
						Dictionary<int, Number2[]> offsets = UnityUtility.isLarge( unit.Size ) ? fieldRoot.AbilityAreaOffsetLarge : fieldRoot.AbilityAreaOffset;
						if ( offsets.ContainsKey( id ) )
						{
							Number2[] areaOffsets = offsets[id];
							foreach ( Number2 areaOffset in areaOffsets )
							{
								Number2 unitCell = unitRoot.GetIndexFromUid( unit.Uid );
								if ( ignoreEmptyGrids )
								{	//  空きマス込みで判定
									if ( actions.ContainsKey( id ) )
									{
										actions[id]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, unit, null, id );
									}
								}
								else
								{	//  空きマスには何もしない
									UnitController targetUnit = unitRoot.GetUnitController( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row );
									if ( targetUnit != null )
									{
										if ( actions.ContainsKey( id ) )
										{
											actions[id]( unitCell.col + areaOffset.col, unitCell.row + areaOffset.row, unit, targetUnit, id );
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 罠エリアリリースのポジション情報リスト取得
	/// </summary>
	/// <returns></returns>
	public List<Number2> GetTrapReleasePosList()
	{
		// One list is reused: it is cleared on every call and the same instance is returned, so a
		// list taken from an earlier call is emptied by the next one.
		trapReleasePosList.Clear();

		// 罠エリアリリース持ちを探す
		for (int i = 0; i < 2; i++)
		{
			List<UnitController> units = (i == 0) ? unitRoot.GetPlayerUnits(false, false) : unitRoot.GetEnemyUnits(false, false);
			for (int j = 0; j < units.Count; j++)
			{
				UnitController unit = units[j];

				// 踏みオープンフィールドスキルをチェックしない場合
				if (unit.SkipCheckStompFieldSkill) continue;

				// Unlike the search methods, this pass does not test Dead, Grave, side or
				// pickupUid, and it walks every trap-release id a unit holds.
				for (int index = 0; index < abiFilterTrapRelease.Length; index++)
				{
					int id = abiFilterTrapRelease[index];

					// アビリティ持ち？
					if (unit.HasAbility(id))
					{
						//サイズの大きいユニット用のフィールドアビリティリストにアビリティ情報が入っているか？
						Dictionary<int, Number2[]> offsets = UnityUtility.isLarge(unit.Size) ? fieldRoot.AbilityAreaOffsetLarge : fieldRoot.AbilityAreaOffset;
						if (offsets.ContainsKey(id))
						{
							Number2[] areaOffsets = offsets[id];

							Number2 retPos = new Number2();

							for (int k = 0; k < areaOffsets.Length; k++)
							{
								Number2 areaOffset = areaOffsets[k];
								Number2 abilityPos = unitRoot.GetIndexFromUid(unit.Uid);
								
								retPos.col = abilityPos.col + areaOffset.col;
								retPos.row = abilityPos.row + areaOffset.row;

								// Cells outside 0..F_COL-1 or 0..F_ROW-1 are skipped before the
								// field skill lookup; for example, column 0 with offset -2 gives
								// -2 and is dropped.
								if (retPos.col < 0 || retPos.col >= GamePlayManager.F_COL) continue;
								if (retPos.row < 0 || retPos.row >= GamePlayManager.F_ROW) continue;

								FieldSkillController fs = fieldRoot.GetFieldSkillController(retPos.col, retPos.row);
								if (fs != null)
								{
									// フィールドスキルにデータが入っているか？
									var skillData = MasterManager.Instance.GetSkill(fs.Id);
									// A cell is added only if it has a field skill controller
									// whose Id resolves in the master skill data. A cell covered
									// by several areas or ids is added once per area, with no
									// de-duplication.
									if (skillData != null)
									{
										// 情報をリストに追加
										trapReleasePosList.Add(retPos);
									}
								}
							}
						}
					}
				}
			}
		}

		return trapReleasePosList;
	}

	/// <summary>
	/// ディフェンスアップアビリティ（Ｌ）の処理
	/// </summary>
	void SetAbilityAreaDefUpL( int col, int row, UnitController userUnit, UnitController targetUnit, int abid )
	{
		// Both units are non-null here when called from Search with ignoreEmptyGrids false,
		// because the target is checked and the user is the searched unit.
		if ( userUnit.Stand == targetUnit.Stand )
		{
			targetUnit.AddAbDefPoint( 1 );
		}
	}

	/// <summary>
	/// ディフェンスアップアビリティ（Ｍ）の処理
	/// </summary>
	void SetAbilityAreaDefUpM( int col, int row, UnitController userUnit, UnitController targetUnit, int abid )
	{
		// L, M and S add the same single point; they differ only in how many cells their offset
		// patterns cover.
		if ( userUnit.Stand == targetUnit.Stand )
		{
			targetUnit.AddAbDefPoint( 1 );
		}
	}

	/// <summary>
	/// ディフェンスアップアビリティ（Ｓ）の処理
	/// </summary>
	void SetAbilityAreaDefUpS( int col, int row, UnitController userUnit, UnitController targetUnit, int abid )
	{
		if ( userUnit.Stand == targetUnit.Stand )
		{
			targetUnit.AddAbDefPoint( 1 );
		}
	}


	/// <summary>
	/// ディフェンスアップ範囲ガイド設定
	/// </summary>
	void ShowAreaGuideDefUp( int col, int row, UnitController userUnit, UnitController targetUnit, int abid )
	{
		//	味方にのみガイド表示
		if ( userUnit == null && targetUnit == null )
		{
			// Guide mode passes both units as null, so every offset cell is marked; with real
			// units only same-side targets are marked.
			fieldRoot.ShowAbillityRange( col, row, abid );
		}
		else if ( userUnit.Stand == targetUnit.Stand )
		{
			fieldRoot.ShowAbillityRange( col, row, abid );
		}
	}

	/// <summary>
	/// 罠リリース範囲ガイド設定
	/// </summary>
	void ShowAreaGuideTrapRelease( int col, int row, UnitController userUnit, UnitController targetUnit, int abid )
	{
		// Marks the cell without any unit or side test, passing the ability id along.
		fieldRoot.ShowAbillityRange( col, row, abid );
	}

	/// <summary>
	/// 隕石カット範囲ガイド設定
	/// </summary>
	void ShowAreaGuideMeteoInvalid( int col, int row, UnitController userUnit, UnitController targetUnit, int abid )
	{
		fieldRoot.ShowAbillityRange( col, row, abid );
	}

	/// <summary>
	/// アイテム吸収範囲ガイド設定
	/// </summary>
	void ShowAreaGuideItemAbsorb(int col, int row, UnitController userUnit, UnitController targetUnit, int abid)
	{
		fieldRoot.ShowAbillityRange(col, row, abid);
	}

	// member 
	private UnitRootController unitRoot;
	private FieldRootController fieldRoot;
	/// <summary>
	/// Preallocated map that GetAreaGuideDelegates clears and fills; areaGuideDelegates refers to
	/// this same object.
	/// </summary>
	Dictionary<int, DelegateAbilityAction> dlgtAreaGuide = new Dictionary<int, DelegateAbilityAction>( 32, UnityUtility.IntComparer );
	/// <summary>
	/// Preallocated map that GetSetBuffDelegates clears and fills; setBuffDelegates refers to this
	/// same object.
	/// </summary>
	Dictionary<int, DelegateAbilityAction> dlgtBuffSetter = new Dictionary<int, DelegateAbilityAction>( 8, UnityUtility.IntComparer );
	Dictionary<int, DelegateAbilityAction> areaGuideDelegates;
	Dictionary<int, DelegateAbilityAction> setBuffDelegates;
	/// <summary>
	/// Id lists for each group, highest id first, set in the constructor.
	/// </summary>
	int[] abiFilterDef;
	int[] abiFilterTrapRelease;
	int[] abiFilterMeteorInvalid;
	int[] abiFilterItemAbsorb;

	//  アビリティ範囲攻撃処理で使用（アビリティを発動するユニットを所有します）
	private int[,] currentActiveRange = new int[ GamePlayManager.F_COL, GamePlayManager.F_ROW ];

	/// <summary>
	/// 罠エリアリリースのポジション情報リスト
	/// </summary>
	private List<Number2> trapReleasePosList = new List<Number2>();

	// Delegate
	delegate void DelegateAbilityAction( int row, int col, UnitController userUnit, UnitController targetUnit, int abid );
	delegate Number2 DelegateGetAreaOffsets( int abid );
}
