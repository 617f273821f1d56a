using UnityEngine;

/// <summary>
/// 覚醒：トラップブーストアサルト
/// </summary>
public class AwakenTrapBootSelf : AwakenBase
{
	public static int STOME_DMG_RATE = 200;	//踏んだ人向けダメージ値
	public static int POWERUP_DMG_RATE = 200;	//ビルドアップしていた場合のダメージ値
	public static int POWERUP_TURN_ADD = 1;	//順番繰り上がり+値

	public AwakenTrapBootSelf( ref CmnInfo _cmnInfo ) : base(ref _cmnInfo)
	{
	}

	public override void Init()
	{
	}

	public override void Start()
	{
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

	public override void StartTurn( CALL_TIMING ct )
	{
	}

	public override void EndTurn( CALL_TIMING ct )
	{
	}

	/// <summary>
	/// 必要なスキルかどうかスキルIDから判定して、ビルドアップの必要があるかを返す
	/// </summary>
	/// <returns><c>true</c> if this instance stomp action the specified fsc skill; otherwise, <c>false</c>.</returns>
	/// <param name="fsc">Fsc.</param>
	/// <param name="skill">Skill.</param>
	public static bool StompAction( FieldSkillController fsc, SkillMasterModel skill )
	{
		// Only range 1 skills power up on stomp, and they return false; any other range returns
		// true with no change.
		if( skill.rge == 1 ){
			if( !fsc.IsAwakenPowerUp ){
				//範囲が1の場合はビルドアップを判定する
				if( skill.cid == 4 ){
					if(skill.prm2 == 0 || skill.prm2 == 1 ){
						fsc.IsAwakenPowerUp = true;
					}
				}else if( skill.cid == 2 ){
					if(skill.prm1 == 8 || skill.prm1 == 9 ){
						fsc.IsAwakenPowerUp = true;
					}
				}else if( skill.cid == 5 ){
					fsc.IsAwakenPowerUp = true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// 対象のトラップが覚醒行動対象かを判定する
	/// </summary>
	/// <returns><c>true</c> if this instance is target trap the specified unit fsc; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit</param>
	/// <param name="fsc">Fsc.</param>
	public static bool IsTargetTrap( UnitController unit, FieldSkillController fsc )
	{
		return unit.IsAwakenType( AwakenPowerType.TrapBootSelf ) && IsTargetTrap( unit.Stand, fsc );
	}

	public static bool IsTargetTrap( GameUtility.UnitStand stomperStand, FieldSkillController fsc )
	{
		// Targets only opponent-hit traps whose user stand matches the stomper's side, that is the
		// trap owner's own side.
		return fsc.TrapTarget == FieldSkillModel.TrapType.OpponentHitTrap && 
				stomperStand == fsc.UserStand;
	}
}
