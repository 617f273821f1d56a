/*
 * Keeps debug switches for battles as integer bitmasks. There are per-side GamePart flags with
 * companion value arrays, GameDisp flags that choose which unit statistic OnDispUnitInfo writes to
 * a text mesh, and GameMode flags that also set the battle time scale. Battle code asks IsActive,
 * or calls DebugDamage, DebugStun and SkillDecTurn, which overwrite damage, stun or turn values by
 * reference; these carry Conditional attributes, so their calls vanish unless DEBUG or RELEASE is
 * defined. Every IsActive overload and GameTimeScale pass the EnableGameParts gate first. GameSave
 * and GameLoad persist the masks and values through SaveManager.
 */
using System.IO;
using System.Diagnostics;
using System.Text;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using Debug = UnityEngine.Debug;
using String = System.String;

/// <summary>
/// デバック管理クラス
/// </summary>	
public class DebugManager : SingletonMonoBehaviour
{
#region 変数
	static readonly string	TAG = "DebugManager";

	/// <summary>
	/// Cached singleton, filled by the Instance getter and cleared in OnDestroy.
	/// </summary>
	static private DebugManager	instance = null;
#endregion

#region プロパティ
	/// <summary>
	/// 全体
	/// </summary>
	public bool	EnableGameParts
	{	get { return false; }
		// Writes the serialized enableGameParts field, which MenuSave and MenuLoad also persist.
		set { enableGameParts = value; }
	}
	/// <summary>
	/// 課金
	/// </summary>
	public bool	EnableDebugPurchase
	{	get { return false; }
		// Writes enableDebugPurchase, the field MenuSave and MenuLoad persist.
		set { enableDebugPurchase = value; }
	}
#endregion

#region メソッド

	static public DebugManager	Instance
	{
		get
		{
			if( instance == null)
			{
				// The result is cached once it is non-null; while the lookup keeps returning null,
				// it is repeated on every access.
				instance = DebugManager.GetManager<DebugManager>(false);
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Returns the cached reference without any lookup, so it is null before the first Instance
	/// access and after OnDestroy.
	/// </summary>
	static public DebugManager InstanceAsIs
	{	get {
			return instance;		
		}

	}
	
	override protected void OnDestroy()
	{
		// Clearing the static reference makes the next Instance access look the manager up again
		// instead of returning a destroyed component.
		instance = null;
	}
	
	public void Dispose()
	{
	}
#endregion

#region スキル発動

	/// <summary>
	/// Indexed by GamePart value, so it must keep exactly GamePart.Length (17) entries in enum
	/// order. For example, GuardDmg (1) maps to F and Skill (11) maps to S. Once the
	/// EnableGameParts gate passes, holding that key makes IsActive report the part as on for
	/// either side. None entries have no key.
	/// </summary>
	static private readonly KeyCode[] gamePartKeys = { KeyCode.None , KeyCode.F, KeyCode.O, KeyCode.G, KeyCode.W, // Guard     One     Fatal  Guard    One Fatal
														KeyCode.None, KeyCode.None, KeyCode.A, KeyCode.C, KeyCode.D, KeyCode.H, KeyCode.S, //Plus Critical Dodge  Heal  Turn  Anti Buff Anti 
														KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None};

	/// <summary>
	/// ゲーム中のよく使うデバック項目
	/// </summary>
	public enum GamePart
	{
		/// <summary>
		/// Value 0 is rejected by the On, Off and IsActive methods, so it never owns a bit; every
		/// other member is both a bit position and an index into the value arrays.
		/// </summary>
		None = 0,
		
		GuardDmg,
		OneDmg,
		FatalDmg,
		GuardStun,
		OneStun,
		FatalStun,
		PlusAtk,
		Critical,
		Dodge,
		HeartGet,
		Skill,
		
		AwkPoint,
		AwkTurnSkip,
		AwkBuffTurnUp,
		AwkAntiCross,
		AwkStunProb,
		
		/// <summary>
		/// Length is a count, not a flag: it sizes the value arrays and must match gamePartKeys, so
		/// new parts go before it.
		/// </summary>
		Length,
	}
	/// <summary>
	/// Set by SetPickupUnit; -1 in col and row means no unit is picked.
	/// </summary>
	UnitController pickupUnit = null;
	int pickupCol = -1;
	int pickupRow = -1;

	public UnitController PickupUnit
	{
		get { return pickupUnit; }
	}
	public int PickupCol
	{
		get { return pickupCol; }
	}
	public int PickupRow
	{
		get { return pickupRow; }
	}

	/// <summary>
	/// 選択中のユニットを設定する
	/// </summary>
	/// <param name="unit">ユニット（nullで解除）</param>
	/// <param name="col">列</param>
	/// <param name="row">行</param>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void SetPickupUnit(UnitController unit, int col = -1, int row = -1)
	{
		// A null unit clears the selection and forces col and row back to -1, whatever arguments
		// were passed.
		if( unit == null)
		{
			pickupUnit = null;
			pickupCol = -1;
			pickupRow = -1;
			return;
		}
		pickupUnit = unit;
		pickupCol = col;
		pickupRow = row;
	}

	/// <summary>
	/// スキルの可視化
	/// </summary>
	int	gameDisps = 0;
	/// <summary>
	/// ゲーム中のディスプレイ項目
	/// </summary>
	public enum GameDisp
	{
		/// <summary>
		/// GameDisp values are bit positions in gameDisps. IsActive tests the masked result with
		/// &gt; 0, so a value must stay at 30 or below: bit 31 reads negative, and shifts of 32 or
		/// more wrap around.
		/// </summary>
		None = 0,
		Atk,               //攻撃力
		Stun,              //気絶蓄積値
		Critical,          //クリティカル率
		Dodge,             //回避率
		Hp,                //残HP
		DamagedHp,         //与ダメージ
		PlusAtk,           //ATK+値
		Auto,
		Invisible,         //不可視
		/// <summary>
		/// GameSave clears this bit before persisting, so the Log display never survives a reload.
		/// </summary>
		Log, 
		NecroRebornTimes,  //死亡時のリボーン残り回数
		NecroRebornTurn,   //次のリボーンまでの残りターン
		DeadTurn,          //死亡してから何ターン経過しているか
		Def,               //残DEF
		AwkUpRate,         //覚醒PT期待値(覚醒フィーバー)
		AwkCcRate,         //覚醒PT期待値(コンボ演出) % ユニット覚醒中か？
		HadesCount,        //放火回数
		Block,             //バリア
		TP,
		Lava,
		Curse,
		Sleep,
		SkillPillarLv,
	}
	/// <summary>
	/// Per-side bitmasks of GamePart flags; a set bit 1 &lt;&lt; part means that part is on for
	/// that side.
	/// </summary>
	int gamePlayerParts = 0;
	int gameEnemyParts = 0;
	/// <summary>
	/// Per-part integer parameters indexed by GamePart. SetGamePart writes entries and GameLoad
	/// replaces the arrays; SkillDecTurn reads the Skill entry as a turn count.
	/// </summary>
	int[] gamePlayerPartValues = new int[(int)GamePart.Length];
	int[] gameEnemyPartValues = new int[(int)GamePart.Length];

	/// <summary>
	/// skillのON、OFF
	/// </summary>
	/// <param name="part">スキル</param>
	/// <param name="isOn">OFF、ON</param>
	/// <param name="val">固定値</param>
	/// <param name="stand">プレイヤー、敵</param>
	public void SetGamePart(GamePart part, bool isOn, int val, GameUtility.UnitStand stand)
	{
		// The player and enemy branches are tested separately rather than as if/else, so whatever
		// UnityUtility reports for stand decides which sides change. val is stored even when isOn
		// is false.
		if (UnityUtility.isPlayer(stand)) {
			if (isOn) {
				OnPlayerActive (part);
			}
			else {
				OffPlayerActive (part);
			}
			gamePlayerPartValues [(int)part] = val;
		}
		if (UnityUtility.isEnemy(stand)) {
			if (isOn) {
				OnEnemyActive (part);
			}
			else {
				OffEnemyActive (part);
			}
			gameEnemyPartValues [(int)part] = val;
		}
	}

	/// <summary>
	/// スキルの数値を取得する
	/// </summary>
	/// <returns>The player part value.</returns>
	/// <param name="part">スキル</param>
	public int GetGamePlayerPartValue(GamePart part)
	{
		if (gamePlayerPartValues == null)
			return 0;
		// part must be between 0 and 16; passing the Length member indexes past the end and
		// throws.
		return gamePlayerPartValues[(int)part];
	}
	/// <summary>
	/// スキルの数値を取得する
	/// </summary>
	/// <returns>The enemy part value.</returns>
	/// <param name="part">Part.</param>
	public int GetGameEnemyPartValue(GamePart part)
	{
		if (gameEnemyPartValues == null)
			return 0;
		return gameEnemyPartValues[(int)part];
	}
	/// <summary>
	/// スキルの数値を取得する
	/// </summary>
	/// <returns>The part value.</returns>
	/// <param name="part">Part.</param>
	/// <param name="stand">Stand.</param>
	public int GetGamePartValue(GamePart part, GameUtility.UnitStand stand)
	{
		// Any stand other than Player, not only the enemy stand, reads the enemy values.
		if (stand == GameUtility.UnitStand.Player)
			return GetGamePlayerPartValue (part);
		else
			return GetGameEnemyPartValue (part);
	}

	public void OnPlayerActive(GamePart part)
	{
		if( part == GamePart.None)
		{
			return;
		}
		// Sets bit part in the player mask. For example, OneDmg (2) ORs in 4; repeating the call
		// changes nothing.
		this.gamePlayerParts = this.gamePlayerParts | (1 << (int)part);
		
	}
	public void OnEnemyActive(GamePart part)
	{
		if (part == GamePart.None)
		{
			return;
		}
		// Same as OnPlayerActive but on the enemy mask.
		this.gameEnemyParts = this.gameEnemyParts | (1 << (int)part);

	}
	
	/// <summary>
	/// None is ignored, so it can never be turned on in gameDisps.
	/// </summary>
	public void OnActive(GameDisp disp)
	{
		if( disp == GameDisp.None)
		{
			return;
		}
		gameDisps = gameDisps | (1 << (int)disp);
	}
	
	public void OnActive (GameMode mode)
	{
		if (mode == GameMode.None) {
			return;
		}
		
		// The mode bit is set before the exclusive handling below, so the mode counts as active
		// even though the steps after it switch other modes off.
		gameModes = gameModes | (1 << (int)mode);
		
		// X2Speed and Tap exclude each other: when IsActive reports the other mode as on, it is
		// switched off first. X2Speed only stores 2 in GameTimeScale and leaves
		// UnityEngine.Time.timeScale untouched. Tap copies the GameTimeScale value to
		// Time.timeScale at once, and that value is 0 when the gate is open.
		if (mode == GameMode.X2Speed) {
			if (IsActive (GameMode.Tap)) {
				OffActive (GameMode.Tap);
			}
			GamePlayManager.Instance.EnableBtlSpeed = true;
			GameTimeScale = 2;
		}else
		if (mode == GameMode.Tap) {
			if (IsActive (GameMode.X2Speed)) {
				OffActive (GameMode.X2Speed);
			}
			GameTimeScale = 0;
			UnityEngine.Time.timeScale = GameTimeScale;
		}
	}

		
	public void OffPlayerActive(GamePart part)
	{
		if( part == GamePart.None)
		{
			return;
		}
		// Clears the bit with AND NOT; clearing a bit that is already unset is harmless.
		this.gamePlayerParts = this.gamePlayerParts & ~(1 << (int)part);
	}
	public void OffEnemyActive(GamePart part)
	{
		if (part == GamePart.None)
		{
			return;
		}
		this.gameEnemyParts = this.gameEnemyParts & ~(1 << (int)part);

	}
	
	public void OffActive(GameDisp disp)
	{
		if( disp == GameDisp.None)
		{
			return;
		}
		
		gameDisps = gameDisps & ~(1 << (int)disp);		
	}
	
	public void OffActive(GameMode mode)
	{
		if (mode == GameMode.None) {
			return;
		}
		
		this.gameModes = this.gameModes & ~(1 << (int)mode);
		
		// Turning X2Speed off resets GameTimeScale to 1 without touching Time.timeScale. Turning
		// Tap off writes the scale to Time.timeScale straight away, so the game resumes.
		if (mode == GameMode.X2Speed) {
			GamePlayManager.Instance.EnableBtlSpeed = false;
			GameTimeScale = 1;
		}else
		if (mode == GameMode.Tap) {
			GameTimeScale = 1;
			UnityEngine.Time.timeScale = GameTimeScale;
		}
	}

	/// <summary>
	/// スキルが有効かどうか
	/// </summary>
	/// <returns><c>true</c>, if active was ised, <c>false</c> otherwise.</returns>
	/// <param name="gamePart">Game part.</param>
	/// <param name="stand">Stand.</param>
	public bool IsActive(GamePart gamePart, GameUtility.UnitStand stand){
		// None, or a closed EnableGameParts gate, returns false before either the keyboard or the
		// mask is consulted.
		if (gamePart == GamePart.None || !EnableGameParts) {
			return false;
		}
		var key = gamePartKeys [(int)gamePart];
		// A held debug key forces true for both sides before the per-side mask is read.
		if (key != KeyCode.None) {
			if (Input.GetKey (key)) {
				return true;
			}
		}
		// Any stand other than Player reads the enemy mask.
		if (stand == GameUtility.UnitStand.Player) {
			return (this.gamePlayerParts & (1 << (int)gamePart)) > 0;
		} else {
			return (this.gameEnemyParts & (1 << (int)gamePart)) > 0;
		}
	}

	public bool IsActive(GameDisp gameDisp)
	{
		if( gameDisp == GameDisp.None || !EnableGameParts)
		{
			return false;
		}
		// Tests the single bit for gameDisp. For example, Hp (5) checks 32 against the mask.
		return (gameDisps & (1 << (int)gameDisp)) > 0;
	}

	public bool IsActive(GameMode mode)
	{
		if( mode == GameMode.None || !EnableGameParts)
		{
			return false;
		}
		return (gameModes & (1 << (int)mode)) > 0;
	}

	/// <summary>
	/// 判定用にスキルが有効かどうか
	/// </summary>
	/// <returns><c>true</c>, if decision active was ised, <c>false</c> otherwise.</returns>
	/// <param name="gamePart">Game part.</param>
	/// <param name="targetStand">Target stand.</param>
	public bool IsDecisionActive(GamePart gamePart, GameUtility.UnitStand targetStand)
	{
		// After the gate it asks the singleton rather than this object, so it answers the same as
		// Instance.IsActive(gamePart, targetStand).
		if( !this.EnableGameParts)
		{
			return false ;
		}
		if( Instance.IsActive( gamePart , targetStand))
		{
			return true ;
		}
		return false ;
	}
	
	/// <summary>
	/// With neither DEBUG nor RELEASE defined at the call site, the whole call is dropped and _dmg
	/// keeps whatever the caller set.
	/// </summary>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void DebugDamage(int cnt, GameUtility.UnitStand receiveStand, ref Dmg _dmg)
	{	
		// Each part is looked up for GetReverse(receiveStand), not for the receiving stand. The
		// checks run in this order and each overwrites the last, so GuardDmg wins over OneDmg,
		// which wins over FatalDmg. For example, with FatalDmg and OneDmg both on, the first hit
		// (cnt 0) gets 1, not 99999999.
		if(Instance.IsActive( GamePart.FatalDmg, UnityUtility.GetReverse(receiveStand)))
		{
			_dmg.Val = cnt == 0 ? 99999999 : 0;						//0回目攻撃全力、それ以外0
		}
		
		if(Instance.IsActive( GamePart.OneDmg, UnityUtility.GetReverse(receiveStand)))
		{	//1回目1、それ以外0（1発KO）
			_dmg.Val =	cnt == 0 ? 1 : 0;
		}
		
		if(Instance.IsActive( GamePart.GuardDmg, UnityUtility.GetReverse(receiveStand)))
		{	//ガード不能
			_dmg.Val = 0L;	
		}
	}

	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void DebugStun(ref int stun, GameUtility.UnitStand receiveStand)
	{	
		// Same order-and-overwrite rule as DebugDamage: GuardStun's 0 beats OneStun's 1, which
		// beats FatalStun's 10000.
		if( Instance.IsActive( GamePart.FatalStun, UnityUtility.GetReverse(receiveStand)))
		{
			stun = 10000;
		}
		
		if( Instance.IsActive( GamePart.OneStun, UnityUtility.GetReverse(receiveStand)))
		{
			stun = 1;
		}

		if( Instance.IsActive( GamePart.GuardStun, UnityUtility.GetReverse(receiveStand)))
		{
			stun = 0;
		}
	}
	
	/// <summary>
	/// ユニットのステータスを表示
	/// </summary>
	/// <param name="_unit"></param>
	/// <param name="_text"></param>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void OnDispUnitInfo(UnitController _unit,tk2dTextMesh _text,UnitRootController _uRoot)
	{
		// Nothing happens for a null unit or text. _uRoot is not checked and is used only by the
		// AwkCcRate and Lava displays.
		if( _unit== null ||
			_text== null )
			return;

		// The text starts hidden and only the action below shows it, so with no display flag set
		// the label stays hidden. With several flags set, each one overwrites the text and the
		// last one in this sequence wins.
		UnityUtility.Deactive( _text.gameObject);
		
		System.Action<String> action =(str) =>
		{
			UnityUtility.Active(_text.gameObject);
			UnityUtility.SetText(_text,  str);
		};
		
		if( Instance.IsActive(GameDisp.Atk))
		{ // 攻撃力
			// Current Atk, then " B.", then BaseAtk; for example, 120 and 100 show "120 B.100".
			action.Invoke( _unit.Atk.ToString() + " B." + _unit.BaseAtk.ToString());
		}
		if( Instance.IsActive(GameDisp.Critical))
		{ // クリティカル
			// GetCriticalPercent is divided by 100 for display; for example, 2500 shows as 25.
			action.Invoke( ( _unit.GetCriticalPercent()/100.0f).ToString());
		}
		if( Instance.IsActive(GameDisp.Dodge))
		{ // 回避
			action.Invoke( _unit.GetDodgePercent(0).ToString());
		}
		if( Instance.IsActive(GameDisp.Stun))
		{ // スタン
			action.Invoke( _unit.Stun.ToString());
		}
		if( Instance.IsActive(GameDisp.Hp))
		{ // Hp
			action.Invoke( _unit.Hp.ToString());
		}
		if( Instance.IsActive(GameDisp.DamagedHp))
		{ // Hp
			// Shows lost HP as MaxHp minus Hp; for example, 1000 and 640 give 360.
			action.Invoke( (_unit.MaxHp - _unit.Hp).ToString() );
		}
		if ( Instance.IsActive(GameDisp.PlusAtk))
		{
			action.Invoke(_unit.Acp.ToString());
		}

		if( Instance.IsActive(GameDisp.NecroRebornTimes))
		{	//リボーンの残り回数
			action.Invoke(_unit.Model.NecroRebornTimes.ToString());
		}
		
		if( Instance.IsActive(GameDisp.NecroRebornTurn))
		{	//リボーンまでにかかるターン数
			action.Invoke(_unit.Model.NecroTurn.ToString());
		}

		if( Instance.IsActive(GameDisp.DeadTurn))
		{
			action.Invoke(_unit.Model.DeadTurn.ToString());
		}

		if( Instance.IsActive(GameDisp.Def))
		{
			action.Invoke(_unit.Model.Def.ToString());
		}

		if( Instance.IsActive(GameDisp.AwkUpRate))
		{
			action.Invoke(_unit.Model.AwakenPtBonusProb.ToString());
		}

		if( Instance.IsActive(GameDisp.AwkCcRate))
		{
			// Outside the combo counter phase this shows "---". Inside it, text is written only on
			// the unit's own turn, so on the other side's turn the label keeps what an earlier
			// flag wrote, or stays hidden.
			if ( _uRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter )
			{
				if ( GamePlayManager.Instance.CurrentTurn == _unit.Stand)
				{
					action.Invoke( "コ"+AwakenComboCounter.GetComboNumRate().ToString()+ "：ユ"+ AwakenComboCounter.GetAwkUnitNumRate().ToString() );
				}
			}
			else
			{
				action.Invoke( "---");
			}
		}

		// Only units whose NecroType passes isHades show the five counts, space separated, in the
		// order fire, water, wood, holy, dark.
		if( Instance.IsActive(GameDisp.HadesCount) && UnityUtility.isHades(_unit.Model.NecroType))
		{
			var str = _unit.Model.HadesCountsFire.ToString() + " " +
					  _unit.Model.HadesCountsWater.ToString()+ " " +
					  _unit.Model.HadesCountsWood.ToString() + " " +
					  _unit.Model.HadesCountsHoly.ToString() + " " +
					  _unit.Model.HadesCountsDark.ToString();
			action.Invoke(str);
		}

		if( Instance.IsActive(GameDisp.Block))
		{	//バリア残りHP "\n" 元HP
			// Remaining barrier HP above its maximum, on two lines.
			action.Invoke(_unit.BlockHp.ToString() + "\n" + _unit.BlockMaxHp.ToString());
		}

		if ( Instance.IsActive(GameDisp.Lava))
		{	//マグマダメージ回数
			var sb = new StringBuilder();
			var field = _uRoot.GameMain.FieldRoot;
			// A normal-size unit reads one cell. Any other size reads the four cells from (Col,
			// Row) to (Col+1, Row+1), with column Col on the first line and Col+1 on the second.
			if ( UnityUtility.isNormal(_unit.Size))
			{
				sb.Append( GetLavaDamageTimes(_unit, field, _unit.Col, _unit.Row));
			}
			else
			{
				sb.Append( GetLavaDamageTimes(_unit, field, _unit.Col, _unit.Row));
				sb.Append( " ");
				sb.Append( GetLavaDamageTimes(_unit, field, _unit.Col, _unit.Row+1));
				sb.Append("\n");
				sb.Append( GetLavaDamageTimes(_unit, field, _unit.Col+1, _unit.Row));
				sb.Append( " ");
				sb.Append( GetLavaDamageTimes(_unit, field, _unit.Col+1, _unit.Row+1));
			}
			action.Invoke(sb.ToString());
		}

		if( Instance.IsActive(GameDisp.Curse))
		{	//呪われ率
			action.Invoke(_unit.CurseCounterHitRate.ToString());
		}

		if( Instance.IsActive(GameDisp.Sleep))
		{	//気絶成功率
			int per = 0;
			// Ability checks run from the one tied to SleepAtkProbLv3 downwards, so a unit with
			// several shows the highest level; a unit with none shows 0.
			if( _unit.HasAbility(34))
			{
				per = MasterManager.Instance.SleepAtkProbLv3;
			}
			else if( _unit.HasAbility(33) )
			{
				per = MasterManager.Instance.SleepAtkProbLv2;
			}
			else if ( _unit.HasAbility(32))
			{
				per = MasterManager.Instance.SleepAtkProbLv1;
			}
			action.Invoke(per.ToString());
		}
		if ( Instance.IsActive(GameDisp.SkillPillarLv))
		{	//スキルの柱の効果レベル
			string turnParam = string.Empty;
			var fieldItems = AwakenItemGenerate.GetAwakenFieldItems((int)_unit.Stand);
			if( fieldItems != null)
			{
				// Scans the whole grid for a skill pillar owned by this unit; if several match,
				// the last one scanned sets the shown indices.
				for (int i = 0; i < fieldItems.GetLength(0); i++) {
					for (int j = 0; j < fieldItems.GetLength(1); j++) {
						var item = fieldItems[i,j];
						if( item != null && item.Aim == FieldItemAim.AwkSkillPillar && item.UnitUid == _unit.Uid)
						{
							turnParam = string.Format("\n{0} {1}", i, j);
						}
					}
				}
			}
			// The stored level is shown plus one, so 0 prints "Lv:1", followed by the grid indices
			// when a pillar was found.
			action.Invoke( string.Format("Lv:{0}{1}",_unit.Model.AwkSkillPillarLv+1,turnParam));
		}
	}

	int GetLavaDamageTimes(UnitController unit, FieldRootController fieldRoot, int col, int row)
	{
		var field = fieldRoot.GetFieldController(col, row);
		// A cell counts only when its lava damage belongs to this unit's Uid; a missing cell, a
		// missing field object or another owner gives 0.
		if (field != null && field.FieldObj != null && field.FieldObj.LavaDamageUid == unit.Uid)
		{
			return field.FieldObj.LavaDamageTimes;
		}
		return 0;
	}

	/// <summary>
	/// フィールドオブジェクト設置用
	/// </summary>
	int fieldObjectVal1 = 0;
	public int FieldObjectVal1
	{
		get { return fieldObjectVal1; }
	}

	int fieldObjectVal2 = 0;
	public int FieldObjectVal2
	{
		get { return fieldObjectVal2; }
	}

	int fieldObjectVal3 = 0;
	public int FieldObjectVal3
	{
		get { return fieldObjectVal3; }
	}

	GameUtility.FieldObject fieldObject = GameUtility.FieldObject.None;
	public GameUtility.FieldObject FieldObject
	{
		get { return fieldObject; }
	}
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void SetFieldObject( GameUtility.FieldObject fieldObj, int val1, int val2, int val3)
	{
		// Stores the object kind and three values for later reads through FieldObject and
		// FieldObjectVal1 to FieldObjectVal3. When the call is compiled out, the previous values
		// remain.
		fieldObject = fieldObj;
		fieldObjectVal1 = val1;
		fieldObjectVal2 = val2;
		fieldObjectVal3 = val3;
	}

	int fieldItemId = -1;
	public int FieldItemId
	{
		get
		{
			// The counter starts at -1, so the first read sets it to 5000100 and returns 5000101;
			// later reads return 5000102, 5000103 and so on. Every read consumes an id, so reading
			// it twice uses two.
			if( fieldItemId < 0)
				fieldItemId = 5000100;
			return ++fieldItemId;
		}
	}

	FieldItemMasterModel fieldItem;
	public FieldItemMasterModel FieldItem
	{
		get { return fieldItem; }
		set { fieldItem = value; }
	}

	bool fieldItemVisible;
	public bool FieldItemVisible
	{
		get { return fieldItemVisible; }
		set { fieldItemVisible = value; }
	}

	int largeSkill1;
	public int LargeSkill1
	{
		get {
			return 0;
		}
	}
	int largeSkill2;
	public int LargeSkill2
	{
		get
		{
			return 0;
		}
	}
	
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void SetLargeSkill( int skill1, int skill2)
	{
		largeSkill1 = skill1;
		largeSkill2 = skill2;
	}
	
	/// <summary>
	/// ターン終了のスキップ数を返す
	/// </summary>
	/// <param name="stand"></param>
	/// <param name="turn"></param>
	/// <returns></returns>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void SkillDecTurn(GameUtility.UnitStand stand, ref int turn)
	{
		// The default from GameUtility.SkillDecTurn is written first, so turn is always set when
		// the call is compiled in. The per-side value replaces it only if the Skill part is active
		// for stand. When the call is compiled out, turn keeps the caller's value.
		turn = GameUtility.SkillDecTurn;
		// 味方enemy がactiveだったら
		if (IsActive (GamePart.Skill, stand)) {
			if(UnityUtility.isPlayer(stand))
			{
				turn = gamePlayerPartValues [(int)GamePart.Skill];
			}
			if(UnityUtility.isEnemy(stand))
			{
				turn = gameEnemyPartValues [(int)GamePart.Skill];
			}
		}
	}

#endregion
	
#region 外部機能とのやりとり

	/// <summary>
	/// Holds the scale that the mode code copies into UnityEngine.Time.timeScale; while
	/// EnableGameParts is false, the getter returns 1 and the setter ignores writes.
	/// </summary>
	float gameTimeScale = 1.0f;
	/// <summary>
	/// Timeの再生速度を返す
	/// </summary>
	public float GameTimeScale
	{
		get { 
			if( !EnableGameParts)
			{
				return 1.0f;
			}
			return gameTimeScale; 
		}
		set {
			if(!EnableGameParts)
			{
				return;
			}
			gameTimeScale = value;
		}
	}

	/// <summary>
	/// ゲーム開始時
	/// </summary>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void GameSave()
	{
		//ゲームパーツスキルを保存
		SaveManager.Instance.SaveDebug((object)gamePlayerParts,"gamePlayerParts");
		SaveManager.Instance.SaveDebug((object)gameEnemyParts,"gameEnemyParts");

		// Only PlayEnemy and X2Speed are saved, as booleans; other GameMode bits are not
		// persisted. Because IsActive applies the gate, a closed gate saves both as false.
		SaveManager.Instance.SaveDebug((object)IsActive(GameMode.PlayEnemy),"playEnemy");
		SaveManager.Instance.SaveDebug((object)IsActive(GameMode.X2Speed),"x2Speed");

		SaveManager.Instance.SaveDebug(gamePlayerPartValues, "gamePlayerPartValues");
		SaveManager.Instance.SaveDebug(gameEnemyPartValues, "gameEnemyPartValues");

		var d = gameDisps;
		// The Log bit is cleared on a copy, so the live mask keeps it but a reload starts without
		// it.
		d &= ~(1 << (int)GameDisp.Log);
		SaveManager.Instance.SaveDebug((object)d,"gameDisps");
	}
	
	/// <summary>
	/// ゲーム開始時
	/// </summary>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public void GameLoad()
	{
		//ゲームパーツスキルを復旧
		gamePlayerParts = SaveManager.Instance.LoadDebug<int>( "gamePlayerParts");
		gameEnemyParts = SaveManager.Instance.LoadDebug<int>("gameEnemyParts");
		gameDisps = SaveManager.Instance.LoadDebug<int>("gameDisps");
		
		// Zero-filled arrays of GamePart.Length used as padding targets; tmpPlayerArray and
		// tmpEnemyArray are replaced by the loads below.
		int[] tmpPlayerArray = new int[(int)GamePart.Length];
		int[] tmpArray = new int[(int)GamePart.Length];
		int[] tmpEnemyArray = new int[(int)GamePart.Length];
		int[] tmpEnemyArray2 = new int[(int)GamePart.Length];

		// A missing array becomes all zeros. A shorter one is copied into a zero-padded array of
		// the current length; for example, 12 saved entries leave indexes 12 to 16 at 0. An equal
		// or longer one is used as is.
		tmpPlayerArray = SaveManager.Instance.LoadArrayDebug<int>( "gamePlayerPartValues");
		//ない場合
		if( tmpPlayerArray == null)
		{
			gamePlayerPartValues = new int[(int)GamePart.Length];
		}
		//配列の長さが違う場合
		else if( tmpPlayerArray.Length  < gamePlayerPartValues.Length)
		{
			for( int count = 0 ; count < tmpPlayerArray.Length ; count++)
				tmpArray[count] = tmpPlayerArray[count];
			gamePlayerPartValues = tmpArray;
		}
		//あれば
		else
		{
			gamePlayerPartValues = tmpPlayerArray;
		}
		
		// Same rules as the player array, with tmpEnemyArray2 as the padded copy.
		tmpEnemyArray = SaveManager.Instance.LoadArrayDebug<int>("gameEnemyPartValues");
		//ない場合
		if( tmpEnemyArray == null)
		{
			gameEnemyPartValues = new int[(int)GamePart.Length];
		}
		//配列の長さが違う場合
		else if( tmpEnemyArray != null)
		{
			if( tmpEnemyArray.Length  < gameEnemyPartValues.Length)
			{
				for( int count = 0 ; count < tmpEnemyArray.Length ; count++)
					tmpEnemyArray2[count] = tmpEnemyArray[count];
				gameEnemyPartValues = tmpEnemyArray2;
			}
			else
			{
				gameEnemyPartValues = tmpEnemyArray;
			}
		}

		// Modes are rebuilt from scratch, so every mode other than PlayEnemy and X2Speed is off
		// after loading.
		gameModes = 0;
		if( SaveManager.Instance.LoadDebug<bool>("playEnemy"))
		{
			OnActive(GameMode.PlayEnemy);
		}
		if( SaveManager.Instance.LoadDebug<bool>("x2Speed"))
		{
			// OnActive(X2Speed) only stores the scale, so Time.timeScale is written here to make
			// the doubled speed take effect.
			OnActive(GameMode.X2Speed);
			GameTimeScale = 2;
			UnityEngine.Time.timeScale = GameTimeScale;
		}
	}
#endregion
 
	// 表示切替
	[SerializeField] private GameUtility.OSType debugOsType;
	public int GetDebugOsType(int defaultOsType){ 
		return defaultOsType;
	}

	//============================================
	// public methods
	//============================================
	private DebugWindow systemDebugWindow;
	public bool EnableSystemDebugWindow{
		// Reports false when no DebugWindow is attached; otherwise it mirrors the window's
		// isEnable flag.
		get{ return systemDebugWindow != null ? systemDebugWindow.isEnable : false; }
	}
	
	
	/// <summary>
	/// システムデバッグウィンドウの表示非表示を切り替える
	/// </summary>
	public void ToggleSystemDebugWindow(){
		// Toggles only when a window is attached; without one, the call does nothing.
		if( systemDebugWindow != null ){
			systemDebugWindow.isEnable = ! systemDebugWindow.isEnable ;
		}
	}

	//============================================
	// unity events
	//============================================
	void Awake()
	{
	}
	
	void Start()
	{
		if( systemDebugWindow != null ){
			// The window is initialised in Start, after the Awake calls, and only if one is
			// attached.
			systemDebugWindow.Init() ;
		}
	}

	//ゲームを一時停止後 0.25倍速で動かせる
	const float STEP_TIME_SCALE = 0.25f;
	bool isTap = false;
	private void updateTap()
	{
		// A touch in the current frame runs time at 0.25 speed; with no touch, time freezes at 0.
		// Both branches go through GameTimeScale, so with the gate closed Time.timeScale is set to
		// 1 either way.
		isTap = Input.touchCount > 0;
		
		if (isTap)
		{
			GameTimeScale = STEP_TIME_SCALE;
			UnityEngine.Time.timeScale = GameTimeScale;
			isTap = false;
		} else
		{
			GameTimeScale = 0;
			UnityEngine.Time.timeScale = GameTimeScale;
		}
	}
	
	/// <summary>
	/// ゲームモード
	/// </summary>
	int gameModes = 0;
	
	/// <summary>
	/// ゲームモードの有無
	/// </summary>
	public enum GameMode
	{
		/// <summary>
		/// Values are bit positions in gameModes; None is ignored by the OnActive, OffActive and
		/// IsActive overloads.
		/// </summary>
		None = 0,
		PlayEnemy,
		Replace,
		StatusChange,
		SetItem,
		SetItemFromDB,
		SetObj,
		X2Speed,
		Tap,
		UnitAwaken,

	} ;

	/// <summary>
	/// ガチャ
	/// </summary>
	public int GetNormalGachaId(int defaultGachaId)
	{
		// Returns defaultGachaId unchanged.
		return defaultGachaId;
	}

	/// <summary>
	/// Serialized default of true; MenuLoad overwrites it from the saved debug settings, passing
	/// true as the fallback.
	/// </summary>
	[SerializeField]
	private bool enableGameParts = true;
	private bool enableDebugPurchase = false;

#region ログ関連
	/// <summary>
	/// 指定ファイルにtextを書き込む
	/// </summary>
	/// <param name="fileName">File name.</param>
	/// <param name="outputText">Output text.</param>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public static void OutputLogFile(string fileName, string outputText)
	{
		// Logs go to a Logs folder under persistentDataPath, which is created when missing.
		// WriteAllText replaces any existing file of the same name rather than appending to it.
		string logDirPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Logs");
		if (!System.IO.Directory.Exists(logDirPath)) {
			System.IO.Directory.CreateDirectory(logDirPath);
		}
		System.IO.File.WriteAllText(System.IO.Path.Combine(logDirPath, fileName), outputText);
	}
	/// <summary>
	/// ログ削除
	/// </summary>
	[Conditional("DEBUG")]
	[Conditional("RELEASE")]
	public static void DeleteAllLogFiles()
	{
		string logDirPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Logs");
		// Deletes the folder recursively, taking every log file with it; when the folder is
		// missing, nothing happens.
		if (System.IO.Directory.Exists(logDirPath)) {
			System.IO.Directory.Delete(logDirPath, true);
		}
	}
#endregion
	
#region メニュー表示
	/// <summary>
	/// Unlike the battle helpers, these are conditional on DEBUG alone, so calls are dropped in
	/// builds that define only RELEASE.
	/// </summary>
	[Conditional("DEBUG")]
	public void MenuSave()
	{
		SaveManager.Instance.SaveDebug((object)enableGameParts, "enableGameParts");
		SaveManager.Instance.SaveDebug((object)enableDebugPurchase, "enableDebugPurchase");
		if( systemDebugWindow != null ){
			SaveManager.Instance.SaveDebug((object)systemDebugWindow.isEnable, "enableSystemDebugWindow");
		}
	}

	[Conditional("DEBUG")]
	public void MenuLoad()
	{
		this.enableGameParts = SaveManager.Instance.LoadDebug<bool>( "enableGameParts", true);
		this.enableDebugPurchase = SaveManager.Instance.LoadDebug<bool>("enableDebugPurchase", false);
		if( systemDebugWindow != null ){
			// The window flag is restored only when a window is attached, with false as the
			// fallback.
			this.systemDebugWindow.isEnable = SaveManager.Instance.LoadDebug<bool>( "enableSystemDebugWindow", false);
		}
	}
	
	[Conditional("DEBUG")]
	public void RalnebexDelayTest()
	{
		// Invoke calls the method by name after five seconds, so renaming RalnebexExceptionTest breaks
		// this silently.
		Invoke("RalnebexExceptionTest",5f);
	}
	/// <summary>
	/// Conditional removes only compiled calls, so the name-based Invoke still reaches this method
	/// at run time. Reading Length on the null array then throws NullReferenceException.
	/// </summary>
	[Conditional("DEBUG")]
	void RalnebexExceptionTest()
	{
		int[] array = null;
		int aaa = array.Length;
	}
	
	[Conditional("DEBUG")]
	public void RalnebexTest()
	{
 	}
#endregion
}
