/*
 * Builds counter data from reflected attacks, then the cross counters that answer them. Each pass
 * turns one ReflectQue group into a CounterJugeInfo of combo-counter judges and plain counters,
 * adds it to CounterJugeInfoList and re-queues itself. When ReflectKeyQue is empty, every
 * collected combo and counter is regrouped into CrossCounterComboQue by the unit that countered,
 * and a revive step is queued. No attack is played here: GameMainCounterCombo and
 * GameMainAttackCrossCounter read these lists.
 */
using System.Collections.Generic;


public class GameMainAttackReflector : GameMainAttackBase
{
  private struct AttackLog
  {
    public int atkUid;
    public int defUid;

    public AttackLog(int _atkUid, int _defUid)
    {
      atkUid = _atkUid;
      defUid = _defUid;
    }
  }

  override protected void DoAction()
  {
    if (handler.JudgeHelper.ReflectKeyQue.Count > 0)
    {
      handler.UnitRoot.CounterPhase = UnitRootController.CounterPhaseType.Counter;
      int nKey = handler.JudgeHelper.ReflectKeyQue.Dequeue();
      List<JudgeInfo> judgeList = handler.JudgeHelper.ReflectQue[nKey];

      GameJudgeHelper.CounterJugeInfo cjInfo = new GameJudgeHelper.CounterJugeInfo();
      List<JudgeInfo> comboJudgeList = new List<JudgeInfo>();
      List<JudgeInfo> counterJudgeList = new List<JudgeInfo>();

      // For each judge, the first attacker's unit is checked against that judge's defender for
      // combo counters and counters.
      for (int ii = 0; ii < judgeList.Count; ii++)
      {
        comboJudgeList.Clear();
        counterJudgeList.Clear();

        AttackUnit atkUnit = judgeList[ii].attackers[0];

        AwakenComboCounter.GetComboCounterJudgeInfoList(handler.UnitRoot, atkUnit.attacker, judgeList[ii].defender, comboJudgeList, counterJudgeList);
        // With no combo counter, the judge itself is kept as a plain counter and counterJudgeList
        // is not used.
        if (comboJudgeList.Count == 0)
        {
          cjInfo.counter.Add(judgeList[ii]);
        }
        else
        {
          // Collects combo attackers aimed at this judge's defender. Each attacker, target and
          // direction is logged so that a later judge or pass does not attach it twice.
          JudgeInfo cJudge = new JudgeInfo(judgeList[ii].defender);

          for (int jj = 0; jj < comboJudgeList.Count; jj++)
          {
            UnitController atker = comboJudgeList[jj].attackers[0].attacker;
            UnitController ackr = comboJudgeList[jj].defender;

            if (!AwakenComboCounter.IsAtkLog(atker, ackr, comboJudgeList[jj].attackers[0].dir))
            {
              cJudge.AttachAttacker(comboJudgeList[jj].attackers[0]);

              AwakenComboCounter.AddAtkLog(atker, ackr, comboJudgeList[jj].attackers[0].dir);
            }
          }

          // If all its combo attackers were already logged, the judge adds nothing to the combo
          // queue.
          if (cJudge.attackers.Count != 0)
          {
            cjInfo.comboQue.Enqueue(cJudge);
          }

          if (counterJudgeList.Count > 0)
          {
            for (int jj = 0; jj < counterJudgeList.Count; jj++)
            {
              // Keeps only counters from the unit that made this judge's attack, and skips a uid
              // and direction already in the counter list.
              if (atkUnit.attacker.Uid == counterJudgeList[jj].attackers[0].attacker.Uid)
              {
                if (!isRegisteredCounter(cjInfo.counter, counterJudgeList[jj].attackers[0].attacker.Uid, counterJudgeList[jj].attackers[0].dir))
                {
                  cjInfo.counter.Add(counterJudgeList[jj]);
                }
              }
            }
          }
        }
      }

      handler.JudgeHelper.CounterJugeInfoList.Add(cjInfo);

      Enqueue(typeof(GameMainAttackReflector), false);
      Finish();
    }
    else
    {
      CrossCounterJudge();

      Enqueue(typeof(GameMainRevive), true);
      Finish();
    }
  }

  /// <summary>
  /// Returns true when an entry's first attacker has this uid and direction; attackers after the
  /// first in an entry are not checked.
  /// </summary>
  private bool isRegisteredCounter(List<JudgeInfo> _counterList, int _uid, GameUtility.MoveDir _atkDir)
  {
    for (int ii = 0; ii < _counterList.Count; ii++)
    {
      if (_counterList[ii].attackers[0].attacker.Uid == _uid)
      {
        if (_counterList[ii].attackers[0].dir == _atkDir)
        {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Merges the combo judges and counters of every CounterJugeInfo into one list per countering
  /// unit, keyed by that unit's uid. It then queues each list as one cross-counter group.
  /// </summary>
  private void CrossCounterJudge()
  {
    Dictionary<int, List<JudgeInfo>> crossDic = new Dictionary<int, List<JudgeInfo>>();

    for (int ii = 0; ii < handler.JudgeHelper.CounterJugeInfoList.Count; ii++)
    {
      GameJudgeHelper.CounterJugeInfo cjInfo = handler.JudgeHelper.CounterJugeInfoList[ii];

      List<JudgeInfo> crossJudge = null;

      // ToArray reads the combo queue without removing its entries, so the combos are still there
      // for the counter-combo step.
      JudgeInfo[] comboArray = cjInfo.comboQue.ToArray();
      for (int jj = 0; jj < comboArray.Length; jj++)
      {
        setCrossCounterComboList(crossDic, crossJudge, comboArray[jj]);
      }

      for (int jj = 0; jj < cjInfo.counter.Count; jj++)
      {
        setCrossCounterComboList(crossDic, crossJudge, cjInfo.counter[jj]);
      }
    }

    if (crossDic.Count > 0)
    {
      int[] keys = new int[crossDic.Keys.Count];
      crossDic.Keys.CopyTo(keys, 0);
      for (int ii = 0; ii < keys.Length; ii++)
      {
        handler.JudgeHelper.CrossCounterComboQue.Enqueue(crossDic[keys[ii]]);
      }
    }
  }


  /// <summary>
  /// For one judge, adds a reversed attack from its defender back at each of its attackers to that
  /// defender's list in _ccDic. The list is created before any attacker is filtered, so a defender
  /// whose attackers are all skipped still yields an empty group. Assigning _ccList here does not
  /// change the caller's variable; the dictionary holds the list.
  /// </summary>
  void setCrossCounterComboList(Dictionary<int, List<JudgeInfo>> _ccDic, List<JudgeInfo> _ccList, JudgeInfo _info)
  {
    //カウンターしたユニットがクロスカウンタージャッジOK出ない場合は何もしない
    if(!_info.defender.CrossCounterOK)
    {
      return;
    }

    if (!_ccDic.ContainsKey(_info.defender.Uid))
    {
      _ccList = new List<JudgeInfo>();
      _ccDic.Add(_info.defender.Uid, _ccList);
    }
    else
    {
      _ccList = _ccDic[_info.defender.Uid];
    }

    for (int jj = 0; jj < _info.attackers.Count; jj++)
    {
      AttackUnit _atkUnit = _info.attackers[jj];

      //カウンターさられたユニットが寝てたらスルー
      if(_atkUnit.attacker.IsSleep)
      {
        continue;
      }

      //カウンターさられたユニットが麻痺してる場合もスルー
      if (_atkUnit.attacker.HasBuff(BuffType.Paralysis))
      {
        continue;
      }
      
      //カウンターを先に受けたかつ、転倒してたらスルー
      if (_atkUnit.attacker.IsStun)
      {
        continue;
      }

      if (_atkUnit.attacker.IsMultiHpDead)
      {
        continue;
      }

      // The roles swap: the new judge targets the original attacker, and the original defender
      // strikes in the inverted direction, keeping the fixed direction and both indexes.
      JudgeInfo atk = new JudgeInfo(_atkUnit.attacker);
      GameUtility.CmnDir cnt = GameUtility.CmnDir.None;
      // The damage-range direction is computed only when the defender's cell has a container
      // index; -1 leaves it None.
      int containIndex = handler.UnitRoot.AwGetContainerIndex(_info.defender.Col, _info.defender.Row);
      if (containIndex != -1)
      {
        cnt = UnitRootController.AwDamageRangeJudge(
          _info.defender,
          _info.defender.Col, _info.defender.Row,
          _atkUnit.attacker.Col, _atkUnit.attacker.Row,
          containIndex,
          _atkUnit.attacker, -1);
      }

      // The counter counts as awakened only when the defender is awakened and has an awaken arrow
      // on the attack's fixed direction.
      bool _counterAtkAwaken = _info.defender.isAwaken && _info.defender.IsAwakenArrow(_atkUnit.fixedDir);

      atk.AttachAttacker(new AttackUnit(_info.defender, GameUtility.GetInvertDir(_atkUnit.dir), _atkUnit.fixedDir, _atkUnit.targetIndex, _atkUnit.index, cnt, _counterAtkAwaken));

      _ccList.Add(atk);
    }
  }

  void AttackReflectorCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      Enqueue(typeof(GameMainAttackReflector), false);
      this.Finish();
    });
  }

}
