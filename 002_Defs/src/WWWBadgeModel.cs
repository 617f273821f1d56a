/*
 * Holds badge master data. A response wrapper and an adapter carry an array of BadgeMasterModel
 * records. Each record derives sprite names from its id and kind and computes level-scaled effect
 * values. It also converts to and from a fixed-layout unmanaged struct: Save marshals a record
 * into newly allocated unmanaged memory and appends the pointer to the caller's list. Load reads
 * such a block back into a new record, so both depend on the StStab layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[System.Serializable]
public class WWWBadgeModel : WWWModel
{
	public WWWBadgeAdapter vals;
}

public class WWWBadgeAdapter
{
	public BadgeMasterModel[] badges;
}

[System.Serializable]
public class BadgeMasterModel : MasterModel, ICacheModel
{
	public int   id;
	public BadgeKind kind;
	public string name;
	public string com;
	public int   autoPri;
	public int   maxLv;
	public int   slot;
	public int   uType;
	public int   effType;
	public int   minEff;
	public int   maxEff;
	public int   effType2;
	public int   minEff2;
	public int   maxEff2;

	/// <summary>
	/// Any uType above zero marks the badge unique; zero or negative does not.
	/// </summary>
	public bool  IsUnique   { get { return 0 < uType; } }
	/// <summary>
	/// A slot value of 2 or more counts as using multiple slots.
	/// </summary>
	public bool  MultiSlots { get { return 2 <= slot; } }
	// アイコンのSprite
	public string GetIconSpriteName()  { return string.Format("mmk_s_{0:D5}", id); }
	/// <summary>
	/// D5 zero-pads the id to five digits, for example id 42 gives "mmk_ss_00042".
	/// </summary>
	public string GetSmallIconSpriteName() { return string.Format("mmk_ss_{0:D5}", id); }
	// 背景色のSprite
	public string GetBgSpriteName()    { return string.Format("mmk_sc_{0}", (int)kind+100); }
	// 魂アイコンのSprite
	public string GetSoulSpriteName()  { return GetSoulSpriteNameFromKind(kind); }

	/// <summary>
	/// Adds 100 to the enum's integer value, for example kind 1 gives "soul101".
	/// </summary>
	public static string GetSoulSpriteNameFromKind(BadgeKind kind)
	{
		return string.Format("soul{0}", (int)kind + 100);
	}
	public static string GetSoulSpriteNameFromKind(int kind)
	{
		// Only integers 1 through 3 are accepted. Any other value yields an empty string instead
		// of a sprite name.
		if (kind <= 0 || kind >= 4) {
			return string.Empty;
		}
		return GetSoulSpriteNameFromKind((BadgeKind)kind);
	}

	// レベルから効果を算出
	int  ComputeEffectValue(int effMin, int effMax, int lv, int lvMax)
	{
		// effMin + (effMax - effMin) * (lv - 1) / (lvMax - 1)
		if (lvMax == 1) return effMin;
		// lv is not clamped, so a level above lvMax extrapolates past effMax, and lv 0 lands below
		// effMin.
		return (int)((float)((effMax - effMin) * (lv - 1)) / (float)(lvMax - 1) + effMin);
	}
	/// <summary>
	/// Linear interpolation from minEff at level 1 to maxEff at maxLv. Example: min 10, max 50,
	/// maxLv 5, lv 3 gives 40*2/4+10 = 30. The float result is truncated toward zero. When maxLv is
	/// 1 the result is minEff.
	/// </summary>
	public int  GetEffectValue1(int lv)
	{
		return ComputeEffectValue(minEff, maxEff, lv, maxLv);
	}
	/// <summary>
	/// Same interpolation over the second effect's range, sharing maxLv with the first effect.
	/// </summary>
	public int  GetEffectValue2(int lv)
	{
		return ComputeEffectValue(minEff2, maxEff2, lv, maxLv);
	}

	/// <summary>
	/// True when either of the two effect slots holds the soul type's integer value.
	/// </summary>
	public bool  HasEffectType(UnitSoulHelper.SoulType stype)
	{
		int ty = (int)stype;
		return (effType == ty  || effType2 == ty);
	}


	////////// バイナリ変換関連 /////////////////////////////////

	[StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
	struct StStab
	{
		/// <summary>
		/// Pack = 2 and this field order fix the byte layout, so Save and Load stay compatible only
		/// while they agree on it. The strings become fixed 64- and 256-byte ANSI buffers.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string com;
		public int id;
		public int seq;
		public int kind;
		public int autoPri;
		public int maxLv;
		public int slot;
		public int uType;
		public int effType;
		public int minEff;
		public int maxEff;
		public int effType2;
		public int minEff2;
		public int maxEff2;
	};

	/// <summary>
	/// Byte size of one marshaled StStab, recomputed on each access; Save allocates exactly this
	/// much per record.
	/// </summary>
	public static int  StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }

	// バイナリデータ化
	public void   Save(List<System.IntPtr> bytePtrs)
	{
		StStab  st = new StStab {
			name = name,
			com = com,
			id = id,
			seq = seq,	
			kind = (int)kind,
			autoPri = autoPri,
			maxLv = maxLv,
			slot = slot,
			uType = uType,
			effType = effType,
			minEff = minEff,
			maxEff = maxEff,
			effType2 = effType2,
			minEff2 = minEff2,
			maxEff2 = maxEff2
		};

		// The block is not freed here. It belongs to whoever holds bytePtrs and must be released
		// with Marshal.FreeHGlobal. Passing false to StructureToPtr is correct because the block
		// is fresh, with no old contents to release.
		var p = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, p, false);
		bytePtrs.Add(p);
	}

	// バイナリデータから読み込み
	public static BadgeMasterModel Load(System.IntPtr p)
	{
		var data = new BadgeMasterModel();
		// p must point to a block laid out as StStab, such as one produced by Save. Values are
		// copied back field by field, and kind is cast to BadgeKind.
		StStab  st = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		data.name = st.name;
		data.com = st.com;
		data.id = st.id;
		data.seq = st.seq;
		data.kind = (BadgeKind)st.kind;
		data.autoPri = st.autoPri;
		data.maxLv = st.maxLv;
		data.slot = st.slot;
		data.uType = st.uType;
		data.effType = st.effType;
		data.minEff = st.minEff;
		data.maxEff = st.maxEff;
		data.effType2 = st.effType2;
		data.minEff2 = st.minEff2;
		data.maxEff2 = st.maxEff2;
		return data;
	}
}
