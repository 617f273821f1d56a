/*
 * Fills a unit detail panel from a UnitModel: level, skill level, cost, HP, attack, exp to next
 * level, exp gauge, leader skill, skill and ability marks, and attack arrows. Every widget is
 * optional: Awake caches components only for assigned objects, and each step skips widgets that
 * are missing. Setup and SetupWithDetailBadge both run DoSetup, which may swap in a max-level copy
 * of the model. DoSetup then calls UpdateParam for the numeric labels before filling the cell,
 * skills and abilities. SetupWithBuff redraws HP and attack with buffs, and Clear hides most
 * labels and drops the stored model.
 */
using UnityEngine;
using System.Text;

public class UnitPropertyController : MonoBehaviour {

	public GameObject unitObj;
	private UnitCellController unit = null;

	public GameObject lvLabelObj;
	private UIShadowTextController lvLabel = null;

	public GameObject slvLabelObj;
	private UIShadowTextController slvLabel = null;

	public GameObject costLabelObj;
	private UIShadowTextController costLabel = null;

	public GameObject hpLabelObj;
	private UIShadowTextController hpLabel = null;

	public GameObject atkLabelObj;
	private UIShadowTextController atkLabel = null;

	public GameObject nextExpLabelObj;
	private UIShadowTextController nextExpLabel = null;

	public GameObject leaderSkillLabelObj;
	private UIShadowTextController leaderSkillLabel = null;

	public GameObject attackArrowsObj;
	private AttackArrowsController attackArrows = null;

	public GameObject skillMarkObj;

	public GameObject leaderSkillMarkObj;
	private tk2dSprite leaderSkillMark = null;

	public GameObject[] abilityMarkObjs = null;
	private tk2dSprite[] abilityMarks = null;

	public GameObject gaugeObj;
	private MenuGaugeController gauge = null;

	/// <summary>
	/// リーダースキルのラベルがnullのときでもリーダースキルアイコンを表示するか
	/// </summary>
	public bool alwaysDispLeaderSkillIcon = false;

	/// <summary>
	/// Set by DoSetup and read by SetLv, so it must be assigned before UpdateParam runs.
	/// </summary>
	private bool awakenMenu;

	/// <summary>
	/// This is the model last passed to UpdateParam; with dispMaxStatus it is the max-level copy,
	/// not the caller's model, and it is null after Clear.
	/// </summary>
	public UnitModel UnitModel { get { return unitModel; } }

	private UnitModel unitModel;


	protected virtual void Awake()
	{
		if ( unitObj != null )
		{
			unit = unitObj.GetComponent<UnitCellController>();
		}

		if ( lvLabelObj != null )
		{
			lvLabel = lvLabelObj.GetComponent<UIShadowTextController>();
		}
		
		if ( slvLabelObj != null )
		{
			slvLabel = slvLabelObj.GetComponent<UIShadowTextController>();
		}
	
		if ( costLabelObj != null )
		{
			costLabel = costLabelObj.GetComponent<UIShadowTextController>();
		}

		if ( hpLabelObj != null )
		{
			hpLabel = hpLabelObj.GetComponent<UIShadowTextController>();
		}

		if ( atkLabelObj != null )
		{
			atkLabel = atkLabelObj.GetComponent<UIShadowTextController>();
		}

		if ( nextExpLabelObj != null )
		{
			nextExpLabel = nextExpLabelObj.GetComponent<UIShadowTextController>();
		}

		if ( leaderSkillLabelObj != null )
		{
			leaderSkillLabel = leaderSkillLabelObj.GetComponent<UIShadowTextController>();
		}

		if ( leaderSkillMarkObj != null )
		{
			leaderSkillMark = leaderSkillMarkObj.GetComponent<tk2dSprite>();
		}

		if ( attackArrowsObj != null )
		{
			attackArrows = attackArrowsObj.GetComponent<AttackArrowsController>();
		}

		// abilityMarks[i] holds the sprite of abilityMarkObjs[i]; SetAbility relies on this
		// pairing of indices, so each entry must be a non-null object.
		if ( abilityMarkObjs != null )
		{
			abilityMarks = new tk2dSprite[ abilityMarkObjs.Length ];
			for ( int i = 0; i < abilityMarks.Length; i++ )
			{
				abilityMarks[ i ] = abilityMarkObjs[ i ].GetComponent<tk2dSprite>();
			}
		}

		if ( gaugeObj != null )
		{
			gauge = gaugeObj.GetComponent<MenuGaugeController>();
		}
	}
	/// <summary>
	/// Can be called alone to refresh level, skill level, HP, attack, exp and gauge without
	/// touching the other widgets. Buffs are passed as 0 here.
	/// </summary>
	public void UpdateParam( UnitModel model )
	{
		unitModel = model;
		SetLv( model );
		SetSLv( model );
		SetHp( model, 0 );
		SetAtk( model, 0 );

		// Exp figures are shown only for a unit with a valid uid; for any other unit the exp label
		// is hidden and the gauge is set to zero.
		bool isValidUnit = GameUtility.IsValidUid(model.Uid);

		// For an awakened unit with a valid uid, the exp values come from the user's stored unit
		// with that Uid. Max-level checks still use the passed model.
		UnitModel user_model =  (isValidUnit && model.isAwakenUnit ) ?
		                        UserManager.Instance.User.GetUnit( model.Uid ) :
		                        model;

		if ( nextExpLabel != null )
		{
			if ( isValidUnit )
			{
				nextExpLabelObj.SetActive(true);
				if(model.IsMaxLv)
				{
					// At max level the remaining exp is shown as 0 without being computed.
					nextExpLabel.Text = "0";
				}
				else
				{
					nextExpLabel.Text = user_model.GetExpLeft().ToString();
				}
			}
			else
			{
				nextExpLabelObj.SetActive(false);
			}
		}

		if ( gauge != null )
		{
			float ratio = 0.0f;
			if ( isValidUnit  && !model.IsMaxLv)
			{
				// Clamps the ratio into 0..1; for example, -0.2 becomes 0 and 1.3 becomes 1.
				ratio = Mathf.Min( Mathf.Max( user_model.GetExpRemainderRatio(), 0 ), 1 );
			}
			gauge.SetValue( ratio );
		}
	}

	/// <summary>
	/// ユニット詳細ステータス設定
	/// </summary>
	/// <param name="model">設定したいユニット</param>
	/// <param name="dispMaxStatus">dispMaxStatus trueなら最大レベルとしてステータスを表示</param>
	/// <param name="awakenMenu">覚醒メニューかどうか。</param>
	public void Setup( UnitModel _model, bool dispMaxStatus = false, bool awakenMenu = false )
	{
		DoSetup( _model, false, dispMaxStatus, awakenMenu );
	}

	/// <summary>
	/// Same as Setup, except the unit cell is told to show detailed badges.
	/// </summary>
	public void SetupWithDetailBadge( UnitModel _model, bool dispMaxStatus = false, bool awakenMenu = false )
	{
		DoSetup( _model, true, dispMaxStatus, awakenMenu );
	}

	private void DoSetup( UnitModel _model, bool detailBadge, bool dispMaxStatus, bool awakenMenu_ )
	{
		UnitModel model = _model;
		awakenMenu = awakenMenu_;

		if (dispMaxStatus) {	// UnitModelをコピーして最大レベル化
			// Only the level and skill level are replaced, by MaxLv and MaxSLv; every other
			// argument is copied from the original model.
			model = global::UnitModel.GetUnitModel (model.id, model.Uid, model.MaxLv, model.MaxSLv, model.Exp,
				model.Sub1AttrValue, model.Sub2AttrValue, model.Badges, model.EquipBadges, model.ExtSlot, model.SubAttrExp,  
				false);
		}

		UpdateParam( model );
		
		if ( unit != null )
		{
			unit.Setup(model, detailBadge);
		}

		if ( costLabel != null )
		{
			costLabelObj.SetActive(true);
			costLabel.Text = UnityUtility.NumString( model.Cost );
		}

		if ( skillMarkObj != null )
		{
			skillMarkObj.SetActive( model.HasSkill() );
		}

		// Read once and used for both the leader skill label and its mark.
		bool hasLSkill = model.HasLSkill();

		if ( leaderSkillLabel != null )
		{
			if ( hasLSkill )
			{
				LeaderSkillMasterModel leaderSkill = MasterManager.Instance.GetLeaderSkill( model.LSkill );
				// Falls back to the NONE text when the master data has no entry for this leader
				// skill id.
				leaderSkillLabel.Text = leaderSkill != null ? leaderSkill.name : StringUtility.NONE;
			}
			else
			{
				leaderSkillLabel.Text = StringUtility.NONE;
			}
		}

		if ( leaderSkillMarkObj != null )
		{
			// With alwaysDispLeaderSkillIcon, the mark shows even without a leader skill, and its
			// sprite is still chosen from model.LSkill.
			bool showLeaderSkillMark = hasLSkill || alwaysDispLeaderSkillIcon;
			leaderSkillMarkObj.SetActive( showLeaderSkillMark );
			if ( showLeaderSkillMark )
			{
				leaderSkillMark.spriteId = leaderSkillMark.GetSpriteIdByName( SpriteNameHelper.GetLeaderSkill( model.LSkill ) );
			}
		}

		SetAbility( model.Ability1, model.Ability2, model.Ability3 );

		if ( attackArrows != null )
		{
			attackArrowsObj.SetActive(true);
			attackArrows.Setup(model);
		}
	}

	/// <summary>
	/// Setup first draws HP and attack with a buff of 0; the two calls after it overwrite those
	/// labels with buffed values.
	/// </summary>
	public void SetupWithBuff( UnitModel model, int hpBuff, int atkBuff )
	{
		Setup(model, false, false);
		SetHp( model, hpBuff );
		SetAtk( model, atkBuff );
	}

	public void SetAlpha( float alpha )
	{
		if ( costLabel != null ) { costLabel.SetAlpha( alpha ); }
	}

	public void UpdateBadges()
	{
		if (unit != null) { unit.OnUpdateBadges(); }
	}
	
	/// <summary>
	/// At max level this shows MAX with the ^03 prefix. Otherwise it builds "^" plus a colour code
	/// plus "Lv/MaxLv"; for example, level 12 of 50 ends in "12/50". The colour code depends on
	/// awakenMenu and IsAwakening.
	/// </summary>
	private void SetLv( UnitModel model )
	{
		if ( lvLabelObj == null ) return;
		
		lvLabelObj.SetActive(true);
		
		if (model.IsMaxLv)
		{
			lvLabel.Text = string.Format("^03{0}", StringUtility.NUMBER_MAX);
		}
		else
		{
			var builder = new StringBuilder();
			
			builder.Append( "^" );
			builder.Append( MenuUtility.GetWhiteColorString( awakenMenu && model.IsAwakening ) );
			builder.Append( model.Lv );
			builder.Append( "/" );
			builder.Append( model.MaxLv );
			lvLabel.Text = builder.ToString();
		}
		
		lvLabel.SetAlpha(1.0f);
	}
	
	private void SetSLv( UnitModel model )
	{
		if ( slvLabelObj == null ) return;
		
		slvLabelObj.SetActive(true);
		// Shows empty text when the skill level is 0 or the unit has no skill, so the max check is
		// reached only for units with a skill.
		if ( model.SLv == 0 || !model.HasSkill())
		{
			slvLabel.Text = StringUtility.NUMBER_EMPTY;
		}
		else if (GameUtility.IsSkillMax(model))
		{
			slvLabel.Text = string.Format("^03{0}", StringUtility.NUMBER_MAX);
		}
		else
		{
			// For example, skill level 3 of 10 shows "3/10".
			slvLabel.Text = string.Format("{0}/{1}", UnityUtility.NumString(model.SLv), UnityUtility.NumString(model.MaxSLv));
		}
		
		slvLabel.SetAlpha(1.0f);
	}

	private void SetHp( UnitModel model, int buff )
	{
		if ( hpLabelObj == null ) return;

		UnityUtility.Active( hpLabelObj );
		// Badge HP is added to the buff. A positive total shows Hp plus the total with the ^14
		// prefix; for example, Hp 1000 with buff 50 and badge 20 shows 1070. A total of zero or
		// less shows the plain Hp.
		buff += model.BadgeHp;
		if ( buff > 0 )
		{
			hpLabel.Text = string.Format("^14{0}", UnityUtility.NumString( model.Hp + buff ) );
		}
		else
		{
			hpLabel.Text = UnityUtility.NumString( model.Hp );
		}

		hpLabel.SetAlpha(1.0f);
	}

	private void SetAtk( UnitModel model, int buff )
	{
		if ( atkLabelObj == null ) return;

		UnityUtility.Active( atkLabelObj );
		// Unlike HP, the incoming buff first goes through GameUtility.CalcIncreasedAtk, and badge
		// attack is added after that; the sum replaces buff.
		buff = model.BadgeAtk + GameUtility.CalcIncreasedAtk( buff );
		// Chooses one of four formats. An extra attack count (PlusAtkCnt above 0) picks a format
		// that shows both AtkCnt and AtkCnt + PlusAtkCnt. A positive buff picks the BUFF variant,
		// which shows Atk + buff.
		if ( model.PlusAtkCnt > 0 )
		{
			if ( buff > 0 )
			{
				atkLabel.Text = string.Format( StringUtility.ATK_CNT_FORMAT02_BUFF,
				                               UnityUtility.NumString( model.Atk + buff ),
				                               UnityUtility.NumString( model.AtkCnt ),
				                               UnityUtility.NumString( model.AtkCnt + model.PlusAtkCnt ) );
			}
			else
			{
				atkLabel.Text = string.Format(StringUtility.ATK_CNT_FORMAT02,
				                              UnityUtility.NumString(model.Atk),
				                              UnityUtility.NumString(model.AtkCnt),
				                              UnityUtility.NumString(model.AtkCnt + model.PlusAtkCnt));
			}
		}
		else
		{
			if ( buff > 0 )
			{
				atkLabel.Text = string.Format( StringUtility.ATK_CNT_FORMAT01_BUFF,
				                               UnityUtility.NumString(model.Atk + buff),
				                               UnityUtility.NumString( model.AtkCnt ) );
			}
			else
			{
				atkLabel.Text = string.Format( StringUtility.ATK_CNT_FORMAT01,
				                               UnityUtility.NumString(model.Atk),
				                               UnityUtility.NumString( model.AtkCnt ) );
			}
		}

		atkLabel.SetAlpha(1.0f);
	}

	private void SetAbility( int abi1, int abi2, int abi3)
	{
		if ( abilityMarks != null )
		{
			int[] abilities = new int[] { abi1, abi2, abi3 };
			// Stops at the shorter of the three abilities and the mark objects, so fewer than
			// three marks works. A value of -1 means no ability and hides that mark.
			for (int i = 0; i < abilities.Length && i < abilityMarkObjs.Length; i++)
			{
				if ( abilities[i] != -1 )
				{
					UnityUtility.Active( abilityMarkObjs[ i ] );
					abilityMarks[ i ].spriteId = abilityMarks[ i ].GetSpriteIdByName( SpriteNameHelper.GetAbility( abilities[ i ] ) );
					// The colour is reset to white on each call.
					abilityMarks[ i ].color = Color.white;
				}
				else
				{
					UnityUtility.Deactive( abilityMarkObjs[ i ] );
				}
			}
		}
	}

	/// <summary>
	/// Flips the arrows' own active flag, whatever was last set.
	/// </summary>
	public void SwitchAttackArrow()
	{
		if (attackArrowsObj != null)
		{
			attackArrowsObj.SetActive(!attackArrowsObj.activeSelf);
		}
	}
	
	/// <summary>
	/// Hides the cell contents, level, skill level, cost, HP, attack, arrows and leader skill mark.
	/// The exp label, gauge, skill mark, leader skill label and ability marks keep their last
	/// state.
	/// </summary>
	public void Clear()
	{
		unitModel = null;

		if (unit != null)
		{
			unit.Clear();
		}

		if ( lvLabelObj != null )
		{
			lvLabelObj.SetActive(false);
		}

		if ( slvLabelObj != null )
		{
			slvLabelObj.SetActive(false);
		}

		if ( costLabelObj != null )
		{
			costLabelObj.SetActive( false );
		}

		if ( hpLabelObj != null )
		{
			hpLabelObj.SetActive( false );
		}
		
		if (lvLabelObj != null)
		{
			lvLabelObj.SetActive(false);
		}
		
		if (atkLabelObj != null)
		{
			atkLabelObj.SetActive(false);
		}

		if ( attackArrowsObj != null )
		{
			attackArrowsObj.SetActive( false );
		}
		
		if ( leaderSkillMarkObj != null )
		{
			leaderSkillMarkObj.SetActive( false );
		}
	}
}
