/// <summary>
/// 覚醒：スキップブースト
/// </summary>
public class AwakenSkipBoost : AwakenBase
{
	public enum SkipType
	{
		PlayerAssault,
		EnemyAssault,
		PlayerTurnSkip,
		EnemyTurnSkip,
	}

	public static int BOOST_TARGET = 1;	//対象(0が覚醒ユニットのみ、1が指定陣営のすべて、2が指定陣営の覚醒状態のユニット)
	public static int PLAYER_ASSAULT_BOOST = 1;	//PLAYERのアサルト時のターン補正
	public static int ENEMY_ASSAULT_BOOST = 3;	//ENEMYアサルト時のターン補正
	public static int PLAYER_TURN_SKIP_BOOST = 2;	//PLAYERのターンスキップ時の補正
	public static int ENEMY_TURN_SKIP_BOOST = 2;	//ENEMYのターンスキップ時の補正
	public static int UNIT_START_WEAKNESS_NUM = 1;	//出現時の弱点状態数
	public static int ONE_UNIT_GRANT_MAX = 1;		//分配先ユニットの最大値

	public AwakenSkipBoost( ref CmnInfo _cmnInfo ) : base(ref _cmnInfo)
	{
	}

	public override void Init()
	{
	}

	public override void Start()
	{
		// Runs one WeaknessLottery per UNIT_START_WEAKNESS_NUM when the awaken power starts.
		for( int i=0; i<UNIT_START_WEAKNESS_NUM; i++ )
		{
			m_cmnInfo.unit.AwkCtrl.WeakPoint.WeaknessLottery(false,false);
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

	public override void StartTurn( CALL_TIMING ct )
	{
	}

	public override void EndTurn( CALL_TIMING ct )
	{
	}

	/// <summary>
	/// スキップブースト
	/// </summary>
	/// <returns><c>true</c>, if boost was skipped, <c>false</c> otherwise.</returns>
	/// <param name="type">Skip type.</param>
	/// <param name="unitRoot">Unit root.</param>
	/// <param name="stand">Stand.</param>
	static bool SkipBoostByStand( SkipType type, UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		// A side with no SkipBoost holders gets nothing. Otherwise the boost scales with how many
		// holders it has.
		int holderCount = unitRoot.AwakenUnitCount( (int)stand, AwakenPowerType.SkipBoost );
		if( holderCount <= 0 ){
			return false;
		}
		int boost = 0;
		switch( type )
		{
		case SkipType.PlayerAssault:
			boost = PLAYER_ASSAULT_BOOST;
			break;
		case SkipType.EnemyAssault:
			boost = ENEMY_ASSAULT_BOOST;
			break;
		case SkipType.PlayerTurnSkip:
			// For the turn-skip types, the constant depends on whether the given stand is the
			// player's. For example, PlayerTurnSkip applied to the Enemy stand uses
			// ENEMY_TURN_SKIP_BOOST. The assault types use one fixed constant for both stands.
			boost = ( stand == GameUtility.UnitStand.Player ) ? PLAYER_TURN_SKIP_BOOST : ENEMY_TURN_SKIP_BOOST;
			break;
		case SkipType.EnemyTurnSkip:
			boost = ( stand == GameUtility.UnitStand.Player ) ? ENEMY_TURN_SKIP_BOOST : PLAYER_TURN_SKIP_BOOST;
			break;
		}
		
		if( boost <= 0 ){
			return false;
		}

		// addTurn is negative. With two holders and ENEMY_ASSAULT_BOOST of 3 it is -6, and the
		// same value is applied to every unit that BOOST_TARGET selects.
		int addTurn = -(holderCount * boost);
		bool ret = false;
		var units = ( stand == GameUtility.UnitStand.Player ) ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();

		for( int i=0; i < units.Count; i++ )
		{
			var unit = units[i];
			if( BOOST_TARGET == 0 ){			//target is awaken unit only.
				if( !unit.IsAwakenType(AwakenPowerType.SkipBoost) ){
					continue;
				}
			}else if( BOOST_TARGET == 1 ){		//all standeded unit
			}else if( BOOST_TARGET == 2 ){		//awakened unit in stand
				if( !unit.isAwaken ){
					continue;
				}
			}
			units[i].AddSkillTurn( addTurn );
			// The method returns true once at least one unit has received the change. It returns
			// false when the filter left no unit.
			ret = true;
		}
		return ret;
	}
	
	public static bool SkipBoost(SkipType type, UnitRootController unitRoot) {
		// Both calls run before the || is evaluated, so each side that has holders gets its boost
		// in the same call.
		bool p = SkipBoostByStand(type, unitRoot, GameUtility.UnitStand.Player);
		bool e = SkipBoostByStand(type, unitRoot, GameUtility.UnitStand.Enemy);
		return p || e;
	}
}
