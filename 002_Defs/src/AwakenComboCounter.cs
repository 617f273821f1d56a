/*
 * Decides whether units next to an attacked defender join a combo counter, and rolls for extra
 * counter turns for units awakened with ComboCounter. The counter state lives in static fields
 * shared by every instance. InitComboCounter resets the attack log and collects the side's
 * ComboCounter holders, and it has to run before BuffTurnAddLottery, which reads that list and its
 * count. SetComboNum stores the combo count that the rate lookup and the anti-cross check read.
 * GetComboCounterJudgeInfoList builds attack entries from same-side neighbours of the defender and
 * filters them by buffs, reach and awaken type. The instance methods only play texts and effects
 * on the owning unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AwakenComboCounter : AwakenBase
{
	//カウンター
	public static int[] m_awkUnitNumRate = {5, 10, 15, 20};		//覚醒ユニット数に対応したカウンター率
	public static int[] m_awkUnitNumAddVal = {1, 1, 1, 1};			//覚醒ユニット数に対応したターン加算値
	public static int[] m_comboNumTbl = {8, 16, 24, 32, 33};		//コンボ数
	public static int[] m_comboNumRate = {5, 10, 20, 40, 100};		//コンボ数に対応したカウンター率
	public static int m_antiCrossComboNum = 9;						//アンチクロスを出すのに必要なコンボ数

	/// <summary>
	/// Records one attack order. Because it is a struct, List.Contains compares it field by field,
	/// which lets AddAtkLog and IsAtkLog find repeated orders by value.
	/// </summary>
	public struct AtkLog
	{
		public UnitController atkUnit;
		public UnitController defUnit;
		public GameUtility.MoveDir atkDir;

		public AtkLog(UnitController _atkUnit, UnitController _defUnit, GameUtility.MoveDir _atkDir)
		{
			atkUnit = _atkUnit;
			defUnit = _defUnit;
			atkDir = _atkDir;
		}
	}

	/// <summary>
	/// Shared by every instance and cleared only in InitComboCounter, so logs from an earlier
	/// counter phase are gone once a new phase is initialised.
	/// </summary>
	private static List<AtkLog> m_atkLogList = new List<AtkLog>();
	private static int m_comboNum = 0;
	/// <summary>
	/// Set only in InitComboCounter, to the list count taken there. It picks the row used by the
	/// per-holder rate and turn-bonus tables.
	/// </summary>
	private static int m_awkUnitNum = 0;
	private static List<UnitController> m_awkUnitList = new List<UnitController>();

	public AwakenComboCounter(ref CmnInfo _cmnInfo):
	base(ref _cmnInfo)
	{
	}


	/// <summary>
	/// The lifecycle and turn overrides do nothing. The counter state is driven through the static
	/// methods below.
	/// </summary>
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


	public override void StartTurn(CALL_TIMING ct)
	{
	}


	public override void EndTurn(CALL_TIMING ct)
	{
	}


	/// <summary>
	/// True only for the AntiCrossCounter and ComboCounter phases. Every other phase falls through
	/// to false.
	/// </summary>
	public static bool IsComboCounterPhase(UnitRootController _unitRoot)
	{
		switch(_unitRoot.CounterPhase)
		{
		case UnitRootController.CounterPhaseType.AntiCrossCounter:
		case UnitRootController.CounterPhaseType.ComboCounter:
			return true;
		}

		return false;
	}


	public bool IsComboCounter()
	{
		return IsComboCounterPhase(m_cmnInfo.unitRoot);
	}


	//コンボカウンター　カウンターフェイズ初期化時
	public static void InitComboCounter(UnitRootController _unitRoot, GameUtility.UnitStand _stand)
	{
		// Both lists are emptied before refilling, so holders from an earlier call never stay in
		// the list.
		m_atkLogList.Clear();
		m_awkUnitList.Clear();

		// Only units of _stand whose awaken type is ComboCounter are kept. Their number fixes the
		// table row that the rate and turn bonus use.
		List<UnitController> units = _unitRoot.GetUnits(_stand, false, false);
		for(int i = 0; i < units.Count; i++)
		{
			if(units[i].AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter))
			{
				m_awkUnitList.Add(units[i]);
			}
		}

		m_awkUnitNum = m_awkUnitList.Count;
	}


	//攻撃命令時ログ格納
	public static void AddAtkLog(UnitController _atkUnit, UnitController _defUnit, GameUtility.MoveDir _atkDir)
	{
		AtkLog log = new AtkLog(_atkUnit, _defUnit, _atkDir);
		// An order equal to a stored one is dropped, so the log holds each order once.
		if(m_atkLogList.Contains(log))
		{
			return;
		}

		m_atkLogList.Add(log);
	}


	//攻撃命令ログがあるかどうか
	public static bool IsAtkLog(UnitController _atkUnit, UnitController _defUnit, GameUtility.MoveDir _atkDir)
	{
		if(m_atkLogList.Contains(new AtkLog(_atkUnit, _defUnit, _atkDir)))
		{
			return true;
		}	

		return false;
	}


	//アンチクロスの対象になっているかどうか
	public static bool IsAntiCrossCounter(GameUtility.UnitStand _stand)
	{
		// Decided from the stored combo count alone, against a threshold of 9: combos of 9 and up
		// qualify, and 8 does not.
		if(m_comboNum >= m_antiCrossComboNum)
		{
			return true;
		}

		return false;
	}


	//コンボ数格納
	public static void SetComboNum(int _num)
	{
		m_comboNum = _num;
	}

	//コンボ数からカウンター率
	public static int GetComboNumRate()
	{
		// Takes the first threshold that the combo count does not exceed. Counts 0 to 8 give 5, 10
		// gives 10 (bound 16), 30 gives 40 (bound 32) and 33 gives 100. Above 33 the loop ends and
		// 100 is returned.
		for(int i = 0; i < m_comboNumTbl.Length; i++)
		{
			if(m_comboNum <= m_comboNumTbl[i])
			{
				return m_comboNumRate[i];
			}
		}

		return 100;
	}


	//コンボカウンター使用者の数からカウンター率
	public static int GetAwkUnitNumRate()
	{
		// With no holders the bonus is 0. Otherwise the count minus one is the index, so 1 holder
		// gives 5 and 3 holders give 15.
		if(m_awkUnitNum == 0)
		{
			return 0;
		}
		
		return m_awkUnitNumRate[m_awkUnitNum - 1];
	}

	//コンボカウンター使用者の数からカウンター加算値
	static private int getAwkUnitNumAddVal()
	{		
		// It is reached only from the loop over m_awkUnitList, which runs only when that list, and
		// so the count, is non-zero.
		return m_awkUnitNumAddVal[m_awkUnitNum - 1];
	}

	//カウンター抽選・加算処理
	public static void BuffTurnAddLottery(GameUtility.UnitStand _stand)
	{
		// Example: combo 20 (rate 20) plus 2 holders (rate 10) gives 30. The sum is capped at 100
		// below.
		int rate = GetComboNumRate() + GetAwkUnitNumRate();
		
		//最大発動率
		if(rate > 100)
		{
			rate = 100;
		}
		
		// Random.Range with int bounds returns 0 to 99, so the roll succeeds with exactly rate
		// percent: 0 never fires and 100 always does.
		if(UnityEngine.Random.Range(0, 100) < rate)
		{
			// On success, every holder collected by InitComboCounter gets the same turn bonus and
			// refreshes its buff icon. On failure nothing changes.
			for(int i = 0; i < m_awkUnitList.Count; i++)
			{
				int addVal = getAwkUnitNumAddVal();				
				m_awkUnitList[i].AddCounterTurn(addVal);
				m_awkUnitList[i].RefreshBuffIcon();
			}
		}
	}


	//カウンター時テキスト
	public float PlayCounterTextAnim()
	{
		// Returns 0 without showing anything while the unit's CounterTextStack holds an entry.
		// Otherwise it shows the combo counter text at the unit origin, pushes the text's
		// controller onto ComboCounterTextStack and returns 0.5.
		if(m_cmnInfo.unit.CounterTextStack.Count > 0)
		{
			return 0.0f;
		}

		GameObject textObj = GameFactory.Instance.CreateGameText(GameText.ComboCounter);
		m_cmnInfo.unit.SetText(textObj, Vector2.zero, 0, UnitController.layer3);
		ComboCounterTextController ctrl = textObj.GetComponent<ComboCounterTextController>();
		ctrl.Show();
		m_cmnInfo.unit.ComboCounterTextStack.Push(ctrl);

		return 0.5f;
	}


	//アンチクロスカウンター エフェクト
	public void PlayEffectAntiCrossCounter(float _delayTime, bool _isCombo = true)
	{
		// Runs as a coroutine on the owning unit, so the caller continues while the wait of
		// _delayTime seconds passes.
		m_cmnInfo.unit.StartCoroutine(CO_PlayEffectAntiCrossCounter(_delayTime, _isCombo));
	}


	IEnumerator CO_PlayEffectAntiCrossCounter(float _delayTime, bool _isCombo)
	{
		yield return new WaitForSeconds(_delayTime);

		// CrossCounterOK is read after the wait, so its value at that moment decides whether the
		// text appears.
		if(m_cmnInfo.unit.CrossCounterOK)
		{
			GameObject textObj = GameFactory.Instance.CreateGameText(GameText.AntiCross);

			float y = 0.0f;
			// Combo use puts the text 62 units above the unit origin; otherwise it sits at the
			// origin.
			if(_isCombo)
			{
				y = 62.0f;
			}

			m_cmnInfo.unit.SetText(textObj, new Vector2(0.0f, y), 0, UnitController.layer3);
			AntiCrossTextController ctrl = textObj.GetComponent<AntiCrossTextController>();
			ctrl.Show();
		}
	}


	//カウンター時　エフェクト
	public float PlayEffectCrossCounter()
	{
		// Plays the cross counter effect at the unit origin and returns 0.3.
		m_cmnInfo.unit.PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CrossCounter), Vector2.zero, 0, UnitController.layer1);
		return 0.3f;
	}


	public float PlayEffectAnitiCrossCounter(GameUtility.MoveDir dir, ISkillHandler handler)
	{
		
		// The attack vector for dir is scaled by -40, which reverses it, and its z is dropped. The
		// stun effect therefore appears on the side opposite the attack direction.
		Vector3 vec = m_cmnInfo.unit.GetAttackVector(dir);
		vec *= -40.0f;
		Vector2 vec2 = new Vector2(vec.x, vec.y);

		m_cmnInfo.unit.PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.StunDmgSkill), vec2, 0, UnitController.layer1);

		return 0.3f;
	}


	/// <summary>
	/// Appends entries for same-side neighbours of _defUnit that can hit it, then filters the list.
	/// On return the list is either empty or holds at least two entries, all with ComboCounter
	/// awakened attackers. Entries removed for lacking that awaken type go to _delInfoList.
	/// </summary>
	public static void GetComboCounterJudgeInfoList(UnitRootController _unitRoot, UnitController _atkUnit, UnitController _defUnit, List<JudgeInfo> _judgeInfoList, List<JudgeInfo> _delInfoList)
	{
		GameUtility.Number2 defIndex = _unitRoot.GetIndexFromUid(_defUnit.Uid);		
		GameUtility.Number2[] defCells = null;

		//通常サイズ
		if(UnityUtility.isNormal(_defUnit.Size))
		{
			defCells = new GameUtility.Number2[]
			{
				new GameUtility.Number2(defIndex.col, defIndex.row)
			};
		}
		//大サイズ
		else
		{
			// A large defender covers the 2x2 block from its index cell to col+1 and row+1. Each
			// of those cells is scanned for neighbours.
			defCells = new GameUtility.Number2[]
			{
				new GameUtility.Number2(defIndex.col, defIndex.row),
				new GameUtility.Number2(defIndex.col, defIndex.row + 1),
				new GameUtility.Number2(defIndex.col + 1, defIndex.row),
				new GameUtility.Number2(defIndex.col + 1, defIndex.row + 1)
			};
		}
		
		//top-down loop
		for(int i = 0; i < defCells.Length; i++)
		{
			// The 3x3 offsets around each defender cell give its eight neighbours. The centre
			// (1,1) is the defender cell itself.
			for(int col = 0; col < 3; col++)
			{
				for(int row = 0; row < 3; row++)
				{
					//攻撃する対象
					if(col == 1  &&  row == 1)
					{
						continue;
					}

					//攻撃するセルのインデックス取得
					GameUtility.Number2 tempNum = defCells[i];
					int aimCol = tempNum.col + (col - 1);
					int aimRow = tempNum.row + (row - 1);
					
					//攻撃方法の違法を調べる
					if(aimCol >= 0  &&  aimCol < GamePlayManager.F_COL  &&  aimRow >= 0  &&  aimRow < GamePlayManager.F_ROW)
					{
						// Neighbours outside the F_COL by F_ROW field, empty cells and units of
						// the other stand are ignored.
						UnitController unitCtrl = _unitRoot.GetUnitController(aimCol, aimRow);
						if(unitCtrl == null)
						{
							continue;
						}

						//同陣営
						if(_atkUnit.Stand != unitCtrl.Stand)
						{
							continue;
						}
						
						// A neighbour next to several defender cells, or a large unit covering
						// several neighbours, is examined more than once. isJugeListAttackUnit
						// stops its entries from being added twice.
						getAtkUnitJudgeInfo(_unitRoot, unitCtrl, _defUnit, _judgeInfoList);
					}
				}//for(row)
			}//for(col)
		}//for(defcell)
		
		// Drops entries whose attacker lacks a Counter buff or is paralysed, stunned or asleep.
		deleteNoBuffUnit(_judgeInfoList);

		//ダメージを与えないユニットを削除
		deleteNoDamageUnit(_unitRoot, _judgeInfoList);
		// Example: a single holder that reaches the defender in two directions already counts as 2
		// and passes.
		if(getComboUnitNum(_judgeInfoList) < 2)
		{	
			_judgeInfoList.Clear();
			return;
		}

		//コンボカウンター以外削除
		deleteNoComboCounterAwakenUnit(_judgeInfoList, _delInfoList);
		
		//コンボカウンター覚醒ユニットがいるかどうか
		int awkNum = getComboCounterAwakenUnitNum(_judgeInfoList);
		
		if(awkNum == 0)
		{
			_judgeInfoList.Clear();
			return;
		}
		
		// At least two holder entries are needed. When fewer remain the list is cleared, while
		// _delInfoList keeps the entries already moved into it.
		if(_judgeInfoList.Count < 2)
		{
			_judgeInfoList.Clear();
			return;
		}
	}


	/// <summary>
	/// Each entry whose attacker is a holder counts separately, but other attackers count once per
	/// Uid.
	/// </summary>
	static private int getComboUnitNum(List<JudgeInfo> _judgeList)
	{
		List<int> normalList = new List<int>();
		
		int holderCount = 0;

		for(int i = 0; i < _judgeList.Count; i++)
		{		
			if(_judgeList[i].attackers[0].attacker.IsAwakenType(AwakenPowerType.ComboCounter))
			{
				holderCount++;
			}
			else
			{
				if(!normalList.Contains(_judgeList[i].attackers[0].attacker.Uid))
				{
					normalList.Add(_judgeList[i].attackers[0].attacker.Uid);
				}
			}
		}
		
		return holderCount + normalList.Count;
	}


	static private void deleteNoBuffUnit(List<JudgeInfo> _judgeList)
	{
		// Matches are collected first and removed afterwards, so the forward loop's indices stay
		// valid.
		List<JudgeInfo> eraseList = new List<JudgeInfo>();
		
		for(int i = 0; i < _judgeList.Count; i++)
		{
			if(_judgeList[i].attackers[0].attacker.HasBuff(BuffType.Counter)               
			   &&  !_judgeList[i].attackers[0].attacker.HasBuff(BuffType.Paralysis)
			   &&  !_judgeList[i].attackers[0].attacker.IsStun
			   &&  !_judgeList[i].attackers[0].attacker.IsSleep)
			{			
				continue;
			}
			
			//捨て
			eraseList.Add(_judgeList[i]);
		}

		for(int i = 0; i < eraseList.Count; i++)
		{
			_judgeList.Remove(eraseList[i]);
		}
	}


	/// <summary>
	/// Counts distinct holder Uids, so one holder with several entries counts once.
	/// </summary>
	static private int getComboCounterAwakenUnitNum(List<JudgeInfo> _judgeList)
	{
		List<int> uids = new List<int>();
		
		for(int i = 0; i < _judgeList.Count; i++)
		{
			if(_judgeList[i].attackers[0].attacker.AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter))
			{
				if(!uids.Contains(_judgeList[i].attackers[0].attacker.Uid))
				{
					uids.Add(_judgeList[i].attackers[0].attacker.Uid);
				}
			}
		}
		
		return uids.Count;
	}


	static private void deleteNoDamageUnit(UnitRootController _unitRoot, List<JudgeInfo> _judgeList)
	{
		List<JudgeInfo> eraseList = new List<JudgeInfo>();
		
		for(int i = 0; i < _judgeList.Count; i++)
		{
			UnitController defUnit = _judgeList[i].defender;
			UnitController atkUnit = _judgeList[i].attackers[0].attacker;
			
			
			// Passes the entry's defender as isAtkTarget's _atkUnit and the entry's attacker as
			// its _defUnit. An entry is kept only when the defender's range reaches the attacker.
			if(!isAtkTarget(_unitRoot, defUnit, atkUnit))
			{
				eraseList.Add(_judgeList[i]);
			}
		}
		
		for(int i = 0; i < eraseList.Count; i++)
		{		
			_judgeList.Remove(eraseList[i]);
		}
	}


	static private bool isAtkTarget(UnitRootController _unitRoot, UnitController _atkUnit, UnitController _defUnit)
	{
		//通常サイズ
		int cellMax;
		if(UnityUtility.isNormal(_atkUnit.Size))
		{
			cellMax = 1;
		}
		//大サイズ
		else
		{
			cellMax = 4;
		}
		
		int index = _unitRoot.GetUnitIndex(_atkUnit.Col, _atkUnit.Row);		
		// correctCells[index] shifts Col/Row to the block's base cell, and subtracting
		// correctCells[cell] walks its cells. With index 3 the base is (Col-1, Row-1) and cell 3
		// maps back to (Col, Row). Cell 1 is the base plus one row, and cell 2 is the base plus
		// one column.
		int[,] correctCells = new int[,]{{0,0},{0,-1},{-1,0},{-1,-1}};
		
		int tempCol = _atkUnit.Col + correctCells[index, 0]; 
		int tempRow = _atkUnit.Row + correctCells[index, 1];
		
		for(int cell = 0; cell < cellMax; cell++)
		{
			int[,] atkRange = _atkUnit.GetAtkRange(cell);
			
			int cellCol = tempCol - correctCells[cell, 0];
			int cellRow = tempRow - correctCells[cell, 1];
			
			for(int col = 0; col < 3; col++)
			{
				for(int row = 0; row < 3; row++)
				{
					int length = atkRange[col, row];
					
					// Entries below 1 are skipped. A length n aims n cells along the offset, so
					// (col 2, row 1) with length 2 aims at cellCol+2 on the same row.
					if(length < 1)
					{
						continue;
					}

					int aimCol = cellCol + (col - 1) * length;
					int aimRow = cellRow + (row - 1) * length;

					//攻撃方法の違法を調べる
					if(aimCol >= 0  &&  aimCol < GamePlayManager.F_COL  &&  aimRow >= 0  &&  aimRow < GamePlayManager.F_ROW)
					{
						UnitController unitCtrl = _unitRoot.GetUnitController(aimCol, aimRow);

						if(unitCtrl == null)
						{
							continue;
						}
						
						if(unitCtrl.Uid != _defUnit.Uid) 
						{
							continue;
						}
						
						// Returns on the first aimed cell whose occupant has _defUnit's Uid, so a
						// large target is found through any of its cells.
						return true;
					}
				}
			}
		}
		
		return false;
	}

	static private void deleteNoComboCounterAwakenUnit(List<JudgeInfo> _judgeList, List<JudgeInfo> _delList)
	{
		List<JudgeInfo> eraseList = new List<JudgeInfo>();
		
		//道連れ回避
		for(int i = 0; i < _judgeList.Count; i++)
		{
			if(!_judgeList[i].attackers[0].attacker.AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter))
			{
				eraseList.Add(_judgeList[i]);
			}
		}
		
		for(int i = 0; i < eraseList.Count; i++)
		{			
			// Moved entries are appended to _delList in list order.
			_judgeList.Remove(eraseList[i]);
			_delList.Add(eraseList[i]);
		}
	}


	static private void getAtkUnitJudgeInfo(UnitRootController _unitRoot, UnitController _atkUnit, UnitController _defUnit, List<JudgeInfo> _judgeList)
	{
		//通常サイズ
		int cellMax;
		if(UnityUtility.isNormal(_atkUnit.Size))
		{
			cellMax = 1;
		}
		//大サイズ
		else
		{
			cellMax = 4;
		}

		// Uses the same base-cell walk as isAtkTarget, so each cell of a large attacker uses its
		// own range table.
		int index = _unitRoot.GetUnitIndex(_atkUnit.Col, _atkUnit.Row);		
		int[,] correctCells = new int[,]{{0,0},{0,-1},{-1,0},{-1,-1}};
		
		int tempCol = _atkUnit.Col + correctCells[index, 0]; 
		int tempRow = _atkUnit.Row + correctCells[index, 1];
		
		for(int cell = 0; cell < cellMax; cell++)
		{
			int[,] atkRange = _atkUnit.GetAtkRange(cell);
			
			int cellCol = tempCol - correctCells[cell, 0];
			int cellRow = tempRow - correctCells[cell, 1];
			
			for(int col = 0; col < 3; col++)
			{
				for(int row = 0; row < 3; row++)
				{
					int length = atkRange[col, row];
					
					// Only negative lengths are skipped here, so a length of 0 aims at the
					// attacker's own cell.
					if(length < 0)
					{
						continue;
					}
					
					int aimCol = cellCol + (col - 1) * length;
					int aimRow = cellRow + (row - 1) * length;

					//攻撃方法の違法を調べる
					if(aimCol >= 0  &&  aimCol < GamePlayManager.F_COL  &&  aimRow >= 0  &&  aimRow < GamePlayManager.F_ROW)
					{
						UnitController unitCtrl = _unitRoot.GetUnitController(aimCol, aimRow);

						if(unitCtrl == null)
						{
							continue;
						}
						
						if(unitCtrl.Uid != _defUnit.Uid) 
						{
							continue;
						}
						
						GameUtility.MoveDir mdir = GetAttackDir(col, row);
						GameUtility.CmnDir cmnDir = GameUtility.CmnDir.None;

						int endCellNum = aimCol;
						int midCellNum = aimRow;
						// cmnDir stays None when no container index is found (-1) for the aimed
						// cell.
						int cIndex = _unitRoot.AwGetContainerIndex(endCellNum, midCellNum);
						if(cIndex != -1)
						{
							cmnDir = UnitRootController.AwDamageRangeJudge(_atkUnit, _atkUnit.Col, _atkUnit.Row, endCellNum, midCellNum, cIndex, _defUnit, cIndex);
						}

						// isAwk needs both the unit's awakened state and an awaken arrow in this
						// direction.
						bool isAwk = (_atkUnit.isAwaken  &&  _atkUnit.IsAwakenArrow(mdir));

						AttackUnit attackUnit = new AttackUnit(_atkUnit, mdir, mdir,
						                                       _unitRoot.GetUnitIndex(_atkUnit.Col, _atkUnit.Row), 
						                                       _unitRoot.GetUnitIndex(aimCol, aimRow), cmnDir, isAwk);
						
						// Each new entry holds one AttackUnit for _defUnit. Nothing is added when
						// any entry already contains an equal AttackUnit.
						if(!isJugeListAttackUnit(_judgeList, attackUnit))
						{
							JudgeInfo info = new JudgeInfo(_defUnit);
							info.AttachAttacker(attackUnit);
							_judgeList.Add(info);
						}
					}
				}
			}//for(col)
		}//for(cell)
	}


	static private bool isJugeListAttackUnit(List<JudgeInfo> _list, AttackUnit _au)
	{
		for(int i = 0; i < _list.Count; i++)
		{
			if(_list[i].attackers.Contains(_au))
			{
				return true;
			}
		}

		return false;
	}


	static private GameUtility.MoveDir GetAttackDir(int _col, int _row)
	{
		// The first index is col and the second is row, both offsets plus one: (0,1) gives T,
		// (1,0) gives L, (2,2) gives BR and the centre (1,1) gives None.
		GameUtility.MoveDir[,] atkDir = {
			{GameUtility.MoveDir.TL, GameUtility.MoveDir.T, GameUtility.MoveDir.TR}, 
			{GameUtility.MoveDir.L, GameUtility.MoveDir.None, GameUtility.MoveDir.R}, 
			{GameUtility.MoveDir.BL, GameUtility.MoveDir.B, GameUtility.MoveDir.BR}
		};
		
		return atkDir[_col, _row];
	}


	//指定陣営上のコンボカウンター持ち
	public int GetComboCounterAwakenUnitNum(GameUtility.UnitStand _stand)
	{
		// Counts the holders on the owning unit's root at call time, unlike m_awkUnitNum, which is
		// fixed at InitComboCounter.
		int holderCount = 0;

		List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, false, false);
		for(int i = 0; i < units.Count; i++)
		{
			if(units[i].AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter))
			{
				holderCount++;
			}
		}

		return holderCount;
	}

}
