/// <summary>
/// Bits of skill parameters.
/// </summary>
public static class Constants
{
	public static class Skill
	{
		/// <summary>
		/// prm3 of a detach skill (cid 6): one bit a BuffType (1 &lt;&lt; value), as
		/// UnitController.ReceiveDetachBuff reads it.
		/// </summary>
		public enum Cid6Prm3
		{
			AtkDown = 1 << (int)BuffType.DmgDown,
			AtkUp = 1 << (int)BuffType.DmgUp,
			DefUp = 1 << (int)BuffType.DefInc,
			DefDown = 1 << (int)BuffType.DefDec,
		}

		/// <summary>
		/// prm4 of a detach skill (cid 6): what it clears besides buffs, as
		/// UnitController.ReceiveDetachBuff reads it.
		/// </summary>
		public enum Cid6Prm4
		{
			NoneBind = 1 << 2,
			NoneCharge = 1 << 3,
		}
	}
}
