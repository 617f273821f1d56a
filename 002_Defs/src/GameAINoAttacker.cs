/*
 * Filters candidate moves down to those after which no unit on the stand side can hit an opposing
 * unit. The first DoAction builds candidates from each seed's reachable cells, and the second
 * re-checks results that were already made. Both apply the move to a copied grid through CopyUnits
 * and MoveUnits, then ask Search whether any attack exists. Both return null rather than an empty
 * array when no move survives.
 */
using UnityEngine;

using System.Collections.Generic;
using static GameUtility;

public sealed class GameAINoAttacker : GameAI
{
	public GameAINoAttacker() {
	}
	
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units ) {
		List<GameAIResult> results = null;
		foreach( var s in seeds ) {
			var idx = GetCurrentIndex( s.unit.Uid, units );
			var moveArea = GetCanMoveArea( s.moveRange, s.unit, units, true );
			for( int c = 0; c < GamePlayManager.F_COL; ++c ) {
				for( int r = 0; r < GamePlayManager.F_ROW; ++r ) {
					if( !moveArea[c,r] ) continue;

					var work_units = CopyUnits( units );
					MoveUnits( work_units, idx.col, idx.row, c, r, s.unit.Size );

					// A move is dropped as soon as any attack is possible afterwards; the move is
					// applied only to work_units, not to units.
					if( Search( work_units ) ) continue;

					if( results == null ) results = new List<GameAIResult>( 64 );
					results.Add( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
				}
			}
		}

		return results != null ? results.ToArray(): null;
	}
	
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units ) {
		List<GameAIResult> results = null;
		foreach( GameAIResult result in seeds ) {
			var work_units = CopyUnits( units );
			MoveUnits( work_units, result.fromIndex.col, result.fromIndex.row, result.toIndex.col, result.toIndex.row, result.unit.Size );
			if( Search( work_units ) ) continue;

			if( results == null ) results = new List<GameAIResult>();
			results.Add( result );
		}

		return results != null ? results.ToArray(): null;
	}

	/// <summary>
	/// Returns true on the first attack found and false only after every cell and direction has
	/// been checked.
	/// </summary>
	private bool Search( AIUnit[,] units ) {
		for( int c = 0; c < GamePlayManager.F_COL; ++c ) {
			for( int r = 0; r < GamePlayManager.F_ROW; ++r ) {
				var unit = units[c,r];
				if( unit == null || unit.unit.Stand != stand || !unit.unit.AttackOK ) continue;

				int[,] atkRange = unit.GetAtkRange();
				for( int ix = 0; ix < 3; ++ix ) {
					for( int iy = 0; iy < 3; ++iy ) {
						if( ix == 1 && iy == 1 ) continue;
	
						int l = atkRange[ix,iy];
						if( l < 1 ) continue;
	
						// The attack lands exactly l cells out in direction (ix-1, iy-1); e.g. a
						// unit at (3,4) with atkRange[2,1] = 2 reaches (5,4), and the cell between
						// is not checked.
						int nextC = c +(ix -1) *l;
						int nextR = r +(iy -1) *l;
						if( !GamePlayManager.IsInArea( nextC, nextR ) ) continue;
	
						var target = units[nextC, nextR];
						if( target == null || target.unit.Stand == stand || target.unit.Uid == unit.unit.Uid ) continue;
	
						return true;
					}
				}
			}
		}

		return false;
	}
}
