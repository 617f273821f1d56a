/*
 * Holds one reward entry and converts it to unmanaged form. Save writes a fixed header into a
 * RewardStab, plus a nested unit record when one is present. Load reads the header and then the
 * optional unit from a byte array, in that order.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
public class RewardModel
{
	public GameUtility.RewardType type;
	public int cnt;
	public int prob; // 排出確率(0-100%)
	public AddUnitModel unit;

	struct StStab
	{
		public int type;
		public int cnt;
		public int prob;
		public int unitLen;
	};

	public static int StabSize 
	{ 
		get
		{
			return Marshal.SizeOf(typeof(StStab));
		}
	}

	public void Save(RewardStab r)
	{
		StStab st = new StStab();
		st.type = (int)this.type;
		st.cnt = this.cnt;
		st.prob = this.prob;
		// 0/1 presence flag that tells Load whether unit bytes follow the header.
		st.unitLen = (this.unit != null) ? 1 : 0;

		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, ptr, false);

		r.ptr = ptr;
		if (this.unit != null) {
			AddUnitStab stab = new AddUnitStab();
			this.unit.Save(stab);
			r.addUnit = stab;
		}
	}

	public static RewardModel Load(byte[] bytes, ref int offset)
	{
		RewardModel report = new RewardModel();

		int stabSize = StabSize;
		IntPtr ptr = Marshal.AllocHGlobal(stabSize);
		Marshal.Copy(bytes, offset, ptr, stabSize);
		// offset moves past the header before AddUnitModel.Load, so the unit is read from the
		// bytes right after it.
		offset += stabSize;
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));

		report.type = (GameUtility.RewardType)st.type;
		report.cnt = st.cnt;
		report.prob = st.prob;

		if (st.unitLen > 0) {
			report.unit = AddUnitModel.Load(bytes, ref offset);
		}

		Marshal.FreeHGlobal(ptr);

		return report;
	}
};
