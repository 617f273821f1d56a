/*
 * Gives each unit a set of awaken handlers and passes lifecycle events to them. AwakenBase defines
 * empty virtual hooks for the handler classes to override. UnitAwakenController fills a CmnInfo
 * with the unit, its roots, its UI object and its master models. It then builds one handler per
 * AwakenPowerType with a copy of that info, and keeps the handlers in a list for ordered dispatch
 * and in a dictionary for lookup by type. Every public event method calls the handlers in
 * registration order, some after a private hook of the controller itself.
 */
using System.Collections.Generic;
using UnityEngine;

// ===================
// AwakenBase参考クラス
// ==================
public class AwakenBase
{
    /// <summary>
    /// Each handler owns its own copy of the shared info. CmnInfo is a struct, so the assignment in
    /// the constructor copies it, and later changes on the controller reach this field only through
    /// UpdateUnit.
    /// </summary>
    public CmnInfo m_cmnInfo;

    /// <summary>
    /// Passed through unchanged from the controller to every handler; the controller itself never
    /// branches on it.
    /// </summary>
    public enum CALL_TIMING
    {
        NONE = -1,
        //ターン開始前
        BEGIN_STARTTURN,
        //ターン終了前
        BEGIN_ENDTURN,
        //死亡処理後
        END_DEAD,
        //蘇生処理後
        END_REVIVE,
        //神楽(コンティニュー)開始前
        BEGIN_CONTINUE,
        //ゲームオーバー開始前
        BEGIN_GAMEOVER,
		//覚醒能力入れ替え(強制戦闘勝利)後
		END_REPLACEAWAKEN,
    };

    public struct CmnInfo
    {
		public UnitController           unit;           //ユニット情報
        public UnitRootController       unitRoot;       //バトルユニット管理情報
        public FieldRootController      fieldRoot;      //フィールド情報
        public AwakenUiObj              uiObjRoot;      //覚醒UI情報
        public UnitMasterModel          unitMstMdl;     //ユニットのマスター
        public AwakenPowerMasterModel   awkMstMdl;      //アウェイクパワーのマスター
    };

    public AwakenBase(ref CmnInfo _cmnInfo)
    {
        m_cmnInfo = _cmnInfo;
    }

    //アウェイクソース情報初期化
    public virtual void Init()
    {

    }
    /// <summary>
    /// Refreshes the unit and its AwakenUiObj in this handler's copy; unitRoot, fieldRoot and the
    /// master models keep the values copied at construction.
    /// </summary>
    public virtual void UpdateUnit(UnitController _unit)
    {
        m_cmnInfo.unit = _unit;
        m_cmnInfo.uiObjRoot = _unit.awkUiObj.GetComponent<AwakenUiObj>();
    }
    public virtual void Start()
    {

    }
    public virtual void Update()
    {

    }
    public virtual void UpdateView()
    {

    }
    //覚醒情報ロード
    public virtual void Load()
    {

    }
    //覚醒情報セーブ
    public virtual void Save()
    {

    }
    //ターン開始時
    public virtual void StartTurn(CALL_TIMING ct)
    {

    }
    //ターン終了時
    public virtual void EndTurn(CALL_TIMING ct)
    {

    }
    //死亡時
    public virtual void Dead(CALL_TIMING ct)
    {

    }
    //蘇生時
    public virtual void Revive(CALL_TIMING ct)
    {

    }
    //コンティニュー時
    public virtual void Continue(CALL_TIMING ct)
    {

    }
    //ゲームオーバー処理
    public virtual void GameOver(CALL_TIMING ct)
    {

    }
	//覚醒入れ替え処理
	public virtual void  ReplaceAwaken(CALL_TIMING ct)
	{
	}
};

// ================
// ユニット管理参考クラス
// ================
public class UnitAwakenController
{
    //覚醒データ情報
    AwakenBase.CmnInfo m_cmnInfo;

    //キャラ覚醒能力
    public AwakenPowerType m_awkType;
    //必殺技発動回数
    int m_awkSkillUsedNum;
    //Model非依存リスト変数
    List<AwakenBase> m_awkBaseList = new List<AwakenBase>();
    //Model依存Dictionary変数
    Dictionary<AwakenPowerType, AwakenBase> m_awkBaseDic = new Dictionary<AwakenPowerType, AwakenBase>();

    //覚醒包括
    public AwakenPowerType Type
    {
        get { return m_awkType; }
        set { m_awkType = value; }
    }
    /// <summary>
    /// True only when the unit model reports IsAwaken and the given type is the one stored in Type.
    /// </summary>
    public bool IsAwakenType(AwakenPowerType _type)
    {
        if (m_cmnInfo.unit.Model.IsAwaken == true && _type == Type)
        {
            return true;
        }
        return false;
    }
	//各覚醒クラス
	public AwakenCommon               Common            { get { return (AwakenCommon)              GetAwaken(AwakenPowerType.Unfined); } }          // 共通レア覚醒
	/// <summary>
	/// Each accessor looks up the handler by type and casts it. The cast holds because registAwaken
	/// pairs every type with its matching class. Looking up an unregistered type throws
	/// KeyNotFoundException from the dictionary.
	/// </summary>
	public AwakenWeakPoint            WeakPoint         { get { return (AwakenWeakPoint)           GetAwaken(AwakenPowerType.WeakPoint); } }        // 弱点見破り
	public AwakenSkillPillar          SkillPillar       { get { return (AwakenSkillPillar)         GetAwaken(AwakenPowerType.SkillPillar); } }      // 柱器術(葦菲イズリア覚醒固有)
	public AwakenItemGenerate         ItemGenerate      { get { return (AwakenItemGenerate)        GetAwaken(AwakenPowerType.ItemGenerate); } }     // アイテム生成 小
	public AwakenComboCounter         ComboCounter      { get { return (AwakenComboCounter)        GetAwaken(AwakenPowerType.ComboCounter); } }     // コンボカウンター
	public AwakenTrapBootSelf         TrapBootSelf      { get { return (AwakenTrapBootSelf)        GetAwaken(AwakenPowerType.TrapBootSelf); } }     // 罠起動(アグヨリマリユ覚醒固有)
	public AwakenItemEffectUp         ItemPowerUp       { get { return (AwakenItemEffectUp)        GetAwaken(AwakenPowerType.ItemEffectUp); } }     // アイテム効果UP
	public AwakenRangedSkillPillar    RangedSkillPillar { get { return (AwakenRangedSkillPillar)   GetAwaken(AwakenPowerType.RangedSkillPillar); } }// 遠距離技柱器術
	public AwakenSkipBoost            SkipBoost         { get { return (AwakenSkipBoost)           GetAwaken(AwakenPowerType.SkipBoost); } }        // スキップブースト
	public AwakenTrapSetAssist        TrapSetAssist     { get { return (AwakenTrapSetAssist)       GetAwaken(AwakenPowerType.TrapSetAssist); } }    // 罠設置補助


	/// <summary>
	/// Order matters: m_cmnInfo must be complete before registAwaken, because each handler copies
	/// it when constructed, and Load then runs before Init on all handlers. If the awaken master
	/// lookup returns null, m_awkType keeps its default value.
	/// </summary>
	public UnitAwakenController(UnitController _unit, UnitRootController _unitRoot, FieldRootController _fieldRoot)
    {
        //参照情報設定
        m_cmnInfo.unit      = _unit;
        m_cmnInfo.unitRoot  = _unitRoot;
        m_cmnInfo.fieldRoot = _fieldRoot;
        //覚醒情報設定
        m_cmnInfo.uiObjRoot = _unit.awkUiObj.GetComponent<AwakenUiObj>();
        //ユニットIDからユニットマスター情報を取得する
        m_cmnInfo.unitMstMdl = MasterManager.Instance.GetUnit(_unit.Id);
        // ユニットマスター情報から覚醒マスター情報を取得する
        m_cmnInfo.awkMstMdl = MasterManager.Instance.GetAwakenPowerModel(m_cmnInfo.unitMstMdl.awakenId);
        if (m_cmnInfo.awkMstMdl != null)
        {
            //ユニットマスター情報から覚醒の種類を取得し、設定する
            m_awkType = m_cmnInfo.awkMstMdl.type;
        }

        registAwaken();
        Load();
        Init();
    }

    //情報更新
    public void UpdateUnitController(UnitController _unit)
    {
		// Goes through UpdateUnit so that the controller's copy and every handler's copy are
		// refreshed together.
		UpdateUnit(_unit);
    }

    //覚醒登録
    void registAwaken()
    {
        // Every dispatch loop calls the handlers in the order they are registered here. Unfined
        // maps to AwakenCommon.
        registAwakenBase(AwakenPowerType.Unfined,               new AwakenCommon(ref m_cmnInfo));           //共通レア覚醒
        registAwakenBase(AwakenPowerType.WeakPoint,             new AwakenWeakPoint(ref m_cmnInfo));           //弱点見破り
        registAwakenBase(AwakenPowerType.SkillPillar,           new AwakenSkillPillar(ref m_cmnInfo));         //柱器術(葦菲イズリア覚醒固有)
        registAwakenBase(AwakenPowerType.ItemGenerate,          new AwakenItemGenerate(ref m_cmnInfo));        //アイテム生成 小
        registAwakenBase(AwakenPowerType.ComboCounter,          new AwakenComboCounter(ref m_cmnInfo));        //コンボカウンター
        registAwakenBase(AwakenPowerType.TrapBootSelf,          new AwakenTrapBootSelf(ref m_cmnInfo));        //罠起動(アグヨリマリユ覚醒固有)
        registAwakenBase(AwakenPowerType.ItemEffectUp,          new AwakenItemEffectUp(ref m_cmnInfo));        //アイテム効果UP
        registAwakenBase(AwakenPowerType.RangedSkillPillar,     new AwakenRangedSkillPillar(ref m_cmnInfo));   //遠距離技柱器術
        registAwakenBase(AwakenPowerType.SkipBoost,             new AwakenSkipBoost(ref m_cmnInfo));           //スキップブースト
        registAwakenBase(AwakenPowerType.TrapSetAssist,         new AwakenTrapSetAssist(ref m_cmnInfo));       //罠設置補助
    }
    //基本情報の登録
    void registAwakenBase(AwakenPowerType _awkType, AwakenBase _awkBase)
    {
        // Dictionary.Add throws on a repeated key, so each AwakenPowerType can be registered only
        // once. The list and the dictionary always hold the same handlers.
        m_awkBaseList.Add(_awkBase);
        m_awkBaseDic.Add(_awkType, _awkBase);
    }

    //覚醒開始処理
    public void Start(AwakenPowerType pow_type)
    {
        // Type is stored before the range check, so a rejected value still replaces the current
        // type. Only values after None and up to TrapSetAssist in enum order reach a handler, and
        // any such value without a registered handler makes the indexer throw.
        this.Type = pow_type;
        if (this.Type == AwakenPowerType.None || this.Type > AwakenPowerType.TrapSetAssist)
        {
            return;
        }
        m_awkBaseDic[Type].Start();
    }

    //覚醒終了処理
    public void End()
    {
    }

    //AwakenBase取得
    public AwakenBase GetAwaken(AwakenPowerType _type)
    {
        // Throws KeyNotFoundException for a type that registAwaken did not register, e.g. None.
        return m_awkBaseDic[_type];
    }

    //初期化
    public void Init()
    {
        // The controller's own hook runs first, then each handler in registration order. Load,
        // Save, Update, UpdateView and UpdateUnit follow the same pattern.
        init();

        for(int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Init();
        }
    }
    //アウェイクUnitの情報更新
    public void UpdateUnit(UnitController _unit)
    {
        updateUnit(_unit);

        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].UpdateUnit(_unit);
        }
    }
    //更新
    public void Update()
    {
        update();

        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Update();
        }
    }
    //ビュー関連更新
    public void UpdateView()
    {
        updateView();

        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].UpdateView();
        }
    }
    //ロード
    public void Load()
    {
        load();

        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Load();
        }
    }
    //セーブ
    public void Save()
    {
        save();

        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Save();
        }
    }
    //ターン開始
    public void StartTurn(AwakenBase.CALL_TIMING ct)
    {
        // Turn and state events have no controller hook and go straight to the handlers with the
        // timing unchanged.
        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].StartTurn(ct);
        }
    }
    //ターン終了
    public void EndTurn(AwakenBase.CALL_TIMING ct)
    {
        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].EndTurn(ct);
        }
    }
    //死亡時
    public void Dead(AwakenBase.CALL_TIMING ct)
    {
        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Dead(ct);
        }
        // End runs only after every handler has handled Dead.
        End();
    }
    //蘇生時
    public void Revive(AwakenBase.CALL_TIMING ct)
    {
        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Revive(ct);
        }
    }
    //コンティニュー時
    public void Continue(AwakenBase.CALL_TIMING ct)
    {
        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].Continue(ct);
        }
    }
    //ゲームオーバー処理
    public void GameOver(AwakenBase.CALL_TIMING ct)
    {
        for (int i = 0; i < m_awkBaseList.Count; i++)
        {
            m_awkBaseList[i].GameOver(ct);
        }
    }
	public void ReplaceAwaken(AwakenBase.CALL_TIMING ct)
	{
		for (int i = 0; i < m_awkBaseList.Count; i++)
		{
			m_awkBaseList[i].ReplaceAwaken(ct);
		}
	}
    //============
    // 各処理
    //============
    void init()
    {

    }
    void updateUnit(UnitController _unit)
    {
        // Only unit and uiObjRoot change; the rest of the info stays as set in the constructor.
        m_cmnInfo.unit = _unit;
        m_cmnInfo.uiObjRoot = _unit.awkUiObj.GetComponent<AwakenUiObj>();
    }
    void update()
    {

    }
    void updateView()
    {

    }
    void load()
    {

    }
    void save()
    {

    }
}
