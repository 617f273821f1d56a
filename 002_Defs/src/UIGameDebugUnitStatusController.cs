/*
 * Debug page that edits one unit's status through child panels and writes the results back on OK.
 * Open shows only the panels that apply to the unit, since the hyper-regist, block, Hades,
 * large-size and soul sections depend on its abilities and type. It sets each shown panel up and
 * stacks them top-down through UpdatePos with a running posY. Commit copies HP and then each
 * active panel's value into the unit before closing; Rollback closes without writing, though buff
 * clearing acts at once.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


// =========================================================

public class UIGameDebugUnitStatusController : UIGameDebugPageController
{
	[SerializeField] private UIGameDebugUnitHpController		hp;
	[SerializeField] private UIGameDebugUnitHyperRegistController hyperRegistHp;
	[SerializeField] private UIGameDebugUnitBlockController		block;
	[SerializeField] private UIGameDebugUnitStunController		stun;
	[SerializeField] private UIGameDebugUnitHadesController		hades;
	[SerializeField] private UIGameDebugLargeSkillController	largeSkill;
	[SerializeField] private UIGameDebugAwakenBonusProbController    largeTpBonusProb;
	[SerializeField] private GameObject buffObj;
	[SerializeField] private GameObject tpAndBonusRootObj;
	[SerializeField] private GameObject soulObj;
	[SerializeField] private UISliderController	firstAttackIgnoreSlider;
	[SerializeField] private UISliderController	skillBoostSlider;
	[SerializeField] private UISliderController	skillPillarLvSlider;

	private UnitController		unit;

	//-----------------------------------------------------------
	private void Start()
	{
		base.Start();
	}

	//-----------------------------------------------------------
	private void Update( )
	{
	}

	//-----------------------------------------------------------
	public void Open( UnitController _unit, Action _close )
	{
		Open( _close, null, null );
		
		unit				= _unit;
		// Stacking starts at -20 and moves down by each placed panel's scaled height plus a 5-unit
		// gap.
		var intervalY		= 5f;
		var posY			= -20f;

		hp.Setup( _unit );
		UpdatePos( hp.gameObject, ref posY, intervalY );

		// ハイパーレジスト
		hyperRegistHp.gameObject.SetActive( _unit.HasAbility( Ability.HyperRegist ) );
		// Hidden panels are not passed to UpdatePos, so they leave no gap in the stack.
		if ( _unit.HasAbility( Ability.HyperRegist ) )
		{
			UpdatePos( hyperRegistHp.gameObject, ref posY, intervalY );
			hyperRegistHp.Setup( _unit );
		}

		// ブロック
		block.gameObject.SetActive( _unit.HasBlock );
		if ( _unit.HasBlock )
		{
			block.Setup( _unit );
			UpdatePos( block.gameObject, ref posY, intervalY );
		}

		// スタン
		stun.Setup( _unit );
		UpdatePos( stun.gameObject, ref posY, intervalY );

		// The buff row is always placed, directly under the stun panel.
		UpdatePos( buffObj, ref posY, intervalY );

		// ソウル,スキル柱レベル
		var soulVal = _unit.GetSoulValue( UnitSoulHelper.SoulType.FirstAttackIgnore );
		var doBoost = _unit.GetSoulValue( UnitSoulHelper.SoulType.SkillBoost );
		var isSkillPillar = _unit.IsAwakenType( AwakenPowerType.SkillPillar );
		// The soul section appears when either soul value is positive or the unit has the
		// SkillPillar awaken type.
		if ( soulVal > 0 || doBoost > 0 || isSkillPillar )
		{
			soulObj.SetActive( true );
			// height starts at the gap and grows by 35 per shown slider, and offsetH is the next
			// slider's centre; for example, two shown sliders sit at -20 and -55 and the section
			// becomes 75 high.
			var height		= intervalY;
			var sliderH		= 30f;
			var offsetH		= sliderH*0.5f + intervalY;

			if ( soulVal > 0 )
			{
				firstAttackIgnoreSlider.gameObject.SetActive( true );
				var pos = firstAttackIgnoreSlider.gameObject.transform.localPosition;
				firstAttackIgnoreSlider.gameObject.transform.localPosition = new Vector3( pos.x, -offsetH, pos.z );

				offsetH += sliderH + intervalY;
				height	+= sliderH + intervalY;
			}
			else {
				firstAttackIgnoreSlider.gameObject.SetActive( false );
			}

			if ( doBoost > 0 )
			{
				skillBoostSlider.gameObject.SetActive( true );
				var pos = skillBoostSlider.gameObject.transform.localPosition;
				skillBoostSlider.gameObject.transform.localPosition = new Vector3( pos.x, -offsetH, pos.z );

				offsetH += sliderH + intervalY;
				height	+= sliderH + intervalY;
			}
			else {
				skillBoostSlider.gameObject.SetActive( false );
			}

			if ( isSkillPillar )
			{
				skillPillarLvSlider.IsOn	= true;
				skillPillarLvSlider.Value	= unit.Model.AwkSkillPillarLv+1;
				skillPillarLvSlider.gameObject.SetActive( true );
				var pos = skillPillarLvSlider.gameObject.transform.localPosition;
				skillPillarLvSlider.gameObject.transform.localPosition = new Vector3( pos.x, -offsetH, pos.z );

				offsetH += sliderH + intervalY;
				height	+= sliderH + intervalY;
			}
			else {
				skillPillarLvSlider.gameObject.SetActive( false );
			}

			// The section is resized before UpdatePos, which reads sizeDelta, so the next panel
			// lands under the section's new height.
			var rect = soulObj.GetComponent<RectTransform>();
			if ( rect != null ){
				rect.sizeDelta = new Vector2( rect.sizeDelta.x, height );
			}

			UpdatePos( soulObj, ref posY, intervalY );
		}else {
			soulObj.SetActive( false );
		}


		// TP
		if ( _unit.Model.IsAwaken || UnityUtility.isLarge(_unit.Size) )
		{
			// The TP root is shown for awakened units and for large units.
			UnityUtility.Active(tpAndBonusRootObj);
			UpdatePos( tpAndBonusRootObj, ref posY, intervalY );
		}else {
			UnityUtility.Deactive(tpAndBonusRootObj);
		}

		// 大ランクボーナス率
		if ( UnityUtility.isLarge(_unit.Size) )
		{
			// The bonus-rate panel is not passed to UpdatePos, so it keeps its own position.
			UnityUtility.Active(largeTpBonusProb.gameObject);
            largeTpBonusProb.Setup( _unit );
        }else
		{
			UnityUtility.Deactive(largeTpBonusProb.gameObject);
		}
		

		// ハデスパラメータ
		hades.gameObject.SetActive(UnityUtility.isHades(_unit.Model.NecroType));
		if ( UnityUtility.isHades(_unit.Model.NecroType) )
		{
			hades.Setup( _unit );
			UpdatePos( hades.gameObject, ref posY, intervalY );
		}

		// 大ランクスキル増加数
		if ( UnityUtility.isLarge(_unit.Size) )
		{
			UnityUtility.Active(largeSkill.gameObject);
            largeSkill.Setup( _unit );
			UpdatePos( largeSkill.gameObject, ref posY, intervalY );
		}else
		{
			UnityUtility.Deactive(largeSkill.gameObject);
		}
	}

	//-----------------------------------------------------------
	public void Commit()
	{
		// HP is always written, because the HP panel is set up for every unit.
		unit.SetHP( hp.Hp );

		// Each optional write below is tied to activeSelf, which Open sets according to the unit,
		// so values from hidden panels are ignored.
		if ( hyperRegistHp.gameObject.activeSelf ){
			unit.Model.HyperRegistAbilityHp	= hyperRegistHp.Hp;
		}

		if ( block.gameObject.activeSelf )
		{
			unit.SetBlockHP( block.BlockHp );
		}

		// A stunned unit is fully recovered first, so the panel value below is applied to a
		// recovered unit.
		if ( unit.IsStun )
		{
			unit.FullRecoverStun( false );

			// 回復後のスライダー値を再設定
			stun.ReceivePercentSliderChangeMessage();
		}
		unit.DecStun( unit.Model.StunMax );
		unit.AddStun(stun.Stun);
		// Stun turns are copied only when the panel's stun reaches StunMax; for example, with
		// StunMax 100, a panel value of 100 copies StunTurn and 99 leaves it unchanged.
		if ( stun.Stun >= unit.Model.StunMax )
		{
			unit.Model.StunTurn		= stun.StunTurn;
		}


		// 大TP獲得率
		if ( largeTpBonusProb.gameObject.activeSelf ){
			// Only large units show this panel, so only they get the bonus rate written.
			unit.Model.AwakenPtBonusProb	= largeTpBonusProb.Prob;
		}


		if ( hades.gameObject.activeSelf ){
			// Copies as many counts as the unit's array holds, from the Hades panel's points.
			for ( int i = 0; i < unit.Model.HadesCounts.Length; i++ )
			{
				unit.Model.HadesCounts[i] = hades.Points[i];
			}
		}

		Close();
	}
	
	public void Rollback()
	{
		Close();
	}

	//-----------------------------------------------------------
	public void DoBuffAllClear()
	{
		// Removes every buff at once; Rollback does not restore them.
		unit.DetachAllBuff();
	}

	//-----------------------------------------------------------
	public void UpdatePos( GameObject obj, ref float posY, float intervalY )
	{
		// Objects without a RectTransform are left where they are and do not advance posY.
		var rect		= obj.GetComponent<RectTransform>();
		if ( rect != null )
		{
			rect.anchoredPosition	= new Vector2(
				rect.anchoredPosition.x,
				posY
			);
			// The next top is this one's minus its scaled height and the gap; for example, posY
			// -20 with height 100 at scale 1 gives -125.
			posY		= posY - (rect.sizeDelta.y * rect.localScale.y + intervalY);
		}
	}

	//-----------------------------------------------------------
	public void OnSoulFirstAttackIgnore( UISliderController slider )
	{
    }

	//-----------------------------------------------------------
	public void OnSoulSkillBoost( UISliderController slider )
	{
    }

	//-----------------------------------------------------------
	public void OnSkillPillarLv( UISliderController slider )
	{
    }
}
