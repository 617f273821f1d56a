/*
 * Describes one unit evolution: the base and result units and a fixed-size array of material
 * slots, where a slot whose mid is 0 is empty. Each material's properties compare its counts to
 * decide whether it can be used. The evolution as a whole is possible only when every filled slot
 * is.
 */
using System;

/// <summary>
/// ユニット進化素材
/// </summary>
[Serializable]
public class UnitEvolutionMaterialModel
{
	/// <summary>ユニットmid</summary>
	public int mid;
	/// <summary>所有数</summary>
	public int ownedCount;
	/// <summary>重複許容数</summary>
	public int duplicatedCount;
	/// <summary>デッキ編成数</summary>
	public int deckedCount;
	/// <summary>探索参加数</summary>
	public int exploreCount;
	/// <summary>お気に入り数</summary>
	public int favoriteCount;
	/// <summary>宝玉所有数</summary>
	public int jewelCount;
	/// <summary>消費可能な素材UID</summary>
	public int consumableUid;

	/// <summary>
	/// A material is usable when jewels exceed duplicatedCount or a non-zero consumableUid names a
	/// unit to spend.
	/// </summary>
	public bool Consumable { get { return duplicatedCount < jewelCount || consumableUid != 0; } }
	public bool JewelConsumable { get { return duplicatedCount < jewelCount; } }
	public bool containsDeckedUnit { get { return 0 < deckedCount; } }
	public bool containsExploreUnit { get { return 0 < exploreCount; } }
	public bool containsFavoriteUnit { get { return 0 < favoriteCount; } }
	/// <summary>
	/// Units and jewels together must exceed duplicatedCount: owned 1, jewels 1 and duplicated 1
	/// gives 1 &lt; 2, so true.
	/// </summary>
	public bool evolutable { get { return (duplicatedCount < (ownedCount + jewelCount)); } }
}

/// <summary>
/// ユニット進化
/// </summary>
[Serializable]
public class UnitEvolutionModel
{
	/// <summary>進化元ユニットmid</summary>
	public int baseMid;
	/// <summary>進化後ユニットmid</summary>
	public int resultMid;
	/// <summary>素材リスト</summary>
	public UnitEvolutionMaterialModel[] materials;

	public UnitEvolutionModel()
	{
		// Every slot gets an object, so materialCount and evolutable never meet a null entry.
		materials = new UnitEvolutionMaterialModel[GameUtility.EVOLUTION_MATERIAL_NUM_MAX];
		for (int i = 0; i < materials.Length; ++i)
		{
			materials[i] = new UnitEvolutionMaterialModel();
		}
	}

	/// <summary>素材数</summary>
	public int materialCount
	{
		get
		{
			int materialCount = 0;
			foreach (UnitEvolutionMaterialModel material in materials)
			{
				if (material.mid != 0)
				{
					materialCount += 1;
				}
			}
			return materialCount;
		}
	}

	/// <summary>進化可能か</summary>
	public bool evolutable
	{
		get
		{
			foreach (UnitEvolutionMaterialModel material in materials)
			{
				if (material.mid == 0)
				{
					continue;
				}
				if (!material.evolutable)
				{
					return false;
				}
			}
			return true;
		}
	}
}
