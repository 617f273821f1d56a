/// <summary>
/// Pairs a unit with an index, returning its attack range for that index.
/// </summary>
public class AIUnit
{
	public UnitController	unit;
	public int				index;

	public AIUnit(UnitController unit, int index)
	{
		this.unit = unit;
		this.index = index;
	}

	public int[,] GetAtkRange()
	{
		return unit.GetAtkRange(index);
	}
}
