/*
 * Defines the shapes of unit answers and a binary form for added units. WWWUnitModel and
 * WWWAddUnitModel wrap, under vals, either the unit master with its version or a list of added
 * units. AddUnitModel.Save puts a unit's scalar fields and up to five equipped badges into a fixed
 * struct in unmanaged memory, and gives each of the unit's badges its own BadgeStab. Load reads
 * the same struct from a byte array at an offset, then reads the unit's badges that follow it,
 * moving the offset past everything it read so a caller can pass the same offset on to the next
 * unit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class UnitModelException : System.ApplicationException
{
}

[System.Serializable]
public class WWWUnitModel : WWWModel
{
	public WWWUnitAdapter vals;

	public WWWUnitModel()
	{

	}
}

[System.Serializable]
public class WWWAddUnitModel : WWWModel
{
	public WWWAddUnitAdapter vals;

	public WWWAddUnitModel()
	{

	}
}

[System.Serializable]
public class WWWUnitAdapter
{
	public UnitMasterVersion versions;
	public UnitMasterModel[] units;

	public WWWUnitAdapter()
	{

	}
}

[System.Serializable]
public class WWWAddUnitAdapter
{
	public AddUnitModel[] units;

	public WWWAddUnitAdapter()
	{

	}
}


[System.Serializable]
public sealed class UnitMasterVersion
{
	public int units;

	/// <summary>
	/// Every call of GetLocalVersionString reuses this builder and empties it first; the string
	/// that call returns is built fresh from it.
	/// </summary>
	static System.Text.StringBuilder sb_GetLocalVersionString = new System.Text.StringBuilder(32);

	public UnitMasterVersion()
	{

	}

	public void SetZero()
	{
		units = 0;
	}

	public UnitMasterVersion Copy()
	{
		UnitMasterVersion v = new UnitMasterVersion ();
		v.units = units;
		return v;
	}

	// Activeデータチェック用
	public static string GetLocalVersionString(int unitVer)
	{
		sb_GetLocalVersionString.Length = 0;
		sb_GetLocalVersionString.Append("{");
		// For unitVer 12 the result is {"units":12}, and ZeroString gives {"units":0}.
		sb_GetLocalVersionString.AppendFormat("\"units\":{0}", unitVer);
		sb_GetLocalVersionString.Append("}");
		
		return sb_GetLocalVersionString.ToString();
	}

	// ローカルストレージのデータ比較用
	public static string ZeroString()
	{
		return GetLocalVersionString (0);
	}
}

[System.Serializable]
public sealed class AddUnitModel
{
	public int mid = 0; // マスタID
	public int muid = 0; // ユニットUID
	
	public int monExp;
	public int monLv = 0; // モンスターレベル
	public int monSlv = 0; // スキルレベル
	public int sub1Attr = 0; // 装備属性1（アド前）
	public int sub2Attr = 0; // 装備属性2（アド前）
	
	public int[] attrExps; // 各属性値経験値（未使用）
	
	public List<BadgeModel> badges; // バッジ
	public int[] equipBadges; // 装備バッジ
	public int extSlot;
	public bool IsNew = false;


	public bool HasBadge { get { return (badges != null && 0 < badges.Count); } }


	///////////////// 以下保存データ系

	[StructLayout(LayoutKind.Sequential)]
	struct StStab
	{
		public int mid;
		public int muid;
		public int monExp;
		public int monLv;
		public int monSlv;
		public int sub1Attr;
		public int sub2Attr;
		public int extSlot;
		public int isNew;
		public int equipBadge0;
		public int equipBadge1;
		public int equipBadge2;
		public int equipBadge3;
		public int equipBadge4;
		public int badgeLen;
	}

	/// <summary>
	/// StStab holds fifteen ints in declared order, so this is 60 bytes, and Load reads exactly
	/// this many bytes for each unit before reading its badges.
	/// </summary>
	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }

	public void Save(AddUnitStab u)
	{
		var badgeslen = (null != badges)? badges.Count : 0;
		var equipBadges_Stab_size = (null != equipBadges)? equipBadges.Length : 0;
		var stab = new AddUnitModel.StStab ();
		stab.mid = this.mid;
		stab.muid = this.muid;
		stab.monExp = this.monExp;
		stab.monLv = this.monLv;
		stab.monSlv = this.monSlv;
		stab.sub1Attr = this.sub1Attr;
		stab.sub2Attr = this.sub2Attr;
		stab.extSlot = this.extSlot;
		stab.isNew = this.IsNew ? 1 : 0;
		// Slots past the end of equipBadges are stored as 0, and entries after the fifth are not
		// stored.
		stab.equipBadge0 = (0 < equipBadges_Stab_size) ? equipBadges[0] : 0;
		stab.equipBadge1 = (1 < equipBadges_Stab_size) ? equipBadges[1] : 0;
		stab.equipBadge2 = (2 < equipBadges_Stab_size) ? equipBadges[2] : 0;
		stab.equipBadge3 = (3 < equipBadges_Stab_size) ? equipBadges[3] : 0;
		stab.equipBadge4 = (4 < equipBadges_Stab_size) ? equipBadges[4] : 0;
		stab.badgeLen = badgeslen;
		
		// The struct is copied into newly allocated unmanaged memory, and u receives the pointer
		// to it.
		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr (stab, ptr, false);
		
		u.ptr = ptr;
		
		// badgeLen records how many badges there are, and each badge gets its own BadgeStab in
		// list order; Load reads them back in that same order.
		for (int i = 0; i < badgeslen; ++i)
		{
			BadgeStab bs = new BadgeStab();
			badges[i].Save(bs);
			u.badges.Add(bs);
		}
	}

	public static AddUnitModel Load(byte[] bytes, ref int offset)
	{
		AddUnitModel model = new AddUnitModel();
		
		int structSize = AddUnitModel.StabSize;
		IntPtr ptr = Marshal.AllocHGlobal(structSize);
		Marshal.Copy(bytes, offset, ptr, structSize);
		// The offset moves past the struct before the badges are read, and each BadgeModel.Load
		// advances it further, so on return it points just after this unit.
		offset = offset + structSize;
		AddUnitModel.StStab st = (AddUnitModel.StStab)Marshal.PtrToStructure(ptr, typeof(AddUnitModel.StStab));
		
		model.mid = st.mid;
		model.muid = st.muid;
		model.monExp = st.monExp;
		model.monLv = st.monLv;
		model.monSlv = st.monSlv;
		model.sub1Attr = st.sub1Attr;
		model.sub2Attr = st.sub2Attr;
		model.extSlot = st.extSlot;
		model.IsNew = st.isNew > 0;
		// Equipped badges load when any stored slot is non-zero.
		if (0 < st.equipBadge0 || 0 < st.equipBadge1 || 0 < st.equipBadge2 || 0 < st.equipBadge3 || 0 < st.equipBadge4)
		{
			// When all five stored slots are 0, equipBadges stays null, even if the saved unit had
			// an array of zeros.
			if (model.equipBadges == null) model.equipBadges = new int[Defs.Badge.MAX_SOUL_SLOT];
			if (model.equipBadges != null)
			{
				model.equipBadges[0] = st.equipBadge0;
				model.equipBadges[1] = st.equipBadge1;
				model.equipBadges[2] = st.equipBadge2;
				model.equipBadges[3] = st.equipBadge3;
				model.equipBadges[4] = st.equipBadge4;
			}
		}
		
		// A stored count of 0 leaves badges null, which HasBadge reads as having none.
		if (0 < st.badgeLen)
		{
			model.badges = new List<BadgeModel>(st.badgeLen);
			for (int i = 0; i < st.badgeLen; ++i)
			{
				model.badges.Add(BadgeModel.Load(bytes, ref offset));
			}
		}
		Marshal.FreeHGlobal(ptr);
		
		return model;
	}

	public static AddUnitModel GetAddUnitModel(int mid, int monLv, int monSlv, int sub1Attr, int sub2Attr, List<BadgeModel> badges, int[] equipBadges, bool isEquipAllBadges = false)
	{
		AddUnitModel u = new AddUnitModel ();
		u.mid = mid;
		u.monLv = monLv;
		u.monSlv = monSlv;
		u.sub1Attr = sub1Attr;
		u.sub2Attr = sub2Attr;
		u.badges = badges;

		// With isEquipAllBadges the equipBadges argument is ignored: badges with ids 4 and 9 give
		// equipBadges {4, 9}, and no badges leave it null.
		if(isEquipAllBadges)
		{
			if(badges != null && 0 < badges.Count)
			{
				u.equipBadges = new int[badges.Count];
				for(int i=0; i<badges.Count; i++)
				{
					u.equipBadges[i] = badges[i].id;
				}
			}
		}
		else
		{
			u.equipBadges = equipBadges;
		}
		
		return u;
	}

	/// <summary>
	/// Takes the id, level, skill level, sub attributes and badges from the unit model; muid,
	/// monExp, extSlot and IsNew keep their defaults.
	/// </summary>
	public static AddUnitModel GetAddUnitModel(UnitModel unitModel)
	{
		AddUnitModel u = new AddUnitModel ();
		u.mid = unitModel.id;
		u.monLv = unitModel.Lv;
		u.monSlv = unitModel.SLv;
		u.sub1Attr = unitModel.Sub1AttrValue;
		u.sub2Attr = unitModel.Sub2AttrValue;
		u.badges = unitModel.Badges;
		u.equipBadges = unitModel.EquipBadges;
		
		return u;
	}
}
