/*
 * Picks moves by how many hits the stand side would land on the single most-hit opposing unit,
 * which Search returns as combo, with total expected damage as the tiebreak. Each candidate move
 * is simulated on a copied grid, scored by Search and sorted into one of three ResultContainer
 * buckets: exactly one hit, no hits, or more than one. The one-hit bucket wins if it holds
 * anything, then the no-hit bucket, then the multi-hit bucket. Null comes back only when there was
 * no candidate at all.
 */
using UnityEngine;

using System.Collections.Generic;
using static GameUtility;

//コンボ数を１以下にする
//他により武器の属性有利が出来、コンボが生成される場合
//　より与ダメの大きくなる位置
//出来ない場合
//　より被コンボ小さくなる位置
public sealed class GameAINoCombo : GameAI
{
	/// <summary>
	/// Holds the best score seen so far in a bucket together with every move tied at it. Because it
	/// is a struct, the list reference is shared by its copies, and each constructor call starts a
	/// fresh list. Empty has a null list, so callers always construct an instance before calling
	/// Attach.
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
	
	public GameAINoCombo() {
	}
	
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units ) {
		ResultContainer comboNotExist   = ResultContainer.Empty;
		ResultContainer comboMinNotExist= ResultContainer.Empty;
		ResultContainer comboMinExist   = ResultContainer.Empty;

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

					// Exactly one hit: keep the moves with the highest total damage and append
					// ties; e.g. a move with dmg 30 followed by one with dmg 50 replaces the
					// bucket with the 50 move.
					if( combo == 1 ) {
						if( comboNotExist.IsEmpty ) {
							comboNotExist = new ResultContainer( dmg, combo );
							comboNotExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
						else if( comboNotExist.dmg == dmg ) {
							comboNotExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
						else if( dmg > comboNotExist.dmg ) {
							comboNotExist = new ResultContainer( dmg, combo );
							comboNotExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
					}
					else if( combo < 1 ) {
						//コンボが成立しない時はそのまま
						if( comboMinNotExist.IsEmpty ) {
							// With no hits dmg stays zero, so every such move is kept without
							// comparison.
							comboMinNotExist = new ResultContainer( dmg, combo );
							comboMinNotExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
						else {
							comboMinNotExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
					}
					else {
						// Several hits: keep the lowest combo, then the lowest damage; e.g. combo
						// 3 dmg 40 is replaced by combo 2 dmg 60, and a later combo 2 dmg 20
						// replaces that in turn.
						if( comboMinExist.IsEmpty ) {
							comboMinExist = new ResultContainer( dmg, combo );
							comboMinExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
						else if( comboMinExist.combo == combo && comboMinExist.dmg == dmg ) {
							//comboとdmgが同じ時に含める
							comboMinExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
						else if( combo < comboMinExist.combo || ( combo == comboMinExist.combo && dmg < comboMinExist.dmg ) ) {
							comboMinExist = new ResultContainer( dmg, combo );
							comboMinExist.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
					}
				}
			}
		}
		// Bucket priority alone decides the answer; the other buckets' scores are not compared.
		if( !comboNotExist.IsEmpty ) {
			return comboNotExist.results.ToArray();
		}
		if( !comboMinNotExist.IsEmpty ) {
			return comboMinNotExist.results.ToArray();
		}
		if( !comboMinExist.IsEmpty ) {
			return comboMinExist.results.ToArray();
		}
		return null;
	}
	
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units ) {
		ResultContainer comboNotExist   = ResultContainer.Empty;
		ResultContainer comboMinNotExist= ResultContainer.Empty;
		ResultContainer comboMinExist   = ResultContainer.Empty;
		foreach( GameAIResult result in seeds ) {
			var work_units = CopyUnits( units );
			MoveUnits( work_units, result.fromIndex.col, result.fromIndex.row, result.toIndex.col, result.toIndex.row, result.unit.Size );
			
			var dmg = new Dmg(0);
			var combo = 0;
			Search( work_units, ref dmg, ref combo );

			// Same bucketing as the seed overload, but the given result objects are kept instead
			// of new ones being built.
			if( combo == 1 ) {
				if( comboNotExist.IsEmpty ) {
					comboNotExist = new ResultContainer( dmg, combo );
					comboNotExist.Attach( result );
				}
				else if( comboNotExist.dmg == dmg ) {
					comboNotExist.Attach( result );
				}
				else if( dmg > comboNotExist.dmg ) {
					comboNotExist = new ResultContainer( dmg, combo );
					comboNotExist.Attach( result );
				}
			}
			else if( combo < 1 ) {
				//コンボが成立しない時はそのまま
				if( comboMinNotExist.IsEmpty ) {
					comboMinNotExist = new ResultContainer( dmg, combo );
					comboMinNotExist.Attach( result );	
				}
				else {
					comboMinNotExist.Attach( result );	
				}
			}
			else {
				if( comboMinExist.IsEmpty ) {
					comboMinExist = new ResultContainer( dmg, combo );
					comboMinExist.Attach( result );
				}
				else if( comboMinExist.combo == combo && comboMinExist.dmg == dmg ) {
					//同じ時は含める
					comboMinExist.Attach( result );
				}
				else if( combo < comboMinExist.combo || ( combo == comboMinExist.combo && dmg < comboMinExist.dmg ) ) {
					comboMinExist = new ResultContainer( dmg, combo );
					comboMinExist.Attach( result );
				}
			}
		}
		if( !comboNotExist.IsEmpty ) {
			return comboNotExist.results.ToArray();
		}
		if( !comboMinNotExist.IsEmpty ) {
			return comboMinNotExist.results.ToArray();
		}
		if( !comboMinExist.IsEmpty ) {
			return comboMinExist.results.ToArray();
		}
		return null;
	}
	
	/// <summary>
	/// Adds each attack's expected damage into dmg and raises combo to the largest number of hits
	/// on any one opposing unit, counted by Uid. Only attackers adjacent to the target count, and
	/// combo is raised only above its incoming value.
	/// </summary>
	private void Search( AIUnit[,] units, ref Dmg dmg, ref int combo ) {
		// pivot[i] is the offset from the target to a neighbour, and cmp[i] is the atkRange cell
		// pointing from that neighbour back to the target; e.g. pivot {-1,-1} puts the attacker at
		// (c-1, r-1), so it must attack toward (+1,+1), which is atkRange[2,2].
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
		var damageTimesMap = new Dictionary<int, int>( UnityUtility.IntComparer );
		for( int c = 0; c < GamePlayManager.F_COL; ++c )
		{
			for( int r = 0; r < GamePlayManager.F_ROW; ++r )
			{
				var enemy = units[c,r];
				
				if( enemy == null || enemy.unit.Stand == stand ) continue;
				
				var target = enemy.unit;

				for( int i = 0; i < 8; ++i )
				{
					int nextC = c +pivot[i,0];
					int nextR = r +pivot[i,1];
					
					if( !GamePlayManager.IsInArea( nextC, nextR ) ) continue;

					var friendly = units[nextC, nextR];
					
					if( friendly == null || friendly.unit.Stand != stand || !friendly.unit.AttackOK ) continue;
					
					var unit = friendly.unit;

					int[,] atkRange = friendly.GetAtkRange();

					// Any positive range counts, but only the adjacent cell is examined, so a
					// range longer than one makes no difference here.
					int l = atkRange[cmp[i,0],cmp[i,1]];
					
					if( l > 0 ) {
						dmg = dmg + unit.GetExpectDmg( target.Attr, target.Sub1Attr, target.Sub1AttrLv, target.Sub2Attr, target.Sub2AttrLv );
						if( damageTimesMap.ContainsKey( target.Uid ) ) {
							damageTimesMap[target.Uid]++;
						}
						else {
							damageTimesMap.Add( target.Uid, 1 );
						}
					}
				}
			}
		}
		
		// e.g. two attackers on unit A and one on unit B give combo 2.
		foreach( var val in damageTimesMap.Values ) {
			if( val > combo ) combo = val;
		}
	}
}
