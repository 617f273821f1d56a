/// <summary>
/// Accepts only seeded units whose current grid position is column 1, row 0, giving one result each
/// with zero in the last two arguments. It returns null when none match, and the overload that
/// takes results always returns null.
/// </summary>
public sealed class GameAITutorial01 : GameAI
{
	public GameAITutorial01()
	{
	}

	public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
	{
		System.Collections.Generic.List<GameAIResult> results = null;

		foreach ( var q in seeds ) {
			var ix = GetCurrentIndex(q.unit.Uid, units);
			if ( ix.col != 1 || ix.row != 0 )
				continue;

			if ( results == null )
				results = new System.Collections.Generic.List<GameAIResult>();
			results.Add( new GameAIResult(q.unit, ix.col, ix.row, 0, 0) );
		}

		return results == null ? null :results.ToArray();
	}

	public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
	{
		return null;
	}
}
