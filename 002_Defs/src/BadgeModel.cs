// **********************************************************************
// ファイル名      : BadgeModel.cs
//
// バッジモデル
// **********************************************************************
using System;
using System.Runtime.InteropServices;

/// <summary>
/// バッジモデル
/// </summary>
[Serializable]
public sealed class BadgeModel
{
	#region プロパティ
	/// <summary>
	/// id is the key that Master uses to find the master data, and it is one of only two values
	/// that Save writes and Load reads back.
	/// </summary>
	public int id;
	public int lv;

	/// <summary>
	/// NonSerialized keeps the cached master out of serialized data, so after deserialization m is
	/// null and Master fetches it again by id on first use.
	/// </summary>
	[NonSerialized]
	private BadgeMasterModel m;
	#endregion

	#region 関数
	// 初期化
	public BadgeModel()
	{
	}

	/// <summary>
	/// The master is fetched right away, LevelOverflow is taken as given, and lv is stored without
	/// the clamping that SetValidLv applies.
	/// </summary>
	public BadgeModel(int _id, int _lv, bool levelOverflow = false)
	{
		id = _id;
		lv = _lv;
		LevelOverflow = levelOverflow;

		m = MasterManager.Instance.GetBadge(id);
	}

	/// <summary>
	/// The caller's master object is reused, so no lookup happens, and LevelOverflow stays false.
	/// </summary>
	public BadgeModel(BadgeMasterModel model, int _lv)
	{
		id = model.id;
		lv = _lv;

		m = model;
	}

	// レベル超過している？
	public bool LevelOverflow
	{
		get;
		set;
	}

	// マスターデータ
	public BadgeMasterModel Master
	{
		get
		{
			// A null lookup result is not cached, so a badge with no master repeats the lookup on
			// every access.
			if (m == null)
			{
				m = MasterManager.Instance.GetBadge(id);
			}

			return m;
		}
	}

	// セーブデータサイズ
	public static int StabSize
	{
		get
		{
			var stab = new StStab();

			// The struct holds two ints, so this is 8 bytes, and Save and Load both use this size
			// for each record.
			return Marshal.SizeOf(stab.GetType());
		}
	}

	// セーブ
	public void Save(BadgeStab b)
	{
		var stab = new StStab();
		stab.id = id;
		stab.lv = lv;

		// This method does not free the block; after the call it is reachable only through b.ptr.
		var ptr = Marshal.AllocHGlobal(StabSize);
		// fDeleteOld is false because the block is freshly allocated and holds no earlier
		// structure.
		Marshal.StructureToPtr(stab, ptr, false);

		b.ptr = ptr;
	}

	// ロード
	public static BadgeModel Load(byte[] bytes, ref int offset)
	{
		// The parameterless constructor leaves m null and LevelOverflow false, so Master resolves
		// the master lazily later.
		BadgeModel model = new BadgeModel();

		int size = StabSize;

		var ptr = Marshal.AllocHGlobal(size);
		// Marshal.Copy throws when fewer than size bytes remain in bytes after offset.
		Marshal.Copy(bytes, offset, ptr, size);
		// Because offset is passed by ref, callers can read records back to back from one buffer,
		// for example offset 0, then 8, then 16.
		offset += size;

		var stab = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));

		model.id = stab.id;
		model.lv = stab.lv;

		Marshal.FreeHGlobal(ptr);

		return model;
	}

	// セーブデータ
	private struct StStab
	{
		/// <summary>
		/// The field order fixes the byte layout, with id first and then lv.
		/// </summary>
		public int id;
		public int lv;
	}

	// 特定の魂のバッジかどうか
	public bool HasEffectType(UnitSoulHelper.SoulType stype)
	{
		var type = (int)stype;

		// This fetches the master directly and does not use the cache in Master.
		var badgeMaster = MasterManager.Instance.GetBadge(id);

		if (badgeMaster != null)
		{
			// The check passes when either of the two effect types matches.
			if (badgeMaster.effType == type ||
				badgeMaster.effType2 == type)
			{
				return true;
			}
		}

		return false;
	}

	// 最大レベルか？
	public bool IsMaxLv
	{
		get
		{
			if (Master == null) { return false; }

			// Any lv at or above maxLv counts as maximum.
			return (lv >= Master.maxLv);
		}
	}

	// 最大レベル
	public int MaxLv
	{
		get
		{
			// With no master, the maximum level reads as 1 rather than 0.
			if (Master == null) { return 1; }

			return Master.maxLv;
		}
	}

	// 足して補正掛けます
	public void AddValidLv(int _lv)
	{
		// Example: lv 3 plus 5 with maxLv 5 gives 8, which ValidLv clamps to 5 and marks as
		// overflow.
		lv = lv + _lv;

		ValidLv();
	}

	// 補正掛けます
	public void SetValidLv(int _lv)
	{
		lv = _lv;

		ValidLv();
	}

	// レベルの補正
	private void ValidLv()
	{
		// With no master, lv is forced to 0, below the floor of 1 applied in every other case.
		if (Master == null)
		{
			lv = 0;

			return;
		}

		if (lv > Master.maxLv)
		{
			// 補正入ってたら超過フラグ
			lv = Master.maxLv;
			// Within this class, only the constructors set LevelOverflow back to false; a later
			// in-range level leaves it true.
			LevelOverflow = true;
		}

		// This runs after the upper clamp, so a maxLv below 1 still ends with lv 1.
		if (lv < 1)
		{
			lv = 1;
		}
	}


	// 名前
	public string Name
	{
		get
		{
			if (Master == null) { return string.Empty; }

			return Master.name;
		}
	}

	// 説明
	public string Explain
	{
		get
		{
			if (Master == null) { return string.Empty; }

			// Master.com is a format string, and its {0} and {1} receive the values for slots 1
			// and 2 at the current lv.
			return string.Format(
					Master.com,
					UnitSoulHelper.GetValueById(id, lv, 1),
					UnitSoulHelper.GetValueById(id, lv, 2));
		}
	}

	// 自動表示順
	public int AutoPri
	{
		get
		{
			if (Master == null) { return 0; }

			return Master.autoPri;
		}
	}

	// ソート位置
	public int Seq
	{
		get
		{
			if (Master == null) { return 0; }

			return Master.seq;
		}
	}

	// 必要なスロット数
	public int Slot
	{
		get
		{
			if (Master == null) { return 0; }

			return Master.slot;
		}
	}

	// 重複して装備できないか
	public bool IsUnique
	{
		get
		{
			if (Master == null) { return false; }

			return Master.IsUnique;
		}
	}

	// アイコンのスプライト名
	public string GetIconSpriteName()
	{
		if (Master == null) { return string.Empty; }

		return Master.GetIconSpriteName();
	}

	// 小さいアイコンのスプライト名
	public string GetSmallIconSpriteName()
	{
		if (Master == null) { return string.Empty; }

		return Master.GetSmallIconSpriteName();
	}

	// 背景のスプライト名
	public string GetBgSpriteName()
	{
		if (Master == null) { return string.Empty; }

		return Master.GetBgSpriteName();
	}

	// 魂のスプライト名
	public string GetSoulSpriteName()
	{
		if (Master == null) { return string.Empty; }

		return Master.GetSoulSpriteName();
	}

	/// <summary>
	/// The static overload looks up a bare id each time and caches nothing.
	/// </summary>
	public static string GetSoulSpriteName(int badgeId)
	{
		var master = MasterManager.Instance.GetBadge(badgeId);

		if (master == null) { return string.Empty; }

		return master.GetSoulSpriteName();
	}

	public static string GetSoulSpriteNameFromKind(BadgeKind kind)
	{
		return BadgeMasterModel.GetSoulSpriteNameFromKind(kind);
	}

	public static string GetSoulSpriteNameFromKind(int kind)
	{
		return BadgeMasterModel.GetSoulSpriteNameFromKind(kind);
	}

	/// <summary>
	/// The copy goes through the id constructor, so it looks up the master again and keeps lv and
	/// LevelOverflow.
	/// </summary>
	public BadgeModel Copy()
	{
		return new BadgeModel(id, lv, LevelOverflow);
	}
	#endregion
}
