/*
 * Converts one fixed deck unit of a challenge dungeon floor to and from a fixed binary block. Save
 * packs the fields and the badge count into StStab in unmanaged memory held by the given
 * GameUnitStab, and each badge saves itself into its own BadgeStab. Load reads the same block from
 * a byte array at offset, then reads badgeLen badges that follow it, moving offset past everything
 * it reads. Both sides depend on StStab's field order and size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// チャレンジダンジョンのフロアが決めているデッキのユニット一体（id 0 は空き）。
/// </summary>
[Serializable]
public class GameUnitMasterModel
{
	public int id;
	public int lv;
	public int slv;
	public int sub1Attr;
	public int sub2Attr;
	/// <summary>
	/// 立つ位置（編成の並びの位置）
	/// </summary>
	public int pos;
	public List<BadgeModel> badges;

	private struct StStab
	{
		public int id;
		public int lv;
		public int slv;
		public int sub1Attr;
		public int sub2Attr;
		public int pos;
		public int badgeLen;
	}

	public static int StabSize
	{
		// StStab holds seven 4-byte ints in declaration order, so this is 28 bytes, and Load
		// advances offset by exactly that much per unit.
		get { return Marshal.SizeOf(typeof(StStab)); }
	}

	/// <summary>
	/// バッジはこのユニットのブロックの後に順に続く
	/// </summary>
	public void Save(GameUnitStab u)
	{
		int badgeLen = (badges != null ? badges.Count : 0);
		StStab st = new StStab();
		st.id		= id;
		st.lv		= lv;
		st.slv		= slv;
		st.sub1Attr	= sub1Attr;
		st.sub2Attr	= sub2Attr;
		st.pos		= pos;
		st.badgeLen	= badgeLen;

		// The unit block stays in unmanaged memory that u.ptr points to; the badges are saved into
		// u.badges, not into this block.
		u.ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, u.ptr, false);
		for (int i = 0; i < badgeLen; ++i)
		{
			BadgeStab bs = new BadgeStab();
			badges[i].Save(bs);
			u.badges.Add(bs);
		}
	}

	public static GameUnitMasterModel Load(byte[] bytes, ref int offset)
	{
		GameUnitMasterModel model = new GameUnitMasterModel();
		int size = StabSize;
		IntPtr ptr = Marshal.AllocHGlobal(size);
		// Reads StabSize bytes starting at offset; a byte array too short for that makes
		// Marshal.Copy throw.
		Marshal.Copy(bytes, offset, ptr, size);
		offset += size;
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));
		Marshal.FreeHGlobal(ptr);

		model.id		= st.id;
		model.lv		= st.lv;
		model.slv		= st.slv;
		model.sub1Attr	= st.sub1Attr;
		model.sub2Attr	= st.sub2Attr;
		model.pos		= st.pos;
		// When the count is zero, badges stays null rather than becoming an empty list, and offset
		// ends right after the unit block.
		if (0 < st.badgeLen)
		{
			model.badges = new List<BadgeModel>(st.badgeLen);
			for (int i = 0; i < st.badgeLen; ++i)
			{
				model.badges.Add(BadgeModel.Load(bytes, ref offset));
			}
		}
		return model;
	}
}
