/*
 * Offers every reachable cell of every seed, except the unit's current cell, as a result, without
 * scoring or filtering. If no seed can move, it returns a single stay-in-place result for the
 * first seed instead, so the returned array is never empty. The result overload returns its input
 * unchanged.
 */
using UnityEngine;

using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIRandom : GameAI
{
    public GameAIRandom() {
    }
    
    public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units ) {
    	List<GameAIResult> advice = new List<GameAIResult>();
    	foreach( var s in seeds ) {
    		var idx = GetCurrentIndex( s.unit.Uid, units );
    		
    		var moveArea = GetCanMoveArea( s.moveRange, s.unit, units, true );
    		
    		for( int c = 0; c < GamePlayManager.F_COL; ++c ) {
    			for( int r = 0; r < GamePlayManager.F_ROW; ++r ) {
    				if( c == idx.col && r == idx.row ) continue;
    				if( !moveArea[c,r] ) continue;
    				
					if( advice.Count < 1 || idx.col != c || idx.row != r ) {
    					advice.Add( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
    				}
    			}
    		}
    	}

		if( advice.Count == 0 ) {
			//移動しなかった時のIDをコピー
			var idx = GetCurrentIndex( seeds[0].unit.Uid, units );
			advice.Add( new GameAIResult( seeds[0].unit, idx.col, idx.row, idx.col, idx.row ) );
		}

        return advice.ToArray();
    }
    
    public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units ) {
		//本来、ここは１つのユニット分の結果が返されるもの
		//特に考慮する必要もないので、そのまま返す
		return seeds;
    }
}
