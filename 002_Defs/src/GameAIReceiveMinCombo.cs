/*
 * Chooses moves that leave the stand side taking the fewest hits from opposing units. Search
 * mirrors GameAINoCombo's: it scores a simulated grid by the most hits on any one stand unit
 * (combo) and by the number of stand units hit (count). Moves with no hits at all are discarded.
 * Among the rest the lowest combo wins, then the lowest count, and ties are kept together. Both
 * overloads return null if every move was discarded.
 */
using UnityEngine;

using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIReceiveMinCombo : GameAI
{
	/// <summary>
	/// Moves whose combo is below this are dropped, so a move where nothing is hit is never chosen.
	/// </summary>
	private static readonly int ComboMin = 1;

	/// <summary>
	/// Like the other ResultContainers but also stores count; dmg is recorded but never compared.
	/// </summary>
	private struct ResultContainer
	{
		public List<GameAIResult> results;
		public Dmg	dmg;
		public int	combo;
		public int	count;

		private bool isEmpty;

		public ResultContainer( Dmg dmg, int combo, int count ) {
			this.dmg = dmg;
			this.combo = combo;
			this.count = count;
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
				empty.count = 0;
				empty.isEmpty = true;
				
				return empty;
			}
		}

		public bool IsEmpty {
			get { return isEmpty; }
		}
	}
	
	public GameAIReceiveMinCombo() {
	}
	
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units ) {
		var resultContainer = ResultContainer.Empty;

		foreach( var s in seeds ) {
			var idx = GetCurrentIndex( s.unit.Uid, units );
			// Passes false to GetCanMoveArea where the other filters pass true.
			var moveArea = GetCanMoveArea( s.moveRange, s.unit, units, false );
			for( int c = 0; c < GamePlayManager.F_COL; ++c ) {
				for( int r = 0; r < GamePlayManager.F_ROW; ++r ) {
					if( !moveArea[c,r] ) continue;

					var work_units = CopyUnits( units );
					MoveUnits( work_units, idx.col, idx.row, c, r, s.unit.Size );

					var dmg = new Dmg(0);
					var combo = 0;
					var count = 0;
					Search( work_units, ref dmg, ref combo, ref count );
					
					//コンボ数が１未満だったら処理しない
					if( combo < ComboMin ) continue;
	
					if( resultContainer.IsEmpty ) {
						resultContainer = new ResultContainer( dmg, combo, count );
						resultContainer.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
					}
					else {
						// Equal combo: a higher count is skipped, a lower count replaces the
						// bucket, and an equal count is appended; e.g. with the best at combo 2
						// count 3, a combo 2 count 1 move replaces it, and a later combo 2 count 3
						// move is then skipped.
						if( resultContainer.combo == combo ) {
							if( resultContainer.count < count ) continue;
							if( resultContainer.count > count ) resultContainer = new ResultContainer( dmg, combo, count );
							resultContainer.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
						else if( combo < resultContainer.combo ) {
							// A lower combo always wins regardless of count, and a higher combo is
							// ignored.
							resultContainer = new ResultContainer( dmg, combo, count );
							resultContainer.Attach( new GameAIResult( s.unit, idx.col, idx.row, c, r ) );
						}
					}
				}
			}
		}

		return resultContainer.IsEmpty ? null: resultContainer.results.ToArray();
	}
	
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units ) {
		var resultContainer = ResultContainer.Empty;

		foreach( GameAIResult result in seeds ) {
			var work_units = CopyUnits( units );
			MoveUnits( work_units, result.fromIndex.col, result.fromIndex.row, result.toIndex.col, result.toIndex.row, result.unit.Size );
			
			var dmg = new Dmg(0);
			var combo = 0;
			var count = 0;
			Search( work_units, ref dmg, ref combo, ref count );

			//コンボ数が１未満だったら処理しない
			if( combo < ComboMin ) continue;

			if( resultContainer.IsEmpty ) {
				resultContainer = new ResultContainer( dmg, combo, count );
				resultContainer.Attach( result );
			}
			else {
				// Same ranking as the seed overload, keeping the given result objects.
				if( resultContainer.combo == combo ) {
					if( resultContainer.count < count ) continue;
					if( resultContainer.count > count ) resultContainer = new ResultContainer( dmg, combo, count );
					resultContainer.Attach( result );
				}
				else if( combo < resultContainer.combo ) {
					resultContainer = new ResultContainer( dmg, combo, count );
					resultContainer.Attach( result );
				}
			}
		}
		
		return resultContainer.IsEmpty ? null: resultContainer.results.ToArray();
	}
	
	/// <summary>
	/// Each stand unit is a target, attacked by opposing neighbours with AttackOK whose atkRange
	/// cell cmp[i] points back at it; pivot and cmp pair the offsets as in GameAINoCombo.Search.
	/// </summary>
	private void Search( AIUnit[,] units, ref Dmg dmg, ref int combo, ref int count ) {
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
				var unit = units[c,r];
				
				if( unit == null || unit.unit.Stand != stand ) continue;
				
				var target = unit.unit;

				for( int i = 0; i < 8; ++i )
				{
					int nextC = c +pivot[i,0];
					int nextR = r +pivot[i,1];
					
					if( !GamePlayManager.IsInArea( nextC, nextR ) ) continue;

					var enemy = units[nextC, nextR];
					
					if( enemy == null || enemy.unit.Stand == stand || !enemy.unit.AttackOK ) continue;

					int[,] atkRange = enemy.GetAtkRange();
					if( atkRange[cmp[i,0],cmp[i,1]] > 0 ) {
						// The damage summed here is the expected damage that opposing units deal
						// to stand units.
						dmg = dmg + enemy.unit.GetExpectDmg( target.Attr, target.Sub1Attr, target.Sub1AttrLv, target.Sub2Attr, target.Sub2AttrLv );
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
		
		// count is how many distinct stand units are hit and combo is the most hits on one of
		// them; e.g. two hits on A and one on B give count 2, combo 2.
		count = damageTimesMap.Count;
		foreach( var val in damageTimesMap.Values ) {
			if( val > combo ) combo = val;
		}
	}
}
