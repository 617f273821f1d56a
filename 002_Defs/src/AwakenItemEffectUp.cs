/*
 * An awaken handler that places field items for its unit's stand when started. The master data's
 * prm2 chooses which item is placed and prm1 gives the placement distance. A static helper turns
 * the number of ItemEffectUp awakened units on a side into an effect multiplier.
 */
using UnityEngine;

public class AwakenItemEffectUp : AwakenBase
{
	public const double MAX_SHIELD_EFFECT = 99.0;

	public static double EFFECT_UP_RATE = 0.5;	//効果の上方補正
	
	public AwakenItemEffectUp(ref CmnInfo _cmnInfo):
	base(ref _cmnInfo)
	{
	}

	/// <summary>
	/// Values are matched against prm2 in Start.
	/// </summary>
	private enum ItemGenerateType
	{
		Random			= 0,	//ランダム
		AttackUp		= 1,	//攻撃力アップ
		Shield			= 2,	//シールド
		Recovery		= 3,	//回復
		SkillTurn		= 4,	//スキルターン短縮
		SkillPillar		= 5,	//スキル柱
	}

	public override void Init()
	{
	}


	public override void Start()
	{
		int mode = m_cmnInfo.awkMstMdl.prm2;	//アイテムの出現条件
		int r = m_cmnInfo.awkMstMdl.prm1;		//アイテムを出現させる距離
		
		// Random uses the general placer; the other modes pass a fixed item id. SkillTurn and
		// SkillPillar are the only modes that pass true as the final argument.
		switch(mode)
		{
		//全てのアイテムからランダムで2つ
		case (int)ItemGenerateType.Random:
			AwakenItemGenerate.SetAwakenFieldItem(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)m_cmnInfo.unit.Stand, 0, 0, 0, r, 1, true, false);
			break;
		
		//攻撃力アイテム
		case (int)ItemGenerateType.AttackUp:
			AwakenItemGenerate.SetAwakenFieldItemById(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)m_cmnInfo.unit.Stand, AwakenItemGenerate.AwkFieldItemId.Atk, r, true, false);
			break;
		
		//シールドアイテム
		case (int)ItemGenerateType.Shield:
			AwakenItemGenerate.SetAwakenFieldItemById(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)m_cmnInfo.unit.Stand, AwakenItemGenerate.AwkFieldItemId.Shield, r, true, false);
			break;
		
		//回復アイテム
		case (int)ItemGenerateType.Recovery:
			AwakenItemGenerate.SetAwakenFieldItemById(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)m_cmnInfo.unit.Stand, AwakenItemGenerate.AwkFieldItemId.Recovery, r, true, false);
			break;
		
		//スキルターン短縮アイテム
		case (int)ItemGenerateType.SkillTurn:
			AwakenItemGenerate.SetAwakenFieldItemById(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)m_cmnInfo.unit.Stand, AwakenItemGenerate.AwkFieldItemId.SkillTurn, r, true, true);
			break;
		
		//スキル柱アイテム
		case (int)ItemGenerateType.SkillPillar:
			AwakenItemGenerate.SetAwakenFieldItemById(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)m_cmnInfo.unit.Stand, AwakenItemGenerate.AwkFieldItemId.SkillPillar, r, true, true);
			break;
			
		// Any other prm2 value places no item.
		default:
			break;
		}
	}


	public override void Update()
	{
	}


	public override void UpdateView()
	{
	}


	public override void Load()
	{
	}
	
	
	public override void Save()
	{
	}


	public override void StartTurn(CALL_TIMING ct)
	{
	}


	public override void EndTurn(CALL_TIMING ct)
	{
	}



	//アイテム効果拡張覚醒ユニット　該当倍率取得
	static public double EffectUpRate(UnitRootController unitRoot, GameUtility.UnitStand stand)
	{
		// Grows linearly with the holder count and is not capped here. At a rate of 0.5, 0 holders
		// give 0.0 and 3 holders give 1.5.
		int holderCount = unitRoot.AwakenUnitCount((int)stand, AwakenPowerType.ItemEffectUp);
		return holderCount * EFFECT_UP_RATE;
	}
}
