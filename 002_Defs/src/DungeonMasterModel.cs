/*
 * Keeps one dungeon from the master data with its floors, and writes or reads it as a fixed-size
 * binary block for the cache. Save copies the fields into StStab, marshals it into unmanaged
 * memory held by a DungeonStab, and has each floor save into its own FloorStab after it. Load
 * reads one StStab-sized block at offset, then exactly floorLen floors, and moves offset past them
 * all so the next record can follow. The field order of StStab therefore fixes the byte layout for
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// ダンジョンマスター。フロアを持ち、自分のステージ（sId）で描かれる。
/// </summary>
[Serializable]
public class DungeonMasterModel : StageModel
{
	public int id;
	public int seq;
	public string name;

	/// <summary>
	/// 開催期間（サーバーの書式）。常設のダンジョンは空。
	/// </summary>
	public string beginAt;
	public string endAt;

	/// <summary>
	/// 曜日指定（0 は毎日）。ゲリラではゲリラのルールの番号。
	/// </summary>
	public int dwDay;
	public int openLv;

	/// <summary>
	/// 次のダンジョンの id（通常ダンジョンの解放の順）。
	/// </summary>
	public int nid;

	/// <summary>
	/// 0 より大きいと一度クリアしたら消える限定のダンジョン、テクニカル（編成条件あり）、お試し（1）。
	/// </summary>
	public int limited;
	public int tech;
	public int trial;

	/// <summary>
	/// ダンジョンの属性とその強さ（属性の無いダンジョンは -1）。
	/// </summary>
	public int attr = -1;
	public int attr_lv;

	/// <summary>
	/// ダンジョンのアイコン（ステージアイコンのアセットの id とそのアニメの名前）とマップ上の位置。
	/// </summary>
	public int stageIconId;
	public string iconName;
	public int posX;
	public int posY;

	public FloorMasterModel[] floors;

	public DateTime BeginAt
	{
		get { return GameUtility.ParseDate(beginAt); }
	}

	public DateTime EndAt
	{
		get { return GameUtility.ParseDate(endAt); }
	}

	public bool IsLimited
	{
		get { return 0 < limited; }
	}

	public bool IsTech
	{
		get { return 0 < tech; }
	}

	public string IconName
	{
		get { return iconName; }
	}

	/// <summary>
	/// A linear search by id; returns null when there are no floors or no floor has that id.
	/// </summary>
	public FloorMasterModel GetFloor(int floorId)
	{
		if (floors == null)
		{
			return null;
		}
		for (int i = 0; i < floors.Length; i++)
		{
			if (floors[i].id == floorId)
			{
				return floors[i];
			}
		}
		return null;
	}

	/// <summary>
	/// useCopy のときは配列の写し（呼び出し側が並べ替えても元は変わらない）。
	/// </summary>
	public FloorMasterModel[] GetFloors(bool useCopy = false)
	{
		if (floors == null)
		{
			return new FloorMasterModel[0];
		}
		// Clone copies only the array: the FloorMasterModel objects are shared, so only their
		// order is independent of the original.
		return useCopy ? (FloorMasterModel[])floors.Clone() : floors;
	}

	//================================================================================
	//	StructのMarshalを作成
	//================================================================================
	private struct StStab
	{
		/// <summary>
		/// ByValTStr stores the string inline in a fixed buffer of SizeConst characters; a longer
		/// name is cut short when marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
		public string name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
		public string beginAt;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
		public string endAt;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
		public string iconName;
		public int id;
		public int seq;
		public int dwDay;
		public int openLv;
		public int nid;
		public int limited;
		public int tech;
		public int trial;
		public int attr;
		public int attr_lv;
		public int stageIconId;
		public int posX;
		public int posY;
		/// <summary>
		/// sId, abCnt, bgm and bgm2 come from StageModel and are stored in the same block so Load
		/// can restore them.
		/// </summary>
		public int sId;
		public int abCnt;
		public int bgm;
		public int bgm2;
		/// <summary>
		/// この後に続くフロアの数。
		/// </summary>
		public int floorLen;
	}

	public static int StabSize
	{
		// Load advances offset by this size, so any change to StStab changes the cache format and
		// blocks written with another layout no longer line up.
		get { return Marshal.SizeOf(typeof(StStab)); }
	}

	//================================================================================
	//	キャッシュ書き出し（フロアはこのダンジョンのブロックの後に順に続く）
	//================================================================================
	public void Save(List<DungeonStab> stabs)
	{
		// Null floors are saved as zero floors, and Load then gives an empty array.
		int floorLen = (floors != null ? floors.Length : 0);
		StStab st = new StStab();
		st.name			= name;
		st.beginAt		= beginAt;
		st.endAt		= endAt;
		st.iconName		= iconName;
		st.id			= id;
		st.seq			= seq;
		st.dwDay		= dwDay;
		st.openLv		= openLv;
		st.nid			= nid;
		st.limited		= limited;
		st.tech			= tech;
		st.trial		= trial;
		st.attr			= attr;
		st.attr_lv		= attr_lv;
		st.stageIconId	= stageIconId;
		st.posX			= posX;
		st.posY			= posY;
		st.sId			= sId;
		st.abCnt		= abCnt;
		st.bgm			= bgm;
		st.bgm2			= bgm2;
		st.floorLen		= floorLen;

		// The block is handed to the stab, which frees it.
		DungeonStab d = new DungeonStab();
		d.ptr = Marshal.AllocHGlobal(StabSize);
		// false because the memory comes fresh from AllocHGlobal and holds no earlier structure to
		// release.
		Marshal.StructureToPtr(st, d.ptr, false);
		for (int i = 0; i < floorLen; ++i)
		{
			FloorStab f = new FloorStab();
			floors[i].Save(f);
			d.floors.Add(f);
		}
		stabs.Add(d);
	}

	//================================================================================
	//	キャッシュ読み込み
	//================================================================================
	public static DungeonMasterModel Load(byte[] bytes, ref int offset)
	{
		DungeonMasterModel model = new DungeonMasterModel();
		int tStabSize = StabSize;
		IntPtr ptr = Marshal.AllocHGlobal(tStabSize);
		// bytes must hold StabSize bytes from offset, or Marshal.Copy throws.
		Marshal.Copy(bytes, offset, ptr, tStabSize);
		// offset moves past the block before the floors are read, so each FloorMasterModel.Load
		// starts right after it and leaves offset after its own data.
		offset += tStabSize;
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));
		// PtrToStructure has already copied the strings and ints into managed values, so the
		// buffer can be freed at once.
		Marshal.FreeHGlobal(ptr);

		model.name			= st.name;
		model.beginAt		= st.beginAt;
		model.endAt			= st.endAt;
		model.iconName		= st.iconName;
		model.id			= st.id;
		model.seq			= st.seq;
		model.dwDay			= st.dwDay;
		model.openLv		= st.openLv;
		model.nid			= st.nid;
		model.limited		= st.limited;
		model.tech			= st.tech;
		model.trial			= st.trial;
		model.attr			= st.attr;
		model.attr_lv		= st.attr_lv;
		model.stageIconId	= st.stageIconId;
		model.posX			= st.posX;
		model.posY			= st.posY;
		model.sId			= st.sId;
		model.abCnt			= st.abCnt;
		model.bgm			= st.bgm;
		model.bgm2			= st.bgm2;
		// A floorLen of 0 gives an empty array, not null.
		model.floors = new FloorMasterModel[st.floorLen];
		for (int i = 0; i < st.floorLen; ++i)
		{
			model.floors[i] = FloorMasterModel.Load(bytes, ref offset);
		}
		return model;
	}
}
