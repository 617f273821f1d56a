/// <summary>
/// Party assist of the deck edit screen: keeps the deck being edited (its leader and subs) in a
/// PtAssistLeaderModel, the normal deck and the guild battle (GVM) deck apart, and judges units
/// against the leader's skills for the assist marks and the advice line.
/// </summary>
public static class PtAssistUtility
{
	private static bool isGvm = false;
	private static bool initialized = false;
	private static UnitModel focusUnit = null;
	private static PtAssistLeaderModel deck = new PtAssistLeaderModel();
	private static PtAssistLeaderModel gvmDeck = new PtAssistLeaderModel();

	/// <summary>
	/// Starts an edit of the selected normal deck, or of the GVM deck, reading its units from the
	/// user's decks.
	/// </summary>
	public static void Initialize(bool isGvm_)
	{
		isGvm = isGvm_;
		initialized = true;
		focusUnit = null;
		deck = new PtAssistLeaderModel();
		gvmDeck = new PtAssistLeaderModel();

		DeckModel userDeck = UserManager.Instance.User.Deck;
		if (isGvm)
		{
			for (int i = 0; i < userDeck.GvmDeck.Length; ++i)
			{
				SetSlot(i, userDeck.GvmDeck[i]);
			}
		}
		else
		{
			int deckIndex = MenuManager.Instance.selectedDeckIndex;
			if (0 <= deckIndex && deckIndex < DeckModel.DECK_NUM_MAX)
			{
				for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i)
				{
					SetSlot(i, userDeck.Decks[deckIndex, i]);
				}
			}
		}
	}

	public static bool IsGvm()
	{
		return isGvm;
	}

	private static PtAssistLeaderModel Current
	{
		get { return isGvm ? gvmDeck : deck; }
	}

	/// <summary>
	/// Slot 0 is the leader; an invalid uid empties the slot.
	/// </summary>
	public static void SetSlot(int slot, int uid)
	{
		UnitModel unit = (uid == GameUtility.INVALID_UID) ? null : UserManager.Instance.User.GetUnit(uid);
		PtAssistLeaderModel model = Current;
		if (slot == DeckModel.LEADER_SLOT_INDEX)
		{
			model.SetupLeader(unit);
		}
		else if (unit == null)
		{
			model.ClearSub(slot - 1);
		}
		else
		{
			model.SetupSub(slot - 1, unit);
		}
	}

	public static void SetFocusUnit(UnitModel unit)
	{
		focusUnit = unit;
	}

	public static UnitModel GetFocusUnit()
	{
		return focusUnit;
	}

	public static int GetDeckComboCount()
	{
		return deck.GetComboCount();
	}

	public static int GetGvmDeckComboCount()
	{
		return gvmDeck.GetComboCount();
	}

	public static int GetDeckMinimumComboCountWithoutLeader()
	{
		return deck.GetMinimumComboCountWithoutLeader();
	}

	public static int GetGvmDeckMinimumComboCountWithoutLeader()
	{
		return gvmDeck.GetMinimumComboCountWithoutLeader();
	}

	public static bool IsDeckMinimumComboCountUnitWithoutLeader(int uid)
	{
		return deck.IsMinimumComboCountUnitWithoutLeader(uid);
	}

	public static bool IsGvmDeckMinimumComboCountUnitWithoutLeader(int uid)
	{
		return gvmDeck.IsMinimumComboCountUnitWithoutLeader(uid);
	}

	public static bool IsAttrMatch(int attrBit)
	{
		return deck.IsAttrMatch(attrBit);
	}

	public static bool IsGvmAttrMatch(int attrBit)
	{
		return gvmDeck.IsAttrMatch(attrBit);
	}

	/// <summary>
	/// Judges unitModel against each skill of the edited deck's leader: a normal deck fills the
	/// first column of result, the GVM deck the second. detail is true for the per-skill marks and
	/// false for the single mark, which reads only the ratio.
	/// </summary>
	public static void Evaluate(UnitModel unitModel, ref PtAssistResult result, bool detail)
	{
		if (result == null)
		{
			result = new PtAssistResult();
		}
		result.Clear();

		PtAssistLeaderModel model = Current;
		if (unitModel == null || !model.HasLeaderSkill())
		{
			return;
		}
		if (isGvm)
		{
			result.gvmLsCount = model.GetSkillCount(false);
			result.ls2Exists = 0 < result.gvmLsCount;
			model.GetMatches(unitModel, true, ref result.gvmLsMatches);
		}
		else
		{
			result.lsCount = model.GetSkillCount(false);
			model.GetMatches(unitModel, false, ref result.lsMatches);
		}
	}

	/// <summary>
	/// The advice line for the edited deck: how well its members fit the leader's skills.
	/// </summary>
	public static string GetAdvice()
	{
		PtAssistLeaderModel model = Current;
		if (model.leaderModel == null)
		{
			return StringUtility.Menu.Units.PtAssist.AddMoreUnit;
		}
		if (!model.HasLeaderSkill())
		{
			return StringUtility.Menu.Units.PtAssist.NoLeaderSkill;
		}
		if (model.GetSkillCount(true) == 0)
		{
			return StringUtility.Menu.Units.PtAssist.BonusUpLeaderSkill;
		}
		if (model.GetDeckUnitCount() <= 1)
		{
			return StringUtility.Menu.Units.PtAssist.AddMoreUnit;
		}

		int skillCount = model.GetSkillCount(false);
		int all = 0;
		int matched = 0;
		bool[] matches = new bool[GameUtility.LeaderSkillNumMax];
		for (int i = 0; i < model.subModels.Length; ++i)
		{
			UnitModel sub = model.subModels[i];
			if (sub == null)
			{
				continue;
			}
			model.GetMatches(sub, isGvm, ref matches);
			for (int j = 0; j < skillCount; ++j)
			{
				all += 1;
				if (matches[j])
				{
					matched += 1;
				}
			}
		}

		float ratio = (all == 0) ? 0.0f : (float)matched / all;
		if (ratio <= 0.0f)
		{
			int slotMax = isGvm ? DeckModel.GVM_DECK_SLOT_NUM_MAX : DeckModel.DECK_SLOT_NUM_MAX;
			return (slotMax <= model.GetDeckUnitCount()) ? StringUtility.Menu.Units.PtAssist.ChangeLeader : StringUtility.Menu.Units.PtAssist.LeaderSkillUnmatch;
		}
		if (ratio <= 0.25f)
		{
			return StringUtility.Menu.Units.PtAssist.LeaderSkillMatch25;
		}
		if (ratio <= 0.5f)
		{
			return StringUtility.Menu.Units.PtAssist.LeaderSkillMatch50;
		}
		if (ratio <= 0.75f)
		{
			return StringUtility.Menu.Units.PtAssist.LeaderSkillMatch75;
		}
		if (ratio < 1.0f)
		{
			return StringUtility.Menu.Units.PtAssist.LeaderSkillMatch99;
		}
		return StringUtility.Menu.Units.PtAssist.LeaderSkillMatch100;
	}

	/// <summary>
	/// Shows the assist mark of a list cell in the current assist mode; nothing before the deck
	/// edit screen has started an edit.
	/// </summary>
	public static void UpdateCommonUnitCell(CommonUnitCellController cell)
	{
		if (!initialized || cell == null || cell.unitModel == null)
		{
			return;
		}
		cell.UpdatePtAssist(MenuManager.Instance.PtAssist);
	}

	public static void UpdateDeckSlot(UnitDeckSlotController slot)
	{
		if (slot == null)
		{
			return;
		}
		slot.UpdatePtAssist(MenuManager.Instance.PtAssist);
	}
}
