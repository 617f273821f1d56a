/*
 * Works out, for one turn and one selected field square, which attacks will happen, and sorts them
 * into result collections that callers read through the properties. Judge clears every result,
 * then scans the field outward from the selection so that each unit is judged once. It builds a
 * JudgeInfo for each unit that has attackers and splits these by attacker count and size into
 * combo, normal or cross-counter handling. Large units of the acting side then look for targets in
 * eight directions, and every reflect hit found along the way is grouped by the reflecting unit.
 * JudgedUnit and reflectJudgeQue are working state shared across these steps, so their order
 * inside Judge matters.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameJudgeHelper {
    #region member
    /// <summary>
    /// Field and unit lookup source for every judge step; only Build sets it, and Judge uses it at
    /// once, so it must not be null.
    /// </summary>
    UnitRootController unitRoot;

    /*
    * normal(non large) attack.
    */
    System.Collections.Generic.Queue<int> normalKeyQue = new System.Collections.Generic.Queue<int>();
    /// <summary>
    /// Normal-size attacks grouped by attacker Uid; normalKeyQue holds each Uid once in first-seen
    /// order, since Dictionary enumeration order is not promised. E.g. attacker 100 hitting A and
    /// then B gives normalQue[100] = [A's info, B's info] and normalKeyQue = [100].
    /// </summary>
    Dictionary<int, List<JudgeInfo>> normalQue = new Dictionary<int, List<JudgeInfo>>(UnityUtility.IntComparer);

    /*
    * normal(non large) attack by reflect job
    *
    * etc) 100 use pruton ability. (one turn only)
    * a. 100(self) large attack to 200(enemy) in BR area.
    * b. 200(enemy) normal attack to 100(self) ... reflect in FL area.
    * below, this mean reflect damage to 200.
    */
    Queue<JudgeInfo> reflectJudgeQue = new Queue<JudgeInfo>();
    /// <summary>
    /// reflectJudgeQue above is staging: ReflectRangeJudge fills it during both the scan and the
    /// large pass, and Judge drains it into reflectQue grouped by the reflecting unit's Uid, with
    /// reflectKeyQue keeping first-seen key order as for the normal queues.
    /// </summary>
    System.Collections.Generic.Queue<int> reflectKeyQue = new System.Collections.Generic.Queue<int>();
    Dictionary<int, List<JudgeInfo>> reflectQue = new Dictionary<int, List<JudgeInfo>>(UnityUtility.IntComparer);

    /*
    * CrossCounter
    * way to defend-attack
    * 200 normal attack to 100 large...and 100 have one turn counter.
    * and 100 can freely choose to counter.
    */
    System.Collections.Generic.Queue<int> crossCounterKeyQue = new System.Collections.Generic.Queue<int>();
    /// <summary>
    /// Same Uid-keyed list plus key-order pattern as normalQue; reset at the start of every Judge
    /// call.
    /// </summary>
    System.Collections.Generic.Dictionary<int, List<JudgeInfo>> crossCounterQue = new System.Collections.Generic.Dictionary<int, List<JudgeInfo>>(UnityUtility.IntComparer);

    /*
    * large attack.
    * most special..
    */
    System.Collections.Generic.Queue<StLargeJudge> largeQue = new System.Collections.Generic.Queue<StLargeJudge>();

    /*
    * special attack... to be second battle.
    */
    Queue<JudgeInfo> comboQue = new Queue<JudgeInfo>();

    /*
    * counter list 
    */
    public class CounterJugeInfo{
        public System.Collections.Generic.List<JudgeInfo> counter; 
        public Queue<JudgeInfo> comboQue;

        /// <summary>
        /// Both collections start empty here, so holders can add to them without null checks.
        /// </summary>
        public CounterJugeInfo() {
            this.counter = new System.Collections.Generic.List<JudgeInfo>();
            this.comboQue = new Queue<JudgeInfo>();
        }
    };
    /// <summary>
    /// Cleared with the other results in every Judge call, so entries never carry over to the next
    /// judgement.
    /// </summary>
    List<CounterJugeInfo> counterJugeInfoList = new List<CounterJugeInfo>();

    /*
    * Combo attack
    */
    Queue< System.Collections.Generic.List<JudgeInfo> > crossCounterComboQue = new Queue< System.Collections.Generic.List<JudgeInfo> >();

    /*
    * work queue.
    */
    Queue<JudgeInfo> judgeQue = new Queue<JudgeInfo>();

    /// <summary>
    /// Units already judged in this call, keyed by Uid. A large unit fills several squares, so this
    /// stops the scan from building more than one JudgeInfo for it; LargeAttackJudge also skips any
    /// defender still listed here.
    /// </summary>
    Dictionary<int, UnitController> JudgedUnit = new Dictionary<int, UnitController>(UnityUtility.IntComparer);

    /// <summary>
    /// Maps a cell of a 3x3 range table to a direction: the first index is the column (0 = top),
    /// the second is the row (0 = left), and the centre is None. E.g. [0,2] gives TR and [2,1]
    /// gives B.
    /// </summary>
    private readonly GameUtility.MoveDir[,] tbl_GetAttackDir = {
        { GameUtility.MoveDir.TL, GameUtility.MoveDir.T,    GameUtility.MoveDir.TR },
        { GameUtility.MoveDir.L,  GameUtility.MoveDir.None, GameUtility.MoveDir.R  },
        { GameUtility.MoveDir.BL, GameUtility.MoveDir.B,    GameUtility.MoveDir.BR }
    };
    #endregion  

    /// <summary>
    /// Private so that instances come only from Build, which sets unitRoot.
    /// </summary>
    private GameJudgeHelper() { }
    #region interface

    /// <summary>
    /// Binds the helper to one UnitRootController; every later Judge call reads that controller and
    /// resets its CounterPhase.
    /// </summary>
    public static GameJudgeHelper Build(UnitRootController _unitRoot ) {
        var build = new GameJudgeHelper();
        build.unitRoot = _unitRoot;
        return build;
    }
    /// <summary>
    /// The properties hand out the live collections, not copies, so their contents change on the
    /// next Judge call.
    /// </summary>
    public System.Collections.Generic.Queue<int> NormalKeyQue { get { return normalKeyQue; } }
    public Dictionary<int, List<JudgeInfo>> NormalQue { get { return normalQue; } }

    public System.Collections.Generic.Queue<int> ReflectKeyQue { get { return reflectKeyQue; } }
    public Dictionary<int, List<JudgeInfo>> ReflectQue { get { return reflectQue; } }

    public System.Collections.Generic.Queue<int> CrossCounterKeyQue { get { return crossCounterKeyQue; } }
    public System.Collections.Generic.Dictionary<int, List<JudgeInfo>> CrossCounterQue { get { return crossCounterQue; } }

    public System.Collections.Generic.Queue<StLargeJudge> LargeQue { get { return largeQue; } }

    public System.Collections.Generic.Queue<JudgeInfo> ComboQue { get { return comboQue; } }

    public System.Collections.Generic.List<CounterJugeInfo> CounterJugeInfoList { get { return counterJugeInfoList; } }

    public System.Collections.Generic.Queue<System.Collections.Generic.List<JudgeInfo>> CrossCounterComboQue { get { return crossCounterComboQue; } }

    /// <summary>
    /// Runs one full judgement around (selectCol, selectRow) for the side whose turn it is,
    /// replacing all results from the previous call. A negative coordinate leaves every result
    /// empty. Coordinates past the field edge are not checked here and would overrun the judgeCheck
    /// grid in AttackJudge.
    /// </summary>
    public void Judge(GameUtility.UnitStand currentTurn, int selectCol, int selectRow) {

        // init
        judgeQue.Clear();
        normalKeyQue.Clear();
        normalQue.Clear();
        largeQue.Clear();
        comboQue.Clear();
        crossCounterKeyQue.Clear();
        crossCounterQue.Clear();
        reflectKeyQue.Clear();
        reflectQue.Clear();

        reflectJudgeQue.Clear();

        JudgedUnit.Clear();
        counterJugeInfoList.Clear();
        crossCounterComboQue.Clear();
        // CounterPhase is reset before the selection check, so even a call with no selection
        // leaves the controller with no counter phase.
        unitRoot.CounterPhase = UnitRootController.CounterPhaseType.None;

        // no select
        if (selectCol < 0 || selectRow < 0) {
            return;
        }

        // atk(a.skill) judge
        this.AttackJudge(currentTurn, selectCol, selectRow);

        // normal atk(proc) judge
        while (judgeQue.Count > 0) {
            // Entries are sorted by attacker count: more than one attacker goes to comboQue, one
            // normal-size attacker goes to normalQue, and one larger attacker goes to the
            // cross-counter handling. An entry with no attackers matches no branch and is dropped.
            var pop = judgeQue.Dequeue();
            if (pop.attackers.Count > 1) {
                //special skill
                this.comboQue.Enqueue(pop);
            } else

            if (pop.attackers.Count == 1 ) {
                var attacker = pop.attackers[0].attacker;
                if (UnityUtility.isNormal(attacker.Size)) {
                    if (normalQue.ContainsKey(attacker.Uid)) {
                        normalQue[attacker.Uid].Add(pop);                       
                    } else {
                        var list = new System.Collections.Generic.List<JudgeInfo>();
                        list.Add(pop);
                        normalQue.Add(attacker.Uid, list);
                        this.normalKeyQue.Enqueue(attacker.Uid);
                    }
                } else {
                    /*
                    * hmm, this is big ... CROSS COUNTER.
                    * 200 normal atk to 100 large, noting 100 large have one turn counter.
                    * and 100 large can select counter or nothing.
                    */
                    {
                        // Cross counter: the defender is removed from JudgedUnit, which makes it a
                        // possible target again in LargeAttackJudge. Every reflect entry it has
                        // queued so far is dropped by rebuilding reflectJudgeQue without entries
                        // whose reflecting unit is that defender. Only entries queued before this
                        // point are filtered; those the large pass adds later stay.
                        int refleEnqueUids = pop.defender.Uid;
                        JudgeInfo[] pops = reflectJudgeQue.ToArray();
                        reflectJudgeQue.Clear();
                        for (int i = 0; i < pops.Length; i++) {
                            if (pops[i].attackers[0].attacker.Uid == refleEnqueUids) {
                                continue;
                            }
                            reflectJudgeQue.Enqueue(pops[i]);
                        }
                        JudgedUnit.Remove(refleEnqueUids);
                    }
                }
            }
        }

        // large atk judge
        this.LargeAttackJudge(currentTurn);

        // atk reflect judge
        while (reflectJudgeQue.Count > 0) {
            // Drained only after LargeAttackJudge, because ReflectRangeJudge calls from the large
            // pass also add to reflectJudgeQue. The key is the reflecting unit (attackers[0]), so
            // several hits by one unit land in one list.
            var pop = reflectJudgeQue.Dequeue();
            var attacker = pop.attackers[0].attacker;
            if (this.reflectQue.ContainsKey(attacker.Uid)) {
                reflectQue[attacker.Uid].Add(pop);
            } else {
                var list = new System.Collections.Generic.List<JudgeInfo>();
                list.Add(pop);
                reflectQue.Add(attacker.Uid, list);
                reflectKeyQue.Enqueue(attacker.Uid);
            }
        }
        // リフレクトで攻撃予定がセットされた場合に、コンボカウンターを初期化
        if (reflectKeyQue.Count > 0) {
            AwakenComboCounter.InitComboCounter(unitRoot, UnityUtility.GetReverse(currentTurn));
        }
    }
    #endregion

    #region attack judge
    /// <summary>
    /// Visits the selected square first, then rings of growing Chebyshev distance around it, so
    /// nearer units are judged before farther ones. For a large unit, the first of its squares
    /// reached is the one passed to ReflectRangeJudge, since JudgedUnit blocks the rest. The ring
    /// limit max(F_COL, F_ROW) - 1 reaches every square from any start, so every unit on the field
    /// ends up in JudgedUnit.
    /// </summary>
    void AttackJudge(GameUtility.UnitStand stand, int selectCol, int selectRow) {

        // Marks visited squares; each ring loop walks the whole (2i+1)-wide square, and this skips
        // the inner part already done by earlier rings.
        bool[,] judgeCheck = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];

        // select square
        AttackJudgeExec(selectCol, selectRow, stand);
        judgeCheck[selectCol, selectRow] = true;

        // around square
        int maxSize = Mathf.Max(GamePlayManager.F_COL, GamePlayManager.F_ROW);
        // E.g. selecting (2,3): i = 1 visits (1,2), (1,3), (1,4), (2,2), (2,4), (3,2), (3,3),
        // (3,4) in that order, then i = 2 adds the next ring; squares off the field are skipped.
        for (int i = 1; i < maxSize; i++) {
            for (int j = -i; j <= i; j++) {
                for (int k = -i; k <= i; k++) {
                    int nextCol = selectCol + j;
                    int nextRow = selectRow + k;

                    if (nextCol < 0 || nextRow < 0 || nextCol >= GamePlayManager.F_COL || nextRow >= GamePlayManager.F_ROW) {
                        continue;
                    }

                    if (judgeCheck[nextCol, nextRow]) {
                        continue;
                    }

                    this.AttackJudgeExec(nextCol, nextRow, stand);
                    judgeCheck[nextCol, nextRow] = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds one JudgeInfo for the unit on (col, row) holding every attacker that targets it. Each
    /// AttackUnit is rebuilt to add the reflect result, the unit's stun state and the awaken-arrow
    /// flag. Empty squares and units judged before are skipped.
    /// </summary>
    void AttackJudgeExec(int col, int row, GameUtility.UnitStand stand) {
        var unit = unitRoot.GetUnitController(col, row);
        if (unit == null) {
            return;
        }

        if (this.JudgedUnit.ContainsKey(unit.Uid)) {
            return;
        }

        // Marked before GetAttackUnits, even when nothing attacks the unit, so a unit without
        // attackers is also out of reach for LargeAttackJudge.
        this.JudgedUnit[unit.Uid] = unit;

        // move
        var units = unitRoot.GetAttackUnits(unit, stand);

        // move unit has multi attack. so atk judge.
        if (units.Count > 0) {
            var judgeInfo = new JudgeInfo(unit);

            for(int i = 0; i < units.Count; i++) {
                AttackUnit pop = units[i];
                // Checks whether this unit's own range reaches the attacker; the call also queues
                // any reflect attack, and its result is stored in the rebuilt AttackUnit.
                var attacker_OK = this.ReflectRangeJudge(unit, col, row, pop.attacker.Uid, pop.dir);

                // focus up arrow only.
                var OK_AW = pop.attacker.isAwaken && pop.attacker.IsAwakenArrow(pop.dir);
                var calcAtkUnit = new AttackUnit(pop.attacker, pop.dir, pop.fixedDir, pop.index, pop.targetIndex, attacker_OK, unit.IsStun, pop.dmgDir, OK_AW);

                judgeInfo.AttachAttacker(calcAtkUnit);
            }

            this.judgeQue.Enqueue(judgeInfo);
        }
    }

    #endregion

    #region largeattack judg
    /// <summary>
    /// Shape shared by the eight direction checks, so LargeAttackJudge can run them from one array.
    /// </summary>
    delegate void LargeAttackAction(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn);

    /// <summary>
    /// Lets each large unit of the acting side that has AttackOK set try its eight directions in
    /// the order T, B, L, R, TL, TR, BL, BR, which is also the order their StLargeJudge entries
    /// reach largeQue. Because the scan has already put every field unit in JudgedUnit, only
    /// defenders freed by the cross-counter branch can be hit here.
    /// </summary>
    void LargeAttackJudge(GameUtility.UnitStand currentTurn) {

        var large = UnityUtility.isPlayer(currentTurn) ? unitRoot.GetPlayerUnits(false, false) : unitRoot.GetEnemyUnits(false, false);
        for (int i = 0 ; i < large.Count ; i ++) {
            var pop = large[i];
            if (UnityUtility.isNotLarge(pop.Size)) {
                continue;
            }

            if (!pop.AttackOK) {
                continue;
            }

            // 1. distinguish small and large atk range in one unit.
            // 2. supporting innormal layout of ally unit.
            var s = unitRoot.GetIndexFromUid(pop.Uid, false);

            // The direction checks treat (s.col, s.row) as the top-left of a 2x2 body covering
            // s.col..s.col+1 and s.row..s.row+1, and take all their target offsets from that
            // corner.
            var requestAction = new LargeAttackAction[]{
                this.LargeAttackJudge4T,
                this.LargeAttackJudge4B,
                this.LargeAttackJudge4L,
                this.LargeAttackJudge4R,
                this.LargeAttackJudge4TL,
                this.LargeAttackJudge4TR,
                this.LargeAttackJudge4BL,
                this.LargeAttackJudge4BR,
            };

            foreach(var action in requestAction) {
                if (action != null) {
                    action.Invoke(pop, s.col, s.row, currentTurn);
                }
            }
        }
    }

    // TL attack to 
    void LargeAttackJudge4TL(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {
        // Each direction first reads its AtkRange cell (same layout as tbl_GetAttackDir) and does
        // nothing when the value is below 1. TL has a single target, diagonal to the top-left
        // corner. The index passed to AttachDefender names the attacker cell next to the target: 0
        // top-left, 1 top-right, 2 bottom-left, 3 bottom-right.
        if (attacker.AtkRange[0, 0] < 1) {
            return;
        }

        var nextCol = col - 1;
        var nextRow = row - 1;

        if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
            return;
        }

        var unit = unitRoot.GetUnitController(nextCol, nextRow);
        if (unit == null) {
            return;
        }

        // stand attack only
        if (unit.Stand == currentTurn) {
            return;
        }

        if (unit.Dead || unit.Grave) {
            return;
        }

        // Since JudgedUnit holds every unit the scan reached except cross-counter defenders, this
        // check is what limits large attacks to those defenders.
        if (this.JudgedUnit.ContainsKey(unit.Uid)) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.TL);
        judgeInfo.AttachDefender(unit, 0, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.TL));

        // Diagonals add at most one defender; the entry is queued only when AttachDefender has
        // left at least one.
        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }

    }

    // T attack to 
    void LargeAttackJudge4T(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {

        // T covers the two squares above the top edge, (col-1,row) and (col-1,row+1), and i
        // doubles as the attacker cell index, 0 then 1. A large defender covering both squares is
        // attached once for each square.
        if (attacker.AtkRange[0, 1] < 1) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.T);
        for (int i = 0; i < 2; i++) {
            var nextCol = col - 1;
            var nextRow = row + i;

            if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
                continue;
            }

            var unit = unitRoot.GetUnitController(nextCol, nextRow);
            if (unit == null) {
                continue;
            }

            // stand attack only
            if (unit.Stand == currentTurn) {
                continue;
            }

            if (unit.Dead || unit.Grave) {
                continue;
            }

            if (this.JudgedUnit.ContainsKey(unit.Uid)) {
                continue;
            }

            judgeInfo.AttachDefender(unit, i, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.T));
        }

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }
    }

    // TR attack to
    void LargeAttackJudge4TR(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {

        // TR targets (col-1,row+2), diagonal to top-right cell 1.
        if (attacker.AtkRange[0, 2] < 1) {
            return;
        }

        var nextCol = col - 1;
        var nextRow = row + 2;

        if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
            return;
        }

        var unit = unitRoot.GetUnitController(nextCol, nextRow);
        if (unit == null) {
            return;
        }

        // stand attack only
        if (unit.Stand == currentTurn) {
            return;
        }

        if (unit.Dead || unit.Grave) {
            return;
        }

        if (this.JudgedUnit.ContainsKey(unit.Uid)) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.TR);
        judgeInfo.AttachDefender(unit, 1, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.TR));

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }
    }

    // L attack to 
    void LargeAttackJudge4L(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {

        // L covers (col,row-1) and (col+1,row-1), the squares left of cells 0 and 2, hence index 0
        // or 2.
        if (attacker.AtkRange[1, 0] < 1) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.L);
        for (int i = 0; i < 2; i++) {
            var nextCol = col + i;
            var nextRow = row - 1;

            if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
                continue;
            }

            var unit = unitRoot.GetUnitController(nextCol, nextRow);
            if (unit == null) {
                continue;
            }

            // stand attack only
            if (unit.Stand == currentTurn) {
                continue;
            }

            if (unit.Dead || unit.Grave) {
                continue;
            }

            if (this.JudgedUnit.ContainsKey(unit.Uid)) {
                continue;
            }

            judgeInfo.AttachDefender(unit, i == 0 ? 0 : 2, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.L));
        }

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }
    }

    // R atk->
    void LargeAttackJudge4R(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {
        // R covers the squares right of cells 1 and 3: (col,row+2) and (col+1,row+2).
        if (attacker.AtkRange[1, 2] < 1) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.R);
        for (int i = 0; i < 2; i++) {
            var nextCol = col + i;
            var nextRow = row + 2;

            if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
                continue;
            }

            var unit = unitRoot.GetUnitController(nextCol, nextRow);
            if (unit == null) {
                continue;
            }

            // stand attack only
            if (unit.Stand == currentTurn) {
                continue;
            }

            if (unit.Dead || unit.Grave) {
                continue;
            }

            if (this.JudgedUnit.ContainsKey(unit.Uid)) {
                continue;
            }

            judgeInfo.AttachDefender(unit, i == 0 ? 1 : 3, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.R));
        }

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }

    }

    // BL attack to 
    void LargeAttackJudge4BL(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {

        // BL targets (col+2,row-1), diagonal to bottom-left cell 2.
        if (attacker.AtkRange[2, 0] < 1) {
            return;
        }

        var nextCol = col + 2;
        var nextRow = row - 1;

        if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
            return;
        }

        var unit = unitRoot.GetUnitController(nextCol, nextRow);
        if (unit == null) {
            return;
        }

        // stand attack only
        if (unit.Stand == currentTurn) {
            return;
        }

        if (unit.Dead || unit.Grave) {
            return;
        }

        if (this.JudgedUnit.ContainsKey(unit.Uid)) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.BL);
        judgeInfo.AttachDefender(unit, 2, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.BL));

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }

    }

    // B attack to 
    void LargeAttackJudge4B(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {
        // B covers the squares below cells 2 and 3: (col+2,row) and (col+2,row+1).
        if (attacker.AtkRange[2, 1] < 1) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.B);
        for (int i = 0; i < 2; i++) {
            var nextCol = col + 2;
            var nextRow = row + i;

            if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
                continue;
            }

            var unit = unitRoot.GetUnitController(nextCol, nextRow);
            if (unit == null) {
                continue;
            }

            // stand attack only
            if (unit.Stand == currentTurn) {
                continue;
            }

            if (unit.Dead || unit.Grave) {
                continue;
            }

            if (this.JudgedUnit.ContainsKey(unit.Uid)) {
                continue;
            }

            judgeInfo.AttachDefender(unit, i == 0 ? 2 : 3, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.B));
        }

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }
    }

    // BR atk
    void LargeAttackJudge4BR(UnitController attacker, int col, int row, GameUtility.UnitStand currentTurn) {
        // BR targets (col+2,row+2), diagonal to bottom-right cell 3.
        if (attacker.AtkRange[2, 2] < 1) {
            return;
        }

        var nextCol = col + 2;
        var nextRow = row + 2;

        if (!GamePlayManager.IsInArea(nextCol, nextRow)) {
            return;
        }

        var unit = unitRoot.GetUnitController(nextCol, nextRow);
        if (unit == null) {
            return;
        }

        // stand attack only
        if (unit.Stand == currentTurn) {
            return;
        }

        if (unit.Dead || unit.Grave) {
            return;
        }

        if (this.JudgedUnit.ContainsKey(unit.Uid)) {
            return;
        }

        var judgeInfo = new StLargeJudge(attacker, GameUtility.MoveDir.BR);
        judgeInfo.AttachDefender(unit, 3, ReflectRangeJudge(unit, nextCol, nextRow, attacker.Uid, GameUtility.MoveDir.BR));

        if (judgeInfo.defenders.Count > 0) {
            this.largeQue.Enqueue(judgeInfo);
        }
    }
    #endregion

    #region reflect-judge
    /// <summary>
    /// Checks whether refUnit, standing on (refCol, refRow), reaches unit atkUid with its own 3x3
    /// range tables, one per body cell: one for normal size, four for large. Every hit queues a
    /// reflect JudgeInfo when refUnit.CounterOK is set. The result is false once any hit is not
    /// excused by sleep or OkSurprise, and true otherwise, including when nothing reaches the
    /// attacker. It does not stop at the first hit, so all reflect entries are still queued.
    /// </summary>
    bool ReflectRangeJudge(UnitController refUnit, int refCol, int refRow, int atkUid, GameUtility.MoveDir atkDir) {
        int range = UnityUtility.isNormal(refUnit.Size) ? 1 : 4;
        var index = unitRoot.GetUnitIndex(refCol, refRow);

        // subtbl turns a cell index into the step back to the top-left cell: index 1 is one row
        // right of it, 2 is one column down, and 3 is both. E.g. refRow 5 with index 1 gives
        // baseRow 4.
        int[,] subtbl = { { 0, 0 }, { 0, -1 }, { -1, 0 }, { -1, -1 } };
        var baseCol = refCol + subtbl[index, 0];
        var baseRow = refRow + subtbl[index, 1];

        bool OK = true;
        /*
        *  refleck range judge. surround me.
        */
        for (int i = 0; i < range; i++) {
            var tbl = refUnit.GetAtkRange(i);
            // Subtracting the same table moves from the top-left cell to cell i; e.g. i = 3 gives
            // (baseCol+1, baseRow+1).
            var nextBaseCol = baseCol - subtbl[i, 0];
            var nextBaseRow = baseRow - subtbl[i, 1];

            //　range
            for (int col = 0; col < 3; col++) {
                for (int row = 0; row < 3; row++) {
                    var tblVal = tbl[col, row];

                    // Negative values are skipped; otherwise the value is the distance along that
                    // cell's direction. E.g. tbl[0,1] = 2 looks two squares straight up, tbl[2,2]
                    // = 1 looks one square diagonally down-right, and 0 looks at the cell itself.
                    if (tblVal < 0) {
                        continue;
                    }

                    var nextCol = nextBaseCol + (col - 1) * tblVal;
                    var nextRow = nextBaseRow + (row - 1) * tblVal;

                    if (nextCol < 0 || nextCol >= GamePlayManager.F_COL || nextRow < 0 || nextRow >= GamePlayManager.F_ROW) {
                        continue;
                    }

                    var unit = unitRoot.GetUnitController(nextCol, nextRow);
                    if (unit == null) {
                        continue;
                    }

                    // Only a square holding the attacker counts; any other unit found in range is
                    // ignored.
                    if (unit.Uid != atkUid) {
                        continue;
                    }

                    /*
                    *  is OK ? atk my self.
                    */
                    if (refUnit.CounterOK) {
                        // The entry is built on the original attacker with refUnit attached as the
                        // attacking side, so the roles are swapped for the reflect.
                        var jdgInfo = new JudgeInfo(unit);

                        int targetCol = nextCol;
                        int targetRow = nextRow;

                        // reflect target pos
                        int targetIndex = index;

                        //　focus only large reflect target.
                        if (UnityUtility.isLarge(refUnit.Size)) {

                            // For a large refUnit, the hit counts only when one step from the
                            // attacker's square in atkDir lands on refUnit itself; targetIndex
                            // then becomes the refUnit cell on that square. E.g. with atkDir TL
                            // and the attacker found at (4,4), refUnit must be on (3,3). Otherwise
                            // the hit is skipped by continue, which also skips the OK check below.
                            var dirCol = nextCol;
                            var dirRow = nextRow;

                            switch (atkDir) {
                                case GameUtility.MoveDir.TL:
                                    dirCol--;
                                    dirRow--;
                                    break;

                                case GameUtility.MoveDir.T:
                                    dirCol--;
                                    break;

                                case GameUtility.MoveDir.TR:
                                    dirCol--;
                                    dirRow++;
                                    break;

                                case GameUtility.MoveDir.L:
                                    dirRow--;
                                    break;

                                case GameUtility.MoveDir.R:
                                    dirRow++;
                                    break;

                                case GameUtility.MoveDir.BL:
                                    dirCol++;
                                    dirRow--;
                                    break;

                                case GameUtility.MoveDir.B:
                                    dirCol++;
                                    break;

                                case GameUtility.MoveDir.BR:
                                    dirCol++;
                                    dirRow++;
                                    break;

                                default:
                                    break;
                            }

                            targetCol = dirCol;
                            targetRow = dirRow;

                            var dirUnit = unitRoot.GetUnitController(dirCol, dirRow);
                            if (dirUnit == null) {
                                continue;
                            }

                            if (dirUnit.Uid == refUnit.Uid) {
                                targetIndex = unitRoot.GetUnitIndex(dirCol, dirRow);
                            } else {
                                continue;
                            }
                        }

                        GameUtility.CmnDir reflectDmgDir = GameUtility.CmnDir.None;

                        /*
                        *  aw combo can use skill.
                        *  normal atk is non move and don't challenge.
                        */
                        int awIndex = unitRoot.AwGetContainerIndex(targetCol, targetRow);
                        // A result of -1 from AwGetContainerIndex leaves reflectDmgDir at None.
                        if (awIndex != -1) {
                            reflectDmgDir = UnitRootController.AwDamageRangeJudge(refUnit, refCol, refRow, targetCol, targetRow, awIndex, unit, awIndex);
                        }

                        var OK_AW = refUnit.isAwaken && refUnit.IsAwakenArrow(GetAttackDir(col, row));
                        // The direction comes from this range table cell via GetAttackDir, not
                        // from atkDir; atkDir is passed as well, along with the attacker's cell
                        // index on the hit square from GetUnitIndex.
                        var calcAtkUnit = new AttackUnit(refUnit, GetAttackDir(col, row), atkDir, targetIndex, unitRoot.GetUnitIndex(nextCol, nextRow), reflectDmgDir, OK_AW);

                        jdgInfo.AttachAttacker(calcAtkUnit);
                        this.reflectJudgeQue.Enqueue(jdgInfo);
                    }

                    // Runs for every hit that gets this far, whether or not CounterOK queued a
                    // reflect: a sleeping refUnit or a direction OkSurprise accepts keeps OK, and
                    // anything else clears it for the rest of the call.
                    if (refUnit.IsSleep || this.OkSurprise(atkDir, col, row)) {
                        // wait.
                    } else {
                        OK = false;
                    }
                }
            }
        }

        return OK;
    }

    /// <summary>
    /// refCol and refRow are a 3x3 range table cell, not field squares. Returns false when that
    /// cell's direction from GameUtility.GetDir points back against atkDir: for a straight atkDir
    /// only the exact opposite, for a diagonal the opposite diagonal and its two straight
    /// neighbours. E.g. atkDir TR rejects B, L and BL, while atkDir L rejects only R. Any other
    /// atkDir, such as None, returns true.
    /// </summary>
    bool OkSurprise(GameUtility.MoveDir atkDir, int refCol, int refRow) {
        GameUtility.MoveDir refAtkDir = GameUtility.GetDir(refCol, refRow);

        if (atkDir == GameUtility.MoveDir.TL) {
            if (refAtkDir == GameUtility.MoveDir.B || refAtkDir == GameUtility.MoveDir.R || refAtkDir == GameUtility.MoveDir.BR) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.T) {
            if (refAtkDir == GameUtility.MoveDir.B ) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.TR) {
            if (refAtkDir == GameUtility.MoveDir.B || refAtkDir == GameUtility.MoveDir.L || refAtkDir == GameUtility.MoveDir.BL) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.L) {
            if (refAtkDir == GameUtility.MoveDir.R) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.R) {
            if (refAtkDir == GameUtility.MoveDir.L) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.BL) {
            if (refAtkDir == GameUtility.MoveDir.T || refAtkDir == GameUtility.MoveDir.R || refAtkDir == GameUtility.MoveDir.TR) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.B) {
            if (refAtkDir == GameUtility.MoveDir.T) {
                return false;
            }
        }

        if (atkDir == GameUtility.MoveDir.BR) {
            if (refAtkDir == GameUtility.MoveDir.T || refAtkDir == GameUtility.MoveDir.L || refAtkDir == GameUtility.MoveDir.TL) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Valid only for col and row from 0 to 2, the range table cells.
    /// </summary>
    GameUtility.MoveDir GetAttackDir(int col, int row) {
        return this.tbl_GetAttackDir[col, row];
    }
    #endregion
}
