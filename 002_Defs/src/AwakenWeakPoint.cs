/*
 * Keeps, for each unit, a small set of weakness directions and drives the marks that show them in
 * the UI. A unit whose side is taking its turn runs WeaknessLottery. That call picks one opposing
 * unit with free slots through getWeaknessTgtUnit and its filters, then calls SetWeaknessDir on
 * that unit's own instance, so each instance is written to by others. When damage comes from a
 * weakened direction, WeaknessJudgeDamage clears that direction and may roll a turn skip; the skip
 * flags and roll counts live on GamePlayManager and are shared by both sides. Lifecycle hooks keep
 * m_wknDir, the dead-time backup and the mark animations in step, and static helpers clear whole
 * sides or reset per area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AwakenWeakPoint : AwakenBase
{
    /// <summary>
    /// Pairs a direction index with a countdown in seconds. addHideView queues entries, and while
    /// an entry's wait is above zero, isHideView reports its direction as hidden.
    /// </summary>
    public struct stViewWait {
        public int dir;
        public float wait;

        public stViewWait(int _dir, float _wait) {
            dir = _dir;
            wait = _wait;
        }
    }

    /// <summary>
    /// A candidate unit paired with the directions it may receive. The getXxxLotUnit filters build
    /// it, and WeaknessLottery consumes it, removing each direction it picks from m_wknDirList.
    /// </summary>
    class LotteryUnit {
        public UnitController m_unit = null;
        public List<GameUtility.CmnDir> m_wknDirList = new List<GameUtility.CmnDir>();
    }

    /// <summary>
    /// Per-defender record used by getAtkNotReachLotUnit. m_wknDirList starts with every direction
    /// for the unit's size and loses each one an attacker can reach. m_dmgDirList collects those
    /// reachable directions along with their distance.
    /// </summary>
    class DmgUnit {
        public UnitController m_unit = null;
        public List<DirInfo> m_wknDirList = new List<DirInfo>();

        /// <summary>
        /// DirInfo is a struct, so List.Remove compares by value. A DirInfo built with the same dir
        /// and len 0 therefore removes the matching entry from m_wknDirList, whose entries all
        /// carry len 0, while entries in m_dmgDirList carry a real distance.
        /// </summary>
        public struct DirInfo {
            public GameUtility.CmnDir dir;
            public float len;

            public DirInfo(GameUtility.CmnDir _dir, float _len) {
                dir = _dir;
                len = _len;
            }
        };

        public List<DirInfo> m_dmgDirList = new List<DirInfo>();

        /// <summary>
        /// Normal units get 8 directions and Large units get 12. Any other size leaves m_wknDirList
        /// empty, so such a unit never survives the first pass of getAtkNotReachLotUnit or gives
        /// getAllLotUnit any direction.
        /// </summary>
        public DmgUnit(UnitController _unit) {
            m_unit = _unit;

            if (m_unit.Size == GameUtility.Size.Normal) {
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.TL, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.T, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.TR, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.L, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.R, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.BL, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.B, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.BR, 0f));
            }
            else if (m_unit.Size == GameUtility.Size.Large) {
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.TL, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.T0, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.T1, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.TR, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.L0, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.R0, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.L1, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.R1, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.BL, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.B0, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.B1, 0f));
                m_wknDirList.Add(new DirInfo(GameUtility.CmnDir.BR, 0f));
            }
        }
    }

    /// <summary>
    /// m_wknMax decides how many of the 12 slots in m_wknDir are used: 2 for Normal, 3 for Large.
    /// Any other size keeps 0, so every slot loop does nothing and IsWeaknessMax is always true,
    /// because 0 &gt;= 0.
    /// </summary>
    public AwakenWeakPoint(ref CmnInfo _cmnInfo)
        : base(ref _cmnInfo) {
        
        if (_cmnInfo.unit.Size == GameUtility.Size.Normal) {
            m_wknMax = NORMAL_WEAKNESS_MAX;
        }
        else if (_cmnInfo.unit.Size == GameUtility.Size.Large) {
            m_wknMax = LARGE_WEAKNESS_MAX;
        }
    }

    /// <summary>
    /// Set true at the end of a WeaknessLottery that granted directions with checkAwakenPowerType
    /// on, and reset at the start of every lottery. GetLotteryNum counts it per side to cap how
    /// many units may grant at turn start.
    /// </summary>
    public bool IsLottery {
        get { return m_isLottery; }
    }

    /// <summary>
    /// Rebinds the 16 mark objects to the set that matches the unit's size and clears m_isDead.
    /// Init and UpdateUnit both call it, so it must run again whenever the controlled unit changes.
    /// m_wknMarkUI is indexed by CmnDir value, so every direction used must be below 16.
    /// </summary>
    void UpdateUnitData() {

        m_isDead = false;
        switch (m_cmnInfo.unit.Size) {
        case GameUtility.Size.Normal:
            for (int i = 0; i < 16; i++) {
                m_wknMarkUI[i] = m_cmnInfo.uiObjRoot.m_wknMarkNormal[i];
            }
            break;
        case GameUtility.Size.Large:
            for (int i = 0; i < 16; i++) {
                m_wknMarkUI[i] = m_cmnInfo.uiObjRoot.m_wknMarkLarge[i];
            }
            break;
        }        
    }


    public override void Init() {
        UpdateUnitData();
    }

    /// <summary>
    /// The marks are rebound after the base call, using the size of m_cmnInfo.unit at that point.
    /// </summary>
    public override void UpdateUnit(UnitController _unit) {
        base.UpdateUnit(_unit);

        UpdateUnitData();
    }

    /// <summary>
    /// Runs UNIT_START_WEAKNESS_NUM lotteries. Each may give UNIT_TURN_WEAKNESS_NUM directions to
    /// an opposing unit, not to this one. It then hides every mark and redraws this unit's own
    /// weaknesses in Gray. WeaknessLottery returns early unless it is this unit's side's turn, so
    /// when the side is not current the loop grants nothing.
    /// </summary>
    public override void Start() {        
        for (int i = 0; i < UNIT_START_WEAKNESS_NUM; i++) {
            WeaknessLottery();
        }

        weaknessMarkAllHide();

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDir[i] != -1) {
                playMarkAnim(AwkUiWeaknessMark.eSTATE.Gray, (GameUtility.CmnDir)m_wknDir[i]);
            }
        }
    }

    public override void Update() {
    }

    public override void UpdateView() {
    }

    void weaknessMarkAllShow(bool _on = true) {
    }

    /// <summary>
    /// Returns early when the marks are not bound, when no direction is given (-1), when the unit
    /// is in the grave, or while a hide entry for the direction is still counting down.
    /// </summary>
    void weaknessMarkShow(int _dir, bool _on = true) {

        if (m_wknMarkUI == null) {
            return;
        }

        if (_dir == -1) {
            return;
        }

        if (m_cmnInfo.unit.Grave) {
            return;
        }

        if (isHideView(_dir)) {
            return;
        }
    }

    /// <summary>
    /// Copies only the first m_wknMax slots from the model; slots beyond that keep their current
    /// values. The model's AwkWknDir must have at least m_wknMax entries. Save writes the same
    /// range back.
    /// </summary>
    public override void Load() {
        for (int i = 0; i < m_wknMax; i++) {
            m_wknDir[i] = m_cmnInfo.unit.Model.AwkWknDir[i];
        }
    }

    public override void Save() {
        for (int i = 0; i < m_wknMax; i++) {
            m_cmnInfo.unit.Model.AwkWknDir[i] = m_wknDir[i];
        }
    }

    /// <summary>
    /// Only BEGIN_STARTTURN acts. On this unit's side's turn its weaknesses are drawn Gray;
    /// otherwise they switch to Idle. Directions still in m_newDirList are skipped, so they keep
    /// the In animation that playEffectWeakness started for them.
    /// </summary>
    public override void StartTurn(CALL_TIMING ct) {

        switch (ct) {
        case CALL_TIMING.BEGIN_STARTTURN:
            {
                if (GamePlayManager.Instance.CurrentTurn == m_cmnInfo.unit.Stand) {
                    for (int i = 0; i < m_wknMax; i++) {
                        if (m_wknDir[i] != -1) {
                            playMarkAnim(AwkUiWeaknessMark.eSTATE.Gray, (GameUtility.CmnDir)m_wknDir[i]);
                        }
                    }
                }
                else {
                    for (int i = 0; i < m_wknMax; i++) {
                        if (m_wknDir[i] != -1) {
                            if (!isNewDir((GameUtility.CmnDir)m_wknDir[i])) {
                                playMarkAnim(AwkUiWeaknessMark.eSTATE.Idle, (GameUtility.CmnDir)m_wknDir[i]);
                            }
                        }
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Clears the new-direction list on every timing value, so the Idle refresh at the next
    /// opposing start turn covers every held direction.
    /// </summary>
    public override void EndTurn(CALL_TIMING ct) {
        ClearNewDir();
    }

    /// <summary>
    /// Only END_DEAD acts, and only once per death. The snapshot into m_wknDirDead is taken before
    /// clearing, so that WeaknessJudgeDamage can still test hits against the weaknesses the unit
    /// held when it died. AllClearWeakness also saves, so the model is emptied too.
    /// </summary>
    public override void Dead(CALL_TIMING ct) {
        switch (ct) {
        case CALL_TIMING.END_DEAD:
            if (!m_isDead) {
                wknDirBackUp();
                AllClearWeakness();
                m_isDead = true;
            }
            break;
        }
    }

    /// <summary>
    /// m_isDead is reset so the next END_DEAD takes a fresh snapshot. ResetWeaknessDir clears and
    /// saves the live slots. m_wknDirDead keeps its old values until the next death overwrites
    /// them.
    /// </summary>
    public override void Revive(CALL_TIMING ct) {
        switch (ct) {
        case CALL_TIMING.END_REVIVE:
            m_isDead = false;
            ResetWeaknessDir();
            break;
        }
    }

    /// <summary>
    /// Only BEGIN_CONTINUE acts: it clears every live slot and saves the empty state to the model.
    /// </summary>
    public override void Continue(CALL_TIMING ct) {
        switch (ct) {
        case CALL_TIMING.BEGIN_CONTINUE:
            AllClearWeakness();
            break;
        }
    }

    /// <summary>
    /// Only BEGIN_GAMEOVER acts, clearing and saving the live slots the same way Continue does.
    /// </summary>
    public override void GameOver(CALL_TIMING ct) {
        switch (ct) {
        case CALL_TIMING.BEGIN_GAMEOVER:
            AllClearWeakness();
            break;
        }
    }

    /// <summary>
    /// At END_REPLACEAWAKEN, every mark slot is hidden first so that marks left from the previous
    /// state disappear. Then the held directions are redrawn with the same Gray/Idle rule that
    /// StartTurn uses.
    /// </summary>
    public override void ReplaceAwaken(CALL_TIMING ct) {
        switch (ct) {
        case CALL_TIMING.END_REPLACEAWAKEN:
            {
                markAllHide();

                if (GamePlayManager.Instance.CurrentTurn == m_cmnInfo.unit.Stand) {
                    for (int i = 0; i < m_wknMax; i++) {
                        if (m_wknDir[i] != -1) {
                            playMarkAnim(AwkUiWeaknessMark.eSTATE.Gray, (GameUtility.CmnDir)m_wknDir[i]);
                        }
                    }
                }
                else {
                    for (int i = 0; i < m_wknMax; i++) {
                        if (m_wknDir[i] != -1) {
                            if (!isNewDir((GameUtility.CmnDir)m_wknDir[i])) {
                                playMarkAnim(AwkUiWeaknessMark.eSTATE.Idle, (GameUtility.CmnDir)m_wknDir[i]);
                            }
                        }
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// True as soon as any used slot holds a direction.
    /// </summary>
    public bool IsWeakness() {

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDir[i] != -1) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A unit is full once its held count reaches m_wknMax. For example, a Large unit with 3 filled
    /// slots is full, while a Normal unit is full at 2.
    /// </summary>
    public bool IsWeaknessMax() {
        if (GetWeaknessNum() >= m_wknMax) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// None is rejected up front, so it can never match a slot even if a slot somehow held its
    /// value.
    /// </summary>
    public bool IsWeakness(GameUtility.CmnDir _dir) {

        if (_dir == GameUtility.CmnDir.None) {
            return false;
        }

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDir[i] == (int)_dir) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts units on _stand whose own instance has m_isLottery set. WeaknessLottery compares this
    /// count with UNIT_LOTTERY_MAX (1) at turn start, so one granting unit blocks the rest of its
    /// side.
    /// </summary>
    public int GetLotteryNum(GameUtility.UnitStand _stand) {
        int count = 0;

        List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, false);
        for (int i = 0; i < units.Count; i++) {
            if (units[i].AwkCtrl.WeakPoint.IsLottery) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the internal array itself rather than a copy, with all 12 entries; unused slots read
    /// -1.
    /// </summary>
    public int[] GetWeaknessDir() {
        return m_wknDir;
    }

    /// <summary>
    /// Counts filled slots among the first m_wknMax. IsWeaknessMax and getWeaknessGrantTotalNum
    /// build on this count.
    /// </summary>
    public int GetWeaknessNum() {
        int count = 0;

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDir[i] != -1) {
                count++;
            }
        }

        return count;
    }

    public int GetWeaknessMax() {
        return m_wknMax;
    }

    /// <summary>
    /// A direction that is already held returns true and changes nothing. Otherwise the direction
    /// fills the first empty slot, and its In animation starts after _efcWait on the unit's
    /// coroutine runner. A hide entry lasting 0.2 s longer than that delay is queued, and the
    /// direction is recorded as new. The call returns false only when every used slot is full.
    /// </summary>
    public bool SetWeaknessDir(GameUtility.CmnDir _dir, bool _isStartTurn, float _efcWait = 0f) {

        if (IsWeakness(_dir)) {
            return true;
        }

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDir[i] == -1) {
                m_wknDir[i] = (int)_dir;
                // GetNewDirNum is read before addNewDir. Traced through one lottery after
                // ClearNewDir: the first grant passes 0 and plays the attach sound, and a second
                // grant would pass 1 and stay silent.
                m_cmnInfo.unit.StartCoroutine(playEffectWeakness(i, _dir, _efcWait, GetNewDirNum()));
                addHideView((int)_dir, _efcWait + 0.2f);
                addNewDir(_dir);
                return true;
            }
        }
        return false;
    }

    void addHideView(int _dir, float _wait) {

        m_hideView.Add(new stViewWait(_dir, _wait));
    }

    /// <summary>
    /// Several entries may exist for one direction; any of them with positive wait is enough to
    /// hide it.
    /// </summary>
    bool isHideView(int _dir) {

        for (int i = 0; i < m_hideView.Count; i++) {
            if (m_hideView[i].dir == _dir) {
                if (m_hideView[i].wait > 0f) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Subtracts Time.deltaTime from each entry and drops those at or below zero. After each
    /// RemoveAt the loop breaks and the scan restarts, because removal shifts later items. The
    /// do-while ends when a pass reaches the end without removing anything, leaving j equal to
    /// Count.
    /// </summary>
    void updateHideView() {

        int j = 0;

        do {
            j = 0;
            for (; j < m_hideView.Count; j++) {

                stViewWait s = m_hideView[j];
                s.wait -= Time.deltaTime;
                m_hideView[j] = s;

                
                if (m_hideView[j].wait <= 0f) {
                    m_hideView.RemoveAt(j);
                    break;
                }
            }
        }
        while (j != m_hideView.Count);
    }

    /// <summary>
    /// Runs as a coroutine started on the unit. The mark appears only after delayTime, which
    /// WeaknessLottery sets to 1 s at turn start and 0 otherwise. The attach sound plays only for
    /// the first direction of a batch.
    /// </summary>
    IEnumerator playEffectWeakness(int index, GameUtility.CmnDir _dir, float delayTime, int _newDirNum) {

        yield return new WaitForSeconds(delayTime);

        playMarkAnim(AwkUiWeaknessMark.eSTATE.In, _dir);

        if (_newDirNum == 0) {
            m_cmnInfo.uiObjRoot.PlaySe(AwakenUiObj.AwkSe.WeakAttch);
        }
    }

    /// <summary>
    /// Places the effect at the x and y of the direction's mark in world space, with z taken from
    /// UnitController.layer1, after the given delay.
    /// </summary>
    IEnumerator playEffectDmgWeakness(GameUtility.CmnDir _dir, float delayTime) {

        yield return new WaitForSeconds(delayTime);

        Vector2 vec = new Vector2(m_wknMarkUI[(int)_dir].transform.position.x, m_wknMarkUI[(int)_dir].transform.position.y);

        GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.AwakenWeakPoint);
        effectObj.transform.position = new Vector3(vec.x, vec.y, UnitController.layer1);
        EffectController effect = effectObj.GetComponent<EffectController>();
        effect.Play();
    }

    /// <summary>
    /// Clears only the first slot holding the direction. It plays the Out animation and starts the
    /// damage effect with no delay. A direction that is not held does nothing.
    /// </summary>
    public void ClearWeakDir(GameUtility.CmnDir _dir) {

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDir[i] == (int)_dir) {
                playMarkAnim(AwkUiWeaknessMark.eSTATE.Out, _dir);
                m_cmnInfo.unit.StartCoroutine(playEffectDmgWeakness(_dir, 0f));
                m_wknDir[i] = -1;
                return;
            }
        }
    }

    /// <summary>
    /// Plays Out for each occupied slot, empties all used slots, and then calls Save so the model
    /// matches. Death, revive, continue, game over and turn skip all pass through here.
    /// </summary>
    public void AllClearWeakness() {
        
        for (int i = 0; i < m_wknMax; i++) {

            if (m_wknDir[i] != -1) {
                playMarkAnim(AwkUiWeaknessMark.eSTATE.Out, (GameUtility.CmnDir)m_wknDir[i]);
            }
            
            m_wknDir[i] = -1;
        }

        Save();
    }

    /// <summary>
    /// Indexes the bound marks by the direction's enum value and assumes the mark object carries an
    /// AwkUiWeaknessMark.
    /// </summary>
    void playMarkAnim(AwkUiWeaknessMark.eSTATE _state, GameUtility.CmnDir _dir) {

        AwkUiWeaknessMark mark;
        mark = m_wknMarkUI[(int)_dir].GetComponent<AwkUiWeaknessMark>();

        mark.Play(_state);
    }

    /// <summary>
    /// Hides each bound mark that has an AwkUiWeaknessMark, skipping unbound entries or those
    /// without the component.
    /// </summary>
    void markAllHide() {

        AwkUiWeaknessMark mark = null;

        for (int i = 0; i < 16; i++) {
            if (m_wknMarkUI[i] != null) {
                mark = m_wknMarkUI[i].GetComponent<AwkUiWeaknessMark>();
                if (mark != null) {
                    mark.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Resets both result flags, then runs a chain of early exits. At turn start it stops if the
    /// side already has UNIT_LOTTERY_MAX granters. It also stops unless it is this side's turn, if
    /// the enemy is outside battle, if the WeakPoint power is checked and missing, or if
    /// isWeaknessGrant refuses the opposing side. It then picks one opposing target and gives it
    /// UNIT_TURN_WEAKNESS_NUM random directions.
    /// </summary>
    public void WeaknessLottery(bool isStartTurn = false, bool checkAwakenPowerType = true) {
    
        m_isWknDmg = false;
        m_isLottery = false;

        if (isStartTurn) {
            if (GetLotteryNum(m_cmnInfo.unit.Stand) >= UNIT_LOTTERY_MAX) {
                return;
            }
        }

        if (GamePlayManager.Instance.CurrentTurn != m_cmnInfo.unit.Stand) {
            return;
        }

        if (!GamePlayManager.IsBattle && m_cmnInfo.unit.Stand == GameUtility.UnitStand.Enemy) {
            return;
        }

        if (checkAwakenPowerType) {
            if (!m_cmnInfo.unit.AwkCtrl.IsAwakenType(AwakenPowerType.WeakPoint)) {
                return;
            }
        }

        if (!isWeaknessGrant(UnityUtility.GetReverse(m_cmnInfo.unit.Stand))) {
            return;
        }

        var lot = getWeaknessTgtUnit(UnityUtility.GetReverse(m_cmnInfo.unit.Stand));
        if (lot != null) {

            //すでにあったものは削除
            var wkn = lot.m_unit.AwkCtrl.WeakPoint.GetWeaknessDir();
            for (int i = 0; i < m_wknMax; i++) {
                lot.m_wknDirList.Remove((GameUtility.CmnDir)wkn[i]);
            }

            // If the filter offered only directions the target already holds, the list falls back
            // to every direction it does not hold.
            if (lot.m_wknDirList.Count == 0) {
                createEmptyWknDirList(lot.m_unit, lot.m_wknDirList);
            }

            // At turn start the mark animation waits 1 s; in other calls it plays at once.
            float wait = 0f;
            if (isStartTurn) {
                wait = 1f;
            }

            int loop = UNIT_TURN_WEAKNESS_NUM;

            // Emptying the target's new list first makes its first grant report zero, so the
            // attach sound plays once per lottery.
            lot.m_unit.AwkCtrl.WeakPoint.ClearNewDir();

            // Each pass draws a random index, grants that direction and removes it, so one lottery
            // never repeats a direction. An emptied list is refilled from every free direction. If
            // the target is already full, SetWeaknessDir returns false and the direction is still
            // removed.
            for (int i = 0; i < loop; i++) {

                int rand = -1;
                if (lot.m_wknDirList.Count > 0) {
                    rand = Mathfx.Range(Mathfx.Rkey.Generic, 0, lot.m_wknDirList.Count);
                }
                else {
                    createEmptyWknDirList(lot.m_unit, lot.m_wknDirList);
                    rand = Mathfx.Range(Mathfx.Rkey.Generic, 0, lot.m_wknDirList.Count);
                }

                lot.m_unit.AwkCtrl.WeakPoint.SetWeaknessDir(lot.m_wknDirList[rand], isStartTurn, wait);
                lot.m_wknDirList.RemoveAt(rand);
            }

            // m_isLottery, which GetLotteryNum counts, is only recorded when the power type was
            // checked.
            if (checkAwakenPowerType) {
                m_isLottery = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds the full direction set for the unit's size and then removes the directions the unit
    /// already holds. The result is empty for sizes other than Normal and Large.
    /// </summary>
    void createEmptyWknDirList(UnitController _unit, List<GameUtility.CmnDir> _dirList) {

        _dirList.Clear();

        if (_unit.Size == GameUtility.Size.Normal) {
            _dirList.Add(GameUtility.CmnDir.TL);
            _dirList.Add(GameUtility.CmnDir.T);
            _dirList.Add(GameUtility.CmnDir.TR);
            _dirList.Add(GameUtility.CmnDir.L);
            _dirList.Add(GameUtility.CmnDir.R);
            _dirList.Add(GameUtility.CmnDir.BL);
            _dirList.Add(GameUtility.CmnDir.B);
            _dirList.Add(GameUtility.CmnDir.BR);
        }
        else if (_unit.Size == GameUtility.Size.Large) {
            _dirList.Add(GameUtility.CmnDir.TL);
            _dirList.Add(GameUtility.CmnDir.T0);
            _dirList.Add(GameUtility.CmnDir.T1);
            _dirList.Add(GameUtility.CmnDir.TR);
            _dirList.Add(GameUtility.CmnDir.L0);
            _dirList.Add(GameUtility.CmnDir.R0);
            _dirList.Add(GameUtility.CmnDir.L1);
            _dirList.Add(GameUtility.CmnDir.R1);
            _dirList.Add(GameUtility.CmnDir.BL);
            _dirList.Add(GameUtility.CmnDir.B0);
            _dirList.Add(GameUtility.CmnDir.B1);
            _dirList.Add(GameUtility.CmnDir.BR);
        }

        //すでにあったものは削除
        var wkn = _unit.AwkCtrl.WeakPoint.GetWeaknessDir();
        for (int i = 0; i < m_wknMax; i++) {
            _dirList.Remove((GameUtility.CmnDir)wkn[i]);
        }
    }

    /// <summary>
    /// _stand is the side that would receive. The budget is the granting side's count from
    /// getWeaknessAwakenUnitNum, and grantTotal is how many directions the receivers already hold.
    /// Granting continues only while grantTotal is below the budget and some receiver still has a
    /// free slot. Example: two WeakPoint units give a budget of 4; if receivers hold 3 and one is
    /// not full, granting goes on, and at 4 it stops.
    /// </summary>
    bool isWeaknessGrant(GameUtility.UnitStand _stand) {

        int wknAwkUnit = getWeaknessAwakenUnitNum(UnityUtility.GetReverse(_stand));
        int grantTotal = getWeaknessGrantTotalNum(_stand);
        if (grantTotal < wknAwkUnit) {
            int empty = getWeaknessEmptyUnitNum(_stand);
            if (empty == 0) {
                //もう武装する子いない
                return false;
            }
            else {
                //武装する子いるから真っ白になっても武装する
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each WeakPoint unit adds ONE_UNIT_GRANT_MAX (2) and each SkipBoost unit adds
    /// AwakenSkipBoost.ONE_UNIT_GRANT_MAX. A unit with both types counts only as WeakPoint.
    /// </summary>
    int getWeaknessAwakenUnitNum(GameUtility.UnitStand _stand) {
        int count = 0;

        List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, false);
        for (int i = 0; i < units.Count; i++) {
            var awk = units[i].AwkCtrl;

            if (awk.IsAwakenType(AwakenPowerType.WeakPoint)) {
                count += ONE_UNIT_GRANT_MAX;
            }
            else if (awk.IsAwakenType(AwakenPowerType.SkipBoost)) {
                count += AwakenSkipBoost.ONE_UNIT_GRANT_MAX;
            }
        }

        return count;
    }

    /// <summary>
    /// Sums held directions across the side. This query passes true to GetUnits, while the other
    /// counters here pass false.
    /// </summary>
    int getWeaknessGrantTotalNum(GameUtility.UnitStand _stand) {
        int count = 0;

        List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, true);
        for (int i = 0; i < units.Count; i++) {
            if (units[i].AwkCtrl.WeakPoint.IsWeakness()) {
                count += units[i].AwkCtrl.WeakPoint.GetWeaknessNum();
            }
        }

        return count;
    }

    /// <summary>
    /// Counts units on the side that hold at least one weakness.
    /// </summary>
    int getWeaknessGrantUnitNum(GameUtility.UnitStand _stand) {
        int count = 0;

        List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, false);
        for (int i = 0; i < units.Count; i++) {
            if (units[i].AwkCtrl.WeakPoint.IsWeakness()) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// A unit counts as empty while it holds fewer directions than its own m_wknMax.
    /// </summary>
    int getWeaknessEmptyUnitNum(GameUtility.UnitStand _stand) {
        int count = 0;

        List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, false);
        for (int i = 0; i < units.Count; i++) {
            if (units[i].AwkCtrl.WeakPoint.GetWeaknessNum() < units[i].AwkCtrl.WeakPoint.GetWeaknessMax()) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Draws up to UNIT_LOTTERY_MAX distinct units, without replacement, from the non-full units.
    /// With m_logicRandOnly set, every drawn unit is offered with all its directions. Otherwise the
    /// wall-side filter is tried first, then the unreachable-direction filter, then all directions.
    /// One entry of the chosen list is returned at random, or null if none.
    /// </summary>
    LotteryUnit getWeaknessTgtUnit(GameUtility.UnitStand _stand) {

        //弱点獲得できるユニットが複数いた場合にランダムでユニットをセレクトする
        //弱点がすでに武装されてる選択肢は削除したいのでユニットだけ決める

        List<UnitController> emp = getEmptyWeaknessUnitList(_stand);
        if (emp.Count == 0) {  //どうやっても空弱点がない時
            return null;
        }

        List<UnitController> random = new List<UnitController>();

        //抽選は繰り返し抽選しない
        //こうしとけば弱点を付与する確率がある程度抑えられる

        for (int i = 0; i < UNIT_LOTTERY_MAX; i++) {
            if (emp.Count == 0) {
                break;
            }

            int rand = Mathfx.Range(Mathfx.Rkey.Generic, 0, emp.Count);
            random.Add(emp[rand]);
            emp.RemoveAt(rand);
        }

        //空弱点ユニットリストをユニットの状態によって選別する

        List<LotteryUnit> tgtList = null;

        //とりあえずwallに開いてないかどうか(というかwallだらけだし)

        if (m_logicRandOnly) {
            tgtList = getAllLotUnit(random);
        }
        else {
            tgtList = getWallSideLotUnit(random);
            if (tgtList.Count == 0) {

                tgtList = getAtkNotReachLotUnit(random);
                if (tgtList.Count == 0) {
                    //それもなければしょうがないのでランダム
                    tgtList = getAllLotUnit(random);
                }
            }
        }

        if (tgtList.Count != 0) {
            int rand = Mathfx.Range(Mathfx.Rkey.Generic, 0, tgtList.Count);
            return tgtList[rand];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Runs the same filter chain for a single unit but without the all-directions fallback, and
    /// returns its entry or null.
    /// </summary>
    LotteryUnit getWeaknessTgtOneUnit(UnitController _unit) {

        List<UnitController> tgtUnit = new List<UnitController>();

        tgtUnit.Add(_unit);

        List<LotteryUnit> tgtList = null;
        tgtList = getWallSideLotUnit(tgtUnit);
        if (tgtList.Count == 0) {
            tgtList = getAtkNotReachLotUnit(tgtUnit);
        }

        if (tgtList.Count != 0) {
            return tgtList[0];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Builds a candidate from a unit's grid position alone: corners and edges each get a fixed set
    /// of directions, while a unit away from every edge gets none and is dropped. A Large unit
    /// covers a 2×2 block, so its bottom and right corners are tested with row + 1 and col + 1
    /// against the last index.
    /// </summary>
    List<LotteryUnit> getWallSideLotUnit(List<UnitController> units) {

        List<LotteryUnit> tgtList = new List<LotteryUnit>();
        if (units.Count == 0) {
            return tgtList;
        }

        for (int i = 0; i < units.Count; i++) {
            LotteryUnit nym = new LotteryUnit();
            nym.m_unit = units[i];

            int col = units[i].Col;
            int row = units[i].Row;

            // These are the index of the last column and the last row. For example, a field F_COL
            // wide has its last column at F_COL - 1.
            int colMax = GamePlayManager.F_COL - 1;
            int rowMax = GamePlayManager.F_ROW - 1;

            if (units[i].Size == GameUtility.Size.Normal) {
                if (row == 0 && col == 0) {      //左上
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                }
                else if (row == rowMax && col == 0) {      //左下
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
                else if (row == 0 && col == colMax) {      //右上
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
                else if (row == rowMax && col == colMax) {      //右下
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                }
                else if (row == 0) {       //上
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                }
                else if (row == rowMax) {      //下
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
                else if (col == 0) {      //左
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                }
                else if (col == colMax) {      //右
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
            }
            else if (units[i].Size == GameUtility.Size.Large) {
                if (row == 0 && col == 0) {      //左上
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                }
                else if (row + 1 == rowMax && col == 0) {      //左下
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
                else if (row == 0 && col + 1 == colMax) {      //右上
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
                else if (row + 1 == rowMax && col + 1 == colMax) {      //右下
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B1);
                }
                else if (row == 0) {       //上
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.L1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                }
                else if (row == rowMax) {      //下
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.R1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
                else if (col == 0) {      //左
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.T1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.TR);
                }
                else if (col == colMax) {      //右
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BL);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B0);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.B1);
                    nym.m_wknDirList.Add(GameUtility.CmnDir.BR);
                }
            }

            // Only units with at least one direction become candidates, so the result is empty
            // when every unit is away from the edges.
            if (nym.m_wknDirList.Count != 0) {
                tgtList.Add(nym);
            }
        }

        return tgtList;
    }

    /// <summary>
    /// Returns null when there are no candidates or no attackers. The attackers are the side
    /// opposite the first candidate. A DmgUnit is built per candidate, and duplicates would throw,
    /// since Dictionary.Add rejects repeated keys. For every attacker, each cell marked ROOT_IN in
    /// its move range is passed to getDmgUnitNotDmgDir, which strips the directions that can be hit
    /// from there.
    /// </summary>
    List<LotteryUnit> getAtkNotReachLotUnit(List<UnitController> dmgUnit) {

        if (dmgUnit.Count == 0) {
            return null;
        }

        List<UnitController> atkUnit = m_cmnInfo.unitRoot.GetUnits(UnityUtility.GetReverse(dmgUnit[0].Stand));
        if (atkUnit.Count == 0) {
            return null;
        }

        var dmgList = new Dictionary<UnitController, DmgUnit>();
        for (int i = 0; i < dmgUnit.Count; i++) {
            dmgList.Add(dmgUnit[i], new DmgUnit(dmgUnit[i]));
        }

        for (int i = 0; i < atkUnit.Count; i++) {

            // The move range is read as [col, row] over the whole F_COL × F_ROW field.
            MoveRangeHelper.MoveAREA[,] moveRange = m_cmnInfo.unitRoot.GameMain.GetMoveRange(atkUnit[i].Uid);

            for (int col = 0; col < GamePlayManager.F_COL; col++) {
                for (int row = 0; row < GamePlayManager.F_ROW; row++) {
                    if (moveRange[col, row] == MoveRangeHelper.MoveAREA.ROOT_IN) {
                        //進めるところ(ここから攻撃できる)

                        getDmgUnitNotDmgDir(atkUnit[i], row, col, dmgList);
                    }
                }
            }
        }

        DmgUnit[] dmgUnits = new DmgUnit[dmgList.Values.Count];
        dmgList.Values.CopyTo(dmgUnits, 0);

        //後付け処理 v1.6 2017/10/16
        //(これでもある程度は均等にならない(レンジマイナスってるユニットは攻撃されにくくなるので))
        List<LotteryUnit> tgtList = new List<LotteryUnit>();
        // Candidates that keep at least one unreachable direction are offered with just those
        // directions. An early return here skips the distance fallback below.
        for (int i = 0; i < dmgUnits.Length; i++) {
            if (dmgUnits[i].m_wknDirList.Count != 0) {

                var indluck = new LotteryUnit();
                indluck.m_unit = dmgUnits[i].m_unit;
                for (int j = 0; j < dmgUnits[i].m_wknDirList.Count; j++) {
                    indluck.m_wknDirList.Add(dmgUnits[i].m_wknDirList[j].dir);
                }

                tgtList.Add(indluck);
            }
        }
        if (tgtList.Count != 0) {
            return tgtList;
        }
        //後付け処理 v1.6 2017/10/16 ここまで

        //全員攻めれるなら一番遠いところから守る
        float longestLen = 0f;
        DmgUnit longest = null;
        for (int i = 0; i < dmgUnits.Length; i++) {
            for (int j = 0; j < dmgUnits[i].m_dmgDirList.Count; j++) {
                if (longestLen < dmgUnits[i].m_dmgDirList[j].len) {
                    longestLen = dmgUnits[i].m_dmgDirList[j].len;
                    longest = dmgUnits[i];
                }
            }
        }

        if (longest != null) {
            var indluck = new LotteryUnit();
            indluck.m_unit = longest.m_unit;
            for (int j = 0; j < longest.m_dmgDirList.Count; j++) {
                indluck.m_wknDirList.Add(longest.m_dmgDirList[j].dir);
            }
            tgtList.Add(indluck);
        }

        return tgtList;
    }

    /// <summary>
    /// Builds a DmgUnit only to reuse its full per-size direction list. Every unit is offered with
    /// every direction, whatever it already holds.
    /// </summary>
    List<LotteryUnit> getAllLotUnit(List<UnitController> units) {

        List<LotteryUnit> tgtList = new List<LotteryUnit>();

        for (int i = 0; i < units.Count; i++) {
            LotteryUnit lot = new LotteryUnit();
            lot.m_unit = units[i];

            DmgUnit dmg = new DmgUnit(units[i]);
            for (int j = 0; j < dmg.m_wknDirList.Count; j++) {
                lot.m_wknDirList.Add(dmg.m_wknDirList[j].dir);
            }

            tgtList.Add(lot);
        }

        return tgtList;
    }

    /// <summary>
    /// Treats (_col, _row) as a cell the attacker can stand on and reads its attack range there as
    /// a 3×3 grid. Each non-centre entry is a reach distance along that offset. For each opposing,
    /// non-grave candidate it reaches, the hit direction is removed from m_wknDirList and recorded
    /// with its distance in m_dmgDirList. Cells holding non-candidates are skipped.
    /// </summary>
    void getDmgUnitNotDmgDir(UnitController _unit, int _row, int _col, Dictionary<UnitController, DmgUnit> _dmgUnit) {

        GameUtility.CmnDir[,] CMN_DIR_TAB = new GameUtility.CmnDir[3, 3] {
            {GameUtility.CmnDir.BR, GameUtility.CmnDir.B, GameUtility.CmnDir.BL},
            {GameUtility.CmnDir.R,  GameUtility.CmnDir.None,GameUtility.CmnDir.L},
            {GameUtility.CmnDir.TR, GameUtility.CmnDir.T, GameUtility.CmnDir.TL}
        };

        GameUtility.CmnDir[,] CMN_DIR_REV_TAB = new GameUtility.CmnDir[3, 3] {
            {GameUtility.CmnDir.TL, GameUtility.CmnDir.T, GameUtility.CmnDir.TR},
            {GameUtility.CmnDir.L,  GameUtility.CmnDir.None,GameUtility.CmnDir.R},
            {GameUtility.CmnDir.BL, GameUtility.CmnDir.B, GameUtility.CmnDir.BR}
        };

        int[,] m_area = _unit.GetAtkRange(m_cmnInfo.unitRoot.GetUnitIndex(_col, _row));

        for (int col = 0; col < 3; col++) {
            for (int row = 0; row < 3; row++) {

                if (col == 1 && row == 1) {
                    continue;
                }

                // rough is the reach along this offset, and 0 or less means nothing is hit.
                // Example: the entry at col 2, row 0 holds 2 and the attacker stands at col 3, row
                // 4, so the target cell is col 3 + 1×2 = 5, row 4 + (−1)×2 = 2.
                int rough = m_area[col, row];
                if (rough < 1) {
                    continue;
                }

                int tgtCol = _col + (col - 1) * rough;
                int tgtRow = _row + (row - 1) * rough;

                if (tgtCol >= 0 && tgtCol < GamePlayManager.F_COL) {
                    if (tgtRow >= 0 && tgtRow < GamePlayManager.F_ROW) {

                        var defUnit = m_cmnInfo.unitRoot.GetUnitController(tgtCol, tgtRow);
                        if (defUnit == null) {
                            continue;
                        }
                        if (!_dmgUnit.ContainsKey(defUnit)) {
                            continue;
                        }

                        if (!defUnit.Grave) {
                            if (defUnit.Stand != _unit.Stand) {

                                GameUtility.CmnDir dir = GameUtility.CmnDir.None;

                                // A Normal defender takes its side straight from CMN_DIR_TAB at
                                // the same offset. A Large defender needs its container index and
                                // AwDamageRangeJudge, and gets no direction when that index is -1.
                                if (defUnit.Size == GameUtility.Size.Normal) {
                                    //defNormal
                                    dir = CMN_DIR_TAB[col, row];
                                }
                                else if (defUnit.Size == GameUtility.Size.Large) {
                                    //defLarge
                                    int defContainer = m_cmnInfo.unitRoot.AwGetContainerIndex(tgtCol, tgtRow);
                                    if (defContainer != -1) {

                                        dir = UnitRootController.AwDamageRangeJudge(
                                            _unit, _col, _row,
                                            tgtCol, tgtRow, defContainer, defUnit, defContainer
                                        );
                                    }
                                }

                                if (dir != GameUtility.CmnDir.None) {

                                    //弱点取得リストから排除
                                    var dirInfo = new DmgUnit.DirInfo(dir, 0f);

                                    // Removal relies on struct equality with len 0, which matches
                                    // the entries created by the DmgUnit constructor.
                                    _dmgUnit[defUnit].m_wknDirList.Remove(dirInfo);

                                    //最短論理
                                    var atkVec = new Vector2(_unit.Row, _unit.Col);
                                    var defVec = new Vector2(tgtRow, tgtCol);
                                    dirInfo.len = Vector2.Distance(atkVec, defVec);

                                    _dmgUnit[defUnit].m_dmgDirList.Add(dirInfo);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists the units on _stand that still have a free slot. The list is new on each call, so the
    /// caller may remove from it.
    /// </summary>
    List<UnitController> getEmptyWeaknessUnitList(GameUtility.UnitStand _stand) {
        var newEmp = new List<UnitController>();

        List<UnitController> units = m_cmnInfo.unitRoot.GetUnits(_stand, false);
        for (int i = 0; i < units.Count; i++) {
            if (!units[i].AwkCtrl.WeakPoint.IsWeaknessMax()) {
                newEmp.Add(units[i]);
            }
        }

        return newEmp;
    }


    /// <summary>
    /// Applies to Large defenders hit on one half of a split side, T0/T1, L0/L1, R0/R1 or B0/B1.
    /// The first loop looks for another target of the same attack already hit on the opposite half.
    /// dmgDirFlag is reset at the end of each pass, so it survives only through break, and unsplit
    /// directions always return false.
    /// </summary>
    bool isSideNanameDir(GameUtility.CmnDir _dir, ref StAttackData _atkData, UnitController _atkUnit) {

        //既に攻撃された方向?
        GameUtility.CmnDir dmgDirFlag = GameUtility.CmnDir.None;
        for (int i = 0; i < _atkData.targets.Count; i++) {
            dmgDirFlag = _atkData.targets[i].dmgDir;

            if (_dir == GameUtility.CmnDir.T0) {
                if (dmgDirFlag == GameUtility.CmnDir.T1) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.T1) {
                if (dmgDirFlag == GameUtility.CmnDir.T0) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.L0) {
                if (dmgDirFlag == GameUtility.CmnDir.L1) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.L1) {
                if (dmgDirFlag == GameUtility.CmnDir.L0) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.R0) {
                if (dmgDirFlag == GameUtility.CmnDir.R1) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.R1) {
                if (dmgDirFlag == GameUtility.CmnDir.R0) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.B0) {
                if (dmgDirFlag == GameUtility.CmnDir.B1) {
                    break;
                }
            }
            else if (_dir == GameUtility.CmnDir.B1) {
                if (dmgDirFlag == GameUtility.CmnDir.B0) {
                    break;
                }
            }
            dmgDirFlag = GameUtility.CmnDir.None;
        }
        if (dmgDirFlag == GameUtility.CmnDir.None) {
            return false;
        }

        //ユニークターゲット
        GameUtility.CmnDir uniqueTgtDir = GameUtility.CmnDir.None;

        // Returns true when the attacker is not aligned with the hit half. T0/B0 compare Row,
        // T1/B1 compare Row + 1, L0/R0 compare Col, and L1/R1 compare Col + 1. Example: _dir T1,
        // an earlier target hit on T0, defender Row 3 and attacker Row 5, so 4 ≠ 5 and the hit is
        // ignored.
        switch (_dir) {
        case GameUtility.CmnDir.T0:
        case GameUtility.CmnDir.B0:
        if (m_cmnInfo.unit.Row != _atkUnit.Row) {
            uniqueTgtDir = dmgDirFlag;
        }
        break;
        case GameUtility.CmnDir.T1:
        case GameUtility.CmnDir.B1:
        if ((m_cmnInfo.unit.Row + 1) != _atkUnit.Row) {
            uniqueTgtDir = dmgDirFlag;
        }
        break;
        case GameUtility.CmnDir.L0:
        case GameUtility.CmnDir.R0:
        if (m_cmnInfo.unit.Col != _atkUnit.Col) {
            uniqueTgtDir = dmgDirFlag;
        }
        break;
        case GameUtility.CmnDir.L1:
        case GameUtility.CmnDir.R1:
        if ((m_cmnInfo.unit.Col + 1) != _atkUnit.Col) {
            uniqueTgtDir = dmgDirFlag;
        }
        break;
        }

        if (uniqueTgtDir != GameUtility.CmnDir.None) {
            return true;
        }

        return false;
    }



    /// <summary>
    /// The filters run in order: split-side diagonal hits on Large units, enemy units on the
    /// enemy's turn outside battle, whether the hit direction is a weakness, positive damage, and a
    /// Normal or Combo attack. The turn skip is rolled before the direction is cleared. If the
    /// unit's side is then flagged, every unit on that side loses all its weaknesses.
    /// </summary>
    public void WeaknessJudgeDamage(GameUtility.CmnDir _dmgDir, GameUtility.AttackType _atkType, long _dmg, ref StAttackData _atkData, UnitController _atkUnit) {

        //斜め大型
        if (m_largeNanameAtkInvalid) {
            if (m_cmnInfo.unit.Size == GameUtility.Size.Large) {

                if (isSideNanameDir(_dmgDir, ref _atkData, _atkUnit)) {
                    return;
                }
            }
        }

        if (!GamePlayManager.IsBattle) {
            if (GamePlayManager.Instance.CurrentTurn == GameUtility.UnitStand.Enemy) {
                if (m_cmnInfo.unit.Stand == GameUtility.UnitStand.Enemy) {
                    return;
                }
            }
        }

        // A dead unit is judged against the snapshot taken at END_DEAD. If the snapshot is empty,
        // nothing happens; if the hit misses every snapshot direction, the live slots are cleared
        // and the call stops.
        if (m_cmnInfo.unit.Dead) {
            if (!isWeaknessDead()) {
                return;
            }
            if (!isWeaknessDead(_dmgDir)) {
                AllClearWeakness();
                return;
            }
        }
        else {
            if (!IsWeakness(_dmgDir)) {
                return;
            }
        }

        if (_dmg <= 0) {
            return;
        }

        switch (_atkType) {
        case GameUtility.AttackType.Normal:
        case GameUtility.AttackType.Combo:
            break;
        default:
            return;
        }

        if (TurnSkipLottery()) {
            SetTurnSkip(m_cmnInfo.unit.Stand);
        }

        ClearWeakDir(_dmgDir);

        m_isWknDmg = true;


        if (IsTurnSkip(m_cmnInfo.unit.Stand)) {
            allClearWeakness(m_cmnInfo.unitRoot, m_cmnInfo.unit.Stand);
        }
    }

    /// <summary>
    /// The flag is stored on GamePlayManager per side and shared by every instance. The side's enum
    /// value is the array index.
    /// </summary>
    public static void SetTurnSkip(GameUtility.UnitStand _stand, bool _on = true) {
        GamePlayManager.Instance.IsAwkWknTurnSkip[(int)_stand] = _on;
    }

    public static bool IsTurnSkip(GameUtility.UnitStand _stand) {
        return GamePlayManager.Instance.IsAwkWknTurnSkip[(int)_stand];
    }

    /// <summary>
    /// Clears indices 0 and 1, one per side, and leaves the roll counts untouched.
    /// </summary>
    public static void ClearTurnSkip() {
        for (int i = 0; i < 2; i++) {
            SetTurnSkip((GameUtility.UnitStand)i, false);
        }
    }

    /// <summary>
    /// Clears the side's weaknesses when its flag is set, but leaves the flag itself set.
    /// </summary>
    public static bool JudgeTurnSkip(UnitRootController _unitRoot, GameUtility.UnitStand _stand) {
        if (IsTurnSkip(_stand)) {
            allClearWeakness(_unitRoot, _stand);
            return true;
        }

        return false;
    }

    static void allClearWeakness(UnitRootController _unitRoot, GameUtility.UnitStand _stand) {
        List<UnitController> units = _unitRoot.GetUnits(_stand, false);

        for (int i = 0; i < units.Count; i++) {
            units[i].AwkCtrl.WeakPoint.AllClearWeakness();
        }
    }

    public static void AllClearWeakness(UnitRootController _unitRoot, GameUtility.UnitStand _stand) {
        allClearWeakness(_unitRoot, _stand);
    }


    /// <summary>
    /// Collects the Large units of _stand from the enemy unit list. It records the first one whose
    /// Uid differs from BeforeLargeUnit, or the last one, which always qualifies. Example: with
    /// units A and B and BeforeLargeUnit set to A, B is recorded; the next call records A. With
    /// only A, A is recorded again.
    /// </summary>
    static void skipLargeUnitAlternatelyAI(UnitRootController _unitRoot, GameUtility.UnitStand _stand) {

        List<UnitController> allUnits = _unitRoot.GetEnemyUnits(false);

        List<UnitController> units = new List<UnitController>();

        for (int i = 0; i < allUnits.Count; i++) {
            if (UnityUtility.isLarge(allUnits[i].Size)) {
                if (allUnits[i].Stand == _stand) {
                    units.Add(allUnits[i]);
                }
            }
        }

        if (units.Count == 0) {
            return;
        }

        //swap
        UnitController swapUnit = null;
        for (int i = 0; i < units.Count; i++) {

            var unit = units[i];

            if (swapUnit == null) {

                if (i == units.Count - 1 || unit.Uid != GamePlayManager.Instance.BeforeLargeUnit) {
                    swapUnit = unit;
                }
            }
        }

        if (swapUnit == null) {
            return;
        }

        GamePlayManager.Instance.BeforeLargeUnit = swapUnit.Uid;
    }

    /// <summary>
    /// Collects the cells the defender covers: one for Normal, or four for the 2×2 block of a Large
    /// unit. For each cell it scans the eight neighbours. When a neighbour equals the attacker
    /// position, with atkY matched to column and atkX to row, DamageRangeJudge is called with k as
    /// the cell's index from 0 to 3. The first direction found is returned, or None if the attacker
    /// is not adjacent.
    /// </summary>
    public static GameUtility.CmnDir GetDefUnitDmgDir(UnitRootController unitRoot, UnitController atkUnit, int atkX, int atkY, int dir, UnitController defUnit, int defX, int defY) {

        GameUtility.Number2 defIndex = unitRoot.GetIndexFromUid(defUnit.Uid, false);

        GameUtility.Number2[] defPos;
        if (UnityUtility.isNormal(defUnit.Size)) {
            defPos = new GameUtility.Number2[1];
            defPos[0] = new GameUtility.Number2(defIndex.col, defIndex.row);
        }
        else {
            defPos = new GameUtility.Number2[4];

            defPos[0] = new GameUtility.Number2(defIndex.col, defIndex.row);
            defPos[1] = new GameUtility.Number2(defIndex.col, defIndex.row + 1);
            defPos[2] = new GameUtility.Number2(defIndex.col + 1, defIndex.row);
            defPos[3] = new GameUtility.Number2(defIndex.col + 1, defIndex.row + 1);
        }

        for (int k = 0; k < defPos.Length; k++) {
            //上下左右
            for (int col = 0; col < 3; col++) {
                for (int row = 0; row < 3; row++) {

                    if (col == 1 && row == 1) {
                        continue;
                    }

                    GameUtility.Number2 dPos = defPos[k];

                    //左上から
                    int tgtCol = dPos.col + (col - 1);
                    int tgtRow = dPos.row + (row - 1);

                    if (tgtCol >= 0 && tgtCol < GamePlayManager.F_COL) {
                        if (tgtRow >= 0 && tgtRow < GamePlayManager.F_ROW) {

                            if (tgtCol == atkY && tgtRow == atkX) {

                                //攻撃可能位置
                                var dmgDir = DamageRangeJudge(
                                    atkUnit, dir,
                                    tgtCol, tgtRow, dPos.col, dPos.row, defUnit, k);

                                if (dmgDir != GameUtility.CmnDir.None) {
                                    return dmgDir;
                                }
                            }
                        }
                    }
                }
            }
        }

        return GameUtility.CmnDir.None;
    }

    /// <summary>
    /// dir is a bit value: the table maps each neighbour cell to one of 1, 2, 4, 8, 16, 32, 64 or 128,
    /// with -1 at the centre. For a normal defender k is forced to -1 before the side lookup.
    /// </summary>
    public static GameUtility.CmnDir DamageRangeJudge(
        UnitController atkUnit, int dir,
        int col, int row, int tCol, int tRow, UnitController defUnit, int k) {

        //X軸とY軸は逆向きに入れること
        //ただし真ん中は逆でも同じ
        int[,] CMN_DIR_INT_TAB = new[,]{
            {1,  2, 4},
            {8, -1, 16},
            {32, 64, 128}
        };

        if (UnityUtility.isNormal(defUnit.Size)) {
            k = -1;
        }

        // Finds the single cell whose bit equals dir, steps from the attacker's (col, row) by that
        // offset, and maps the offset through AwGetDmgDir when it lands on (tCol, tRow). Example:
        // dir 2 is at c 0, r 1, so the step lands on col − 1, row. A dir not in the table returns
        // None.
        for (int c = 0; c < 3; c++) {
            for (int r = 0; r < 3; r++) {

                if (CMN_DIR_INT_TAB[c, r] != dir) {
                    continue;
                }

                int tgtCol = col + (c - 1);
                int tgtRow = row + (r - 1);

                if (tgtCol >= 0 && tgtCol < GamePlayManager.F_COL) {
                    if (tgtRow >= 0 && tgtRow < GamePlayManager.F_ROW) {

                        if (tgtCol == tCol && tgtRow == tRow) {
                            return UnitRootController.AwGetDmgDir(c, r, k);
                        }
                    }
                }
            }
        }

        return GameUtility.CmnDir.None;
    }


    /// <summary>
    /// Resets the success counts that select the rate in m_turnSkipRate, for indices 0 and 1.
    /// </summary>
    public static void ClearTurnSkipCount() {
        for (int i = 0; i < 2; i++) {
            GamePlayManager.Instance.AwkWknTurnSkipCount[i] = 0;
        }
    }

    /// <summary>
    /// No roll happens while the other side's assault is active, or while this side is already
    /// flagged. The rate is picked by the side's success count and clamped to the last entry, then
    /// compared with a roll from Mathfx.Range. Only a success raises the count, so the rates step
    /// 50, 50, 25, 13, 6 and then stay at 3. The count is written back on every roll.
    /// </summary>
    public bool TurnSkipLottery() {
        int skip = GamePlayManager.Instance.AwkWknTurnSkipCount[(int)m_cmnInfo.unit.Stand];
        int rate = 0;
        bool result = false;

        if (m_cmnInfo.unit.Stand == GameUtility.UnitStand.Enemy) {
            if (UnityUtility.isPlayer(GamePlayManager.Instance.Assault)) {   //味方の猛攻
                return false;
            }
        }
        else {
            if (UnityUtility.isEnemy(GamePlayManager.Instance.Assault)) {   //敵の猛攻
                return false;
            }
        }

        //すでにrandされてたらなりません
        if (IsTurnSkip(m_cmnInfo.unit.Stand)) {
            return false;
        }

        if (skip >= m_turnSkipRate.Length) {
            rate = m_turnSkipRate[m_turnSkipRate.Length - 1];
        }
        else {
            rate = m_turnSkipRate[skip];
        }

        if (Mathfx.Range(Mathfx.Rkey.Generic, 0, 100) < rate) {
            result = true;
            skip++;
        }

        GamePlayManager.Instance.AwkWknTurnSkipCount[(int)m_cmnInfo.unit.Stand] = skip;

        return result;
    }


    /// <summary>
    /// Clears every live slot and saves the result. m_wknDirDead is left unchanged.
    /// </summary>
    public void ResetWeaknessDir() {
        AllClearWeakness();
    }

    /// <summary>
    /// Treats the first 8 or 12 values of CmnDir as the directions for the size and removes the
    /// held ones. It returns None when nothing is left or the size is neither Normal nor Large.
    /// </summary>
    GameUtility.CmnDir getRandomWeaknessDir() {

        List<GameUtility.CmnDir> baseDir = new List<GameUtility.CmnDir>();

        int max = 0;
        switch (m_cmnInfo.unit.Size) {
        case GameUtility.Size.Normal: max = NORMAL_DIR_MAX; break;
        case GameUtility.Size.Large: max = LARGE_DIR_MAX; break;
        default: return GameUtility.CmnDir.None;
        }

        for (int i = 0; i < max; i++) {
            baseDir.Add((GameUtility.CmnDir)i);
        }

        for (int i = 0; i < m_wknMax; i++) {
            baseDir.Remove((GameUtility.CmnDir)m_wknDir[i]);
        }

        if (baseDir.Count == 0) {
            return GameUtility.CmnDir.None;
        }

        int rand = Mathfx.Range(Mathfx.Rkey.Generic, 0, baseDir.Count);
        return baseDir[rand];
    }

    /// <summary>
    /// Forwards the timing to every unit that has an AwkCtrl, then clears both turn-skip flags. The
    /// roll counts are kept.
    /// </summary>
    public static void Continue(UnitRootController _unitRoot, CALL_TIMING _ct) {
        List<UnitController> units = _unitRoot.GetUnits();
        for (int i = 0; i < units.Count; i++) {
            if (units[i].AwkCtrl != null) {
                units[i].AwkCtrl.Continue(_ct);
            }
        }

        ClearTurnSkip();
    }

    /// <summary>
    /// Works like Continue: it forwards GameOver to each unit that has an AwkCtrl, then clears the
    /// flags.
    /// </summary>
    public static void GameOver(UnitRootController _unitRoot, CALL_TIMING _ct) {
        List<UnitController> units = _unitRoot.GetUnits();
        for (int i = 0; i < units.Count; i++) {
            if (units[i].AwkCtrl != null) {
                units[i].AwkCtrl.GameOver(_ct);
            }
        }

        ClearTurnSkip();
    }


    /// <summary>
    /// Every unit's new list is cleared, even when its lottery is skipped because the opposing side
    /// is flagged. Lotteries run with the turn-start cap, so after one unit grants, its flag blocks
    /// the rest and at most one unit grants per call. The granted marks appear after 1 s.
    /// </summary>
    public static void StartTurnWeaknessLottery(UnitRootController _unitRoot, GameUtility.UnitStand _stand) {

        List<UnitController> units = _unitRoot.GetUnits(_stand, false);
        for (int i = 0; i < units.Count; i++) {
            units[i].AwkCtrl.WeakPoint.ClearNewDir();

            if (IsTurnSkip(UnityUtility.GetReverse(_stand))) {
                continue;
            }
            units[i].AwkCtrl.WeakPoint.WeaknessLottery(true, true);
        }
    }


    public void ClearNewDir() {
        m_newDirList.Clear();
    }

    /// <summary>
    /// Records a direction granted since the last ClearNewDir. isNewDir uses this list to leave the
    /// direction's In animation alone, and GetNewDirNum uses it to decide whether the attach sound
    /// plays.
    /// </summary>
    void addNewDir(GameUtility.CmnDir _dir) {
        m_newDirList.Add(_dir);
    }

    bool isNewDir(GameUtility.CmnDir _dir) {
        if (m_newDirList.Contains(_dir)) {
            return true;
        }
        return false;
    }

    int GetNewDirNum() {
        return m_newDirList.Count;
    }

    /// <summary>
    /// Walks the whole array, all 16 entries, and hides each bound mark that has an
    /// AwkUiWeaknessMark.
    /// </summary>
    public void weaknessMarkAllHide() {
        for (int i = 0; i < m_wknMarkUI.Length; i++) {
            if (m_wknMarkUI[i] != null) {
                AwkUiWeaknessMark mark = m_wknMarkUI[i].GetComponent<AwkUiWeaknessMark>();
                if (mark != null) {
                    mark.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Acts only when _isResume is true, using the same Gray/Idle rule as StartTurn.
    /// skipCheckNewDir draws new directions as Idle as well.
    /// </summary>
    public void Show(bool _isResume, bool skipCheckNewDir = false) {

        if (_isResume) {
            if (GamePlayManager.Instance.CurrentTurn == m_cmnInfo.unit.Stand) {
                for (int i = 0; i < m_wknMax; i++) {
                    if (m_wknDir[i] != -1) {
                        playMarkAnim(AwkUiWeaknessMark.eSTATE.Gray, (GameUtility.CmnDir)m_wknDir[i]);
                    }
                }
            }
            else {
                for (int i = 0; i < m_wknMax; i++) {
                    if (m_wknDir[i] != -1) {
                        if (skipCheckNewDir || !isNewDir((GameUtility.CmnDir)m_wknDir[i])) {
                            playMarkAnim(AwkUiWeaknessMark.eSTATE.Idle, (GameUtility.CmnDir)m_wknDir[i]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies all 12 slots, including the unused ones, so the snapshot matches m_wknDir exactly at
    /// the time of death.
    /// </summary>
    void wknDirBackUp() {
        for (int i = 0; i < m_wknDir.Length; i++) {
            m_wknDirDead[i] = m_wknDir[i];
        }
    }

    /// <summary>
    /// True when the death snapshot holds any direction in its first m_wknMax slots.
    /// </summary>
    bool isWeaknessDead() {

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDirDead[i] != -1) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Like IsWeakness(dir), but checked against the snapshot taken at death. None always returns
    /// false.
    /// </summary>
    public bool isWeaknessDead(GameUtility.CmnDir _dir) {

        if (_dir == GameUtility.CmnDir.None) {
            return false;
        }

        for (int i = 0; i < m_wknMax; i++) {
            if (m_wknDirDead[i] == (int)_dir) {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Resets both the success counts and the flags, so the next area starts again at the first
    /// rate.
    /// </summary>
    public static void StartNextArea() {
        ClearTurnSkipCount();
        ClearTurnSkip();
    }

    /// <summary>
    /// Uses the same clamped lookup as TurnSkipLottery but does not roll or change the count.
    /// </summary>
    public static int GetTurnSkipRate(GameUtility.UnitStand _stand) {
        int skip = GamePlayManager.Instance.AwkWknTurnSkipCount[(int)_stand];
        int rate = 0;

        if (skip >= m_turnSkipRate.Length) {
            rate = m_turnSkipRate[m_turnSkipRate.Length - 1];
        }
        else {
            rate = m_turnSkipRate[skip];
        }

        return rate;
    }




    /// <summary>
    /// These are the direction counts per size that getRandomWeaknessDir enumerates, matching the
    /// lists built in DmgUnit.
    /// </summary>
    static int NORMAL_DIR_MAX = 8;
    static int LARGE_DIR_MAX = 12;

    public static int UNIT_WEAKNESS_MAX = 3;                //ユニット1体の最大弱点保持数  (Load&Save用)
    public static int UNIT_WEAKNESS_SAVE_MAX = 12;          //保存場所的な(凍結データ)

    //即時判定
    static int NORMAL_WEAKNESS_MAX = 2;
    static int LARGE_WEAKNESS_MAX = 3;
    static int UNIT_LOTTERY_MAX = 1;                        //1軍ユニットが同時に弱点を武装できるユニット数
    public static int UNIT_START_WEAKNESS_NUM = 2;          //開始時に付与する弱点枚数
    public static int UNIT_TURN_WEAKNESS_NUM = 1;           //ターン開始時に付与する弱点枚数
    public static int ONE_UNIT_GRANT_MAX = 2;               //武装術1体目で弱点を付与するユニット数

    /// <summary>
    /// Indexed by the side's success count. The final entry applies to every success past the
    /// fifth.
    /// </summary>
    public static int[] m_turnSkipRate = new int[] {
            50,     //1回目
            50,     //2回目
            25,     //3回目
            13,     //4回目
            6,      //5回目
            3       //それ以降
        };


    /// <summary>
    /// When true, getWeaknessTgtUnit skips the wall-side and unreachable-direction filters. It is
    /// static and public, so it is shared by every instance.
    /// </summary>
    public  static bool m_logicRandOnly = true;
    public  static bool m_largeNanameAtkInvalid = true;   //斜め大型攻撃の無効化


    /// <summary>
    /// Holds CmnDir values as ints, with -1 marking an empty slot. Only the first m_wknMax entries
    /// take part, while the backup copy and GetWeaknessDir expose all 12.
    /// </summary>
    int[] m_wknDir = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    int[] m_wknDirDead = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 }; //壊された時の弱点格納場所

    /// <summary>
    /// m_isWknDmg is set when a held direction is hit, and both flags are cleared at the start of
    /// each lottery.
    /// </summary>
    bool m_isWknDmg = false;
    bool m_isLottery = false;

    /// <summary>
    /// 0 until the constructor sees a Normal or Large unit. Every slot loop is bounded by it.
    /// </summary>
    int m_wknMax = 0;
    bool m_isDead = false;

    /// <summary>
    /// Indexed by CmnDir value and rebound by UpdateUnitData to the Normal or Large set on the UI
    /// root.
    /// </summary>
    GameObject[] m_wknMarkUI = new GameObject[16];

    List<GameUtility.CmnDir> m_newDirList = new List<GameUtility.CmnDir>();

    /// <summary>
    /// Filled by SetWeaknessDir and drained by updateHideView. While a direction has an entry with
    /// wait left, weaknessMarkShow returns early for it.
    /// </summary>
    List<stViewWait> m_hideView = new List<stViewWait>();
}
