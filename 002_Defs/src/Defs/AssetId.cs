/*
 * Classifies unit asset ids by numeric range. IsLargeUnitId returns true only for the two 2x2
 * ranges, so 85000 and 90001 are large but 99900 is not.
 */
namespace Defs
{
	public static class AssetId
	{
		public static bool IsLargeUnitId(int assetId)
		{
			return (Unit2x2GvmBegin <= assetId && assetId <= Unit2x2GvmEnd)
				|| (Unit2x2BossBegin <= assetId && assetId <= Unit2x2BossEnd);
		}

		/// <summary>
		/// These are plain static fields, so they can change at run time, and IsLargeUnitId reads
		/// whatever values they hold at the moment it is called.
		/// </summary>
		public static int Unit1x1Begin = 1;
		public static int Unit1x1End = 9999;
		public static int Unit1x1TaiwanBegin = 50000;
		public static int Unit1x1TaiwanEnd = 59999;
		public static int Unit1x1BattleBegin = 70001;
		public static int Unit1x1BattleEnd = 79999;
		public static int Unit2x2GvmBegin = 80001;
		public static int Unit2x2GvmEnd = 89999;
		public static int Unit2x2BossBegin = 90001;
		public static int Unit2x2BossEnd = 99899;
		public static int Unit1x1ExceptBegin = 99900;
		public static int Unit1x1ExceptEnd = 99999;
	}
}
