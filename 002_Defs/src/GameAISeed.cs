/// <summary>
/// Holds a unit together with its own move-range array, filled cell by cell from the given grid,
/// which must span at least F_COL by F_ROW.
/// </summary>
public class GameAISeed
{
	public UnitController unit;
	public MoveRangeHelper.MoveAREA[,] moveRange = new MoveRangeHelper.MoveAREA[GamePlayManager.F_COL, GamePlayManager.F_ROW];

	public GameAISeed(UnitController unit, MoveRangeHelper.MoveAREA[,] moveRange)
	{
		this.unit = unit;
		for ( int i = 0 ; i < GamePlayManager.F_COL ; ++i )
			for ( int j = 0 ; j < GamePlayManager.F_ROW ; ++j )
				this.moveRange[i, j] = moveRange[i, j];
	}
}
