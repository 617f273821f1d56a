/*
 * Keeps the player's ten decks of four unit uids, a formation and a name for each, and the
 * three-unit guild battle deck with its own formation. Most setters write the change to storage at
 * once, the decks through UserManager.SaveDecks and names, formations and the chosen deck through
 * SaveManager. GetPositionInFormation inverts a formation by scanning the four display positions
 * with GameUtility.GetUnitPosition, and the position getters all go through it. ForEach visits
 * every filled slot, and Constains is built on it. SetFormation is the one setter that leaves
 * saving to its caller.
 */
using System;

/// <summary>
/// ユーザーの編成（デッキ）。デッキはユニットの uid の並びで、0 番がリーダー。
/// 編成（Formation）は表示の位置ごとにデッキの何番を置くかを 4 ビットずつ詰めた値（GameUtility.GetUnitPosition）。
/// 変更は端末に保存する（サーバーには出撃のときにデッキを送る）。
/// </summary>
public class DeckModel
{
	public const int DECK_NUM_MAX = 10;
	public const int DECK_SLOT_NUM_MAX = 4;
	public const int LEADER_SLOT_INDEX = 0;

	/// <summary>
	/// ギルドバトルのデッキは自分のユニット 3 体、4 番目の位置にギルドメンバーのユニット（フレンド）が入る。
	/// </summary>
	public const int GVM_DECK_SLOT_NUM_MAX = 3;
	public const int GVM_FRIEND_SLOT_INDEX = 3;

	/// <summary>
	/// Indexed [deck, slot]. The Decks, Formations, DeckNames and GvmDeck getters return these
	/// arrays themselves, so writes made through them change the state without saving it.
	/// </summary>
	private int[,] decks = new int[DECK_NUM_MAX, DECK_SLOT_NUM_MAX];
	private int[] formations = new int[DECK_NUM_MAX];
	private string[] deckNames = new string[DECK_NUM_MAX];
	private int[] gvmDeck = new int[GVM_DECK_SLOT_NUM_MAX];
	private int gvmDeckFormation;
	/// <summary>
	/// Not range-checked: ActiveDeck and ActiveDeckFormation index by it, so a value outside 0..9
	/// makes them throw IndexOutOfRangeException.
	/// </summary>
	private int activeDeckIndex;

	public int[,] Decks
	{
		get { return decks; }
	}

	public int[] Formations
	{
		get { return formations; }
	}

	public string[] DeckNames
	{
		get { return deckNames; }
	}

	public int[] GvmDeck
	{
		get { return gvmDeck; }
	}

	public int GvmDeckFormation
	{
		get { return gvmDeckFormation; }
		set { gvmDeckFormation = value; }
	}

	/// <summary>
	/// 選んだデッキの番号。選び直すと保存する。
	/// </summary>
	public int ActiveDeckIndex
	{
		get { return activeDeckIndex; }
		set
		{
			activeDeckIndex = value;
			SaveManager.Instance.SaveActiveDeckIndex(activeDeckIndex);
		}
	}

	/// <summary>
	/// 選んだデッキの uid の並び（写し）
	/// </summary>
	public int[] ActiveDeck
	{
		get
		{
			int[] deck = new int[DECK_SLOT_NUM_MAX];
			for (int i = 0; i < DECK_SLOT_NUM_MAX; i++)
			{
				deck[i] = decks[activeDeckIndex, i];
			}
			return deck;
		}
	}

	public int ActiveDeckFormation
	{
		get { return formations[activeDeckIndex]; }
	}

	public void SetDeck(int deckIndex, int slot, int uid)
	{
		// deckIndex must be 0..9 and slot 0..3; an out-of-range index throws before anything is
		// saved.
		decks[deckIndex, slot] = uid;
		UserManager.Instance.SaveDecks();
	}

	public void SetGvmDeck(int slot, int uid)
	{
		// slot is 0..2. The friend's unit at GVM_FRIEND_SLOT_INDEX has no place in this array;
		// only its position comes from the formation.
		gvmDeck[slot] = uid;
		UserManager.Instance.SaveDecks();
	}

	public void SetDeckName(int deckIndex, string deckName)
	{
		deckNames[deckIndex] = deckName;
		SaveManager.Instance.SaveDeckNames(deckNames);
	}

	/// <summary>
	/// 進化や覚醒で uid が変わったユニットを、すべてのデッキ（ギルドバトルのデッキも）で新しい uid に置き換えて保存する
	/// </summary>
	public void ReplaceUnit(int oldUid, int newUid)
	{
		for (int i = 0; i < DECK_NUM_MAX; i++)
		{
			for (int j = 0; j < DECK_SLOT_NUM_MAX; j++)
			{
				// Every matching slot is replaced, so a uid placed in several decks changes
				// everywhere in one pass, and a single save after both loops covers the normal and
				// guild battle decks.
				if (decks[i, j] == oldUid)
				{
					decks[i, j] = newUid;
				}
			}
		}
		for (int i = 0; i < gvmDeck.Length; i++)
		{
			if (gvmDeck[i] == oldUid)
			{
				gvmDeck[i] = newUid;
			}
		}
		UserManager.Instance.SaveDecks();
	}

	/// <summary>
	/// 編成を書き換える（保存は呼び出し側がまとめて行う）
	/// </summary>
	public void SetFormation(int deckIndex, int formation)
	{
		formations[deckIndex] = formation;
	}

	public void SetActiveFormation(int formation)
	{
		// Unlike SetFormation, this saves the whole formations array at once.
		formations[activeDeckIndex] = formation;
		SaveManager.Instance.SaveFormations(formations);
	}

	public void SetGvmFormation(int formation)
	{
		gvmDeckFormation = formation;
		SaveManager.Instance.SaveGvmFormation(formation);
	}

	/// <summary>
	/// デッキの slot 番のユニットが立つ表示の位置（編成の逆引き）。見つからなければ -1。
	/// </summary>
	private static int GetPositionInFormation(int formation, int slot)
	{
		// Example: if GetUnitPosition(2, formation) returns 0, the leader (slot 0) stands at
		// position 2 and 2 is returned. The first matching position wins.
		for (int i = 0; i < DECK_SLOT_NUM_MAX; i++)
		{
			if (GameUtility.GetUnitPosition(i, formation) == slot)
			{
				return i;
			}
		}
		return -1;
	}

	public int GetPosition(int deckIndex, int slot)
	{
		return GetPositionInFormation(formations[deckIndex], slot);
	}

	public int GetGvmPosition(int slot)
	{
		return GetPositionInFormation(gvmDeckFormation, slot);
	}

	public int GetActiveDeckLeaderPosition()
	{
		return GetPosition(activeDeckIndex, LEADER_SLOT_INDEX);
	}

	public int GetGvmLeaderPosition()
	{
		return GetGvmPosition(LEADER_SLOT_INDEX);
	}

	public int GetGvmFriendPosition()
	{
		// Slot 3 lies past the end of gvmDeck, but the lookup reads only the formation, so the
		// friend's position is still found.
		return GetGvmPosition(GVM_FRIEND_SLOT_INDEX);
	}

	/// <summary>
	/// 編成されているすべての uid（空きを除く）について action を呼ぶ。withinGvm のときはギルドバトルのデッキも見る。
	/// </summary>
	public void ForEach(Action<int> action, bool withinGvm)
	{
		for (int i = 0; i < DECK_NUM_MAX; i++)
		{
			for (int j = 0; j < DECK_SLOT_NUM_MAX; j++)
			{
				// Slots holding INVALID_UID are skipped; a uid placed in several slots is passed
				// to action once for each.
				if (decks[i, j] != GameUtility.INVALID_UID)
				{
					action(decks[i, j]);
				}
			}
		}
		if (withinGvm)
		{
			for (int i = 0; i < gvmDeck.Length; i++)
			{
				if (gvmDeck[i] != GameUtility.INVALID_UID)
				{
					action(gvmDeck[i]);
				}
			}
		}
	}

	public bool Constains(int uid, bool withinGvm)
	{
		bool result = false;
		// ForEach cannot stop early, so the scan always runs to the end; result is true when any
		// visited slot holds uid.
		ForEach(deckUid =>
		{
			if (deckUid == uid)
			{
				result = true;
			}
		}, withinGvm);
		return result;
	}
}
