/*
 * Constants and enums for the coop mode: lock, lobby and treasure conditions, map point status
 * bits, room limits and lifetimes, clear caps, unit animation scales, and stamp and message
 * counts.
 */
using System;


namespace Defs
{
	public static class Coop
	{
		public enum LockConditionType
		{
			None = 0,
			TypeClear = 1,			// タイプ　CLEAR
			AttrClear = 2,			// 属性CLEAR 
			MonCntClear = 3,		// 所定の数の黄金CENTIPEDE 討伐
		}

		public enum LobbyConditionType
		{
			None = 0,
			MinimumRank = 1,
			MaximumRank = 2,
			MinimumClear = 3,
			MaximumClear = 4,
			/// <summary>
			/// Num is 5, one past MaximumClear, and NotCleared reuses that value, so a stored 5
			/// cannot tell the two apart.
			/// </summary>
			Num,
			NotCleared = Num,
		}

		public enum LockType
		{
			None = 0,
			DefeatMonster = 1,
			DefeatBoss = 2,
			Cp = 3,
		}

		/// <summary>
		/// Each member is a single bit, so states combine with |; for example, Opened | BossCleared
		/// is 2 | 16 = 18.
		/// </summary>
		public enum PointStatusFlag
		{
			Opening			= 1 << 0,
			Opened			= 1 << 1,
			TreasureOpened	= 1 << 2,
			BossClearing	= 1 << 3,
			BossCleared		= 1 << 4,
			KeyUnlocked		= 1 << 5,
			MapCleared		= 1 << 6,
		}

		public enum SecretType
		{
			None = 0,
			Weather,
			Time,
		}

		public enum TreasureConditionType
		{
			None = 0,
			Cp = 1,
		}

		public enum TreasureStatus
		{
			Ok = 0,
			NgCp = 1,
		}

		public const int RoomMemberMax = 20;
		public const int RoomMemberMaxInMenu = 25;
		public static readonly TimeSpan RoomLifeTime = TimeSpan.FromDays(7);
		public static readonly TimeSpan RoomUnleavableTime = TimeSpan.FromDays(1);
		public const int RoomCodeCharLength = 10;
		public static readonly int LapsNumMax = 99;
		public static readonly int FortressClearNumMax = 8;
		public static readonly int DungeonClearLimit = 99;
		public static readonly int DungeonFailureLimit = 99;
		public static readonly float UnitAnimScale1x1 = 0.9f;
		public static readonly float UnitAnimScale2x2 = 0.75f;
		public static readonly float PinchCoefficient = 3.0f;

		public static class Stamp
		{
			public static readonly int NumMax = 20;
		}

		public static class Message
		{
			public static readonly int NumMax = 3;
		}
	}
}
