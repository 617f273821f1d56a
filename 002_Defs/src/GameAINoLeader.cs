/*
 * Keeps only moves after which no unit on the stand side is placed to attack the opposing leader.
 * Search finds the leader's cell, counts the adjacent attackers that face it and sums their
 * expected damage. A move passes when both the damage and the count are zero. When
 * GetPlayerUnitNum reports fewer than two, the seed overload returns null and the result overload
 * hands its input back unchanged; otherwise both return null when no move passes.
 */
using UnityEngine;

using System.Collections.Generic;
using static GameUtility;

//敵リーダーに攻撃出来ない位置に移動
public sealed class GameAINoLeader : GameAI
{
	/// <summary>
	/// Same shape as the other ResultContainers, but here only zero scores are ever stored, so dmg
	/// and combo never differ within it.
	/// </summary>
	private struct ResultContainer
	{
		public List<GameAIResult> results;
		public Dmg	dmg;
		public int	combo;

		private bool isEmpty;
		
		public ResultContainer( Dmg dmg, int combo ) {
			this.dmg = dmg;
			this.combo = combo;
			results = new List<GameAIResult>( 64 );
			isEmpty = false;
		}
		
		public void Attach( GameAIResult result ) {
			results.Add( result );
		}
		
		public static ResultContainer Empty {
			get {
				ResultContainer empty;
				empty.results = null;
				empty.dmg = new Dmg( 0 );
				empty.combo = 0;
				empty.isEmpty = true;
				
				return empty;
			}
		}

		public bool IsEmpty {
			get { return isEmpty; }
		}
	}
	
	public GameAINoLeader() {
	}
	
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units ) {
		//プレイヤーのユニット数が１つだったら処理しない
		if( GetPlayerUnitNum( units ) < 2 ) return null;
		
		ResultContainer noMatters = ResultContainer.Empty;
		
		foreach( var s in seeds ) {
			var idx = GetCurrentIndex( s.unit.Uid, units );
			var moveArea = GetCanMoveArea( s.moveRange, s.unit, units, true );
			for( int c = 0; c < GamePlayManager.F_COL; ++c ) {
				for( int r = 0; r < GamePlayManager.F_ROW; ++r ) {
					if( !moveArea[c,r] ) continue;

					var work_units = CopyUnits( units );
					MoveUnits( work_units, idx.col, idx.row, c, r, s.unit.Size );

					var dmg = new Dmg(0);
					var combo = 0;
					Search( work_units, ref dmg, ref combo );
	
					// Both branches test the same condition; the else branch only creates the list
					// on the first passing move.
					if( !noMatters.IsEmpty ) {
						if( dmg.IsZero && combo == 0 ) {
							noMatters.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
					}
					else {
						if( dmg.IsZero && combo == 0 ) {
							noMatters = new ResultContainer( dmg, combo );
							noMatters.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
					}
				}
			}
		}

		return noMatters.IsEmpty ? null: noMatters.results.ToArray();
	}
	
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units ) {
		// Unlike the seed overload, which returns null in this case, the given results pass
		// through unfiltered here.
		if( GetPlayerUnitNum( units ) < 2 ) return seeds;

		var noMatters = ResultContainer.Empty;
		foreach( GameAIResult result in seeds ) {
			var work_units = CopyUnits( units );
			MoveUnits( work_units, result.fromIndex.col, result.fromIndex.row, result.toIndex.col, result.toIndex.row, result.unit.Size );

			var dmg = new Dmg(0);
			var combo = 0;
			Search( work_units, ref dmg, ref combo );

			if( !noMatters.IsEmpty ) {
				if( dmg.IsZero && combo == 0 ) {
					noMatters.Attach( result );
				}
			}
			else {
				if( dmg.IsZero && combo == 0 ) {
					noMatters = new ResultContainer( dmg, combo );
					noMatters.Attach( result );
				}
			}
		}
		
		return noMatters.IsEmpty ? null: noMatters.results.ToArray();
	}

	private void Search( AIUnit[,] units, ref Dmg dmg, ref int combo ) {
		// Scans for the first cell holding an opposing unit flagged Leader. Cells whose index is
		// not 0 are skipped. The outer loop condition ends the scan once a leader is found,
		// because break only leaves the inner loop.
		var leader = GameUtility.Number2.Empty;
		for( int c = 0; c < GamePlayManager.F_COL && leader.IsEmpty; ++c )
		{
			for( int r = 0; r < GamePlayManager.F_ROW; ++r )
			{
				var unit = units[c,r];
				if( unit == null || unit.index != 0 ) continue;
				
				if( unit.unit.Stand != stand && unit.unit.Leader ) {
					leader = new GameUtility.Number2( c, r );
					break;
				}
			}
		}
	
		// pivot and cmp pair each neighbour offset with the atkRange cell that points from that
		// neighbour back to the leader, as in GameAINoCombo.Search.
		int[,] pivot = new int[,]{ { -1, -1 },
		                           { -1,  0 },
		                           { -1,  1 },
		                           {  0, -1 },
		                           {  0,  1 },
		                           {  1, -1 },
		                           {  1,  0 },
		                           {  1,  1 } };
		int[,] cmp = new int[,]{ { 2, 2 },
		                         { 2, 1 },
		                         { 2, 0 },
		                         { 1, 2 },
		                         { 1, 0 },
		                         { 0, 2 },
		                         { 0, 1 },
		                         { 0, 0 } };
		
		// With no leader found, dmg and combo stay at the zeros the callers pass in, so the move
		// passes.
		if( !leader.IsEmpty && units[leader.col,leader.row] != null ) {
			var target = units[leader.col,leader.row].unit;
			for( int i = 0; i < 8; ++i ) {
				int nextC = leader.col +pivot[i,0];
				int nextR = leader.row +pivot[i,1];
				
				if( !GamePlayManager.IsInArea( nextC, nextR ) ) continue;

				var friendly = units[nextC, nextR];
				
				if( friendly == null || friendly.unit.Stand != stand || !friendly.unit.AttackOK ) continue;
				
				var unit = friendly.unit;

				int[,] atkRange = friendly.GetAtkRange();
				int l = atkRange[cmp[i,0],cmp[i,1]];

				if( l > 0 ) {
					dmg = dmg + unit.GetExpectDmg( target.Attr, target.Sub1Attr, target.Sub1AttrLv, target.Sub2Attr, target.Sub2AttrLv );
					// combo here counts attackers on the leader, not hits per unit; e.g. two
					// adjacent attackers facing it give combo 2.
					combo = combo +1;
				}
			}
		}
	}
}
