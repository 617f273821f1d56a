/*
 * Runs a field hazard that strikes random cells over turns. Build reads which cells the area
 * allows; UpdateStartTurn rolls on a turn interval and a probability whether to warn cells;
 * UpdateShootCheck then fires projectiles at them. Warned cells are bits (1 << cell index) in
 * warnAreaBits, where cell i maps to column (i-1)/F_ROW and row (i-1)%F_ROW. Before firing,
 * shootReady records in a GimmickAreaInfo which cells lie in the area of units with certain
 * abilities, and every projectile receives that object. Each projectile counts up semapho, hits
 * apply damage in ActionGimmickParts, and the stored finish callback runs once
 * FinishedGimmickParts brings semapho back to zero.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cells covered by the listed abilities, the warned cell count and a set of unit ids; shootReady
/// clears and refills it before each shot.
/// </summary>
public class GimmickAreaInfo
{
	// 特技の影響範囲情報.
	private int gimmickNum = 0;
	// 影響範囲のセル情報.
	public struct tCell
	{
		public int col;// 列.
		public int row;// 行.
		public UnitController unit;
		public uint flag;

		public tCell(int _col, int _row, UnitController _unit, uint _flag)
		{
			col = _col;
			row = _row;
			unit = _unit;
			flag = _flag;
		}

		/// <summary>
		/// True when any bit of eFlag is set, so a combination of flags tests for any one of them.
		/// </summary>
		public bool IsFlag(eFLAG eFlag)
		{
			if((flag & (uint)eFlag) != 0){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets or clears only the given bits. tCell is a struct, so calling this on a copy taken
		/// from the list (such as the one GetCell returns) leaves the stored entry unchanged.
		/// </summary>
		public void SetFlag(eFLAG eFlag, bool bOn = true)
		{
			if(bOn){
				flag |= (uint)eFlag;
			}else{
				flag &= ~((uint)eFlag);
			}
		}
	};
	// 発動フラグ.
	public enum eFLAG
	{
		/// <summary>
		/// Single bits, so they combine; shootReady sets _PL for cells of player units and _EN for
		/// the other side.
		/// </summary>
		MeteoInvalid_PL = (1 << 0),//メテオの対象外
		MeteoInvalid_EN = (1 << 1),//流星群の対象外
		Reserv1 = (1 << 2),
		Reserv2 = (1 << 3),
	};

	private List<tCell> pCellList = new List<tCell>();
	private List<int> hitUnitIdList = new List<int>();

	/// <summary>
	/// 影響範囲リストゲット.
	/// </summary>
	public List<tCell> GetCellList()
	{
		return pCellList;
	}

	/// <summary>
	/// 影響範囲リストクリア.
	/// </summary>
	public void ClearCellList()
	{
		pCellList.Clear();
	}

	/// <summary>
	/// 影響範囲リスト追加.
	/// </summary>
	public void Add(tCell cell)
	{
		// List.Contains compares every field of the struct, so the same cell with a different flag
		// or unit is stored again.
		if(!pCellList.Contains(cell)){
			pCellList.Add(cell);
		}
	}

	/// <summary>
	/// Linear search where the first matching entry wins; returns false and leaves retCell
	/// untouched when none matches.
	/// </summary>
	public bool GetCell(int col, int row, ref tCell retCell)
	{
		for(int i = 0; i < pCellList.Count; i++){
			if(pCellList[i].col == col && pCellList[i].row == row){
				retCell = pCellList[i];
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ダメージを受けたユニットのIDリストクリア.
	/// </summary>
	public void ClearHitUnitIdList()
	{
		hitUnitIdList.Clear();
	}

	/// <summary>
	/// ダメージを受けたユニットのIDリスト追加.
	/// </summary>
	public void AddHitUnitId(int unitId)
	{
		// Keeps ids unique, however often a unit is added.
		if(!hitUnitIdList.Contains(unitId)){
			hitUnitIdList.Add(unitId);
		}
	}

	/// <summary>
	/// 調査対象ユニットIDが既に攻撃を受けているかどうか.
	/// </summary>
	/// <returns><c>true</c>, if the unit id was already hit, <c>false</c> otherwise.</returns>
	/// <param name="unitId">Unit identifier.</param>
	public bool IsHitUnitId(int unitId)
	{
		if(hitUnitIdList.Contains(unitId)){
			return true;
			}
		return false;
	}

	/// <summary>
	/// Warned cell count for the current shot, set by shootReady.
	/// </summary>
	public void SetGimmickNum(int num)
	{
		gimmickNum = num;
	}

	public int GetGimmickNum()
	{
		return gimmickNum;
	}
};

public class GimmickController : MonoBehaviour
{
	/// <summary>
	/// Values held in state: waiting until a turn roll succeeds, ReadyShoot once cells are warned,
	/// SkipShoot to pass a turn without firing; UpdateShootCheck returns both to waiting.
	/// </summary>
	private struct ActState
	{
		public static int WaitingForSetArea = 0;
		public static int ReadyShoot        = 1;
		public static int WaitFinish        = 2;
		public static int SkipShoot         = 3;
	}

	private struct SaveKey
	{
		public static string AreaBits = "_areabits";
		public static string TurnCount = "_turncount";
		public static string State = "_state";

	}

	/// <summary>
	/// Type ids from master data; type - 1 indexes ShootNum and prefabGimmicks.
	/// </summary>
	public struct GimmickType
	{
		public const int None = 0;
		public const int Arrows = 1;
		public const int Meteo = 2;
		public const int Wheel = 3;
	}
	//--------------------
	// private
	//--------------------
	// メテオSEを再生する警告マス数の閾値.
	static public int METEO_SND_SWITCH_NUM = 4;
	// ウィールSEを再生する警告マス数の閾値.
	static public int WHEEL_SND_SWITCH_NUM = 3;

	AreaMasterModel areaModel = null;
	/// <summary>
	/// Cell indices 1..F_NUM whose bit is set in the gimmick mask; ChoiseWarningArea draws from a
	/// copy.
	/// </summary>
	private List<int> allTargetCellList = new List<int>();// 有効マス.
	/// <summary>
	/// Projectiles per warned cell by type index: Arrows 5, Meteo 3, Wheel 6. The same number
	/// divides each hit's damage, so one cell's volley adds up to the full damage value.
	/// </summary>
	private int[] ShootNum = {5, 3, 6}; // 各特技で出す数.
	/// <summary>
	/// Bit i set means cell i is warned; bit 0 is never set since cells start at 1.
	/// </summary>
	private int warnAreaBits = 0;
	/// <summary>
	/// Advanced by UpdateStartTurn while waiting; AreaChoiceProb rolls only when it is a multiple
	/// of gmkModel.turn.
	/// </summary>
	private int turnCount = 0; // ターンカウント 0で発火
	private int state = ActState.WaitingForSetArea;
	private GimmickAreaInfo gmkAreaInfo = new GimmickAreaInfo();
	private FieldGimmickModel gmkModel = null;

	//--------------------
	// public
	//--------------------
	public GameObject[] prefabGimmicks;
	private System.Action finish;
	/// <summary>
	/// Projectiles launched and not yet finished; the finish callback runs when this returns to
	/// zero.
	/// </summary>
	private int semapho = 0;
	private FieldRootController	fieldRoot = null;
	private UnitRootController unitRoot = null;


	// フレニズム用.
	public AudioClip sndFlyingArrow;
	public AudioClip sndHitArrow;

	// メテオ用.
	public AudioClip sndFlyingMeteo;
	public AudioClip sndHitMeteo;

	// ウィール用.
	public AudioClip sndFlyingWheel;
	public AudioClip sndHitWheel;

	public int WarnBits{ get{return warnAreaBits;} set{warnAreaBits = value;}}
	public int TurnCount{ get{return turnCount;} set{turnCount = value;}}
	public int State{ get{return state;} set{state = value;}}
	/// <summary>
	/// Total cell count; cells are numbered 1..F_NUM.
	/// </summary>
	private int F_NUM{ get{return GamePlayManager.F_COL * GamePlayManager.F_ROW;} }

	/// <summary>
	/// Cells are removed from this copy as they are picked, so no cell is picked twice.
	/// </summary>
	private List<int> pickupList = new List<int>();

	public void Start()
	{
		// Walks up the parents for a FieldRootController when Build has not set one; the loop also
		// stops when no parent is left, leaving fieldRoot null.
		if(fieldRoot == null){
			// 親を順に辿って該当するコンポーネントがあるかどうか調べる.
			Transform parent = transform;
			while(parent && (parent.GetComponent<FieldRootController>() == null)){
				// 起動時にPrefab化してるといつまでたってもnullなのでいつまでも止まらなくなる.
				// ので親がnull以外ならという条件を入れる.
				parent = parent.parent;
			}
			if(parent){
				if(parent.GetComponent<FieldRootController>() != null){
					fieldRoot = parent.GetComponent<FieldRootController>();
				}
			}
		}
	}

	/// <summary>
	/// Restores the warned bits, state and turn counter kept in GamePlayManager, so a resumed game
	/// continues with the same warned cells.
	/// </summary>
	public void Resume()
	{
		warnAreaBits = GamePlayManager.Instance.ResumeGmkBits;
		state = GamePlayManager.Instance.ResumeGmkState;
		turnCount = GamePlayManager.Instance.ResumeGmkTurnCount;
	}

	/// <summary>
	/// Must run before the turn methods; with no field gimmick gmkModel stays null, and they only
	/// return false or call the callback.
	/// </summary>
	public void Build(FieldRootController fRoot, UnitRootController uRoot)
	{
		fieldRoot = fRoot;
		unitRoot = uRoot;

		gmkModel = null;

		// 有効マス確認.
		allTargetCellList.Clear();
		areaModel = GamePlayManager.Instance.Area;
		if(areaModel == null || areaModel.fieldGimmicks == null || areaModel.fieldGimmicks.Length <= 0){
			// フィールドギミックが設定されていない.
			return;
		}
		int idx = 0;// 現状スキル発火は１つに限定.
		gmkModel = areaModel.fieldGimmicks[idx];
		for(int i = 1; i <= F_NUM; i++){
			// Mask bit i enables cell i. Example: mask 0b0110 adds cells 1 and 2, that is column 0
			// rows 0 and 1 when F_ROW is at least 2.
			if((areaModel.fieldGimmicks[idx].mask & (1 << i)) > 0){
				allTargetCellList.Add(i);
			}
		}
	}


	/// <summary>
	/// 警告を行った上でスキル計算起動.
	/// </summary>
	public int ChoiseWarningArea()
	{
		//重複を見られなように対象領域をコピーしておく
		pickupList.Clear();
		pickupList.AddRange( this.allTargetCellList );
		// Returns the next state instead of setting it; UpdateStartTurn stores the result.
		if(gmkModel == null || gmkModel.id == 0){
			return ActState.SkipShoot;
		}

		// On the first game turn nothing is warned: with the player side assaulting the turn is
		// skipped, with the enemy side it stays waiting.
		if(GamePlayManager.Instance.TurnCount == 0){
			if(UnityUtility.isPlayer(GamePlayManager.Instance.Assault)){
				return ActState.SkipShoot;
			}else if(UnityUtility.isEnemy(GamePlayManager.Instance.Assault)){
				return ActState.WaitingForSetArea;
			}
		}
		// 有効マスからランダムに選出.
		warnAreaBits = 0;
		HideRangeAll();	// 赤枠をリセットしておく
		// The rolled count is then clamped to shotMin..shotMax inclusive.
		int randomValue = Mathfx.Range(Mathfx.Rkey.Gimmick, gmkModel.shotMin, gmkModel.shotMax + 1);
		if(randomValue < gmkModel.shotMin){ randomValue = gmkModel.shotMin; }
		if(randomValue > gmkModel.shotMax){ randomValue = gmkModel.shotMax; }
		// ランダムに取ってきてリストから外す、を選出マス数分繰り返す.
		for(int cnt = 0; (pickupList.Count > 0) && (cnt < randomValue); cnt++){

			// Draws without replacement; with fewer valid cells than the count, all are warned.
			// Example: 3 valid cells and a count of 5 warn all 3.
			int wrk = Mathfx.Range(Mathfx.Rkey.Gimmick, 0, pickupList.Count);
			warnAreaBits |= (1 << pickupList[wrk]);// ビットフラグをたて
			pickupList.RemoveAt(wrk);
		}
		return ActState.ReadyShoot;
	}

	// 発生予定賭地値の視覚化.
	public void ShowRangeAll(bool withAnimation = false)
	{
		// Stops at bit 31, the highest bit an int holds.
		for (int i = 1; i < 32 && i <= F_NUM; i++) {
			if((warnAreaBits & (1 << i)) != 0){
				ShowRange(i, withAnimation);
			}
		}
	}

	// 発生予定賭地値の視覚化.
	private void ShowRange(int i, bool withAnimation = true)
	{
		// 確定演出.
		int col = (i-1) / GamePlayManager.F_ROW;
		// Cell 1 is column 0 row 0, and cell F_ROW + 1 starts column 1, the same mapping Shoot
		// uses.
		int row = (i-1) % GamePlayManager.F_ROW;
		// fieldRoot must be set by Start or Build before this runs.
		FieldController fieldController = fieldRoot.GetFieldController(col, row);
		if(fieldController != null){
			fieldController.ShowGimmickRange(withAnimation);
		}
	}

	// 発生予定賭地値の視覚化解除.
	private void HideRange(int i)
	{
		int col = (i-1) / GamePlayManager.F_ROW;
		int row = (i-1) % GamePlayManager.F_ROW;
		FieldController fc = fieldRoot.GetFieldController(col, row);
		if(fc != null){
			fc.HideGimmickRange();
		}
	}

	// すべての発生予定賭地値の視覚化解除.
	private void HideRangeAll()
	{
		// Clears every cell's marker, not only warned ones, so markers from an earlier warning
		// also go.
		for (int i = 0; i <= F_NUM; i++) {
			HideRange(i);
		}
	}

	/// <summary>
	/// Full reset of warning and state; the turn counter restarts, so the turn interval counts from
	/// 0 again.
	/// </summary>
	public void Clear()
	{
		warnAreaBits = 0;
		HideRangeAll();
		state = ActState.WaitingForSetArea;
		turnCount = 0;
	}

	// 発射頻度、発射率計算
	private bool AreaChoiceProb
	{
		get
		{
			// Rolls only on turns that are a multiple of gmkModel.turn, then compares a roll from
			// 0 to 100 with prob. Example: turn 3 rolls at counts 0, 3, 6 and so on.
			if(gmkModel != null && !IsNoneType && ((turnCount % gmkModel.turn) == 0)){
				int rnd = Mathfx.Range(Mathfx.Rkey.Gimmick, 0, 100);
				return (rnd < gmkModel.prob); // 自分のターンがきてかつ確率が越えていればtrueを返す.
			}
			return false;
		}
	}

	private bool IsNoneType
	{
		get
		{
			return (areaModel == null || gmkModel == null || gmkModel.id == 0);
		}
	}

	/// <summary>
	/// Call once at turn start. While waiting it may warn cells and advances turnCount whatever the
	/// roll; it returns true while a shot is armed, including one restored by Resume.
	/// </summary>
	public bool UpdateStartTurn()
	{
		if(gmkModel == null){
			return false;
		}
		if(!IsNoneType && state == ActState.WaitingForSetArea){
			if(AreaChoiceProb){
				state = ChoiseWarningArea();
			}
			turnCount++;
		}
		return (state == ActState.ReadyShoot);
	}

	// 撃ち始める処理.
	public void UpdateShootCheck(System.Action finishedAction)
	{
		// Without a gimmick the callback runs at once, so the turn flow never stalls.
		if(gmkModel == null){
			finishedAction();
			return;
		}

		// 着弾チェック.
		if(state == ActState.ReadyShoot){
			// 警告内容消しておく.
			HideRangeAll();
			// onFinishコールバック登録.
			finish = finishedAction;
			// Shoot reads warnAreaBits for sounds, targets and the area info, so the bits are
			// reset only after it.
			Shoot(gmkModel.id);

			warnAreaBits = 0;// ビットリセット.
			state = ActState.WaitingForSetArea;
			// 発射数が0なら即終了を通知.
			if(semapho == 0){
				finishedAction();
			}
		}else if(state == ActState.SkipShoot){
			// The state returns to waiting so a later turn can roll again.
			state = ActState.WaitingForSetArea;
			finishedAction();
		}else{
			finishedAction();
		}
	}


	////////////////////////////////////////////////////////////////
	// SE再生.
	////////////////////////////////////////////////////////////////
	/// <summary>
	/// 飛来アローSE
	/// </summary>
	private void PlayFlyingArrowSE()
	{
		// These SE methods are called by name through Invoke, so renaming them silences them
		// without a compile error.
		SoundManager.Instance.PlayOneShot(sndFlyingArrow);
	}

	/// <summary>
	/// 着弾アローSE
	/// </summary>
	private void PlayHitArrowSE()
	{
		SoundManager.Instance.PlayOneShot(sndHitArrow);
	}

	/// <summary>
	/// 飛来メテオSE
	/// </summary>
	private void PlayFlyingMeteoSE()
	{
		if(sndFlyingMeteo != null){
			SoundManager.Instance.PlayOneShot(sndFlyingMeteo);
		}
	}

	/// <summary>
	/// 着弾メテオSE
	/// </summary>
	private void PlayHitMeteoSE()
	{
		if(sndHitMeteo != null){
			SoundManager.Instance.PlayOneShot(sndHitMeteo);
		}
	}

	/// <summary>
	/// 飛来ウィールSE
	/// </summary>
	private void PlayFlyingWheelSE()
	{
		if (sndFlyingWheel != null){
			SoundManager.Instance.PlayOneShot(sndFlyingWheel);
		}
	}

	/// <summary>
	/// 着弾ウィールSE
	/// </summary>
	private void PlayHitWheelSE()
	{
		if (sndHitWheel != null){
			SoundManager.Instance.PlayOneShot(sndHitWheel);
		}
	}

	////////////////////////////////////////////////////////////////
	private void PlayCommonSound(int type)
	{
		int idx =  (type - 1);
		switch(type){
		case GimmickType.Arrows:
			if(sndFlyingArrow != null && sndHitArrow != null){
				// Delays are counted in 60 fps frames: n frames is n/60 seconds.
				float unitTime = 1.0f / 60.0f;
				float delayTime = 0.0f;// 遅延時間
				int cnt = 0;

				// 飛来アローSE
				Invoke("PlayFlyingArrowSE", delayTime);
				cnt++;

				int skipDelay = 0;
				// 発生数分.
				for(int i = 0; i < ShootNum[idx] && cnt < ShootNum[idx]; cnt++,i++){
					// 飛来アローSE
					skipDelay += 10;
					// cnt advances twice per pass, so with 5 arrows the loop runs twice: flying
					// sounds at frames 0, 10, 22, 32, 44 and hit sounds at 12, 26, 38, 52, 64.
					Invoke("PlayFlyingArrowSE", (unitTime * skipDelay) + delayTime);
					cnt++;
					// 飛来アローSE
					skipDelay += 12;
					Invoke("PlayFlyingArrowSE", (unitTime * skipDelay) + delayTime);
				}

				// 着弾アローSE
				skipDelay = 12+0;
				Invoke("PlayHitArrowSE", (unitTime * skipDelay) + delayTime);
				cnt = 1;
				// 発生数分.
				for(int i = 0; i < ShootNum[idx] && cnt < ShootNum[idx]; cnt++,i++){
					// 着弾アローSE
					skipDelay += 14;
					Invoke("PlayHitArrowSE", (unitTime * skipDelay) + delayTime);
					cnt++;
					// 着弾アローSE
					skipDelay += 12;
					Invoke("PlayHitArrowSE", (unitTime * skipDelay) + delayTime);
				}
			}
			break;
		case GimmickType.Meteo:
			// メテオ
			// 指定数未満ならSEを再生しない
			if(GetGimmickWarnAreaNum() < METEO_SND_SWITCH_NUM){
				return;
			}
			if(sndFlyingMeteo != null && sndHitMeteo != null){
				float unitTime = 1.0f / 60.0f;
				float delayTime = 0.0f;// 遅延時間
				// 飛来メテオSE
				int skipDelay = 0+10;
				// Five flying/hit pairs; each hit comes subframe[i] frames after its flight and
				// the next flight 8 frames later, so hits fall at frames 26, 43, 60, 81 and 100.
				float[] subframe = {16, 9, 9, 13, 11};
				for(int i = 0; i < 5; i++){
					Invoke("PlayFlyingMeteoSE", (unitTime * skipDelay) + delayTime);
					skipDelay += (int)subframe[i];
					Invoke("PlayHitMeteoSE", (unitTime * skipDelay) + delayTime);
					skipDelay += 8;
				}
			}
			break;
		case GimmickType.Wheel:
			// ウィール
			// 指定数未満ならSEを再生しない
			if(GetGimmickWarnAreaNum() < WHEEL_SND_SWITCH_NUM){
				return;
			}
			if(sndFlyingWheel != null && sndHitWheel != null){
				float unitTime = 1.0f / 60.0f;
				float delayTime = 0.0f;// 遅延時間
				// 飛来ウィールSE
				int skipDelay = 0+6;
				// Thirteen flights with a hit after every even i, seven in all; each step adds
				// subframe[i] plus 2 frames, so the first flight is at frame 6 and its hit at 9.
				float[] subframe = {3, 5, 3, 3, 5, 3, 5, 3, 3, 5, 3, 5, 3};
				for(int i = 0; i < 13; i++){
					Invoke("PlayFlyingWheelSE", (unitTime * skipDelay) + delayTime);
					skipDelay += (int)subframe[i];
						if(i % 2 == 0){
						Invoke("PlayHitWheelSE", (unitTime * skipDelay) + delayTime);
					}
					skipDelay += 2;	//2フレーム遅い
				}
			}
			break;
		}
	}



	// シュート開始.
	private void Shoot(int id)
	{
		var fieldGimmick = MasterManager.Instance.GetFieldGimmick(id);
		if(fieldGimmick == null){
			return;
		}
		if(gmkModel == null){
			return;
		}

		// Must come before spawning: it fills gmkAreaInfo, which each projectile gets in Setup.
		this.shootReady(fieldGimmick.type);
		// Prefabs are indexed by type - 1 like ShootNum; a type outside prefabGimmicks spawns
		// nothing.
		int typeIndex = (fieldGimmick.type - 1);

		// タイプからPrefab引当.
		if(typeIndex >= 0 && typeIndex < prefabGimmicks.Length){

			// Reset before counting so only this shot's projectiles are tracked.
			semapho = 0;
			// 再生したファイルの数をカウントしておき、シュートが終わったことを知らせる.
 			// 飛翔して着弾したら減算して最終的に０になったらシュート終了、メッセージ送り可能.

			if(warnAreaBits != 0){
				// シュートSE再生.
				PlayCommonSound(fieldGimmick.type);
			}


			// 全フラグ調査.
			for(int i = 1; i <= F_NUM; i++){
				// 投弾する場所フラグ.
				if((warnAreaBits & (1 << i)) != 0){
					int col = (i-1)/GamePlayManager.F_ROW;
					int row = (i-1)%GamePlayManager.F_ROW;
					// 種類別タマ数分発射.
					for(int j = 0; j < ShootNum[typeIndex]; j++){
						GameObject wheeltama = Instantiate(prefabGimmicks[typeIndex]);
						wheeltama.transform.parent = transform;
						switch(fieldGimmick.type){
						case GimmickType.Arrows:
							GimmickArrowController arrow = wheeltama.GetComponent<GimmickArrowController>();
							if(arrow != null){
								// Counted only when the prefab has the matching controller, so a
								// prefab without it cannot hold up the finish callback.
								semapho++;
								long subHp = 0;
								UnitController targetUnit = null;
								if(unitRoot != null){
									targetUnit = unitRoot.GetUnitController(col, row);
									if(targetUnit != null){
										// HP is sampled at launch and carried in GimmickPartsInfo;
										// damage type 1 uses it rather than HP at impact.
										subHp = targetUnit.Hp;
									}
								}
								var info = new GimmickPartsInfo(fieldGimmick.type, id, j, col, row, subHp);
								// Arrows of one cell start 0.2 seconds apart: 0, 0.2, 0.4, 0.6,
								// 0.8.
								arrow.Setup(info, j*0.2f,
									ActionGimmickParts,
									FinishedGimmickParts,
									targetUnit, gmkAreaInfo
								);
							}
							break;
						case GimmickType.Meteo:
							GimmickMeteoController meteo = wheeltama.GetComponent<GimmickMeteoController>();
							if(meteo != null){
								semapho++;
								long subHp = 0;
								UnitController targetUnit = null;
								if(unitRoot != null){
									targetUnit = unitRoot.GetUnitController(col, row);
									if(targetUnit != null){
										subHp = targetUnit.Hp;
									}
								}
								var info = new GimmickPartsInfo(fieldGimmick.type, id, j, col, row, subHp);
								float delay = 0.0f;
								// ラフに並列で降ってくる.
								delay = Random.Range(0f, 0.4f);
								delay += j * Random.Range(0.2f, 0.3f);
								meteo.Setup(info, delay,
									ActionGimmickParts,
									FinishedGimmickParts,
									targetUnit, gmkAreaInfo
								);
							}
							break;
						case GimmickType.Wheel:
							GimmickWheelController wheel = wheeltama.GetComponent<GimmickWheelController>();
							if(wheel != null){
								semapho++;
								long subHp = 0;
								UnitController targetUnit = null;
								if(unitRoot != null){
									targetUnit = unitRoot.GetUnitController(col, row);
									if(targetUnit != null){
										subHp = targetUnit.Hp;
									}
								}
								var info = new GimmickPartsInfo(fieldGimmick.type, id, j, col, row, subHp);
								float delay = 0.0f;
								delay = j * Random.Range(0.1f, 0.3f);// ラフに並列で降ってくる.
								// i is the cell index, so cells 3, 6, 9 and so on wait an extra
								// 0.4 to 0.5 seconds.
								if(i % 3 == 0){
									delay += Random.Range(0.4f, 0.5f);// 減算差のタイミングでちょっと待つ.
								}
								wheel.Setup(info, delay,
									ActionGimmickParts,
									FinishedGimmickParts,
									targetUnit, gmkAreaInfo
								);
							}
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts warned cells among bits 1 to 31; used for the sound thresholds and as
	/// GimmickAreaInfo's count.
	/// </summary>
	public int GetGimmickWarnAreaNum()
	{
		int cnt = 0;
		for (int i = 1; i < 32 && i <= F_NUM; i++) {
			if((warnAreaBits & (1 << i)) != 0){
				cnt++;
			}
		}
		return cnt;
	}

	// 何かしらの弾発射前処理.
	// 影響を受けるユニットの確認処理を入れておく.
	private void shootReady(int type)
	{
		// 巻き込み確認用テーブル.
		// ギミックは全部一律で巻き込み.
		int[] targetAbilityId = {
			44,// ビックバン用.
			45,// エクスプロードファイア.
			46,	// ドーンブラスト.
		};

		// 消しておく.
		gmkAreaInfo.ClearCellList();
		gmkAreaInfo.ClearHitUnitIdList();

		// タイプ事に確認する処理を何するか確認.
		switch(type){
		case GimmickType.Arrows:
		case GimmickType.Meteo:
		case GimmickType.Wheel:
			// 全セル確認.
			for(int col = 0; col < GamePlayManager.F_COL; col++){
				for(int row = 0; row < GamePlayManager.F_ROW; row++){
					UnitController unit = unitRoot.GetUnitController(col, row);
					if(unit != null){
						// 指定IDのスキルを持っているかどうか.
						foreach(int abilityId in targetAbilityId){
							if(unit.HasAbility(abilityId)){
								// その特定IDを持っていた場合範囲リストから対象ユニットの影響下にあるなら影響値を調整する.
								var dictionary = UnityUtility.isLarge(unit.Size) ? fieldRoot.AbilityAreaOffsetLarge : fieldRoot.AbilityAreaOffset;
								GameUtility.Number2[] wrkPoints = dictionary[abilityId];	// スキルIDから影響範囲条件を呼び出す.
								foreach(var point in wrkPoints){
									// Offsets are relative to the ability holder's cell; only
									// cells holding a unit on the same side are recorded.
									UnitController work = unitRoot.GetUnitController(col + point.col, row + point.row);
									if(work != null){
										GameObject effectPictureObj = work.gameObject;
										if(effectPictureObj != null && unit.Stand == work.Stand){
											uint flag = 0;
											if(unit.Stand == GameUtility.UnitStand.Player){
												flag = (uint)GimmickAreaInfo.eFLAG.MeteoInvalid_PL;
											}else{
												flag = (uint)GimmickAreaInfo.eFLAG.MeteoInvalid_EN;
											}
											// 格納.
											gmkAreaInfo.Add(new GimmickAreaInfo.tCell(col + point.col, row + point.row,
												work, flag
											));
										}
									}
								}
							}
						}
					}
				}
			}
			// Read here because UpdateShootCheck clears warnAreaBits right after Shoot.
			gmkAreaInfo.SetGimmickNum(GetGimmickWarnAreaNum());

			break;
		}
	}

	/// <summary>
	/// 特技弾1発の着弾処理設定.
	/// タイミングは弾の角度計算系のファイルを参照してください.
	/// </summary>
	public void ActionGimmickParts(GimmickPartsInfo info)
	{
		// Hits arriving while no projectile is counted are ignored.
		if(semapho > 0){
			if(unitRoot != null){
				UnitController actionTarget = unitRoot.GetUnitController(info.col, info.row);
				var model = MasterManager.Instance.GetFieldGimmick(info.gid);
				if(actionTarget != null){
					bool bDamage = false;
					Dmg dmg = new Dmg(0);
					if(model != null){
						// タイプはダメージなどの設定.
						// DamageType: 0:固定ダメージ 1:ユニットのHP割合ダメージ 2:ユニットの総HP割合ダメージ
						// DamageValue:ダメージ値
						switch(model.dmgType){
						case 0:
							// Fixed damage split over the type's projectiles. Example: value 300
							// on a meteo cell gives 300 / 3 = 100 per hit, 300 in all.
							dmg = new Dmg(model.dmgVal / ShootNum[info.type-1]);
							bDamage = true;
							break;
						case 1:
							// From the HP sampled at launch. Example: HP 1000 and value 30 with 3
							// meteos give 1000 × 0.3 / 3 = 100 per hit.
							dmg = ((new Dmg(info.unit_hp) * (model.dmgVal / 100.0)) / ShootNum[info.type-1]);
							bDamage = true;
							break;
						case 2:
							// Like type 1 but from the target's maximum HP, read at impact.
							dmg = ((new Dmg(actionTarget.MaxHp) * (model.dmgVal / 100.0)) / ShootNum[info.type-1]);
							bDamage = true;
							break;
						default:
							bDamage = false;
							break;
						}
					}
					// 該当ユニットにダメージ.
					if(bDamage){
						// Damage goes to whichever unit stands on the cell at impact.
						actionTarget.ReceiveGimmickDamage(dmg);
					}
				}
				// 着弾時の画面揺らし処理.
				if(model != null){
					// Only meteo and wheel hits shake the field; arrows do not.
					if(model.type == GimmickType.Meteo || model.type == GimmickType.Wheel){
						if(fieldRoot != null){
							fieldRoot.StartShake(0.5f, 2f);// 少ない威力で揺れる.
						}
					}
				}
			}
		}
	}

	// 終了時の後片付け.
	public void FinishedGimmickParts(GimmickPartsInfo info)
	{
		// Calls made while the count is zero are ignored.
		if(semapho > 0){
			semapho--;
			var model = MasterManager.Instance.GetFieldGimmick(info.gid);
			switch(model.type){
			case GimmickType.Arrows:
			case GimmickType.Meteo:
			case GimmickType.Wheel:
				// Only the last projectile to finish calls the stored finish callback.
				if(semapho == 0){
					if(finish != null){
						finish();
					}
				}
				break;
			}
		}
	}

	public void Update()
	{
		if(fieldRoot != null){
			// Advances the field shake that hits start, once per frame.
			fieldRoot.UpdateShake();
		}
	}
}
