/*
 * Describes an owned jewel by id and count and derives its kind, sort order, attribute, name and
 * icon. The kind comes from the id range, and for large ids from the unit master. Seq, Attr, Name
 * and the icon depend on that kind and read unit or badge master data. The kind, seq and attribute
 * are cached on first read. CompositeJewelModel adds an owned count and a JSON-like text form.
 */
using UnityEngine;
using System;

/// <summary>
/// Jewel for backpack
/// </summary>
[System.Serializable]
public class JewelModel : IComparable
{
	//-- Fields --
	public int id;
	public int cnt;

	public const int CountMaxInView = 999999999;

	// -- Seq --
	[NonSerialized]
	private int jewelType;	// JewelType
	[NonSerialized]
	private int seq;
	/// <summary>
	/// -1 means the attribute has not been computed yet.
	/// </summary>
	[NonSerialized]
	private int attr = -1;

	// -- ID --
	// Exp
	public const int ExpFire  = 100;
	public const int ExpWater = 101;
	public const int ExpWood  = 102;
	public const int ExpHoly  = 103;
	public const int ExpDark  = 104;
	// SubAttr
	public const int SubAttrFire  = 200;
	public const int SubAttrWater = 201;
	public const int SubAttrWood  = 202;
	public const int SubAttrHoly  = 203;
	public const int SubAttrDark  = 204;

	public JewelModel() {}
	
	private JewelModel(int id_, int cnt_)
	{
		this.id = id_;
		this.cnt = cnt_;
	}
	
	public JewelType JewelType
	{
		get
		{
			// A cached 0 is treated as unset, so a kind whose enum value is 0 is recomputed on
			// every read.
			if (this.jewelType == 0) {
				this.jewelType = (int)IdToJewelType (this.id);
			}
			return (JewelType)this.jewelType;
		}
	}
	
	public int Seq
	{
		get
		{
			// Unit-backed kinds take the unit master seq and badges take the badge master seq;
			// other kinds use the id itself.
			if (this.seq == 0) {
				switch (JewelType) {
				case JewelType.Skill:
				case JewelType.Evolution:
				case JewelType.Awaken:
					var _unit = MasterManager.Instance.GetUnit(this.id);
					this.seq = _unit.seq;
					break;

				case JewelType.Badge:
					BadgeMasterModel bMm = MasterManager.Instance.GetBadge(this.id);
					if (bMm != null) {
						this.seq = bMm.seq;
					}
					else {
						GameUtility.FatalError("JewelModel", "Invalid id:" + this.id);
					}
					break;

				default:
					this.seq = this.id;
					break;
				}
			}
			return this.seq;
		}
	}
	
	public GameUtility.Attr Attr
	{
		get
		{
			if (attr == -1) {
				switch (JewelType) {
				case JewelType.Exp:
					// Exp and sub-attribute ids end in 0 to 4, so the remainder is the attribute
					// index; ExpWood 102 gives 2.
					attr = id % 5;
					break;
				case JewelType.SubAttr:
					attr = id % 5;
					break;

				case JewelType.Badge:
					attr = (int)GameUtility.Attr.Balance;
					break;

				default:
					var unit = MasterManager.Instance.GetUnit(id);
					attr = (int)unit.attr;
					break;
				}
			}
			return (GameUtility.Attr)attr;
		}
	}
	
	public string Name
	{
		get
		{
			switch (JewelType) {
				case JewelType.Exp:
					// The name tables are indexed by that attribute value.
					return StringUtility.Menu.Jewels.ExpNames[(int)Attr];
				
				case JewelType.SubAttr:
					return StringUtility.Menu.Jewels.SubAttrNames[(int)Attr];
				
				case JewelType.Badge:
					var bMm = MasterManager.Instance.GetBadge(id);
					return bMm.name;
					
				default:
					var unit = MasterManager.Instance.GetUnit (id);
					return unit.name;
			}
		}
	}
	
	public string DetailText
	{
		get
		{
			switch (JewelType) {
			case JewelType.Badge:
				var bMaster = MasterManager.Instance.GetBadge(id);
				// Only badges have detail text, explained at their max level; every other kind
				// returns null.
				return BadgeUtility.GetExplain(bMaster, bMaster.maxLv, true, BadgeExplainType.JewelDetail);
			}
			return null;
		}
	}
	
	public static JewelModel Create(int id, int cnt)
	{
		return new JewelModel(id, cnt);
	}
	
	public static void SetUnitIcon(tk2dBaseSprite sprite, JewelModel jewel)
	{
		switch (jewel.JewelType) {
		case JewelType.Exp:
			{
				// Five-entry tables indexed by Attr pick a fixed unit id whose icon is shown.
				var expId = new int[] { 3000192, 3000195, 3000198, 3000201, 3000204 };
				var unitId = expId[(int)jewel.Attr];
				var expSprite = UnitFactory.Instance.GetUnitIconSprite(unitId);
				sprite.SetSprite(expSprite, CoreUnitModel.GetFaceFileName(unitId));
			}
			break;
		case JewelType.SubAttr:
			{
				var subAttrId = new int[] { 3000207, 3000210, 3000213, 3000041, 3000216 };
				var unitId = subAttrId[(int)jewel.Attr];
				var subAttrSprite = UnitFactory.Instance.GetUnitIconSprite(unitId);
				sprite.SetSprite(subAttrSprite, CoreUnitModel.GetFaceFileName(unitId));
			}
			break;
		case JewelType.Badge:
			var badgeMaster = MasterManager.Instance.GetBadge(jewel.id);
			BadgeUtility.SetAssetBundleSprite(sprite, badgeMaster.GetIconSpriteName());
			break;
		default:
			var sprite_ = UnitFactory.Instance.GetUnitIconSprite(jewel.id);
			var unit = MasterManager.Instance.GetUnit(jewel.id);
			// The sprite comes from the jewel id, but the face file name comes from the unit's
			// AssetId.
			sprite.SetSprite(sprite_, CoreUnitModel.GetFaceFileName(unit.AssetId));
			break;
		}
	}
	
	public int CompareTo(object obj)
	{
		if (obj == null) {
			return 1;
		}

		var jewel = (JewelModel)obj;
		// Reading JewelType on both sides fills both cached fields, so the subtraction below uses
		// computed values; ordering is by kind, then by Seq.
		if (this.JewelType != jewel.JewelType) {
			return this.jewelType - jewel.jewelType;
		}
		
		return this.Seq - jewel.Seq;
	}
	
	private static JewelType IdToJewelType(int id)
	{
		// Ranges: up to 104 is Exp, 105 to 204 is SubAttr, 205 to 99999 is Badge, and larger ids
		// are looked up as units.
		if (id <= ExpDark) {
			return JewelType.Exp;
		}
		if (id <= SubAttrDark) {
			return JewelType.SubAttr;
		}
		if (id <= 99999) {
			return JewelType.Badge;
		}

		var unit = MasterManager.Instance.GetUnit(id);
		if (unit == null) {
			GameUtility.FatalError("JewelModel", "Invalid id:" + id);
			return JewelType.Unknown;
		}
		
		// Unit checks run in the order Evolution, SkillUp, Awaken; anything else is asserted to be
		// a soul slot opener.
		if (unit.IsMtype (GameUtility.UnitType.Evolution)) {
			return JewelType.Evolution;
		}
		if (unit.IsMtype (GameUtility.UnitType.SkillUp)) {
			return JewelType.Skill;
		}
		if (unit.IsMtype (GameUtility.UnitType.Awaken)) {
			return JewelType.Awaken;
		}
		GameUtility.Assert (unit.IsMtype (GameUtility.UnitType.SoulSlotOpen), "JewelModel", "Invalid id:" + id);
		return JewelType.SoulSlotOpen;
	}
}

/// <summary>
/// 必要情報から見てjewelが不足する場合は cnt と ownedCnt は不整合状態になる。表示だけ合わせる
/// </summary>
[System.Serializable]
public class CompositeJewelModel : JewelModel
{
	public int ownedCnt;

	public override string ToString()
	{
		return string.Format("{{\"id\":{0},\"cnt\":{1},\"ownedCnt\":{2}}}",
		                     this.id, this.cnt, this.ownedCnt);
	}

	public static CompositeJewelModel Create(JewelModel jewelModel, int ownedCnt_)
	{
		// Copies id and cnt from the given jewel and adds the owned count.
		return new CompositeJewelModel() { id = jewelModel.id, cnt = jewelModel.cnt, ownedCnt = ownedCnt_ };
	}
}
