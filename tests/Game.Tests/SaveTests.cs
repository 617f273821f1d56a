using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// SaveManager keeps the player's settings and ids in files under persistentDataPath through
/// Easy Save 2, encrypted with the key of the native library bm.
/// </summary>
public class SaveTests : IDisposable
{
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "SaveTests-" + Guid.NewGuid().ToString("N"));

	public SaveTests()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		if (Directory.Exists(dataPath))
		{
			Directory.Delete(dataPath, true);
		}
	}

	/// <summary>A new SaveManager, as after a restart of the game on the same device.</summary>
	private void Restart()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
	}

	[Fact]
	public void ValuesSavedComeBackAfterARestart()
	{
		SaveManager.Instance.SaveUid(73510);
		SaveManager.Instance.SaveUUID("uuid-d41f");
		SaveManager.Instance.SaveArrowAlpha(3);

		Restart();

		Assert.Equal(73510, SaveManager.Instance.LoadUid());
		Assert.Equal("uuid-d41f", SaveManager.Instance.LoadUUID());
		Assert.Equal(3, SaveManager.Instance.LoadArrowAlpha());
	}

	[Fact]
	public void MissingValuesGiveTheDefaults()
	{
		Assert.Equal(0, SaveManager.Instance.LoadUid());
		Assert.Equal(1, SaveManager.Instance.LoadAutoSkill());
		Assert.Equal(0, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));
	}

	[Fact]
	public void TheUuidComesBackFromItsBackupWhenTheSaveFileIsGone()
	{
		SaveManager.Instance.SaveUUID("uuid-0b7c");
		File.Delete(Path.Combine(dataPath, "PermanentSaveFile.txt"));

		Restart();

		Assert.Equal("uuid-0b7c", SaveManager.Instance.LoadUUID());
		// The uuid found in the backup is written back into the save file.
		Assert.True(File.Exists(Path.Combine(dataPath, "PermanentSaveFile.txt")));
	}

	[Fact]
	public void FilesWrittenWithTheOldKeyStayReadable()
	{
		ES2.Save(2046, "PermanentSaveFile.txt?tag=uid", new ES2Settings { encrypt = true, encryptionPassword = "myPassword" });

		Assert.Equal(2046, SaveManager.Instance.LoadUid());
	}

	[Fact]
	public void CacheVersionsOfEachTypeAreKeptApart()
	{
		SaveManager.Instance.SetCacheVersion(12, MasterCache.Type.Unit);
		SaveManager.Instance.SetCacheVersion(7, MasterCache.Type.Skill);

		Restart();

		Assert.Equal(12, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));
		Assert.Equal(7, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Skill));
		SaveManager.Instance.DeleteCache(MasterCache.Type.Unit);
		Assert.Equal(0, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));
	}

	/// <summary>A leader skill cached on the device comes back after a restart with its condition.</summary>
	[Fact]
	public void CachedLeaderSkillsComeBackWithTheirCondition()
	{
		SaveManager.Instance.OpenWriteCache(MasterCache.Type.LeaderSkill);
		SaveManager.Instance.SaveCache(new LeaderSkillMasterModel { id = 5, name = "Trio Lead", cond = 1, val12 = 150 }, MasterCache.Type.LeaderSkill);
		SaveManager.Instance.CloseCache(MasterCache.Type.LeaderSkill);

		Restart();

		LeaderSkillMasterModel cached = SaveManager.Instance.LoadCache<LeaderSkillMasterModel>(MasterCache.Type.LeaderSkill)[0];
		Assert.Equal(5, cached.id);
		Assert.Equal(1, cached.cond);
		Assert.Equal(150, cached.val12);
	}

	/// <summary>
	/// The dungeon masters cached on the device come back after a restart, with each floor's enemies
	/// and its reward unit's badges, also where the first enemy slot or badge slot is empty.
	/// </summary>
	[Fact]
	public void CachedDungeonMastersComeBackWithTheirFloorsEnemiesAndRewards()
	{
		var unit = new AddUnitModel
		{
			mid = 3000001,
			monLv = 1,
			monSlv = 1,
			badges = new List<BadgeModel> { new BadgeModel { id = 1001, lv = 2 } },
			equipBadges = new[] { 0, 1001 },
		};
		var floor = new FloorMasterModel
		{
			id = 2000001,
			monsters = new[] { 0, 3000005 },
			rewards = new[] { new RewardModel { type = GameUtility.RewardType.Monster, cnt = 1, unit = unit } },
		};
		SaveManager.Instance.OpenDungWriter();
		SaveManager.Instance.SaveDungMaster(new DungeonMasterModel { id = 1000001, floors = new[] { floor } });
		SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Normal);
		SaveManager.Instance.CloseDungWriter();

		Restart();

		bool error = false;
		DungeonMasterModel[] cached = SaveManager.Instance.LoadDungMasterModel(GameUtility.DungeonType.Normal, ref error);
		Assert.False(error);
		Assert.Equal(1000001, cached[0].id);
		Assert.Equal(1, cached[0].floors[0].MonsterCount);
		Assert.Contains(3000005, cached[0].floors[0].monsters);
		AddUnitModel loaded = cached[0].floors[0].rewards[0].unit;
		Assert.Equal(1001, loaded.badges[0].id);
		Assert.Equal(new[] { 0, 1001, 0, 0, 0 }, loaded.equipBadges);
	}

	/// <summary>A cached floor keeps its difficulty, which the quest filter reads.</summary>
	[Fact]
	public void CachedFloorsComeBackWithTheirDifficulty()
	{
		var floor = new FloorMasterModel { id = 2000001, diffic = 30, monsters = new[] { 3000001 } };
		SaveManager.Instance.OpenDungWriter();
		SaveManager.Instance.SaveDungMaster(new DungeonMasterModel { id = 1000001, floors = new[] { floor } });
		SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Normal);
		SaveManager.Instance.CloseDungWriter();

		Restart();

		bool error = false;
		FloorMasterModel cached = SaveManager.Instance.LoadDungMasterModel(GameUtility.DungeonType.Normal, ref error)[0].floors[0];
		Assert.False(error);
		Assert.Equal(30, cached.diffic);
		Assert.Equal(2, cached.FloorDifficultyId);
	}
}
