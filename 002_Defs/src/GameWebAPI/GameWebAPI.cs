//***********************************************************
// サーバー API の定義
//***********************************************************

namespace GameWebAPI
{
	/// <summary>
	/// 技巧派ダンジョンの攻略条件（フロアの techType）。単独の条件はビット、
	/// MON_CNT と組み合わせたものはその和（UserManager.GetDeckTechnicalNgReason の場合分け）。
	/// </summary>
	public static class TechnicalType
	{
		/// <summary>
		/// Zero sets no condition bit. ATTR through MON_CNT are each a distinct power of two, so
		/// one techType can hold several of them.
		/// </summary>
		public const int NONE = 0;
		/// <summary>属性指定</summary>
		public const int ATTR = 1;
		/// <summary>レアリティ上限</summary>
		public const int RECRA = 2;
		/// <summary>パーティコスト上限</summary>
		public const int COST = 4;
		/// <summary>タイプ指定</summary>
		public const int TYPE = 8;
		/// <summary>アビリティ指定</summary>
		public const int ABI = 16;
		/// <summary>上限MON数</summary>
		public const int MON_CNT = 32;
		/// <summary>
		/// The two bits differ, so their sum equals their bitwise OR: 32 + 2 gives 34.
		/// </summary>
		public const int RECRA_MON_CNT = MON_CNT + RECRA;
		/// <summary>
		/// 32 + 4 gives 36.
		/// </summary>
		public const int COST_MON_CNT = MON_CNT + COST;
		/// <summary>
		/// 32 + 8 gives 40.
		/// </summary>
		public const int TYPE_MON_COUNT = MON_CNT + TYPE;
		/// <summary>
		/// 32 + 16 gives 48, the largest of these combined values.
		/// </summary>
		public const int ABI_MON_COUNT = MON_CNT + ABI;
	}

	/// <summary>
	/// アビリティ（パッシブスキル）のデータの並び
	/// </summary>
	public enum PasSkillDataArray
	{
		/// <summary>アビリティのコードの数（Ability.Num）</summary>
		SkillMax = 105,
	}
}
