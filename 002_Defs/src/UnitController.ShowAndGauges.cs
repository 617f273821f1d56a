/*
 * Drives the on-screen life of a battle unit: where it enters from, which badges, icons, gauges
 * and auras it shows, and what runs every frame. Initialize sets the entry position, the direction
 * and the colour, and hides all parts. ShowParts and HideParts then toggle the badges, and
 * SetupAura picks one background aura from the model. Update keeps the HP gauge and option-driven
 * icons in step and releases queued attack effects and combo texts one at a time behind short
 * Invoke locks. It then ticks every animation method in a fixed order and finally consumes the
 * attack and hit queues. Animations share the isAnimation bit mask: starters OR a flag in, and
 * finishers XOR it out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{

	#region Attack

	#region TransformVisual

	/// <summary>
	/// 変形時に出現する演出
	/// </summary>
	protected void ShowVisualTransforming()
	{
		// The unit appears where it stands rather than sliding in. A wave type uses full scale for
		// 3 s. A flash type starts at 0.65 scale with fill 1 and alpha 0 for 1.135 s. Any other
		// type keeps the previous showAnimationTime.
		DefaultPosition = startPosition;
		if( UnityUtility.isWave( transformShowVisualType ) )
		{
			unitSpriteAnimation.gameObject.transform.localScale = Vector3.one;
			unitSprite.GetComponent<Renderer>().material.shader = waveShader;
			showAnimationTime = 3f;
		}
		else if( UnityUtility.isFlashChange( transformShowVisualType ) )
		{
			unitSpriteAnimation.gameObject.transform.localScale = Vector3.one * 0.65f;
			unitSprite.GetComponent<Renderer>().material.shader = vtShowShader;
			unitSprite.GetComponent<Renderer>().material.SetFloat( "_FillColor" , 1f );
			unitSprite.GetComponent<Renderer>().material.SetFloat( "_Alpha" , 0f );
			showAnimationTime = 1.135f;
		}
		showAnimationTimer = 0f;
		// Setting this bit with a zeroed timer is what makes ShowAnimation, ticked from Update,
		// start the appearance from the beginning.
		isAnimation |= isShowAnimation;
	}

	protected void PlayShowEffect()
	{
		GameEffect effectKind = GameEffect.ShowUnit;
		GameObject bootEffectObj = GameFactory.Instance.CreateEffect( effectKind );
		// The show effect plays at the unit's own origin (zero offset, index 0) on layer1.
		PlayEffect( bootEffectObj, Vector2.zero, 0, layer1 );
	}

	#endregion
	#region Appear/ShowParts/HideParts

	/// <summary>
	/// 出現する。
	/// </summary>
	public void AppearArea()
	{
		// Dead or grave units stay hidden, so callers may call this for every unit without
		// filtering.
		if( Dead || Grave )
		{
			return;
		}

		ShowParts();
	}

	/// <summary>
	/// 覚醒演出後にバッジ関連を表示する
	/// </summary>
	public void ShowPartsAfterAwaken()
	{
		unitSpriteAnimation.Play();
		ShowParts();
		ShowHp();
	}

	/// <summary>
	/// ユニットが操作可能になるまでに表示されるバッジ等を表示する
	/// </summary>
	public void ShowParts()
	{
		// Only ShowParts checks Grave; HideParts runs for any unit.
		if( Grave )
		{
			return;
		}
		SetAttackArrow( true );
		SetAttackArrowScale( 1f );

		ShowTextObject();
		ShowTypeIcon();
		ShowAbilityIcon();
		IsShowSleepEffect = true;

		// The combo badge is restored from the live combo state, while HideParts blanks it with
		// zero counts at Normal size.
		targetIcon.SetCombo( ComboCount , BuffComboCnt , isCombo , Size );
		statusIcons.SetActive( true );
		ShowFieldItemUnit( true );
		if( strongIcon != null )
		{
			strongIcon.gameObject.SetActive( true );
		}

		if(AwkCtrl != null)
		{
			AwkCtrl.WeakPoint.Show(true, true);
		}
	}
	/// <summary>
	/// Undoes ShowParts and also hides the moving-attack effect. HideTypeIcon and HideAbilityIcon
	/// run with their default true flag, so the remembered "shown" intent is cleared and Update
	/// will not bring those icons back.
	/// </summary>
	public void HideParts()
	{
		RemoveAttackArrow( true );
		HideTextObject();
		HideTypeIcon();
		HideAbilityIcon();
		IsShowSleepEffect = false;

		targetIcon.SetCombo( 0 , 0 , false , GameUtility.Size.Normal );
		statusIcons.SetActive( false );
		HideMovingAttackingEff();
		ShowFieldItemUnit( false );
		if( strongIcon != null )
		{
			strongIcon.gameObject.SetActive( false );
		}

		if( AwkCtrl != null )
		{
			AwkCtrl.WeakPoint.weaknessMarkAllHide();
		}
	}

	#endregion

	public void SoulBootEffectAnimation()
	{
		// animation
		// 再開などでカット処理が入った時用
		if( Dead || Grave || isSoulBootAnimation == false )
		{
			// The soul-boot animation is pending only after FlashSoul has set isSoulBootAnimation,
			// and it is dropped if the unit died in the meantime.
			return;
		}

		// Update calls this every frame, and the flag cleared at the end makes the boot animation
		// spawn once per FlashSoul request.
		GameObject soulBootObj = GameFactory.Instance.CreateSoulBootAnimation();
		AnimationController controller = soulBootObj.GetComponent<AnimationController>();
		soulBootObj.transform.parent = transform;
		soulBootObj.transform.localPosition = new Vector3( 0 , 0 , layer2 );
		// Large units get a 1.5× effect, and others get unit scale.
		soulBootObj.transform.localScale = UnityUtility.isLarge( Size ) ? Vector3.one * 1.5f : Vector3.one;

		unitRoot.PlaySoulBootSe();

		// The effect object returns to the factory only when its animation ends, and nothing else
		// here keeps a reference to it.
		controller.PlayToDisable( fAIRLY_SOUL_EFFECT_BOOT , () =>
		{ 
		  GameFactory.Instance.DestroySoulBootAnimation( soulBootObj );
		} );
		isSoulBootAnimation = false;
	}

	public void ShowStrongIcon()
	{
		// The strong badge appears only on the first turn, for a Strong unit that has already been
		// shown, and only once until HideStrongIcon runs.
		if( Strong == false || isShowStrongIcon == true || IsFirstTurn == false || showed == false )
		{
			return;
		}

		GameObject strongIconObj = GameFactory.Instance.CreateStrongIcon();
		strongIcon = strongIconObj.GetComponent<AnimationController>();
		strongIconObj.transform.parent = StrongObject.transform;
		strongIconObj.transform.localPosition = Vector3.zero;
		// Normal-size units use 0.8 scale, and other sizes use full scale.
		strongIconObj.transform.localScale = UnityUtility.isNormal( Size ) ? Vector3.one * 0.8f : Vector3.one;

		isShowStrongIcon = true;
		// The intro clip plays first, and the idle clip is queued to loop after it.
		strongIcon.Play( "icon_strong_in" );
		strongIcon.PushAnim( "icon_strong_idle" );
	}
	public void HideStrongIcon()
	{
		if( isShowStrongIcon == false )
		{
			return;
		}
		// The flag drops immediately so a second call is ignored. strongIcon is nulled only in the
		// end-clip callback, after the factory takes the object back.
		isShowStrongIcon = false;
		if( strongIcon != null )
		{
			strongIcon.PlayToDisable( "icon_strong_end" , () => {
				GameFactory.Instance.DestroyStrongIcon( strongIcon.gameObject );
				strongIcon = null;
				} );
		}
	}

	#region Badge

	/// <summary>
	/// Option 1 shows type icons only while a unit is picked up or during skill-moving phase 3,
	/// option 2 never shows them, and any other value always does. Example: option 1, no pickup,
	/// phase 0 gives false.
	/// </summary>
	private bool IsShowTypeIconFromOption
	{
		get
		{
			if( GamePlayManager.Instance.ShowTypeIcon == 1 && ( GameMainController.IsPickupUnit == false && GamePlayManager.Instance.SkillMovingPhase != 3 ) )
				{
				return false;
			}
			if( GamePlayManager.Instance.ShowTypeIcon == 2 )
			{
				return false;
			}
			return true;
		}
	}

	public void ShowTypeIcon()
	{
		// The intent is stored even when the option hides the icon, so Update can show it later
		// once the option allows it.
		showedTypeIcon = true;
		if( IsShowTypeIconFromOption == false )
		{
			return;
		}

		if( typeIcon != null )
		{
			typeIcon.Show();
		}
	}

	/// <summary>
	/// Passing false hides the icon while keeping showedTypeIcon. Update uses this so that changing
	/// the option back restores the icon.
	/// </summary>
	private void HideTypeIcon( bool onFlg = true )
	{
		if( onFlg )
		{
			showedTypeIcon = false;
		}
		if( typeIcon != null )
		{
			typeIcon.Hide();
		}
	}

	#endregion

	#region Revive

	/// <summary>
	/// Revival order: heal, push skill state to the gauge, restore badges, reactivate the object,
	/// then start the revive animation, which also hides the grave.
	/// </summary>
	public void ShowRevive( bool isResumeRutin = false )
	{
		ReviveHeal( isResumeRutin );

		SyncHpGauge();

		ShowTypeIcon();
		ShowHp();
		SetAttackArrow( true );
		ShowAbilityIcon();

		UnityUtility.Active(this.gameObject);
		StartReviveAnimation();
	}

	#endregion

	#region ShowAbility

	/// <summary>
	/// Same rule as the type icon, read from the ShowAbilityIcon option: 1 shows only when picked
	/// up or in phase 3, 2 never shows, and anything else always shows.
	/// </summary>
	private bool IsShowAbilityIconFromOption
	{
		get
		{
			if( GamePlayManager.Instance.ShowAbilityIcon == 1 && GamePlayManager.Instance.SkillMovingPhase != 3 && GameMainController.IsPickupUnit == false )
			{
				return false;
			}
			if( GamePlayManager.Instance.ShowAbilityIcon == 2 )
			{
				return false;
			}
			return true;
		}
	}

	public void ShowAbilityIcon()
	{
		showedAbilityIcon = true;
		if( IsShowAbilityIconFromOption == false )
		{
			return;
		}
		UnityUtility.Active(abilityObj);
	}

	private void HideAbilityIcon( bool onFlg = true )
	{
		if( onFlg )
		{
			showedAbilityIcon = false;
		}
		UnityUtility.Deactive(abilityObj);
	}

	#endregion

	/// <summary>
	/// Pushes stun, skill count and seal state to the HP gauge. Skill count is shown as -1 when
	/// SkillTurn is 0, or when the skill is count-limited and can no longer be used. Example:
	/// SkillTurn 0 gives -1 whatever SkillPoint holds.
	/// </summary>
	public void SyncHpGauge()
	{
		var skillMasterModel = SkillController.GetSkillMasterModel( this, false );

		hpGauge.SetStunValue( model.Stun );
		hpGauge.SetSkillCount( ( model.SkillTurn == 0 || ( HasCountLimitSkill( skillMasterModel ) == true && CanCountLimitSkill( skillMasterModel ) == false ) ) ? -1 : model.SkillPoint );
		// The seal mark appears for a SealSkill buff, a Paralysis buff or a charge seal.
		hpGauge.SetSkillSeal( HasBuff( BuffType.SealSkill ) || HasBuff( BuffType.Paralysis ) || model.IsChargeSealed );
	}

	#region Status

	public void ReviveHeal( bool isResumeRutin = false )
	{
		PlayEffect( GameFactory.Instance.CreateEffect( GameEffect.Recovery ) , Vector2.zero , 0 , layer1);
		// The recovery runs as a coroutine with a 0.2 s argument and a Dmg built from the current
		// Hp, after the recovery effect has been started.
		StartCoroutine( StartReceiveRecoveryAnimation( new Dmg( Hp ) , .2f , isResumeRutin ) );
	}
	/// <summary>
	/// Leader and friend-leader flags are raised only when the unit has drain from that source and
	/// the damage came while that skill was active. The heal itself goes through ReceiveRecovery as
	/// a value-type recovery.
	/// </summary>
	public void RecoverByDrain( Dmg heal , bool isLSactiveDmg , bool isFSactiveDmg )
	{
		if( HasDrainL && isLSactiveDmg == true )
		{
			model.IsLeaderSkillOn = true;
		}
		if( HasDrainF && isFSactiveDmg == true )
		{
			model.IsFriendLeaderSkillOn = true;
		}
		ReceiveRecovery( heal , GameUtility.DamageType.Val , false , true , -1 , true );
	}

	/// <summary>
	/// IsSoulOn follows the soul helper for the given type. Unless onlyFlash is set, an enabled
	/// soul also queues the boot animation that Update plays.
	/// </summary>
	public void FlashSoul( UnitSoulHelper.SoulType stype , bool onlyFlash = false )
	{
		model.IsSoulOn = soulHelper.IsEnable( stype );
		if( onlyFlash == false && model.IsSoulOn == true )
		{
			isSoulBootAnimation = true;
		}
	}

	#endregion

	/// <summary>
	/// HpGaugeの初期化　スタートなど
	/// </summary>
	public bool InitHpGaugeIfNeed()
	{
		// Returns true only on the first call. Update treats false as "already set up" and then
		// refreshes the skill count itself.
		if( isLoadedHp == false )
		{
			InitHpGauge();
			isLoadedHp = true;

			return true;
		}
		return false;
	}
	/// <summary>
	/// Decides whether the unit starts at full HP and builds the gauge. Each later rule block can
	/// overwrite the earlier decision, and then the gauge is set up with stun values.
	/// </summary>
	private void InitHpGauge()
	{
		//HP回復条件：
		bool isHpUpRecover = false;
		//HP回復率UP持ち
		if( HpUpRate > 100 || HpUpRateF > 100 )
		{
			//０T目であること
			if( GamePlayManager.Instance.AreaIndex == 0 && GamePlayManager.Instance.TurnCount == 0 )
			{
				//プレイヤー側のエントリエリア２である場合
				if( UnityUtility.isPlayer( GamePlayManager.Instance.CurrentTurn ) )
				{
					isHpUpRecover = true;
				}
				//敵だったら襲撃．
				else if( UnityUtility.isEnemy( GamePlayManager.Instance.CurrentTurn ) && UnityUtility.isEnemy( GamePlayManager.Instance.Assault ) )
				{
					isHpUpRecover = true;
				}
			}
		}

		// 連続エリア時の味方のHP状態継続(たまにLSが突然発動する時がある)
		if( model.ContinuedHp == true )
		{
			// This replaces any earlier result rather than adding to it. Example: an enemy that
			// qualified by HP-up rate ends false here. The flag is consumed so it applies to one
			// gauge setup only.
			isHpUpRecover = UnityUtility.isPlayer( Stand );
			model.ContinuedHp = false;
		}

		// ★3 ブーストMPモードの場合、何もしなくてもHPは最大値
		if( GamePlayManager.Instance.IsMpMode )
		{
			//ここはNORMALサイズのみ
			//ここはENEMY専用
			//続けて中止したら回復しない
			if( UnityUtility.isEnemy( Stand )
				&& UnityUtility.isNormal( Size )
				&& GamePlayManager.Instance.EnemyBoostHp != 1
				&& GamePlayManager.Instance.IsContinue == false )
			{
				//最初のエリア以外は元に戻すため
				if( GamePlayManager.Instance.IsResume == false )
				{
					// When not resuming, a qualifying normal enemy always refills.
					isHpUpRecover = true;
				}
				// When resuming, the refill happens only at the start turn of an area that was not
				// skipped.
				if( GamePlayManager.Instance.IsResume == true && GamePlayManager.Instance.IsAreaStartTurn && GamePlayManager.Instance.IsSkipTurn == false)
				{
					isHpUpRecover = true;
				}
			}
		}

		if( isHpUpRecover )
		{
			// Only the decision above can change Hp here, and when it is false the current Hp is
			// kept.
			Hp = MaxHp;
		}

		// 通常ユニット以外で、ダメージがなければ初期表示をしない
		bool isInitVisualHpBar = HpObject.activeSelf || showState > 0;
		// The visibility test just above is read before ShowHp runs, so the gauge is built visibly
		// and then hidden again if it was not visible beforehand.
		ShowHp();
		// showState > 0 is passed on, so a unit that has not been shown gets a gauge without its
		// initial display.
		SetupHpGauge( showState > 0 );	// showed なしで呼ばれる場合、初期表示はしない
		hpGauge.SetStunMax( model.StunMax );
		hpGauge.SetStunValue( model.Stun );
		hpGauge.UpdateStunBlink();

		if( isInitVisualHpBar == false )
		{
			// A unit that had neither an active HP object nor a positive showState keeps its gauge
			// hidden after setup.
			HideHp();
		}

		// Grave units never show HP, whatever the checks above decided.
		if( model.Grave ) HideHp();
	}


	#region Initialize

	/// <summary>
	/// Walks up the parent chain until an object carrying UnitRootController is found. It then
	/// searches for FieldRootController under that root's parent, so the field root may be a
	/// sibling branch. Nothing is looked up again once unitRoot is set.
	/// </summary>
	private void InitRoot()
	{
		if( unitRoot == null )
		{
			Transform tr = transform;
			while( tr && tr.GetComponent<UnitRootController>() == null )
			{
				tr = tr.parent;
			}

			if( tr != null )
			{
				unitRoot = tr.GetComponent<UnitRootController>();
				if( unitRoot != null )
				{
					tr = unitRoot.transform.parent;
					if( tr != null )
					{
						fieldRoot = tr.gameObject.GetComponentInChildren<FieldRootController>();
					}
				}
			}
		}
	}

	/// <summary>
	/// Unity calls this once before the first Update. The message control starts hidden, and the
	/// debug text object is destroyed.
	/// </summary>
	private void Start()
	{
		if( msgCtl != null )
		{
			msgCtl.Hide( false );
		}

		if( dbgText != null )
		{
			Destroy( dbgText.gameObject );
			dbgText = null;
		}
	}

	/// <summary>
	/// Resets the unit for placement at position. It computes indir and the DefaultPosition the
	/// entry animation starts from, sets the starting colour, hides every part, and clears leftover
	/// damage texts and top effects. It then creates or rebinds the awakening controller.
	/// forceInDir overrides the area's direction when positive.
	/// </summary>
	public void Initialize( Vector3 position , int forceInDir = 0 , bool intruder = false , bool isGraveUnit = false , int bitBossUid = 0 )
	{
		float showMoveLength = playerShowMoveLength;
		AreaMasterModel latestArea = GamePlayManager.Instance.Area;		// プレイヤー入場用
		AreaMasterModel area = GamePlayManager.Instance.Area; 		// 襲撃対応(エントリー前提)

		// Location依存
		indir = 0;

		// Common
		startPosition = position;
		// The homing sprite and sound stack is emptied so nothing queued before this reset carries
		// over.
		homingSpriteAndSeAssetStack.Clear();

		// Area依存の子
		if( UnityUtility.isEnemy( Stand ) )
		{
			if( intruder == true )
			{
				// Intruders start offset by the move length: left by it, up by half of it, and one
				// unit nearer in z. Example: start (0,0,0) with length 100 gives (-100,50,-1) and
				// an off position of (0,50,-1). DefaultPosition is reassigned just below, so these
				// two fields carry the intruder path.
				DefaultPosition = new Vector3( startPosition.x - intruderShowMoveLength , startPosition.y + intruderShowMoveLength * 0.5f , startPosition.z - 1f );
				intruderShowStartPosition = DefaultPosition;
				intruderShowOffPosition = new Vector3( startPosition.x , DefaultPosition.y , DefaultPosition.z );
			}

			if( model.IsTrasnformAfterUnit || model.IsAwaken )
			{	// 変形ユニットorダメエリアの覚醒ユニットは自身が最初発端のような見ため。出現させない。
				DefaultPosition = new Vector3( 9999 , 9999 , 9999 );
			}
			else
			{
				if( isGraveUnit == false )
				{
					// 一番最初から普通に召喚されるEnemyユニットは初期表示さえさせない
					DefaultPosition = new Vector3( 9999 , 9999 , 9999 );
				}
				else
				{
					// 墓ユニットは元の場所　あるいは、対象の方向キーで到着する
					DefaultPosition = startPosition;
				}

				// Direction 5 is kept only when a bitBossUid was supplied; otherwise the unit uses
				// direction 0.
				if( forceInDir > 0 )
				{
					indir = forceInDir;

					// bitBossが上に入ってくる動きを無効にする
					if( indir == 5 && bitBossUid == 0 )
					{
						indir = 0;
					}
				}
			}

			// レーザーシェーダのバックアップ
			if( UnityUtility.isLarge( Size ) )
			{
				// The first Initialize of a large enemy stores its shader. Later calls put that
				// shader back, undoing swaps such as the wave or flash shaders.
				if( currentShader == null )
				{
					currentShader = unitSprite.GetComponent<Renderer>().material.shader;
				}
				else
				{
					unitSprite.GetComponent<Renderer>().material.shader = currentShader;
				}
			}
		}
		else if( UnityUtility.isPlayer( Stand ) )
		{
			// Players take the area's pmonDirec, and a positive forceInDir wins over it.
			if( latestArea != null )
			{
				indir = latestArea.pmonDirec;

				if( forceInDir > 0 )
				{
					indir = forceInDir;
				}
			}
			else if( area != null )
			{
				indir = area.pmonDirec;

				if( forceInDir > 0 )
				{
					indir = forceInDir;
				}
			}

			// Ally召喚直後は消しておく。あとからTransformHideするため
			if( model.IsAwaken )
			{
				// TransformHide不要ならここで消したままにしておく
				DefaultPosition = new Vector3( 9999 , 9999 , 9999 );
			}
			
		}

		// Grave units get no entry offset, so every direction case below resolves to startPosition
		// itself.
		if( Grave )
		{
			showMoveLength = 0;
		}

		// Direk依存
		switch( indir )
		{
		default:
			if( UnityUtility.isPlayer( Stand ) )
			{
				DefaultPosition = new Vector3( startPosition.x + showMoveLength , startPosition.y , startPosition.z );
			}
			break;
		case 1:
			DefaultPosition = new Vector3( startPosition.x - showMoveLength , startPosition.y , startPosition.z );
			break;
		case 2:
			DefaultPosition = new Vector3( startPosition.x , startPosition.y + showMoveLength , startPosition.z );
			break;
		case 3:
			DefaultPosition = new Vector3( startPosition.x , startPosition.y - showMoveLength , startPosition.z );
			break;
		case 4:
			DefaultPosition = new Vector3( startPosition.x + showMoveLength , startPosition.y , startPosition.z );
			break;
		case 5:
			this.bitBossUid = bitBossUid;
			break;
		}

		// 色味を透明にする
		if( UnityUtility.isPlayer( Stand ) )
		{
			// Players start fully transparent (alpha 0), and enemies start opaque white.
			SetColor( new Color( 255 / 255f , 255 / 255f , 255 / 255f , 0 / 255f ) );
		}
		else
		{
			SetColor( Color.white );
		}

		if( unitAtkText != null )
		{
			unitAtkText.Hide( false );
		}

		// Badges and damage texts left over from earlier use of this object are cleared before it
		// is shown again.
		HideParts();

		foreach( var c in BottomEffectRoot.GetComponentsInChildren<DamageTextController>() )
		{
			c.Destroy();
		}
		foreach( var c in TopEffectRoot.GetComponentsInChildren<EffectController>() )
		{
			c.Remove();
		}

		IsShowSleepEffect = false;

		// 覚醒コントローラ
		if(model.AwkCtrl == null)
		{
			// One awakening controller lives on the model. Later Initialize calls only point it at
			// this controller instead of building a new one.
			model.AwkCtrl = new UnitAwakenController(this, unitRoot, fieldRoot);
		}
		else
		{
			model.AwkCtrl.UpdateUnitController(this);
		}
	}

	#endregion

	public void HideCombo()
	{
		if( targetIcon != null )
		{
			// The trailing true is passed only here, and it is not used when Update or HideParts
			// reset the combo.
			targetIcon.SetCombo( 0 , 0 , false , GameUtility.Size.Normal , true );
		}
	}

	/// <summary>
	/// Shows combo numbers strictly in sequence. It looks for the entry numbered beforeComboText +
	/// 1 and waits if that entry has not arrived yet. Example: last shown 2, with 4 then 3 queued:
	/// 3 is shown now, and 4 follows after the 0.05 s lock lifts.
	/// </summary>
	private void PlayComboTextQueue()
	{
		if( lockComboText || comboDataList.Count < 1 )
		{
			return;
		}

		StComboData comboData = GetComboTextList( beforeComboText + 1 );
		if( comboData.IsEmpty )
		{
			return;
		}

		if( comboText != null )
		{
			comboText.SetCombo( comboData.comboNum , comboData.plusComboNum , BuffComboCnt );

			// 最終コンボから特殊エフェクト
			if( comboData.isLastCombo && finishComboEffect != null )
			{
				PlayEffect( finishComboEffect , Vector2.zero , comboData.index , layer1 );
				// The finish effect is played once and then dropped, so later combos cannot replay
				// it.
				finishComboEffect = null;	// 読み込み、削除
			}
		}

		beforeComboText = comboData.comboNum;
		lockComboText = true;
		Invoke( "UnLockComboText" , .05f );
	}
	/// <summary>
	/// Linear search that removes and returns the first entry with the requested number. It returns
	/// Empty when no entry matches.
	/// </summary>
	private StComboData GetComboTextList( int num )
	{
		for( int i = 0 , max = comboDataList.Count ; i < max ; ++i )
		{
			StComboData comboData = comboDataList[i];
			if( comboData.comboNum == num )
			{
				comboDataList.RemoveAt( i );
				return comboData;
			}
		}
		return StComboData.Empty;
	}
	private void UnLockComboText()
	{
		lockComboText = false;
	}

	/// <summary>
	/// Releases one queued attack effect per call, at most once every 0.02 s while the lock is
	/// held. A critical hit sets the model's critical flag, and only enemies make the root flash.
	/// </summary>
	private void PlayAttackEffect()
	{
		if( atkEffectQueue.Count == 0 || lockAttackEffect == true )
		{
			return;
		}
		lockAttackEffect = true;

		StAttackEffect attackEffect = atkEffectQueue.Dequeue();
		if( attackEffect.isCritical )
		{
			this.model.IsCriticalOn = true;
			if( Stand == GameUtility.UnitStand.Enemy )
			{
				unitRoot.DoFlash( Stand );
			}
		}

		if( attackEffect.isPlaySE )
		{
			// attack( 攻撃 ), attackCritical( クリティカル )
			SoundManager.Instance.PlayAttack( attackEffectIndex );
		}

		// ダメージテキスト表示
		ShowDamageText( attackEffect.dmgWithAttr , attackEffect.damageText , attackEffect.blockedDamage );

		// 攻撃エフェクト再生
		PlayEffect( attackEffect.atkEffect , attackEffect.addPos , attackEffect.index , attackEffect.layer );

		if( attackEffect.atkBgEffect != null )
		{
			PlayEffect( attackEffect.atkBgEffect , attackEffect.addPos , attackEffect.index , attackEffect.layer );
		}

		Invoke( "UnLockAttackEffect" , .02f );
	}
	private void UnLockAttackEffect()
	{
		lockAttackEffect = false;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		// The reflect timer counts down to zero and stays there. The same-frame heal counter
		// restarts every frame.
		reflectSkillEffectTimer -= deltaTime;
		if( reflectSkillEffectTimer < 0f )
		{
			reflectSkillEffectTimer = 0f;
		}
		sameFrameHealCount = 0;

		// HPゲージ
		if( showState >= 0 && InitHpGaugeIfNeed() == false )
		{
			var skillMasterModel = SkillController.GetSkillMasterModel( this, false );
			hpGauge.SetSkillCount( ( skillMasterModel == null || model.SkillTurn == 0 || ( HasCountLimitSkill( skillMasterModel ) == true && CanCountLimitSkill( skillMasterModel ) == false ) ) ? -1 : model.SkillPoint );
			hpGauge.SetSkillSeal( HasBuff( BuffType.SealSkill ) || HasBuff( BuffType.Paralysis ) || model.IsChargeSealed );
		}

		// オプションによるアイコン表示切替
		if( IsShowTypeIconFromOption && showedTypeIcon )
		{
			ShowTypeIcon();
		}
		if( IsShowTypeIconFromOption == false )
		{
			HideTypeIcon( false );
		}
		if( IsShowAbilityIconFromOption && showedAbilityIcon )
		{
			ShowAbilityIcon();
		}
		if( IsShowAbilityIconFromOption == false )
		{
			HideAbilityIcon( false );
		}

		// スタン
		if( IsStun && Dead == false )
		{
			if( stunEffect == null )
			{
				// The stun effect id depends on size. It is created once while stunned and alive,
				// and it is destroyed when the stun ends or the unit dies.
				stunEffect = GameFactory.Instance.CreateEffect( (GameEffect)( UnityUtility.isNormal( Size ) ? 12 : 13 ) );
				stunEffect.transform.parent = TopEffectRoot.transform;
				stunEffect.transform.localPosition = Vector3.zero;
			}
		}
		else if( stunEffect != null )
		{
			GameFactory.Instance.DestroyEffect( stunEffect );
			stunEffect = null;
		}

		// 睡眠
		if( IsSleep && Dead == false )
		{
			// The sleep effect is created only while sleep effects are allowed, which ShowParts
			// turns on and HideParts turns off. Normal-size units place it at half the world
			// offset from TopEffectRoot to CenterEffectRoot.
			if( sleepEffect == null && IsShowSleepEffect )
			{
				sleepEffect = GameFactory.Instance.CreateEffect( GameEffect.SleepContinue );
				sleepEffect.transform.parent = TopEffectRoot.transform;
				if( UnityUtility.isNormal( Size ) )
				{
					sleepEffect.transform.localPosition = ( CenterEffectRoot.transform.position - TopEffectRoot.transform.position ) / 2f;
				}
				else
				{
					sleepEffect.transform.localPosition = Vector3.zero;
				}
			}
		}
		else if( sleepEffect != null )
		{
			GameFactory.Instance.DestroyEffect( sleepEffect );
			sleepEffect = null;
		}

		PlayAttackEffect();
		PlayComboTextQueue();
		CheckLeaderBuff();

		// Every animation method runs each frame, each gated by its own isAnimation bit or flag.
		// The order is fixed, so later ones see changes made by earlier ones in the same frame.
		ShowAnimation( deltaTime );
		EscapeAnimation( deltaTime );
		AreaMoveAnimation( deltaTime );
		LSkillPopAnimation( deltaTime );
		ComboAnimation( deltaTime );
		AttackAnimation( deltaTime );
		DodgeAnimation( deltaTime );
		ReceiveAnimation( deltaTime );
		DeadAnimation( deltaTime );
		ReviveAnimation( deltaTime );
		MoveAnimation( deltaTime );
		MoveReturnAnimation( deltaTime );
		MoveFadeOutAnimation( deltaTime );
		MovingAttackAnimation( deltaTime );
		SkillReadyIconAnimation( deltaTime );
		SoulBootEffectAnimation();
		RepositionAnimation( deltaTime );
		BitMoveAnimation( deltaTime );
		DelayedTransformHideAnimation( deltaTime );
		AbilityWait( deltaTime );
		EscapeOutAnimation( deltaTime );

		// 攻撃キュー
		if( attacking == false && attackQue.Count > 0 )
		{
			StAttackStack attackStack = attackQue.Dequeue();
			PlayAttack( attackStack.datas , attackStack.type , attackStack.m , attackStack.hKey );
		}

		// コンボ表示
		if( ComboCount > 0 )
		{
			targetIcon.SetCombo( ComboCount , BuffComboCnt , isCombo , Size );
			if( isCombo )
			{
				targetIcon.SetScale( unitRoot.TargetIconScale );
			}
		}
		else
		{
			targetIcon.SetCombo( 0 , 0 , false , Size );
		}

		// 被ダメージキュー
		if( receiveQue.Count > 0 && ( isAnimation & isReceiveAnimation ) < 1 )
		{
			StReceiveData receiveData = receiveQue.Dequeue();
			receiveMoveLength = receiveData.moveLength;
			// The hit recoil angle is a whole number of degrees from 10 to 169, negated. The
			// negations make the offset always point upward. Example: 90° gives (0, moveLength),
			// and 10° gives about (-0.985L, 0.174L).
			startReceiveRad = UnityEngine.Random.Range( 10 , 170 ) * Mathf.Deg2Rad * -1f;
			startReceiveOffset.x = receiveMoveLength * Mathf.Cos( startReceiveRad ) * -1f;
			startReceiveOffset.y = receiveMoveLength * Mathf.Sin( startReceiveRad ) * -1f;
			receiveAnimationTimer = 0f;
			isAnimation |= isReceiveAnimation;
		}

		// ドロップアイテム
		if( isDropItem
			&& readyMoveTo == false
			&& readyReturnMoveTo == false
			&& ( isAnimation & isMoveAnimation ) < 1
			&& ( isAnimation & isMoveReturnAnimation ) < 1
			&& ( isAnimation & isRepositionAnimation ) < 1
			&& ( isAnimation & isBitMoveAnimation ) < 1 )
		{
			DropItemAction();
			isDropItem = false;
		}

		if( readyDeadAction )
		{
			StartDeadAction();
		}

		// Removal waits until Playing is false. The callback runs once with the Uid before the
		// object goes back to the factory.
		if( whenRemove != null && Playing == false )
		{
			whenRemove( Uid );
			whenRemove = null;
			GameFactory.Instance.DestroyUnit( gameObject );
		}

		leaderSkillHelper.UpdateStatus();

		// This flag latches to true the first time the model reports canTransAwakenPremise as
		// false, and nothing here clears it.
		if( doNotPlayEffectAwakenOkYet == false && Model.canTransAwakenPremise == false )
		{
			doNotPlayEffectAwakenOkYet = true;
		}

		if( AwkCtrl != null )
		{
			AwkCtrl.Update();
		}

		// Cleared at the end of every frame, so the hyper-resist flag holds only within the frame
		// it was set.
		isPlayingHyperRegistEffect = false;
	}

	public void OffGrave( bool soon )
	{
		// The grave object is deactivated, and soon is passed on to the grave controller's Hide.
		if( graveController != null )
		{
			if( graveObject != null )
			{
				UnityUtility.Deactive(graveObject);
			}
			graveController.Hide( soon );
		}
	}
	/// <summary>
	/// The grave hides without the soon flag, and the revive timer is armed. A revive effect is
	/// placed 32 units below the sprite root. The sprite is reactivated and played, and the
	/// background aura is rebuilt with its boot effect.
	/// </summary>
	public void StartReviveAnimation()
	{
		if( graveController != null )
		{
			graveController.Hide( false );
		}
		reviveAnimationTimer = 0f;
		isAnimation |= isReviveAnimation;
		GameObject bootEffectObj = GameFactory.Instance.CreateEffect( GameEffect.Revive );
		if( bootEffectObj != null )
		{
			bootEffectObj.transform.parent = SpriteRoot.transform;
			bootEffectObj.transform.localPosition = new Vector3( 0 , -32 , layer1 );
		
			EffectController effCtrl = bootEffectObj.GetComponent<EffectController>();
			effCtrl.Play();
		}
		UnityUtility.Active(unitSpriteAnimation.gameObject);
		unitSpriteAnimation.Play();

		SetupAura(true);

		// 覚醒Aura
		if( isAwaken )
		{
			FireAwakenAura();
		}
	}

	/// <summary>
	/// 背景にあるほうのオーラ(レイヤーが異なる)
	/// </summary>
	/// <param name="animated"></param>
	protected void SetupAura( bool animated )
	{
		// Only one aura can exist. The Hades branch with remaining counts wins, then the food
		// branch, then bit 1 of Eff. Within each branch, an existing aura with the same id is kept
		// and any other aura is replaced. When no branch matches, the current aura is left
		// untouched.
		if( UnityUtility.isHades( model.NecroType ) && model.HadesCountsTotal > 0 )
		{
			// ハデスユニット

			GameEffect effId = (GameEffect)( UnityUtility.isLarge( Size ) ? 89 : 90 );

			// 検証・2020/11/10
			if( spriteHaveEffect != null )
			{
				if( spriteHaveEffect.Id == (int)effId )
				{
					return;
				}
				else
				{
					spriteHaveEffect.Remove();
					spriteHaveEffect = null;
				}
			}

			// The boot burst plays only when animated and only for large units.
			if( animated && UnityUtility.isLarge( Size ) )
			{
				GameObject auraBootObj = GameFactory.Instance.CreateEffect( GameEffect.BossAuraStart );
				auraBootObj.transform.parent = CenterEffectInSprite.transform;
				auraBootObj.transform.localPosition = Vector3.zero;
			}
			GameObject auraObj = GameFactory.Instance.CreateEffect( effId );
			auraObj.transform.parent = CenterEffectInSprite.transform;
			auraObj.transform.localPosition = Vector3.zero;
			// 追加指示：2020/11/19
			if( GamePlayManager.F_COL > 4 )
			{
				float _scale = 0.9f;
				auraObj.transform.localScale = new Vector3(_scale, _scale, 1f);
			}

			// モデルのefbに入ってます
			spriteHaveEffect = auraObj.GetComponent<EffectController>();
			spriteHaveEffect.Play();
		}
		else if( UnityUtility.isHadesFood( model.NecroType ) )
		{
			// 食材ユニット
			GameEffect effId = (GameEffect)( UnityUtility.isLarge( Size ) ? 91 : 92 );

			// 検証・2020/11/10
			if( spriteHaveEffect != null )
			{
				if( spriteHaveEffect.Id == (int)effId )
				{
					return;
				}
				else
				{
					spriteHaveEffect.Remove();
					spriteHaveEffect = null;
				}
			}

			// Unlike the other branches, the food aura never plays the boot burst.
			GameObject auraObj = GameFactory.Instance.CreateEffect( effId );
			auraObj.transform.parent = CenterEffectInSprite.transform;
			auraObj.transform.localPosition = Vector3.zero;
			// 追加指示：2020/11/19
			if( GamePlayManager.F_COL > 4 )
			{
				float _scale = 0.9f;
				auraObj.transform.localScale = new Vector3(_scale, _scale, 1f);
			}
			// モデルのefbに入ってます
			spriteHaveEffect = auraObj.GetComponent<EffectController>();
			spriteHaveEffect.Play();
		}

		// Efにアイコン指定があるものはこれ
		else if( (model.Eff & 1) > 0 )
		{
			GameEffect effId = (GameEffect)( UnityUtility.isLarge( Size ) ? 87 : 88 );

			// 検証・2020/11/10
			if( spriteHaveEffect != null )
			{
				if( spriteHaveEffect.Id == (int)effId )
				{
					return;
				}
				else
				{
					spriteHaveEffect.Remove();
					spriteHaveEffect = null;
				}
			}

			if( animated && UnityUtility.isLarge( Size ) )
			{
				GameObject auraBootObj = GameFactory.Instance.CreateEffect( GameEffect.BossAuraStart );
				auraBootObj.transform.parent = CenterEffectInSprite.transform;
				auraBootObj.transform.localPosition = Vector3.zero;
			}

			// 汎用Eff
			GameObject auraObj = GameFactory.Instance.CreateEffect( effId );
			auraObj.transform.parent = CenterEffectInSprite.transform;
			auraObj.transform.localPosition = Vector3.zero;

			// モデルのefbに入ってます
			spriteHaveEffect = auraObj.GetComponent<EffectController>();
			spriteHaveEffect.Play();
		}
	}
	/// <summary>
	/// Removes the current aura; SetupAura can build it again later.
	/// </summary>
	public void RemoveAura()
	{
		if( spriteHaveEffect != null )
		{
			spriteHaveEffect.Remove();	// 消すことでクリア
			spriteHaveEffect = null;
		}
	}

	/// <summary>
	/// 覚醒後のオーラ演出(レイヤーが異なる)
	/// </summary>
	private void FireAwakenAura()
	{
		// The awakening aura is fetched by name as a one-time effect. It is stored as
		// spriteHaveEffect, so RemoveAura and DeadActionInit remove it like any other aura.
		GameObject awkAura = EffectController.GetOneTimeEffect( "awk_b_aura" );
		awkAura.transform.parent = CenterEffectInSprite.transform;
		awkAura.transform.localPosition = Vector3.zero;

		spriteHaveEffect = awkAura.GetComponent<EffectController>();
		spriteHaveEffect.Play();
	}

	/// <summary>
	/// The show time is extended by the soul-in duration, and the drain bit stays set until the
	/// coroutine finishes.
	/// </summary>
	public void PlayHadesFoodDrain( int nEatFood )
	{
		float lagTime = HadesSoulEffectController.hadesSoulInEffectTime;

		showAnimationTime += lagTime;
		isAnimation |= isHadesFoodDrainAnimation;

		StartCoroutine(CO_PlayEffectHadesFoodDrain(nEatFood, lagTime));
	}
	
	private IEnumerator CO_PlayEffectHadesFoodDrain(int nEatFood, float lagTime)
	{
		// The collection effect uses the model's current Hades count, the field root and the
		// unit's local position at index 0.
		HadesSoulEffectController.StartHadesSoulInEffect(
			model.HadesCounts,
			fieldRoot,
			GetLocalPosition(0),
			UnityUtility.isLarge(Size));	// 回収エフェクト挿入

		// 吸い上げられるまでの時間停止
		yield return new WaitForSeconds(lagTime);

		// さくっと敵側へ変身
		SetupAura(true);

		// The aura is rebuilt only after the wait, so the changed look appears once the collection
		// effect has run.
		isAnimation ^= isHadesFoodDrainAnimation;
	}

	protected void ClearParamDrain()
	{
		model.AtkDrainCount = 0;
	}


	/*
	 * 変形消失演出一種。ユニットが変形元カードから変形先カードへ覚醒する時に発動する。
	 * 外部から呼び出すこと
	 */
	public void VisualTransformDelayHide()
	{
		// Flash-type units stop animating and get the hide shader for a 0.835 s sequence. Other
		// types get 0.001 s, so the next tick finishes the hide at once.
		if( UnityUtility.isFlashChange( transformHideVisualType ) )
		{
			unitSpriteAnimation.Stop();
			unitSprite.GetComponent<Renderer>().material.shader = vtHideShader;
			unitSprite.GetComponent<Renderer>().material.SetFloat( "_FillColor" , 1f );

			delayTransformHideAnimationTimer = 0;
			isAnimation |= isDelayTransformHideAnimation;
			delayedHideAnimationTime = 0.8350f;
		}
		else
		{
			delayTransformHideAnimationTimer = 0;
			isAnimation |= isDelayTransformHideAnimation;
			delayedHideAnimationTime = 0.001f;
		}
	}

	/// <summary>
	/// During a flash hide nothing changes for the first 0.35 s. Scale then falls from 1 to 0 over
	/// 0.485 s, and alpha is 2×scale−1 clamped at 0, so the unit is invisible once scale reaches
	/// 0.5. Example: at 0.5925 s, scale is 0.5 and alpha is 0. Expiry clears the bit, finishes the
	/// death and removes the unit from the root.
	/// </summary>
	protected virtual void DelayedTransformHideAnimation( float deltaTime )
	{
		if( ( isAnimation & isDelayTransformHideAnimation ) < 1 )
		{
			return;
		}
		delayTransformHideAnimationTimer += deltaTime;
		if( delayTransformHideAnimationTimer < delayedHideAnimationTime )
		{
			if( UnityUtility.isFlashChange( transformHideVisualType ) )
			{
				float totalFadeTime = 0.485f;
				float flashTime = 0.35f;
				if( delayTransformHideAnimationTimer > flashTime )
				{
					float normalizeTime = delayTransformHideAnimationTimer - flashTime;
					float scalingFactor = Mathf.Lerp( 1f , 0f , normalizeTime / totalFadeTime );
					unitSpriteAnimation.gameObject.transform.localScale = Vector3.one * scalingFactor;
					float coloringFactor = Mathf.Lerp( 1f , -1f , ( 1f - scalingFactor ) );
					unitSprite.GetComponent<Renderer>().material.SetFloat( "_Alpha" , coloringFactor < 0 ? 0 : coloringFactor );
				}
			}
		}
		else
		{
			if( UnityUtility.isFlashChange( transformHideVisualType ) )
			{
				unitSpriteAnimation.gameObject.transform.localScale = Vector3.zero;
			}
			delayTransformHideAnimationTimer = 0;
			isAnimation ^= isDelayTransformHideAnimation;

			DeadAnimationFinished( true );
			unitRoot.RemoveUnit( Uid );
		}
	}

	/// <summary>
	/// Shared teardown before a death sequence. Skill readiness, the arrow, field items, status
	/// icons, badges and the combo count are all cleared. Non-grave units also notify the
	/// friend-buff callback and lose their aura, and drain counts reset.
	/// </summary>
	private void DeadActionInit()
	{
		SkillReady = 0;
		RemoveAttackArrow( true );

		RemoveFieldItem();
		RemoveAllAwkFieldItemUnits();

		UnityUtility.Deactive(statusIcons);
		HideTypeIcon();
		HideAbilityIcon();
		HideComboCount( false );

		if( Grave == false )
		{
			if( friendBuffDeadCallback != null )
			{
				friendBuffDeadCallback( Uid );
			}

			if( spriteHaveEffect != null )
			{
				spriteHaveEffect.Remove();
				spriteHaveEffect = null;
			}
		}

		ClearParamDrain();
	}

	/// <summary>
	/// ライビング変形の死亡シーケンス
	/// </summary>
	public void StartLivingTransformAction()
	{
		// Teardown happens first, then the hide visual starts. Arming the dead-animation bit hands
		// the rest to DeadAnimation in Update.
		DeadActionInit();

		StartHideTransformVisual();	// ライビング死演出

		deadAnimationTimer = 0f;
		isAnimation |= isDeadAnimation;
	}

	#endregion
}
