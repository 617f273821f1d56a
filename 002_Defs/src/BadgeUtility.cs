/*
 * Lays out a unit's soul (badge) slot controllers and keeps badges that cost several slots spread
 * over adjacent slots. SetupBadges fills the controller array left to right in fixed sections:
 * usable slots holding the badges, then locked open slots, then pre-hatch slots, then closed ones.
 * GetExtSlotNum, which takes an id array like the one CreateEquipBadges builds, gives the
 * expansion count that sizes the usable section. AdjustSlotAll and AdjustSlot then copy each wide
 * badge, through CopySlot, into neighbouring empty slots, up to its slot cost. The class also
 * builds a badge's description text and sets soul sprites.
 */
using Defs;
using System.Linq;
using System.Collections.Generic;
using System;

public static class BadgeUtility
{
    /// <summary>
    /// Slot cost of one badge id, read from the badge master. An unknown id counts as 0, so it adds
    /// nothing to the sum in GetExtSlotNum.
    /// </summary>
    private static Func<int, int> GetBadgeSlot = (badgeId) =>
    {
        var badgeModel = MasterManager.Instance.GetBadge(badgeId);
        if (badgeModel == null)
        {
            return 0;
        }

        return badgeModel.slot;
    };

    /// <summary>
    /// 魂のスロットの設定
    /// </summary>
    public static void SetupBadges(
        UnitBadgeSlotController[] slots, IList<BadgeModel> badges,
        int slotNum, int extSlotNum, int openSlotNum, int evoSlotNum,
        bool isFrame, bool isShowBadgeOnly = false, bool jointVisible = true)
    {
        // Position in slots shared by all four sections below, so each section continues where the
        // previous one stopped. Every section returns as soon as the array is full.
        int slotIndex = 0;

        //魂
        int usableSlotCount = slotNum + extSlotNum + openSlotNum;
        // Usable slots are built enabled. For slotNum 2, extSlotNum 1 and openSlotNum 1, indices 0
        // and 1 are Normal, 2 is Expansion and 3 is Open.
        for (int i = 0; i < usableSlotCount; i++)
        {
            // In badge-only mode the method returns at the first index with no badge, leaving that
            // controller and all later ones unbuilt.
            if (isShowBadgeOnly)
            {
                //魂だけ表示の時
                if (badges == null || i >= badges.Count)
                {
                    return;
                }
            }

            UnitBadgeSlotController slot = slots[slotIndex];
            Defs.Badge.BadgeSlotType type = (i < slotNum) ? Defs.Badge.BadgeSlotType.Normal : (i < slotNum+extSlotNum) ? Defs.Badge.BadgeSlotType.Expansion : Defs.Badge.BadgeSlotType.Open;
            // The third argument marks the first slot of the section and is true only for i == 0.
            slot.Build(true, isFrame, i == 0, type, false);

            // A null entry inside the list leaves the slot built but empty.
            if (badges != null && i < badges.Count && badges[i] != null)
            {
                BadgeModel bm = badges[i];
                slot.SetBadge(bm.id, bm.lv, jointVisible);
            }

            ++slotIndex;
            if (slotIndex >= slots.Length)
            {
                return;
            }
        }

        //開放スロット
        int unopenedSlotCount = MasterManager.Instance.MaxOpenBadgeSlot - extSlotNum - openSlotNum;
        // The remaining open slots up to the master's maximum are shown locked. For example, a
        // maximum of 3 with extSlotNum 1 and openSlotNum 1 gives one locked slot; a zero or
        // negative count skips this section.
        for (int i = 0; i < unopenedSlotCount; i++)
        {
            UnitBadgeSlotController slot = slots[slotIndex];
            slot.Build(false, isFrame, i == 0, Defs.Badge.BadgeSlotType.Open, false);
            ++slotIndex;
            if (slotIndex >= slots.Length)
            {
                return;
            }
        }

        //孵化前魂スロット(進化ユニットのみ)
        for (int i=0; i<evoSlotNum; ++i)
        {
            // Pre-hatch slots are built locked but with the Normal type.
            UnitBadgeSlotController slot = slots[slotIndex];
            slot.Build(false, isFrame, i==0, Defs.Badge.BadgeSlotType.Normal, false);
            ++slotIndex;
            if (slotIndex >= slots.Length)
            {
                return;
            }
        }

        // Whatever is left of the array is built as Close slots.
        for (; slotIndex<slots.Length; ++slotIndex)
        {
            UnitBadgeSlotController slot = slots[slotIndex];
            slot.Build(false, isFrame, false, Defs.Badge.BadgeSlotType.Close, false);
        }
    }

    /// <summary>
    /// Returns null for a null or empty list. Otherwise it returns the ids of at most MAX_SOUL_SLOT
    /// badges, in list order.
    /// </summary>
    public static int[] CreateEquipBadges(List<BadgeModel> badges)
    {
        int[] equipBadges = null;

        if (badges != null && badges.Count > 0)
        {
            int equipBadgeCount = Math.Min(badges.Count, Defs.Badge.MAX_SOUL_SLOT);
            equipBadges = new int[equipBadgeCount];
            for (int i = 0; i < equipBadges.Length; i++)
            {
                equipBadges[i] = badges[i].id;
            }
        }

        return equipBadges;
    }

    /// <summary>
    /// Expansion slots are the total slot cost of the equipped badges beyond the unit's base slot
    /// count, never negative. For example, costs 2, 1 and 1 on a unit with slot 3 give 4 − 3 = 1.
    /// No badges, or an unknown unit, give 0.
    /// </summary>
    public static int GetExtSlotNum(int mid, int[] equipBadges)
    {
        if (equipBadges != null && equipBadges.Length > 0)
        {
            var unit = MasterManager.Instance.GetUnit(mid);

            if (unit != null)
            {
                int badgeSlotCount = equipBadges.Sum(GetBadgeSlot);
                return Math.Max(badgeSlotCount - unit.slot, 0);
            }
        }

        return 0;
    }

    /// <summary>
    /// 指定スロットの前後の空きスロット調整
    /// </summary>
    public static void AdjustSlot(
        UnitBadgeSlotController baseSlot, UnitBadgeSlotController[] slots)
    {
        // Only a slot that holds a badge is widened.
        if (!baseSlot.HasBadge)
        {
            return;
        }

        // Number of extra neighbouring slots the badge needs. A badge with a slot cost of 1 or
        // less needs none.
        int CheckSlotCount = baseSlot.Slot - 1;
        if (CheckSlotCount <= 0)
        {
            return;
        }

        //後ろから調べる
        int startNoBadgeIndex = -1;
        int checkNoBadgeSlotCount = 0;
        // Scans forward for enabled empty slots and stops once enough are found. startNoBadgeIndex
        // ends on the farthest one taken.
        for (int i = baseSlot.Index + 1; i < slots.Length; i++)
        {
            var slot = slots[i];
            if (slot.Enable && !slot.HasBadge)
            {
                checkNoBadgeSlotCount++;
                startNoBadgeIndex = i;
                if (CheckSlotCount <= checkNoBadgeSlotCount)
                {
                    break;
                }
            }
        }
        if (0 < checkNoBadgeSlotCount)
        {
            // Each pass shifts the contents between the badge and an empty slot one step away from
            // the badge, overwriting that empty slot, and copies the badge into its next
            // neighbour. Example: cost 2, badge at 1, slot 2 filled, slot 3 empty. Slot 2 moves to
            // 3 and slot 1 is copied into 2, so the badge fills 1 and 2.
            for (int j = 0; ; ++j)
            {
                for (int i = startNoBadgeIndex; (baseSlot.Index + 1 + j) <= i; --i)
                {
                    CopySlot(slots[i - 1], slots[i]);
                }

                if (checkNoBadgeSlotCount <= j + 1)
                {
                    break;
                }

                // Before the next pass, steps back to the nearest enabled empty slot below the one
                // just used.
                var prevSlot = slots[--startNoBadgeIndex];
                while (!prevSlot.Enable || prevSlot.HasBadge)
                {
                    prevSlot = slots[--startNoBadgeIndex];
                }
            }

            // Any slots still missing are taken from the empty slots before the badge.
            CheckSlotCount -= checkNoBadgeSlotCount;
            if (CheckSlotCount == 0)
            {
                // もう空きスロットは移動しなくて大丈夫
                return;
            }
        }

        // 前を調べる
        startNoBadgeIndex = -1;
        checkNoBadgeSlotCount = 0;
        // Mirrors the forward search. startNoBadgeIndex ends on the lowest-index empty slot taken,
        // and the passes below shift contents downward, copying the badge into the slot just
        // before it.
        for (int i = baseSlot.Index - 1; 0 <= i; --i)
        {
            var slot = slots[i];
            if (slot.Enable && !slot.HasBadge)
            {
                checkNoBadgeSlotCount++;
                startNoBadgeIndex = i;
                if (CheckSlotCount <= checkNoBadgeSlotCount)
                {
                    break;
                }
            }
        }
        if (0 < checkNoBadgeSlotCount)
        {
            for (int j = 0; ; ++j)
            {
                for (int i = startNoBadgeIndex; i <= baseSlot.Index - 1 - j; ++i)
                {
                    CopySlot(slots[i + 1], slots[i]);
                }

                if (checkNoBadgeSlotCount <= j + 1)
                {
                    break;
                }

                var nextSlot = slots[++startNoBadgeIndex];
                while (!nextSlot.Enable || nextSlot.HasBadge)
                {
                    nextSlot = slots[++startNoBadgeIndex];
                }
            }
        }
    }

    /// <summary>
    /// 全スロットの調整
    /// </summary>
    public static void AdjustSlotAll(UnitBadgeSlotController[] slots)
    {
        // Id of the badge last adjusted. A following slot with the same id, such as a copy
        // AdjustSlot just wrote, is not widened again.
        int id = 0;
        for (int i = 0; i < slots.Length; ++i)
        {
            var slot = slots[i];

            // The first disabled slot ends the pass.
            if (!slot.Enable)
            {
                //スロットが無し
                break;
            }

            if (slot.Id != id)
            {
                // AdjustSlot rewrites slots further along this same array, so later iterations see
                // the shifted contents.
                BadgeUtility.AdjustSlot(slot, slots);
                id = slot.Id;
            }
        }
    }

    /// <summary>
    /// 指定したスロットを複製する
    /// </summary>
    static private void CopySlot(UnitBadgeSlotController src, UnitBadgeSlotController dst)
    {
        // An empty or disabled source clears the destination, so shifting moves gaps as well as
        // badges.
        if (!src.Enable || !src.HasBadge)
        {
            dst.Clear();
        }
        else
        {
            dst.SetBadge(src.Id, src.Lv, src.JointVisible);
        }
    }

	/// <summary>
	/// 説明文を取得する
	/// </summary>
	public static string GetExplain(BadgeMasterModel badgeModel, int lv, bool addRequiredSlot, BadgeExplainType explainType)
	{
		var sb = new System.Text.StringBuilder();

		// Slot-cost lines are added only on request and only for badges costing 2 or more slots.
		// The prefix and suffix depend on the view type; a type outside the three cases adds no
		// suffix.
		if (addRequiredSlot && 2 <= badgeModel.slot)
		{
			if (explainType == BadgeExplainType.JewelDetail)
			{
				sb.Append(StringUtility.Menu.Badge.RequiredSlotInlineJewel);
			}
			else
			{
				sb.Append(StringUtility.Menu.Badge.RequiredSlotInline);
			}
			sb.AppendFormat(StringUtility.Menu.Badge.RequiredSlot, badgeModel.slot);

			switch (explainType)
			{
				case BadgeExplainType.UnitDetail:
					sb.Append(StringUtility.Menu.Badge.DefaultExplainInline);
					break;
				case BadgeExplainType.UnitDetailAwaken:
					sb.Append(StringUtility.Menu.Badge.DefaultExplainInlineAwaken);
					break;
				case BadgeExplainType.JewelDetail:
					sb.Append(StringUtility.Menu.Badge.DefaultExplainInlineJewel);
					break;
			}
		}

		// At max level, a badge with the stun-guard-up effect uses a fixed text. Otherwise the
		// master's com string is used as a format, with the two effect values for this level
		// filling {0} and {1}.
		if (badgeModel.maxLv <= lv && badgeModel.HasEffectType(UnitSoulHelper.SoulType.StunGuardUp))
		{
			sb.Append(StringUtility.Game.Explain.Soul.LVMAX_STUNGUARD);
		}
		else
		{
			sb.Append(
				string.Format(
					badgeModel.com,
					UnitSoulHelper.GetValueById(badgeModel.id, lv, 1),
					UnitSoulHelper.GetValueById(badgeModel.id, lv, 2)
				)
			);
		}

        // Only the jewel detail view gets the footer.
        if( explainType == BadgeExplainType.JewelDetail ) {
            sb.Append(StringUtility.Menu.Badge.LvMaxFooter);
        }

        return sb.ToString();
	}

    public static string GetExplain(BadgeModel badgeModel, bool addRequiredSlot, BadgeExplainType explainType)
    {
        // Uses the badge's master record and its current level.
        return GetExplain(badgeModel.Master, badgeModel.lv, addRequiredSlot, explainType);
    }

    //魂comp用
    public static void SetAssetBundleSprite(tk2dBaseSprite sprite, string name)
    {
        // Looks up the sprite by name in the collection that CommonFactory.GetSoul(1) returns.
        tk2dSpriteCollectionData soulComp = CommonFactory.Instance.GetSoul(1);
        sprite.SetSprite(soulComp, name);
    }
}
