/// <summary>
/// Carries every input for one incoming hit as a single mutable object: damage, combo counts, main
/// and two sub attributes with levels, direction, critical and stun values, and flags for each
/// special rule. The constructor copies each argument into the field of the same role. Two result
/// fields, isDodged and isReceiveLavaDamage, are not taken as arguments and always start cleared.
/// finalDmg is never assigned here, so it keeps its default value until other code writes it.
/// </summary>
public class ReceiveAttackParam
{
	public Dmg dmg;
	public GameUtility.DamageType dmgType;
	public int atkCnt;
	public int plusAtkCnt;
	public int totalCombo;
	public int plusTotalCombo;
	public int buffCombo;
    public GameUtility.Attr attr;
    public GameUtility.Attr sub1Attr;
    public int sub1AttrLv;
    public GameUtility.Attr sub2Attr;
    public int sub2AttrLv;
	public GameUtility.AttackType attackType;
	public GameUtility.MoveDir atkDir;
	public bool isTrample;
	public bool isCritical;
	public double criticalRate;
	public int stun;
	public int addKnockbackStun;
	public int index;
	public bool ignoreDodge;
	public ISkillHandler handler;
	public bool ignoreBuff;
	public bool isLastShot;
    public int skillHitCount;
	public int effectLv;
	public bool isBarrier;
	public bool noHitEffect;
	/// <summary>
	/// The field keeps this spelling to match its constructor argument.
	/// </summary>
	public TrampleTarget tarmpleTarget;
	public bool logging;    // ログ情報を出力するかどうか.
    public bool isHoming;
    public bool awakenKillBonusJudge;
    public int optionVal;
    public bool isMeleeSkill;
    public int attackLayer;
    public ColSkill colSkill;
    /// <summary>
    /// Holds the dodge outcome, not an input; the constructor always sets it to DodgeType.None.
    /// </summary>
    public DodgeType isDodged;
    /// <summary>
    /// Output slot for the damage after processing; the constructor leaves it at its default.
    /// </summary>
    public Dmg finalDmg;
    /// <summary>
    /// Output flag; the constructor always sets it to false.
    /// </summary>
    public bool isReceiveLavaDamage;
    public bool isCalcDodgeOnly;
    public bool isReliefPenetration;

    /// <summary>
    /// Only the first block of arguments is required. The optional defaults describe a plain single
    /// hit: isLastShot is true, skillHitCount and effectLv are 1, every other flag is false,
    /// handler and tarmpleTarget are null, optionVal and attackLayer are 0, and colSkill is
    /// ColSkill.None.
    /// </summary>
    public ReceiveAttackParam(
		Dmg _dmg,
		GameUtility.DamageType _dmgType,
		int _atkCnt,
		int _plusAtkCnt,
		int _totalCombo,
		int _plusTotalCombo,
		int _buffCombo,
		GameUtility.Attr _attr,
        GameUtility.Attr _sub1Attr,
        int _sub1AttrLv,
        GameUtility.Attr _sub2Attr,
        int _sub2AttrLv,
		GameUtility.AttackType _attackType,
		GameUtility.MoveDir _atkDir,
		bool _isTrample,
		bool _isCritical,
		double _criticalRate,
		int _stun,
		int _addKnockbackStun,
		int _index,
		bool _ignoreDodge = false,
		ISkillHandler _handler = null,
		bool _ignoreBuff = false,
		bool _isLastShot = true,
		int _skillHitCount = 1,
		int _effectLv = 1,
		bool _isBarrier = false,
		bool _noHitEffect = false,
		TrampleTarget _tarmpleTarget = null,
	    bool _logging = false,
        bool _isHoming = false,
        bool _awakenKillBonusJudge = false,
        int _optionVal = 0,
        bool _isMeleeSkill = false,
        int _attackLayer = 0,
        ColSkill _colSkill = ColSkill.None,
        bool _isCalcDodgeOnly = false,
        bool _isReliefPenetration = false)
	{
		dmg = _dmg;
		dmgType = _dmgType;
		atkCnt = _atkCnt;
		plusAtkCnt = _plusAtkCnt;
		totalCombo = _totalCombo;
		plusTotalCombo = _plusTotalCombo;
		buffCombo = _buffCombo;
        attr = _attr;
        sub1Attr = _sub1Attr;
        sub1AttrLv = _sub1AttrLv;
        sub2Attr = _sub2Attr;
        sub2AttrLv = _sub2AttrLv;
        attackType = _attackType;
		atkDir = _atkDir;
		isTrample = _isTrample;
		isCritical = _isCritical;
		criticalRate = _criticalRate;
		stun = _stun;
		addKnockbackStun = _addKnockbackStun;
		index = _index;
		ignoreDodge = _ignoreDodge;
		handler = _handler;
		ignoreBuff = _ignoreBuff;
		isLastShot = _isLastShot;
		skillHitCount = _skillHitCount;
		effectLv = _effectLv;
		isBarrier = _isBarrier;
		noHitEffect = _noHitEffect;
		tarmpleTarget = _tarmpleTarget;
        logging = _logging;
        isHoming = _isHoming;
        awakenKillBonusJudge = _awakenKillBonusJudge;
        optionVal = _optionVal;
        isMeleeSkill = _isMeleeSkill;
        attackLayer = _attackLayer;
        colSkill = _colSkill;
        // The result fields are reset here so a new instance never carries an old outcome.
        isDodged = DodgeType.None;
        isReceiveLavaDamage = false;
        isCalcDodgeOnly = _isCalcDodgeOnly;
        isReliefPenetration = _isReliefPenetration;
    }
}
