/*
 * Drives what one field cell shows: its base sprite, the overlays for movement, gimmicks, skill
 * targets, traps, field objects and ability ranges, a pulsing "current" frame, and the field
 * object and slate placed on the cell. Awake caches the overlay components and resets the mark,
 * and Start finds the nearest FieldRootController up the hierarchy and hides the overlays. Callers
 * set Mark and Kind, then call UpdateByMark to switch the skill overlays as a group. Setup must
 * run before SetSprite, because it stores the id and sprite collection that SetSprite reads. The
 * field object and slate are each held in a single reference, which their setters replace and
 * their removers clear.
 */
using UnityEngine;

public class FieldController : MonoBehaviour
{
	public GameObject				root;
	public GameObject				filedBase;
	tk2dSprite						fieldSprite;

	[SerializeField] private GameObject		skillRangeMask;
	private SkillNoHitMarkController		skillRange;
	[SerializeField] private GameObject		skillRangeTargetMask;
	private SkillTargetMarkController		skillRangeTarget;
	[SerializeField] private GameObject		objTrapSkillMark;
	private TrapTargetMarkController		skillTrapTarget;
	[SerializeField] private GameObject		objFieldObjSkillMark;
	private TrapTargetMarkController		skillFieldObjTarget;
	
	public GameObject				abilityDefUpRangeObj;
	public GameObject				abilityTrapReleaseRangeObj;
	public GameObject				abilityMeteoInvalidObj;
	public GameObject				abilityItemAbsorbRangeObj;
	public GameObject				moveRangeMask;
	MoveRangeController				moveRange;
	public GameObject				gimmickRangeMask;
	GimmickRangeController			gimmickRange;

	public GameObject				currentObject;
	public GameObject				staticCurrentObject;
	public GameObject 				trapZoneObject;
	FieldSkillController			trapController;
	tk2dSlicedSprite				currentFrame;
	bool							isCurrentAnimation;
	float							currentAnimationTimer;
	FieldRootController				fieldRoot;
	public FieldSkillController FieldTrap{ get{ return trapController; } }
	public FieldRootController FieldRoot{get {return fieldRoot; } }

	public GameObject				fieldObjRoot;
	public GameObject				slateRoot;
	GameUtility.MarkType			mark;
	public GameUtility.MarkType Mark {
		get { return mark; }
		set { mark = value; }
	}
	SkillKind						kind;
	public SkillKind Kind {
		get { return kind; }
		set { kind = value; }
	}
	/// <summary>
	/// Resets the cell to no mark, with SkillKind.Num standing for no kind. The overlays only
	/// change when UpdateByMark runs afterwards.
	/// </summary>
	public void ClearMark() {
		Mark = GameUtility.MarkType.None;
		Kind = SkillKind.Num;
	}
	/// <summary>
	/// Each case shows at most one skill overlay and hides the rest. TrapWithHit and TrapOnly show
	/// the same trap overlay, and the two FieldObj cases share one overlay too. A Mark value that
	/// no case lists leaves the overlays as they were.
	/// </summary>
	public void UpdateByMark() {
		switch (Mark) {
			case GameUtility.MarkType.None: {
				OffSkillRangeNoHit();
				OffSkillRange();
				OffSkillTrapRange();
				OffSkillFieldObjRange();
			} break;
			case GameUtility.MarkType.Target: {
				OffSkillRangeNoHit();
				OnSkillRange(Kind);
				OffSkillTrapRange();
				OffSkillFieldObjRange();	
			} break;
			case GameUtility.MarkType.NoHit: {
				// OnSkillRangeNoHit skips showing while skillRangeTargetMask is active, so the
				// target overlay is hidden first.
				OffSkillRange();
				OnSkillRangeNoHit();
				OffSkillTrapRange();
				OffSkillFieldObjRange();
			} break;
			case GameUtility.MarkType.TrapWithHit: {
				OffSkillRangeNoHit();
				OffSkillRange();
				OnSkillTrapRange(Kind);
				OffSkillFieldObjRange();
			} break;
			case GameUtility.MarkType.TrapOnly: {
				OffSkillRangeNoHit();
				OffSkillRange();
				OnSkillTrapRange(Kind);
				OffSkillFieldObjRange();
			} break;
			case GameUtility.MarkType.FieldObjWithHit: {
				OffSkillRangeNoHit();
				OffSkillRange();
				OffSkillTrapRange();
				OnSkillFieldObjRange(Kind);
			} break;
			case GameUtility.MarkType.FieldObjOnly: {
				OffSkillRangeNoHit();
				OffSkillRange();
				OffSkillTrapRange();
				OnSkillFieldObjRange(Kind);
			} break;
		}
	}
	
	/// <summary>
	/// Passed in through Setup and formatted into sprite names by SetSprite.
	/// </summary>
	int sid;
	tk2dSpriteCollectionData spriteData;
	/// <summary>
	/// Set after the first SetSprite call, so the sprite scale is computed only once.
	/// </summary>
	bool setSpriteScale;
	/// <summary>
	/// Every serialized overlay object must be assigned, or these lookups fail. ClearMark leaves
	/// Mark at None.
	/// </summary>
	void Awake()
	{
		fieldSprite = filedBase.GetComponent<tk2dSprite>();

		currentFrame = currentObject.GetComponent<tk2dSlicedSprite>();

		moveRange = moveRangeMask.GetComponent<MoveRangeController>();
		skillRange = skillRangeMask.GetComponent<SkillNoHitMarkController>();
		skillRangeTarget = skillRangeTargetMask.GetComponent<SkillTargetMarkController>();
		skillTrapTarget = objTrapSkillMark.GetComponent<TrapTargetMarkController>();
		skillFieldObjTarget = objFieldObjSkillMark.GetComponent<TrapTargetMarkController>();
		trapController = trapZoneObject.GetComponent<FieldSkillController>();
		gimmickRange = gimmickRangeMask.GetComponent<GimmickRangeController>();
		ClearMark();
	}

	void Start ()
	{
		// FieldRootを探してセットする
		if( fieldRoot == null ) {
			Transform t = transform;
			for( ; 
			    t && t.GetComponent<FieldRootController>() == null;
			    t = t.parent)
			{}
			if(t && t.GetComponent<FieldRootController>() != null){
				fieldRoot = t.GetComponent<FieldRootController>();
			}
		}

		moveRange.Hide();
		skillRange.Hide();
		skillRangeTarget.Hide();
		skillTrapTarget.Hide();
		skillFieldObjTarget.Hide();
		abilityDefUpRangeObj.SetActive(false);
		abilityTrapReleaseRangeObj.SetActive(false);
		abilityMeteoInvalidObj.SetActive(false);
		abilityItemAbsorbRangeObj.SetActive(false);
		OffCurrent();
		OffStaticCurrent();
	}

	void Update ()
	{
		CurrentAnimation();
	}

	public void ShowGimmickRange(bool withAnimation)
	{
		gimmickRange.Show(withAnimation);
	}
	public void HideGimmickRange()
	{
		gimmickRange.Hide ();
	}

	/// <summary>
	/// Alpha is cos(2π·1.5·t)·0.4 + 0.6, which swings between 0.2 and 1.0 with a period of about
	/// 0.667 s. For example, t=0 gives 1.0 and t≈0.333 gives cos(π)·0.4 + 0.6 = 0.2.
	/// </summary>
	void CurrentAnimation()
	{
		if( isCurrentAnimation == false ) {
			return ;
		}
		const float frameTime = 1.5f;
		float a = Mathf.Cos( (currentAnimationTimer*Mathf.PI*2.0f)*frameTime ) * 0.4f + 0.6f;
		currentFrame.color = new Color( 1f, 1f, 1f, a );

		currentAnimationTimer += Time.deltaTime;
	}
	
	public void OnDestroy()
	{
		
	}
	
	public void Setup( int _sid, tk2dSpriteCollectionData _data )
	{
		sid = _sid;
		spriteData = _data;
		// Tiling ids get their base sprite, index 0, straight away.
		if( GameUtility.IsTilingStage(_sid) ) {
			SetSprite(0);
		}

		// Scales the cell by 4/F_COL. An F_COL of 4 keeps scale 1, and an F_COL of 8 halves it.
		root.transform.localScale = Vector3.one*(4.0f/GamePlayManager.F_COL);
	}
	
	public void SetSprite( int index )
	{
		// With sid 7 and index 3 the name is "st007_p03". An index of 0 or below gives "st007_p".
		if( index > 0 ) {
			fieldSprite.SetSprite( spriteData, string.Format("st{0:D3}_p{1:D2}", sid, index) );
		}
		else {
			fieldSprite.SetSprite( spriteData, string.Format("st{0:D3}_p",sid) );
		}
		// The scale maps the first sprite's untrimmed bounds to DEFAULT_F_SIZE. Later sprites keep
		// that scale, so they only match the cell size if their bounds match the first sprite's.
		if ( setSpriteScale == false ) {
			Bounds b = fieldSprite.GetUntrimmedBounds();
			fieldSprite.scale = new Vector3(GamePlayManager.DEFAULT_F_SIZE / b.size.x , GamePlayManager.DEFAULT_F_SIZE / b.size.y , 1.0f);
			setSpriteScale = true;
		}
	}

	/// <summary>
	/// Maps an ability id onto its overlay. Ids outside these two groups do nothing, and the meteo
	/// and item-absorb overlays are only switched through their own methods.
	/// </summary>
	public void OnAbilityRange(int abid)
	{
		// 能力攻守上昇
		if( (CharAbilitySheet)abid == CharAbilitySheet.AtkDefUpNear ||
		    (CharAbilitySheet)abid == CharAbilitySheet.AtkDefUpFar ||
		    (CharAbilitySheet)abid == CharAbilitySheet.AtkDefUpStraight){
			OnDefUpperAbilityRange();
		}
		
		// トラップ解除
		if( (CharAbilitySheet)abid == CharAbilitySheet.TtapRelease ||
		    (CharAbilitySheet)abid == CharAbilitySheet.TtapReleaseStr ||
		    (CharAbilitySheet)abid == CharAbilitySheet.TtapReleaseAll
		) {
			OnTrapReleaseAbilityRange();
		}
	}
	/// <summary>
	/// Hides the same overlays that OnAbilityRange shows for the same id.
	/// </summary>
	public void OffAbilityRange(int abid)
	{
		// 能力攻守上昇
		if( (CharAbilitySheet)abid == CharAbilitySheet.AtkDefUpNear ||
		    (CharAbilitySheet)abid == CharAbilitySheet.AtkDefUpFar ||
		    (CharAbilitySheet)abid == CharAbilitySheet.AtkDefUpStraight){
			OffDefUpperAbilityRange();
		}
		
		// トラップ解除
		if( (CharAbilitySheet)abid == CharAbilitySheet.TtapRelease ||
		    (CharAbilitySheet)abid == CharAbilitySheet.TtapReleaseStr ||
		    (CharAbilitySheet)abid == CharAbilitySheet.TtapReleaseAll
		) {
			OffTrapReleaseAbilityRange();
		}
	}
	
	// 攻守上昇能力 ------------------------
	public void OnDefUpperAbilityRange()
	{
		abilityDefUpRangeObj.SetActive(true);
	}
	public void OnTrapReleaseAbilityRange()
	{
		abilityTrapReleaseRangeObj.SetActive(true);
	}
	public void OnMeteoInvalidAbilityRange()
	{
		abilityMeteoInvalidObj.SetActive(true);
	}
	public void OnItemAbsorbAbilityRange()
	{
		abilityItemAbsorbRangeObj.SetActive(true);
	}
	public void OffDefUpperAbilityRange()
	{
		abilityDefUpRangeObj.SetActive(false);
	}
	public void OffTrapReleaseAbilityRange()
	{
		abilityTrapReleaseRangeObj.SetActive(false);
	}
	public void OffMeteoInvalidAbilityRange()
	{
		abilityMeteoInvalidObj.SetActive(false);
	}
	public void OffItemAbsorbAbilityRange()
	{
		abilityItemAbsorbRangeObj.SetActive(false);
	}
	
	// スキルタゲット対象 ------------------------

	public void OnSkillRange( SkillKind sKind)
	{
		skillRangeTarget.Show(sKind);
	}
	public void OffSkillRange()
	{
		skillRangeTarget.Hide();
	}
	
	public void OnSkillRangeNoHit()
	{
		// The no-hit overlay is never shown while the target mask object is active.
		if( !skillRangeTargetMask.gameObject.activeSelf ) {
			skillRange.Show();
		}
	}
	public void OffSkillRangeNoHit()
	{
		skillRange.Hide();
	}
	
	public void OnSkillTrapRange(SkillKind sKind)
	{
		skillTrapTarget.Show(sKind);
	}
	public void OffSkillTrapRange()
	{
		skillTrapTarget.Hide();
	}
	public bool IsShowingSkillTrapRange()
	{
		return skillTrapTarget.IsShow;
	}

	public void OnSkillFieldObjRange(SkillKind sKind){
		skillFieldObjTarget.Show( sKind);
	}
	public void OffSkillFieldObjRange(){
		skillFieldObjTarget.Hide ();
	}


	public void OnMoveRange( GameUtility.UnitStand stand, bool canMove )
	{
		moveRange.Show(stand,canMove);
	}
	public void OffMoveRange()
	{
		moveRange.Hide();
	}
	/// <summary>
	/// Returns the move overlay's local z rather than its world position.
	/// </summary>
	public float GetMoveRangePosZ()
	{
		return moveRange.transform.localPosition.z;
	}
	
	// カレント表示マスク ------------------------
	public void OnCurrent(bool animated)
	{
		currentObject.SetActive(true);
		// Resetting the timer starts the pulse at full alpha. The static branch sets alpha to 1
		// directly.
		if( animated ) {
			isCurrentAnimation = true;
			currentAnimationTimer = 0.0f;
		}
		else {
			currentFrame.color = new Color( 1f, 1f, 1f, 1.0f );
		}
	}
	public void OffCurrent()
	{
		// Stops the pulse, so Update changes nothing until OnCurrent(true) runs again.
		isCurrentAnimation = false;
		currentObject.SetActive(false);
	}
	
	public void OnStaticCurrent()
	{
		staticCurrentObject.SetActive(true);
	}
	public void OffStaticCurrent()
	{
		staticCurrentObject.SetActive(false);
	}
	
	// フィールドオブジェクト
	FieldObjController		fieldObj;
	public FieldObjController FieldObj { get{ return fieldObj; } }
	public void SetFieldObject( GameObject obj)
	{
		// Any previous object is hidden with a 0.2 s animation before the new one takes its place.
		if( fieldObj != null ) {
			fieldObj.Hide(false, 0.2f);
		}

		// Parents the new object at the origin of fieldObjRoot. It stays inactive until
		// ShowFieldObject, and it must carry a FieldObjController.
		obj.transform.parent = (fieldObjRoot.transform);
		obj.transform.localPosition = Vector3.zero;
		fieldObj = obj.GetComponent<FieldObjController>();
		fieldObj.gameObject.SetActive(false);
	}

	public bool IsNotRemoveTypeOnContinue()
	{
		return true;
	}
	public bool IsActivePoisonSwamp()
	{
		// Without a field object there is no swamp, so this returns false.
		if( fieldObj == null ) {
			return false;
		}
		return fieldObj.IsActivePoisonSwamp();
	}

	public long GetDamage( UnitController targetUnit )
	{
		// Without a field object the cell deals 0 damage.
		if( fieldObj == null ){
			return 0;
		}
		return fieldObj.GetDamage(targetUnit);
	}

	public void ShowFieldObject(bool animated)
	{
		if( fieldObj == null ) {
			return ;
		}
		fieldObj.Show(animated);
	}
	public void RemoveFieldObj(bool animated, float animTime = 0.2f, bool playSe=false )
	{
		if( fieldObj == null ) {
			return ;
		}
		// The break sound plays before the hide starts. Clearing the reference afterwards makes
		// later calls no-ops until SetFieldObject runs again.
		if( playSe ) {
			fieldObj.PlayBreakSE();
		}
		fieldObj.Hide(animated, animTime);
		fieldObj = null;
	}

	// スレート
	SlateController		slate;
	public SlateController Slate { get{ return slate; } }
	public void SetSlate( bool showed )
	{
		// Creates a new slate under slateRoot and replaces the stored reference. showed is passed
		// to SetUp to choose its starting state.
		GameObject slateObj = GameFactory.Instance.CreateSlate();
		slateObj.transform.parent = slateRoot.transform;
		slateObj.transform.localPosition = Vector3.zero;
		slate = slateObj.GetComponent<SlateController>();
		slate.SetUp(showed);
	}
	public void ShowSlate()
	{
		if( slate != null ) {
			slate.Show();
		}
	}
	public void GetSlate( GameUtility.UnitStand stand )
	{
		// Needs a slate created by SetSlate first, since slate is used without a null check.
		slate.Get(stand);
	}
	public void SetSlateAlpha( float alpha)
	{
		if( slate != null ) {
			slate.SetAlpha(alpha);
		}
	}
	public void RemoveSlate(bool animated)
	{
		// Needs an existing slate. The reference is cleared, so ShowSlate, SetSlateAlpha and Pause
		// do nothing afterwards.
		slate.Remove(animated);
		slate = null;
	}
	
	// 色彩設定
	public void SetColor( Color color )
	{
		fieldSprite.color = color;
	}
	public Color GetColor()
	{
		return fieldSprite.color;
	}

	public void Pause(bool flag)
	{
		// Only the slate is paused. The pulsing frame and the field object are left as they are.
		if( slate != null ) {
			slate.Pause(flag);
		}
	}
	
	private static string TAG = "FieldController";
}
