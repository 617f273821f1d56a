//***********************************************************
// ゲームユーティリティ：バフ
//***********************************************************

public static partial class GameUtility
{
	/// <summary>
	/// 防御アップ。GetBufDef は並びの最初に当たったものを使うので、攻撃の種類を絞ったものを先に置く。
	/// </summary>
	public static readonly BuffType[] BuffTypeDefIncSet = new BuffType[] { BuffType.DefIncMelee, BuffType.DefIncSkill, BuffType.DefInc };
	/// <summary>
	/// These sets follow the same order as BuffTypeDefIncSet: the melee-only kind, then the
	/// skill-only kind, then the general kind last.
	/// </summary>
	public static readonly BuffType[] BuffTypeDefDecSet = new BuffType[] { BuffType.DefDecMelee, BuffType.DefDecSkill, BuffType.DefDec };
	public static readonly BuffType[] BuffTypeDmgUpSet = new BuffType[] { BuffType.DmgUpMelee, BuffType.DmgUpSkill, BuffType.DmgUp };
	public static readonly BuffType[] BuffTypeDmgDownSet = new BuffType[] { BuffType.DmgDownMelee, BuffType.DmgDownSkill, BuffType.DmgDown };
	public static readonly BuffType[] BuffTypeDmgAttrSet = new BuffType[] { BuffType.DmgAttr };

	/// <summary>
	/// ステータスの配列（71 個）の添字。値を持つバフはその値の位置、None などは -1。
	/// </summary>
	public static int GetBuffTypeIndex(BuffType type)
	{
		int index = (int)type;
		// Every value from 0 up to, but not including, BuffType.End is its own index. Negative
		// values and End or above give -1.
		return (0 <= index && index < (int)BuffType.End) ? index : -1;
	}

	/// <summary>
	/// 封印がどのバフの枠に入るか。リジェネは A の枠に、自動ダメージは近接のものも含めて同じ枠に入る。
	/// </summary>
	public static BuffType BuffToSealType(BuffType type)
	{
		// Only RegeneB and AutoSkill_MeleeDmg are remapped. Every other type, including RegeneA
		// and AutoSkill_Dmg, maps to itself, so seals on RegeneA and RegeneB share one slot.
		switch (type)
		{
		case BuffType.RegeneB:
			return BuffType.RegeneA;
		case BuffType.AutoSkill_MeleeDmg:
			return BuffType.AutoSkill_Dmg;
		}
		return type;
	}
}
