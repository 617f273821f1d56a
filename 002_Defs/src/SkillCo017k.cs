/*
 * Drives a two-phase unit skill effect on a battle field. In the first phase the caller runs
 * SetupEffect1, registers hit positions, calls PrepareEffect1 and starts the StartEffect1
 * coroutine. Update then moves the unit along precomputed straight dashes through a point in front
 * of it, flipping its sprite to face each dash, while scheduled coroutines play cloned hit
 * effects, a sound and a field shake per attack. The second phase, started by StartEffect2, plays
 * one effect at a given position, triggers the unit's attack animation, shakes the field and then
 * tears everything down. Both phases share the loaded skill object, the unit, its saved position
 * and scale, and the field root, which only DisposeEffect2 releases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillCo017k : MonoBehaviour
{
    private int assetId;

    private GameObject skillObj;

    /// <summary>
    /// Radius of the circle on which dash start and end points lie; SetupPositions replaces the
    /// 1000 default with the distance from attackPos to the farthest screen corner.
    /// </summary>
    private float distance = 1000f;
    private Vector3 originalPos = Vector3.zero;
    private Vector3 attackPos = Vector3.zero;
    /// <summary>
    /// Dash segments: entry k pairs with moveEndPos at k. SetupPositions fills attackNum + 1 pairs,
    /// or two when attackNum is 0: the exit from the home spot, the random crossing dashes, then a
    /// drop from above back home. The constructor argument is only an initial capacity.
    /// </summary>
    private List<Vector3> moveStartPos = new List<Vector3>(1 + 3 * 2);
    private List<Vector3> moveEndPos = new List<Vector3>(1 + 3 * 2);
    private Vector3 originalScale = Vector3.zero;

    private List<GameObject> effect1Objs = new List<GameObject>(2);
    private List<Vector3> effect1Pos = new List<Vector3>(3);
    /// <summary>
    /// One entry per registered hit position, holding col + row; PrepareEffect1 uses it so
    /// neighbouring cells alternate between the effect templates.
    /// </summary>
    private List<int> effect1PosInfo = new List<int>(3);
    /// <summary>
    /// The End flags start true so Update does nothing until a phase is started.
    /// </summary>
    private bool isEffect1End = true;

    private Vector3 effect2Pos = Vector3.zero;
    private bool isEffect2Played = true;
    private bool isEffectFieldShaked = true;
    private bool isEffect2End = true;

    // 位置は並行移動扱いなのでパーティクルのベース位置に合わせて調整してください

    // クィーンタップ透明時基準位置
    private const float basePosZ = -62f;

    // 最後の攻撃が入った時間
    private const float lastAttackEffectTime = 0f;

    // 1発目の攻撃開始時間
    private const float firstAtkTimeStart = 0f;
    // 最初の攻撃が入った時間
    private const float atkTimeStart = firstAtkTimeStart + 0.5f;
    // 攻撃間隔
    private const float atkInterval = 0.3f;

    /// <summary>
    /// Random jitter in degrees, either way, applied to the first dash's exit direction.
    /// </summary>
    private const float firstAtkDegree = 10f;

    // 画面サイズ(画面外から出すためにこの座標の外側からユニットを出す)
    private const float movePosXMax = 500f;
    /// <summary>
    /// Used as the start height of the final dash, above the screen, from which the unit drops back
    /// to its home position.
    /// </summary>
    private const float movePosYMax = 1500f;

    // 角度の設定值
    private const float atkDegreeMin = 60f;
    /// <summary>
    /// RandomDegree turns each new dash 60 to 120 degrees, either way, from the previous one.
    /// </summary>
    private const float atkDegreeMax = 120f;

    // 左側に出すときの角度の設定值
    private const float atkDegreeLeftMin = 120f;
    private const float atkDegreeLeftMax = 240f;

    // 右側に出すときの角度の設定值
    private const float atkDegreeRightMin = 300f;
    private const float atkDegreeRightMax = 420f;

    // 画面範囲
    private const float screenXMin = -500f;
    private const float screenXMax = 500f;
    private const float screenYMin = -900f;
    private const float screenYMax = 900f;

    //style1を使うなら、trueをセットして攻撃タイミングを確認してください
    private const bool style1 = false;

    //スキルエフェクトのトータル時間
    private const float effect2TimeMax = 2f;
    //ユニットアタックモーションを呼ぶ時間
    private const float effect2UnitAttackTime = 1.8f;

    // ユニットを使ったエフェクトでの揺れの強さの設定値
    private const float shakePowerMin = 4f;
    private const float shakePowerMax = 8f;

    /// <summary>
    /// attackNum is the number of crossing dashes requested; attackCount is the current segment
    /// index from 0 to attackNum, and exceeding attackNum means the movement is over.
    /// </summary>
    private int attackNum;
    private int attackCount;
    private UnitController unit;

    /// <summary>
    /// Hit effect clones indexed by attack, then by registered position; built by PrepareEffect1.
    /// </summary>
    private EffectController[,] effect1Ctrls;
    private AudioClip effect1Se;
    private float effect1Time;

    private EffectController effect2Ctrl;
    private AudioClip effect2Se;
    private float effect2Time;

    private FieldRootController fieldRoot;

    /// <summary>
    /// Both phases are ticked every frame; each returns at once while its End flag is set.
    /// </summary>
    private void Update()
    {
        UpdateEffect1();
        UpdateEffect2();
    }

    /// <summary>
    /// Advances effect1 time and places the unit on the current dash. Segment k starts at
    /// GetEffect1AttackTime(k, true): 0, 0.7, 1.0, 1.3 and so on. The unit lerps from start to end
    /// over the first 0.3 s of the segment, then waits at the end point until the next segment
    /// starts.
    /// </summary>
    private void UpdateEffect1()
    {
        if (isEffect1End)
            return;

        effect1Time += Time.deltaTime;
        if (attackCount <= attackNum)
        {
            float attackTime = GetEffect1AttackTime(attackCount, true);
            float nextAttackTime = GetEffect1AttackTime(attackCount + 1, true);

            // Catch-up loop: a long frame can skip past several segment starts, so attackCount
            // advances until the next start still lies ahead. Example with attackNum 3: at 1.65 s,
            // past segment 3's end time of 1.6 s, attackCount becomes 4 and the loop stops.
            while (nextAttackTime < effect1Time)
            {
                attackCount++;
                if (attackCount > attackNum)
                    break;

                attackTime = GetEffect1AttackTime(attackCount, true);
                nextAttackTime = GetEffect1AttackTime(attackCount + 1, true);
            }

            if (attackCount <= attackNum)
            {
                Vector3 pos = moveStartPos[attackCount];
                Vector3 next = moveEndPos[attackCount];
                float scaleX = originalScale.x;
                float moveX = next.x - pos.x;
                // Flip only for a clear horizontal move, so the vertical final drop keeps the
                // original facing. A player unit moving right, or a non-player unit moving left,
                // gets its x scale negated.
                if (Mathf.Abs(moveX) > 0.001f)
                {
                    if ((((moveX > 0f) && UnityUtility.isPlayer(unit.Stand)) || ((moveX < 0f) && UnityUtility.isNotPlayer(unit.Stand))))
                        scaleX = -scaleX;
                }
                unit.SpriteRoot.transform.localScale = new Vector3(scaleX, originalScale.y, originalScale.z);

                float currentMoveTime = effect1Time - attackTime;
                if (currentMoveTime < atkInterval)
                {
                    float point = currentMoveTime / atkInterval;
                    unit.DefaultPosition = Vector3.Lerp(pos, next, point);
                }
                else
                {
                    unit.DefaultPosition = next;
                }
            }
            else
            {
                // All segments are done: the home position and original scale are restored here,
                // and disposal is left to later frames.
                unit.DefaultPosition = originalPos;
                unit.SpriteRoot.transform.localScale = originalScale;
                return;
            }
        }
        else
        {
            // Reached only once attackCount has passed attackNum. With style1 false the end time
            // is GetEffect1AttackTime(attackNum + 1, true), that is 0.7 + attackNum × 0.3, e.g.
            // 1.6 s for three dashes.
            float effectTime = GetEffect1TimeMax();
            if (effect1Time > effectTime)
            {
                isEffect1End = true;
                DisposeEffect1();
            }
        }
    }

    /// <summary>
    /// Effect2 timeline: the effect and its sound start on the first frame under 2 s. The field
    /// shakes once after 2.2 s, and from 2.5 s the phase ends as soon as no shake is running.
    /// </summary>
    private void UpdateEffect2()
    {
        if (isEffect2End)
            return;

        effect2Time += Time.deltaTime;

        if (effect2Time < effect2TimeMax)
        {
            if (!isEffect2Played && effect2Ctrl != null)
            {
                effect2Ctrl.Play();
                if (effect2Se != null)
                    SoundManager.Instance.PlayOneShot(effect2Se);
                isEffect2Played = true;
            }
        }
        else if (effect2Time > effect2TimeMax + 0.2f)
        {
            if (!isEffectFieldShaked)
            {
                PlayFieldShake();
                isEffectFieldShaked = true;
            }

            // Waiting for IsShaking to turn false lets the shake finish before DisposeEffect2
            // calls StopShake.
            if (effect2Time > effect2TimeMax + 0.5f)
            {
                if (fieldRoot == null || !fieldRoot.IsShaking())
                {
                    isEffect2End = true;
                    DisposeEffect2();
                }
            }
        }
    }

    /// <summary>
    /// Finds the named child of obj and returns its EffectController, or null if there is no such
    /// child. A missing controller is added with autoRemove as given and with automatic play and
    /// the factory disabled; an existing one keeps its settings. Particle materials are applied in
    /// both cases.
    /// </summary>
    private EffectController GetEffectCtrl(GameObject obj, string name, bool autoRemove)
    {
        Transform aObj = obj.transform.Find(name);
        if (aObj == null)
            return null;

        GameObject bObj = aObj.gameObject;
        EffectController ctrl = bObj.GetComponent<EffectController>();
        if (ctrl == null)
        {
            ctrl = bObj.AddComponent<EffectController>();
            ctrl.autoRemove = autoRemove;
            ctrl.playAutomatically = false;
            ctrl.useFactory = false;
        }
        SetEffectData(bObj);

        return ctrl;
    }

    /// <summary>
    /// Loads the skill object for assetId unless one is already held, so the second phase reuses
    /// the object from the first while it has not been destroyed. The object is parented here at
    /// local zero. Then the phase's effect controllers are collected, along with its sound clip,
    /// picked by clip name.
    /// </summary>
    private void SetupSkillObject(int _assetId, bool isEffect1)
    {
        assetId = _assetId;

        // スキルオブジェクト取得
        if (skillObj == null)
        {
            skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
        }

        if (skillObj != null)
        {
            skillObj.transform.parent = gameObject.transform;
            skillObj.transform.localPosition = Vector3.zero;

            // Effect1 keeps both templates for alternating hit effects; PrepareEffect1 clones them
            // rather than playing them in place.
            if (isEffect1)
            {
                EffectController ctrl = GetEffectCtrl(skillObj, "co017_eff_kskill01a", true);
                if (ctrl != null)
                    effect1Objs.Add(ctrl.gameObject);

                ctrl = GetEffectCtrl(skillObj, "co017_eff_kskill01b", true);
                if (ctrl != null)
                    effect1Objs.Add(ctrl.gameObject);
            }
            else
            {
                effect2Ctrl = GetEffectCtrl(skillObj, "co017_eff_kskill02", false);
            }

            // SEのクリップ取得
            AudioSource[] audioSources = skillObj.GetComponents<AudioSource>();
            if (audioSources != null)
            {
                for (int i = 0; i < audioSources.Length; i++)
                {
                    AudioSource audioSource = audioSources[i];
                    if (audioSource == null || audioSource.clip == null)
                        continue;

                    string name = audioSource.clip.name;
                    if (isEffect1 && (name == "co017_eff_kskill_se01"))
                    {
                        effect1Se = audioSource.clip;
                    }
                    else if (!isEffect1 && (name == "co017_eff_kskill_se02"))
                    {
                        effect2Se = audioSource.clip;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets effect1 state and prepares the dash path. fieldRoot must be non-null and the unit set
    /// before SetupPositions, which reads both. Because effect1Pos is cleared here,
    /// RegisterAttackEffectPos calls must follow this method, and PrepareEffect1 must follow them.
    /// </summary>
    public void SetupEffect1(FieldRootController _fieldRoot, int _assetId, UnitController _unit, int _attackNum)
    {
        gameObject.SetActive(true);

        effect1Ctrls = null;
        effect1Objs.Clear();
        effect1Pos.Clear();
        effect1PosInfo.Clear();

        SetupSkillObject(_assetId, true);

        unit = _unit;

        attackNum = _attackNum;
        attackCount = 0;
        // Captured before any dash flips the sprite, so restoring it undoes the flips.
        originalScale = unit.SpriteRoot.transform.localScale;

        fieldRoot = _fieldRoot;

        SetupPositions();
    }

    /// <summary>
    /// Must be run as a coroutine; after delayTime it resets the clock and lets UpdateEffect1 run.
    /// Hit effects from PrepareEffect1 are timed from their own delay, so they line up with the
    /// dashes only when both delays and start moments match.
    /// </summary>
    public IEnumerator StartEffect1(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        effect1Time = 0f;
        isEffect1End = false;
    }

    /// <summary>
    /// The effect sits relative to this object, because the skill object is at its local origin; z
    /// is fixed at basePosZ. Clearing the flags arms playback, shake and disposal in UpdateEffect2,
    /// and the attack animation is scheduled 1.8 s in.
    /// </summary>
    public void StartEffect2(int _assetId, Vector3 pos)
    {
        SetupSkillObject(_assetId, false);

        if (effect2Ctrl != null)
            effect2Ctrl.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, basePosZ);

        isEffect2Played = false;
        isEffectFieldShaked = false;
        effect2Time = 0f;
        isEffect2End = false;

        StartCoroutine(Effect2UnitAttack(effect2UnitAttackTime));
    }

    /// <summary>
    /// Clears only the dash and hit-effect bookkeeping; the unit, skill object and field root stay
    /// held for DisposeEffect2.
    /// </summary>
    private void DisposeEffect1()
    {
        attackNum = 0;
        attackCount = 0;
        moveStartPos.Clear();
        moveEndPos.Clear();

        effect1Objs.Clear();
        effect1Pos.Clear();
        effect1PosInfo.Clear();
        effect1Ctrls = null;
        effect1Se = null;
        effect1Time = 0f;

        isEffect1End = true;
    }

    /// <summary>
    /// Final teardown for both phases. The unit returns to its saved position and scale and is
    /// released, and the skill object goes back to UnitFactory when an asset id is known. Any shake
    /// is stopped, and this object is deactivated until SetupEffect1 activates it again.
    /// </summary>
    private void DisposeEffect2()
    {
        effect2Pos = Vector3.zero; ;
        effect2Se = null;
        effect2Ctrl = null;
        isEffect2Played = true;
        isEffectFieldShaked = true;
        effect2Time = 0f;
        isEffect2End = true;

        if (unit != null)
        {
            unit.DefaultPosition = originalPos;
            unit.SpriteRoot.transform.localScale = originalScale;
            unit = null;
        }

        if (skillObj != null && assetId != 0)
        {
            UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
        }
        skillObj = null;
        assetId = 0;

        if (fieldRoot != null)
        {
            fieldRoot.StopShake();
            fieldRoot = null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the dash path. attackPos is the unit's home spot moved horizontally by the spacing
    /// between two field slots: to the left for a player unit, to the right otherwise. Every dash
    /// runs between opposite points of a circle around attackPos whose radius reaches the farthest
    /// screen corner, so it starts and ends off screen and passes through attackPos.
    /// </summary>
    private void SetupPositions()
    {
        originalPos = unit.DefaultPosition;

        // 定位置が中段の場合でも位置を揃える
        Vector2 unitFieldDefaultPos = fieldRoot.FiledDefaultPos[0, 1];
        Vector2 enemyFieldDefaultPos = fieldRoot.FiledDefaultPos[0, 0];
        float distance = Mathf.Abs(Vector3.Distance(unitFieldDefaultPos, enemyFieldDefaultPos));
        attackPos = new Vector3(originalPos.x + (UnityUtility.isPlayer(unit.Stand) ? -distance : distance), originalPos.y, basePosZ);

        moveStartPos.Clear();
        moveEndPos.Clear();

        this.distance = ComputeMaxDistanceToScreen(attackPos);

        Vector3 pos = new Vector3(originalPos.x, originalPos.y, basePosZ);
        moveStartPos.Add(pos);

        // First exit direction: 180 degrees (left) for a player unit, 0 (right) otherwise, plus up
        // to 10 degrees of jitter. Example: a player unit drawing 185 exits to the left, slightly
        // below attackPos.
        float degree = ValidateDegree((UnityUtility.isPlayer(unit.Stand) ? 180f : 0f) + UnityEngine.Random.Range(-firstAtkDegree, firstAtkDegree));
        pos = ComputeAttackStartPos(degree);
        moveEndPos.Add(pos);

        // Each further dash starts at a direction turned 60 to 120 degrees from the previous exit
        // and ends at the opposite point, 180 degrees round. Example: previous 185, turned by −90,
        // gives a start at 95 and an end at 275, a top-to-bottom pass.
        for (int i = 1; i < attackNum; i++)
        {
            degree = RandomDegree(degree);
            pos = ComputeAttackStartPos(degree);
            moveStartPos.Add(pos);

            degree = ValidateDegree(degree + 180f);
            pos = ComputeAttackStartPos(degree);
            moveEndPos.Add(pos);
        }

        // Final segment: a fall from above the screen at the home x straight back to the home
        // spot.
        pos = new Vector3(originalPos.x, movePosYMax, basePosZ);
        moveStartPos.Add(pos);

        pos = new Vector3(originalPos.x, originalPos.y, basePosZ);
        moveEndPos.Add(pos);
    }

    /// <summary>
    /// Point on the circle of radius distance around attackPos, at the given angle measured
    /// counterclockwise from +x.
    /// </summary>
    private Vector3 ComputeAttackStartPos(float degree)
    {
        // 角度をラジアンに変換
        float rad = degree * ((float)Math.PI / 180f);

        // x = r * cosθ, y = r * sinθ
        float x = attackPos.x + distance * Mathf.Cos(rad);
        float y = attackPos.y + distance * Mathf.Sin(rad);

        return new Vector3(x, y, basePosZ);
    }

    /// <summary>
    /// Wraps an angle into 0 to 360 inclusive: 370 becomes 10, −20 becomes 340, and 360 stays.
    /// </summary>
    private float ValidateDegree(float degree)
    {
        while (degree > 360f)
            degree -= 360f;

        while (degree < 0f)
            degree += 360f;

        return degree;
    }

    /// <summary>
    /// Turns currentDegree by a random 60 to 120 degrees; a sign draw of exactly 0 picks the
    /// negative turn. Example: 300 turned by +100 gives 400, which wraps to 40.
    /// </summary>
    private float RandomDegree(float currentDegree)
    {
        // x = r * cosθ, y = r * sinθ
        float degree = 0f;

        // 生成する攻撃ユニットの方向を決める
        degree = currentDegree + UnityEngine.Random.Range(atkDegreeMin, atkDegreeMax) * ((UnityEngine.Random.Range(-1f, 1f) > 0f) ? 1f : -1f);

        return ValidateDegree(degree);
    }

    /// <summary>
    /// Largest distance from pos to the four corners (±500, ±900), compared as squares and rooted
    /// once at the end. Example: pos (−200, 0) gives 700² + 900² = 1,300,000 for the right corners,
    /// about 1140.
    /// </summary>
    private float ComputeMaxDistanceToScreen(Vector2 pos)
    {
        float max = 0f;

        float distanceX = movePosXMax - pos.x;
        float distanceY = screenYMax - pos.y;
        float distance = distanceX * distanceX + distanceY * distanceY;
        if (max < distance)
            max = distance;

        distanceX = screenXMin - pos.x;
        distanceY = screenYMax - pos.y;
        distance = distanceX * distanceX + distanceY * distanceY;
        if (max < distance)
            max = distance;

        distanceX = screenXMin - pos.x;
        distanceY = screenYMin - pos.y;
        distance = distanceX * distanceX + distanceY * distanceY;
        if (max < distance)
            max = distance;

        distanceX = movePosXMax - pos.x;
        distanceY = screenYMin - pos.y;
        distance = distanceX * distanceX + distanceY * distanceY;
        if (max < distance)
            max = distance;

        return Mathf.Sqrt(max);
    }

    /// <summary>
    /// Index 0 gives 0; otherwise 0.5 + (index − 1) × 0.3 + 0.2, plus 0.15 when not for movement.
    /// Example: index 2 gives 1.0 for movement and 1.15 for hit effects, halfway through that
    /// dash's 0.3 s move, when the unit crosses attackPos.
    /// </summary>
    public float GetEffect1AttackTime(int index, bool forMove = false)
    {
        if (index <= 0)
            return 0f;
        else
            return atkTimeStart + (index - 1) * atkInterval + (forMove ? 0f : 0.15f) + 0.2f;
    }

    public float GetEffect2Time()
    {
        return effect2TimeMax;
    }

    /// <summary>
    /// Records a hit position at slot (col, row) with z at UnitController.layer1, and keeps col +
    /// row for template alternation in PrepareEffect1.
    /// </summary>
    public void RegisterAttackEffectPos(UnitRootController unitRoot, int col, int row)
    {
        // 定位置にエフェクトを表示
        Vector2 fieldDefaultPos = unitRoot.FiledDefaultPos[col, row];
        Vector3 point = new Vector3(fieldDefaultPos.x, fieldDefaultPos.y, UnitController.layer1);
        effect1Pos.Add(point);
        effect1PosInfo.Add(col + row);
    }

    /// <summary>
    /// Steps an index through effect1Objs, wrapping to 0 past the end.
    /// </summary>
    private int GetNextEffectIndex(int index)
    {
        index++;
        if (index >= effect1Objs.Count)
            index = 0;

        return index;
    }

    /// <summary>
    /// Clones one hit effect per attack and registered position under this object, and schedules
    /// one playback coroutine per attack. Nothing happens without templates or attacks. The
    /// template alternates by attack and by cell: with two templates, cell col + row = 3 on attack
    /// 2 gives (1 + 0) % 2 = 1, the second template.
    /// </summary>
    public void PrepareEffect1(float delayTime)
    {
        if (effect1Objs.Count == 0 || attackNum == 0)
            return;

        effect1Ctrls = new EffectController[attackNum, effect1Pos.Count];
        for (int i = 0; i < attackNum; i++)
        {
            int effectIndex = i % effect1Objs.Count;
            for (int j = 0; j < effect1Pos.Count; j++)
            {
                int index = (effect1PosInfo[j] % effect1Objs.Count + effectIndex) % effect1Objs.Count;
                GameObject effect1Obj = effect1Objs[index];
                index = GetNextEffectIndex(index);

                Vector3 pos = effect1Pos[j];
                GameObject effectObj = GameObject.Instantiate(effect1Obj);
                effectObj.transform.parent = gameObject.transform;
                effectObj.transform.localPosition = pos;
                effect1Ctrls[i, j] = effectObj.GetComponent<EffectController>();
            }

            // Attack i plays at delayTime + GetEffect1AttackTime(i): 0 for the first, 0.85 s for
            // the second, then every 0.3 s.
            StartCoroutine(PlayAttackEffect(i, delayTime + GetEffect1AttackTime(i)));
        }
    }

    /// <summary>
    /// Plays all clones for one attack together, then one sound; with style1 false a field shake
    /// follows on every attack.
    /// </summary>
    private IEnumerator PlayAttackEffect(int attackCount, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        for (int i = 0; i < effect1Pos.Count; i++)
        {
            effect1Ctrls[attackCount, i].Play();
        }

        if ((effect1Pos.Count > 0) && (effect1Se != null))
            SoundManager.Instance.PlayOneShot(effect1Se);

        if (!style1)
            PlayFieldShake();
    }

    /// <summary>
    /// A shake already running is not restarted; a new one lasts 0.5 s at a random strength between
    /// 4 and 8.
    /// </summary>
    public void PlayFieldShake()
    {
        if (fieldRoot != null && !fieldRoot.IsShaking())
        {
            float shakePower = UnityEngine.Random.Range(shakePowerMin, shakePowerMax);
            fieldRoot.StartShake(0.5f, shakePower);
        }
    }

    public float GetEffect1TimeMax()
    {
        return style1 ? GetEffect1AttackTime(attackNum) : GetEffect1AttackTime(attackNum + 1, true);
    }

    private IEnumerator Effect2UnitAttack(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (unit != null)
            unit.PlayAttackAnimation();
    }

    /// <summary>
    /// Replaces renderer meshes and materials on every particle system under the effect object with
    /// shared ones from GameFactory, chosen by particle name; unmatched names are left as they are.
    /// The parameter shadows the skillObj field and holds the effect child, whose name decides the
    /// light01 and light02 materials.
    /// </summary>
    private void SetEffectData(GameObject skillObj)
    {
        // パーティクルを取得し設定を変更する
        ParticleSystem[] particles = skillObj.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles)
        {
            switch (particle.name)
            {
                case "tubu01":
                case "tubu02":
                case "tubu03":
                case "tubu04":
                    ParticleSystemRenderer Renderersnow = particle.GetComponent<ParticleSystemRenderer>();
                    Renderersnow.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffHitLtDust1);
                    Renderersnow.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightIm01);
                    break;

                case "circle01":
                    ParticleSystemRenderer Renderercircle1 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderercircle1.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.Co013hEff02);
                    break;

                case "circle02":
                case "circle03":
                    ParticleSystemRenderer Renderercircle = particle.GetComponent<ParticleSystemRenderer>();
                    Renderercircle.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.Plane001);
                    Renderercircle.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillHit01Mat07);
                    break;

                case "fog01":
                    ParticleSystemRenderer Renderer = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
                    break;

                case "ring01":
                    ParticleSystemRenderer Renderer2 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer2.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffMagicSquare03);
                    break;

                case "light01":
                    ParticleSystemRenderer Renderer3 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer3.material = GameFactory.Instance.GetCommonMaterial(skillObj.name == "co017_eff_kskill02" ? CommonMaterial.Co006Mahojin_Add1 : CommonMaterial.Co013hEffFog01);
                    break;

                case "light02":
                    ParticleSystemRenderer Renderer4 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer4.material = GameFactory.Instance.GetCommonMaterial(skillObj.name == "co017_eff_kskill02" ? CommonMaterial.Co006Mahojin_Add1 : CommonMaterial.EffHit1Fire2);
                    break;

                case "light03":
                    ParticleSystemRenderer Renderer5 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer5.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillReady03);
                    break;

                case "kirakira01":
                    ParticleSystemRenderer Renderer6 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer6.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffAttackUp01);
                    break;

                case "kirakira02":
                    ParticleSystemRenderer Renderer7 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer7.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffPawnTwinkle01);
                    break;

                case "moya02":
                    ParticleSystemRenderer Renderer8 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer8.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffSchwave02);
                    Renderer8.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffShcwMt5);
                    // Adds the scroller component if absent and sets its values; the u start value
                    // reuses atkInterval.
                    texter_scr texter = particle.gameObject.GetComponent<texter_scr>();
                    if (texter == null)
                        texter = particle.gameObject.AddComponent<texter_scr>();
                    if (texter != null)
                    {
                        texter.u = 0f;
                        texter.v = 0f;
                        texter.scr_speed_u = 0f;
                        texter.scr_speed_v = -2.8f;
                        texter.StartRandom_u = atkInterval;
                        texter.StartRandom_v = 0f;
                        texter.Mode = true;
                    }
                    break;

                case "moya01":
                    ParticleSystemRenderer Renderer9 = particle.GetComponent<ParticleSystemRenderer>();
                    Renderer9.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
                    break;
            }

        }
    }
}
