/*
 * Draws one reward in a slot. Monster rewards appear as a unit cell, None hides everything, and
 * every other type shows an item icon with a count. Each public Setup variant unpacks its source
 * and calls SetupCommon. Any serialized child may be left unassigned: Awake fetches components
 * only for assigned objects, and SetupCommon null-checks each one before use. The UnitModel built
 * for a monster is kept and reused while IsSameUnit matches it, and RewardUnit exposes it. It is
 * null after a None or item reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardSlotItemController : MonoBehaviour {
	[SerializeField]
	GameObject itemRoot;

	[SerializeField]
	GameObject itemSpriteObj;
	tk2dSprite itemSprite;
	/// <summary>
	/// The collection the icon starts with. Gacha, dungeon and similar types switch the sprite to
	/// another collection, so later plain icons must switch back first.
	/// </summary>
	tk2dSpriteCollectionData defaultSpriteCollection;

	[SerializeField]
	GameObject itemLabelObj;
	tk2dTextMesh itemLabel;

	[SerializeField]
	GameObject unitCellObj;
	UnitCellController unitCell;

	[SerializeField]
	GameObject unitCountLabelObj;
	tk2dTextMesh unitCountLabel;

	[SerializeField]
	GameObject unitSlvLabelObj;
	tk2dTextMesh unitSlvLabel;

	UnitModel unitModel;
	public UnitModel RewardUnit {
		get {
			return unitModel;
		}
	}

	void Awake() {
		if(itemSpriteObj != null) {
			itemSprite = itemSpriteObj.GetComponent<tk2dSprite>();
			defaultSpriteCollection = itemSprite.Collection;
		}
		if(itemLabelObj != null) {
			itemLabel = itemLabelObj.GetComponent<tk2dTextMesh>();
		}
		if(unitCellObj != null) {
			unitCell = unitCellObj.GetComponent<UnitCellController>();
		}
		if(unitCountLabelObj != null) {
			unitCountLabel = unitCountLabelObj.GetComponent<tk2dTextMesh>();
		}
		if(unitSlvLabelObj != null) {
			unitSlvLabel = unitSlvLabelObj.GetComponent<tk2dTextMesh>();
		}

	}

	public void Setup(RewardModel _reward) {
		if (_reward == null) { return; }
		// With no unit on the reward, the unit values fall back to 0 and the badges to null. No
		// gacha asset id is passed.
		var unitId = _reward.unit != null ? _reward.unit.mid : 0;
		var unitLv = _reward.unit != null ? _reward.unit.monLv : 0;
		var unitSlv = _reward.unit != null ? _reward.unit.monSlv : 0;
		var sub1attr = _reward.unit != null ? _reward.unit.sub1Attr : 0;
		var sub2attr = _reward.unit != null ? _reward.unit.sub2Attr : 0;
		var badges = _reward.unit != null ? _reward.unit.badges : null;

		this.SetupCommon(_reward.type, unitId, null, _reward.cnt, unitSlv, badges, unitLv, sub1attr, sub2attr);
	}

	public void Setup(PurchaseBonusData bonus) {
		if(bonus == null) {
			return;
		}
		this.SetupCommon (bonus.RewardType, bonus.id, bonus.aid, bonus.cnt, bonus.monSlv, bonus.badges, bonus.monLv, bonus.sub1Attr, bonus.sub2Attr);
	}

	void SetupCommon(GameUtility.RewardType type, int id, string gachaAssetId, int num, int slv, List<BadgeModel> badges, int lv, int sub1attr, int sub2attr)
	{
		// The display count is derived once from the raw number. It feeds both the monster count
		// label and the item label.
		int count = GameUtility.GetRewardCount((int)type, num);
		if(type == GameUtility.RewardType.None) {
			unitModel = null;
			if(itemRoot != null) {
				UnityUtility.Deactive(itemRoot);
			}
			if(unitCellObj != null) {
				UnityUtility.Deactive(unitCellObj);
			}
		}
		else if(type == GameUtility.RewardType.Monster) {
			if(itemRoot != null) {
				UnityUtility.Deactive(itemRoot);
			}
			if(unitCellObj != null) {
				UnityUtility.Active(unitCellObj);
			}

			// Floors the level at 1, so the default of 0 from the overloads becomes 1. This
			// happens before IsSameUnit, so the comparison uses the same level the model is built
			// with.
			lv = Math.Max(lv, 1);
			// The empty branch keeps the current model, so setting up the same monster again does
			// not rebuild it.
			if(IsSameUnit(unitModel, id, lv, slv, sub1attr, sub2attr, badges)) {
			}
			else {
				unitModel = UnitModel.GetUnitModel(id, 0, lv, slv, 0, sub1attr, sub2attr, badges, null, 0);
			}

			if(unitCell != null) {
				unitCell.Setup(unitModel, true);
			}
			if(unitSlvLabel != null) {
				// The skill-level label appears only above 1, and the count label likewise only
				// when count exceeds 1.
				if(slv <= 1) {
					UnityUtility.Deactive(unitSlvLabelObj);
				}
				else {
					UnityUtility.Active(unitSlvLabelObj);
					unitSlvLabel.text = StringUtility.UNIT_SKILL_LEVEL + slv;
					unitSlvLabel.Commit();
				}
			}
			if(unitCountLabel != null) {
				if(count <= 1) {
					UnityUtility.Deactive(unitCountLabelObj);
				}
				else {
					UnityUtility.Active(unitCountLabelObj);
					unitCountLabel.text = UnityUtility.NumString(count);
					unitCountLabel.Commit();
				}
			}
		}
		else {
			unitModel = null;
			if(itemRoot != null) {
				UnityUtility.Active(itemRoot);
			}
			if(unitCellObj != null) {
				UnityUtility.Deactive(unitCellObj);
			}
			if(itemSprite != null) {
				// GetSpriteIdByName looks names up in the current collection, so a collection left
				// over from a gacha or dungeon icon must be restored first.
				if(itemSprite.Collection != defaultSpriteCollection) {
					itemSprite.Collection = defaultSpriteCollection;
				}
				if(type == GameUtility.RewardType.Coin) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico20");
				}
				else if(type == GameUtility.RewardType.Point) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico18");
				}
				else if(type == GameUtility.RewardType.BTicket) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico19");
				}
				else if(type == GameUtility.RewardType.StaDrug) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mes_icon02");
				}
				else if(type == GameUtility.RewardType.BoxExpander) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mes_icon03");
				}
				else if(type == GameUtility.RewardType.Stone) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("msh_stone");
				}
				else if(type == GameUtility.RewardType.ApDrug) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mes_icon04");
				}
				else if(type == GameUtility.RewardType.Bp) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico21");
				}
				else if(type == GameUtility.RewardType.Gacha) {
					// The helper reports whether it set a sprite. When it did not, the alpha2
					// collection's msp_ico01 icon is used instead.
					if(MenuUtility.SetLoginBonusGachaSprite(itemSprite, gachaAssetId)) {
					}
					else {
						itemSprite.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "msp_ico01");
					}
				}
				else if(type == GameUtility.RewardType.MissionGacha) {
					if(MenuUtility.SetGachaMissionGachaSprite(itemSprite, gachaAssetId)) {
					}
					else {
						itemSprite.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "msp_ico01");
					}
				}
				else if(type == GameUtility.RewardType.PremiumGacha) {
					itemSprite.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "mei_icon03");
				}
				else if(type == GameUtility.RewardType.Dungeon) {
					itemSprite.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "mhd_i_mission02");
					// Dungeon icons alone are enlarged, to 1.5 in x and y.
					itemSprite.gameObject.transform.localScale = new Vector3(1.5f, 1.5f);
				}
				else if(type == GameUtility.RewardType.TresureBox) {
					itemSprite.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "mhf_tbox01");
				}
				else if(type == GameUtility.RewardType.Crystal) {
					itemSprite.spriteId = itemSprite.GetSpriteIdByName("meo_scrystal");
				}
			}
			if(itemLabel != null) {
				// The item label uses plain ToString, while the unit count label uses NumString.
				itemLabel.text = count.ToString();
				itemLabel.Commit();
				// Resizing applies only to labels not anchored MiddleCenter. For example, 1500000
				// gets scale 0.65 at x 34, and 999999 gets 0.7 at x 32.
				if(itemLabel.anchor != TextAnchor.MiddleCenter) {
					if(1000000 <= count) {
						itemLabel.scale = new Vector3(0.65f, 0.65f, 1f);
						var itemLabelLocalPosition = itemLabelObj.transform.localPosition;
						itemLabelLocalPosition.x = 34f;
						itemLabelObj.transform.localPosition = itemLabelLocalPosition;
					}
					else {
						itemLabel.scale = new Vector3(0.7f, 0.7f, 1f);
						var itemLabelLocalPosition = itemLabelObj.transform.localPosition;
						itemLabelLocalPosition.x = 32f;
						itemLabelObj.transform.localPosition = itemLabelLocalPosition;
					}
				}
			}
		}
	}

	public void Setup(GameUtility.RewardType type, int id, int num, int slv, List<BadgeModel> badges, int lv = 0, int sub1attr = 0, int sub2attr = 0)
	{
		SetupCommon (type, id, null, num, slv, badges, lv, sub1attr, sub2attr);
	}

	public void SetupWithGachaAssetId(GameUtility.RewardType type, int id, string gachaAssetId, int num, int slv, List<BadgeModel> badges, int lv = 0, int sub1attr = 0, int sub2attr = 0)
	{
		SetupCommon (type, id, gachaAssetId, num, slv, badges, lv, sub1attr, sub2attr);
	}
		
	public void SetupWithPresent(AdminDetailPresentData present)
	{
		SetupCommon (present.RewardType, present.id, present.aid, present.cnt, present.monSlv, present.badges, present.monLv, present.sub1Attr, present.sub2Attr);
	}

	/// <summary>
	/// A null model never matches, and null badges count as zero badges. Badge ids are compared in
	/// order, so the same ids in a different order count as a different unit.
	/// </summary>
	bool IsSameUnit(UnitModel unitModel, int id, int lv, int slv, int sub1attr, int sub2attr, List<BadgeModel> badges) {
		if(unitModel == null) {
			return false;
		}
		if(unitModel.Id != id
		|| unitModel.Lv != lv
		|| unitModel.SLv != slv
		|| (int)unitModel.Sub1Attr != sub1attr
		|| (int)unitModel.Sub2Attr != sub2attr) {
			return false;
		}
		int count = badges == null ? 0 : badges.Count;
		if(unitModel.BadgeCount != count) {
			return false;
		}
		for(int i = 0; i < count; i++) {
			if(unitModel.Badges[i].id != badges[i].id) {
				return false;
			}
		}
		return true;
	}
}
