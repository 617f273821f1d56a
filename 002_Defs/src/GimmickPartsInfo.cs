/// <summary>
/// Holds one gimmick shot's target cell, shot index (constructor argument _s), gid, type and unit
/// HP.
/// </summary>
public struct GimmickPartsInfo
{
	public int col;

	public int row;

	public int shootIndex;

	public int gid;

	public int type;

	public long unit_hp;

	public GimmickPartsInfo(int _type, int _id, int _s, int _col, int _row, long _unit_hp)
	{
		this.col = _col;
		this.row = _row;
		this.shootIndex = _s;
		this.type = _type;
		this.gid = _id;
		this.unit_hp = _unit_hp;
	}
}
