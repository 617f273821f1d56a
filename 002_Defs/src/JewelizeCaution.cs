/// <summary>
/// 宝石化の注意（UnitUtility.GetJewelizeCaution のビット）
/// </summary>
public static class JewelizeCaution
{
	public const int SoulUnit = 1;		// 宝石化用でないユニットに魂が付いている
	public const int SellUnit = 2;		// 換金用のユニット
	public const int LeveledUnit = 4;	// レベル 2 以上
	public const int SkillUnit = 8;		// スキルを持つ
	public const int SkillEggUnit = 16;	// スキルのたまご
}
