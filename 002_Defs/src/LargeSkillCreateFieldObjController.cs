//*************************************************************
// 大魔法：設置型トラップ等を設置する.
//*************************************************************
using System.Collections;
using System.Collections.Generic;

/// <summary>特技コントローラー.</summary>
public class LargeSkillCreateFieldObjController : SkillController
{
    private static string TAG = "LargeSkillCreateFieldObjController";

    // 画面揺れ.
    private const float fieldShakePower = 20.0f;
    /// <summary>
    /// The shake lasts 0.5 seconds at power 20, and the timer below is compared against the same
    /// duration.
    /// </summary>
    private const float fieldShakeTime = 0.5f;

    /// <summary>処理開始までのウェイト値.</summary>
    private float delayTime = 0.3f;
    // スタンプ属性.
    private bool isStompType = false;
    /// <summary>
    /// The timer starts at the full duration, which Update reads as no shake running.
    /// </summary>
    private float fieldShakeTimer = fieldShakeTime;
    // 配置成功位置リスト.
    private List<GameUtility.Number2> createPos = new List<GameUtility.Number2>();
    /// <summary>
    /// DoAction fills both lists. createPos gets empty cells, and overwritePos gets cells holding
    /// an object of the same stomp kind. CreateAction draws from both lists and removes each cell
    /// it uses.
    /// </summary>
    private List<GameUtility.Number2> overwritePos = new List<GameUtility.Number2>();

    /// <summary>
    /// Advances the shake timer each frame while it is below fieldShakeTime. Once the timer reaches
    /// the duration, StopFieldShake runs every frame and keeps the timer pinned there.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // 画面揺れ.
        if (this.fieldShakeTimer < fieldShakeTime)
        {
            // Example: at 60 frames a second the timer passes 0.5 after about 30 frames, and the
            // next Update stops the shake.
            this.fieldShakeTimer += UnityEngine.Time.deltaTime;
        }
        else
        {
            StopFieldShake();
        }
    }
    /// <summary>
    /// Stops any running shake first, so a second call restarts the timer and the shake from zero
    /// instead of stacking them. Without fieldRoot nothing starts and no sound plays.
    /// </summary>
    private void PlayFieldShake()
    {
        StopFieldShake();
        if (this.fieldRoot != null)
        {
            this.fieldShakeTimer = 0;
            // The arguments are the duration and then the power.
            this.fieldRoot.StartShake(fieldShakeTime, fieldShakePower);
            SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.FieldShake));
        }
    }
    /// <summary>
    /// Resets the timer to the full duration so that Update treats the shake as over. Nothing
    /// changes when fieldRoot is null.
    /// </summary>
    private void StopFieldShake()
    {
        if (this.fieldRoot != null)
        {
            this.fieldRoot.StopShake();
            this.fieldShakeTimer = fieldShakeTime;
        }
    }
    /// <summary>
    /// 画面揺れが終了するまで待つ.
    /// </summary>
    protected IEnumerator FinishAfterFieldShake()
    {
        // Waits one frame at a time while fieldRoot reports a shake, capped at 2 seconds, and then
        // finishes. A null fieldRoot, or no shake running, finishes on the first check.
        float elapsedTime = 0.0f;
        float maxWaitTime = 2.0f;
        while (this.fieldRoot != null &&
               this.fieldRoot.IsShaking() &&
               elapsedTime < maxWaitTime)
        {
            yield return null;
            // Time is added after each yield, so the cap counts only frames that were actually
            // waited.
            elapsedTime += UnityEngine.Time.deltaTime;
        }

        this.Finish(true);
    }

    /// <summary>
    /// Starts a cast. It clears both position lists and records whether the object id in prm2 is a
    /// stomp type. It then schedules InitPlayAction after 0.3 seconds, or at once for a secondary
    /// cast.
    /// </summary>
    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        base.Play(m, param);

        // The lists must be empty before the pattern methods refill them. Otherwise cells from the
        // previous cast would be placed again.
        this.createPos.Clear();
        this.overwritePos.Clear();
        // This flag decides in DoAction which occupied cells may be overwritten.
        isStompType = FieldObjController.IsStompType((GameUtility.FieldObject)this.model.prm2);

        // 補助特技以外ならモーション指定.
        if (!this.secondary) this.handler.PlayLargeSkillAnimation(true);

        // 補助特技なら一瞬で処理を開始する.
        this.delayTime = (this.secondary) ? 0.0f : 0.3f;
        StartCoroutine(InitPlayAction(this.model.cid, this.delayTime));
    }
    /// <summary>
    /// Places objects from the collected cells, then waits for the shake to end before finishing.
    /// </summary>
    protected override void PlayAction(float _param)
    {
        base.PlayAction(0.0f);

        // 設置
        CreateAction();

        // 画面揺れ終了後に終了する
        StartCoroutine(this.FinishAfterFieldShake());
    }
    /// <summary>
    /// Parameter layout: prm1 is how many objects to place and prm2 is the object id. prm3 to prm5
    /// are passed on to SetSkillFieldObject.
    /// </summary>
    private void CreateAction()
    {
        // 発動数.
        var createNum = this.model.prm1;
        var id = (GameUtility.FieldObject)this.model.prm2;
        int prm1 = this.model.prm3;
        int prm2 = this.model.prm4;
        int prm3 = this.model.prm5;
        // 設置数.
        var max = 0;

        // ランダムに座標設定する.
        LotAndCreateFieldObject(id, prm1, prm2, prm3, this.createPos, createNum, ref max);
        // Overwrite cells only supply the count left over after the empty cells, because max is
        // shared by ref. Example: createNum 3 with 2 empty cells and 4 overwrite cells places 2
        // objects on empty cells and 1 on an overwrite cell, giving max 3.
        LotAndCreateFieldObject(id, prm1, prm2, prm3, this.overwritePos, createNum, ref max);

        // 画面揺れ.
        if (max > 0)
        {
            // No shake runs when nothing was placed, for example when createNum is 0 or both lists
            // are empty.
            PlayFieldShake();
        }
    }

    /// <summary>
    /// 候補位置からランダムに選んで設置物を配置する.
    /// </summary>
    private void LotAndCreateFieldObject(GameUtility.FieldObject id, int prm1, int prm2, int prm3,
        List<GameUtility.Number2> pos, int createNum, ref int createCount)
    {
        // Places objects until pos is empty or createCount reaches createNum. createCount carries
        // over between calls, so a later call may place nothing.
        while (pos.Count > 0 && createCount < createNum)
        {
            // ランダムに座標設定する.
            var lot = Mathfx.Range(Mathfx.Rkey.BossSkill, 0, pos.Count);
            // lot indexes pos, and the chosen cell is removed after placement, so no cell is
            // picked twice in one call.
            var cell = pos[lot];
            // The object is set first, then made visible, then an effect is shown on the same
            // cell.
            this.fieldRoot.SetSkillFieldObject(id, prm1, prm2, prm3, cell.col, cell.row);
            this.fieldRoot.ShowFieldObject(cell.col, cell.row);

            // エフェクトを出す処理.
            UnityEngine.GameObject dispEffectObj = null;
            // Lava uses a fire-attribute skill attack effect and PoisonSwamp uses the PoisonMarsh
            // effect. Every other object uses the generic FieldObj effect.
            if(id == GameUtility.FieldObject.Lava)
            {
                dispEffectObj = GameFactory.Instance.CreateSkillAtkEffect(GameUtility.Attr.Fire, 1);
            }
            else if (id == GameUtility.FieldObject.PoisonSwamp)
            {
                dispEffectObj = GameFactory.Instance.CreateEffect(GameEffect.PoisonMarsh);
            }
            else
            {
                dispEffectObj = GameFactory.Instance.CreateEffect(GameEffect.FieldObj);
            }
            // An effect object without an EffectController is destroyed instead of being left
            // unplayed.
            if (dispEffectObj != null)
            {
                EffectController controller = dispEffectObj.GetComponent<EffectController>();
                if (controller != null)
                {
                    // F_DEPTHに配置するとそのセルのキャラより前に描画されてしまう
                    this.fieldRoot.SetPosOnCell(dispEffectObj, cell.col, cell.row, UnitController.layer1);
                    // Play is called only after the effect has been positioned on the cell.
                    controller.Play();
                }
                else
                {
                    GameFactory.Instance.DestroyEffect(dispEffectObj);
                }
            }

            // The count goes up once per placed cell, whichever effect was shown.
            createCount++;
            pos.RemoveAt(lot);
        }
    }
    /// <summary>
    /// Sorts one cell into createPos or overwritePos, and selfCol and selfRow are not read. A cell
    /// whose object is of the other stomp kind goes into neither list. Units are not looked up, so
    /// a unit standing on a cell does not affect the result.
    /// </summary>
    private void DoAction(int col, int row, int selfCol, int selfRow)
    {
        if (col < 0 || row < 0 || GamePlayManager.F_COL <= col || GamePlayManager.F_ROW <= row) return;

        // checkFlg keeps a cell from entering a list twice when patterns overlap. A duplicate
        // would double that cell's chance in the random draw.
        if (this.checkFlg[col, row]) return;

        this.checkFlg[col, row] = true;

        // 指定位置にオブジェクトが置かれているかの判定.
        FieldObjController _check_fo = fieldRoot.GetFieldObj(col, row);
        if (_check_fo == null)
        {
            // 空きセルなら設置リストに入れる.
            this.createPos.Add(new GameUtility.Number2(col, row));
        }
        // 同属性なら上書きリストに入れる.
        else if (FieldObjController.IsStompType(_check_fo.Id) == isStompType)
        {
            this.overwritePos.Add(new GameUtility.Number2(col, row));
        }
    }

    /// <summary>
    /// Offers the caster's own cell as a candidate.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        DoAction(col, row, col, row);
    }
    /// <summary>
    /// Uses the same offsets as the other large-skill controllers. (col, row) is a corner of a
    /// two-by-two block over col..col+1 and row..row+1.
    /// </summary>
    protected override void TLAction(int col, int row, int option = 0)
    {
        /* TL チェック
        [ ][]
        []<>[]
           []
        */
        DoAction(col - 1, row - 1, col, row);
    }
    protected override void TAction(int col, int row, int option = 0)
    {
        /* T チェック
         []
        <>[]
         []
        */
        DoAction(col - 1, row, col, row);
        DoAction(col - 1, row + 1, col, row);
    }
    protected override void TRAction(int col, int row, int option = 0)
    {
        /* TR チェック
           []
        []<>
           []
        */
        DoAction(col - 1, row + 2, col, row);
    }
    protected override void LAction(int col, int row, int option = 0)
    {
        /* L チェック
        []<>[]
         []
        */
        DoAction(col, row - 1, col, row);
        DoAction(col + 1, row - 1, col, row);
    }
    protected override void RAction(int col, int row, int option = 0)
    {
        /* R チェック
           []
         []<>[]
        */
        DoAction(col, row + 2, col, row);
        DoAction(col + 1, row + 2, col, row);
    }
    protected override void LBAction(int col, int row, int option = 0)
    {
        /* LB チェック
        []
         []<>[]
        */
        DoAction(col + 2, row - 1, col, row);
    }
    protected override void BAction(int col, int row, int option = 0)
    {
        /* B チェック
         []
        []<>
         []
        */
        DoAction(col + 2, row, col, row);
        DoAction(col + 2, row + 1, col, row);
    }
    protected override void RBAction(int col, int row, int option = 0)
    {
        /* RB チェック
        [ ]
         []<>
        */
        DoAction(col + 2, row + 2, col, row);
    }
    /// <summary>
    /// Sweeps columns on both sides across rows row and row + 1, ending once both sides are past
    /// the board edge. Every in-bounds cell it reaches becomes a candidate.
    /// </summary>
    protected override void VAction(int col, int row, int option = 0)
    {
        /* V チェック
              []
         []<>[]
              []
        */
        var isRight = false;
        var isLeft = false;
        var range = 1;

        while (true)
        {
            var leftCol = col - range;
            var rightCol = col + 1 + range;

            if (leftCol < 0)
            {
                isLeft = true;
            }
            else
            {
                DoAction(leftCol, row, col, row);
                DoAction(leftCol, row + 1, col, row);
            }

            if (rightCol > (GamePlayManager.F_COL - 1))
            {
                isRight = true;
            }
            else
            {
                DoAction(rightCol, row, col, row);
                DoAction(rightCol, row + 1, col, row);
            }

            if (isRight && isLeft)
            {
                break;
            }

            ++range;
        }
    }
    /// <summary>
    /// Sweeps rows above and below the block, across columns col and col + 1.
    /// </summary>
    protected override void HAction(int col, int row, int option = 0)
    {
        /* H チェック
          []
         <><>
          []
        */
        var isBottom = false;
        var isTop = false;
        var range = 1;

        while (true)
        {
            var topRow = row - range;
            var bottomRow = row + 1 + range;

            if (topRow < 0)
            {
                isTop = true;
            }
            else
            {
                DoAction(col, topRow, col, row);
                DoAction(col + 1, topRow, col, row);
            }

            if (bottomRow > (GamePlayManager.F_ROW - 1))
            {
                isBottom = true;
            }
            else
            {
                DoAction(col, bottomRow, col, row);
                DoAction(col + 1, bottomRow, col, row);
            }

            if (isTop && isBottom)
            {
                break;
            }

            ++range;
        }
    }

    /// <summary>
    /// Covers upward rows only, from row - 1 down to row 0.
    /// </summary>
    protected override void HActionL1(int col, int row, int option = 0)
    {
        /* HL チェック
         <>
          []
        */
        var isTop = false;
        var range = 1;

        while (true)
        {
            var topRow = row - range;

            if (topRow < 0)
            {
                isTop = true;
            }
            else
            {
                DoAction(col, topRow, col, row);
                DoAction(col + 1, topRow, col, row);
            }

            if (isTop)
            {
                break;
            }

            ++range;
        }
    }

    /// <summary>
    /// Covers downward rows only, from row + 2 to F_ROW - 1.
    /// </summary>
    protected override void HActionR1(int col, int row, int option = 0)
    {
        /* HR チェック
          []
         <>
        */
        var isBottom = false;
        var range = 1;

        while (true)
        {
            var bottomRow = row + 1 + range;

            if (bottomRow > (GamePlayManager.F_ROW - 1))
            {
                isBottom = true;
            }
            else
            {
                DoAction(col, bottomRow, col, row);
                DoAction(col + 1, bottomRow, col, row);
            }

            if (isBottom)
            {
                break;
            }

            ++range;
        }
    }
    /// <summary>
    /// Casts diagonal rays up-left and down-right. DoAction only collects cells, so every cell on a
    /// ray becomes a candidate and CreateAction later picks among them at random.
    /// </summary>
    protected override void CLAction(int col, int row, int option = 0)
    {
        /* CL チェック
        <> []
        [] []
        */
        var range = 1;

        while (true)
        {
            var leftCol = col - range;
            var topRow = row - range;

            if (leftCol < 0 || topRow < 0)
            {
                break;
            }
            DoAction(leftCol, topRow, col, row);

            ++range;
        }

        range = 1;

        while (true)
        {
            var rightCol = col + 1 + range;
            var bottomRow = row + 1 + range;

            if (rightCol >= GamePlayManager.F_COL || bottomRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(rightCol, bottomRow, col, row);

            ++range;
        }
    }
    /// <summary>
    /// Casts the other diagonal pair, down-left and up-right, which stop at the first off-board
    /// step.
    /// </summary>
    protected override void CRAction(int col, int row, int option = 0)
    {
        /* CR チェック
        [] []
        [] <>
        */
        var range = 1;

        while (true)
        {
            var leftCol = col - range;
            var bottomRow = row + 1 + range;

            if (leftCol < 0 || bottomRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(leftCol, bottomRow, col, row);

            ++range;
        }

        range = 1;

        while (true)
        {
            var rightCol = col + 1 + range;
            var topRow = row - range;

            if (rightCol >= GamePlayManager.F_COL || topRow < 0)
            {
                break;
            }
            DoAction(rightCol, topRow, col, row);

            ++range;
        }
    }
    /// <summary>
    /// Every board cell passes through CheckRangeMask. The cells it lets through become candidates,
    /// and at most createNum of them receive an object.
    /// </summary>
    protected override void AllAction(int col, int row, int option = 0)
    {
        for (var c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (var r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                this.CheckRangeMask(c, r, () => { DoAction(c, r, col, row); });
            }
        }
    }
}
