/*
 * Plays a grappling-hook attack animation for one unit across one or more defenders, then returns
 * the unit to where it began and tears everything down. The caller runs SetupEffect once, then
 * AddTarget for each defender in order, then StartEffect. After that, Update drives UpdateEffect
 * every frame through the per-defender timelines that AddTarget built, and PlayHitEffect is called
 * per attack to place flash effects. Each timeline shoots the wire, pulls the unit toward the
 * defender, then moves it around the defender once per attack; after the last timeline a spline
 * carries the unit back. Dispose, reached at the end or through StopEffect, releases the skill
 * object, nulls the timelines and deactivates this GameObject, so SetupEffect must run again
 * before reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillCo018r : MonoBehaviour {
    /// <summary>
    /// Asset id of the loaded skill object; 0 means none is held, and Dispose hands the object back
    /// to UnitFactory only when it is nonzero.
    /// </summary>
    private int assetId = 0;
    private tk2dSpriteCollectionData spriteCollectionData = null;
    /// <summary>
    /// Skill object from UnitFactory, parented under this GameObject; it holds the wire, the
    /// circle, smoke and flash effects and the sound sources, and is kept if already set when
    /// SetupSkillObject runs.
    /// </summary>
    private GameObject skillObj = null;
    /// <summary>
    /// Two-point line: point 0 follows the unit or shot origin, point 1 the hook.
    /// </summary>
    private LineRenderer wireRenderer = null;
    [SerializeField]
    private GameObject hookPrefab = null;
    private tk2dSprite hookSprite = null;

    /// <summary>発射地点の位置のZ値</summary>
    const float basePosZ = -62f;
    /// <summary>ワイヤーが伸び切るまでの時間</summary>
    const float wireShootTime = 0.05f;
    /// <summary>味方が中心点に移動する時間</summary>
    const float moveTime = 0.3f;
    /// <summary>攻撃の1ターンの時間</summary>
    const float attackPeriod = 0.1f;
    /// <summary>元の位置に戻るための補間時間</summary>
    const float returnPeriod = 0.3f;
    /// <summary>ワイヤーの幅</summary>
    const float wireWidth = 2f;
    /// <summary>フック画像の大きさ</summary>
    const float hookScale = 0.8f;
    /// <summary>フック画像を消すタイミング</summary>
    const float unitHideTime = 0.1f;
    /// <summary>スキル終了後に待つ時間</summary>
    const float skillWaitTime = 0.8f;
    /// <summary>移動補間する時の指数</summary>
    const float movePowCoef = 3f;
    /// <summary>移動したタイミングに対する煙エフェクトを発生させるタイミング</summary>
    const float smokeEffectRatio = 0.15f;
    /// <summary>敵から攻撃位置までの距離</summary>
    const float attackDistCoef = 1f;
    /// <summary>敵から攻撃エフェクトまでの距離</summary>
    const float attackEffectDistCoef = 1f;
    /// <summary>攻撃の最小角度</summary>
    const float attackDegreeMin = 90f;
    /// <summary>攻撃の最大角度</summary>
    const float attackDegreeMax = 150f;
    /// <summary>end位置を上下どちらに調整するか</summary>
    const float returnOffsetY = 50f;

    /// <summary>
    /// One pass around a defender: the unit moves linearly from posStart to posEnd during one
    /// attackPeriod, posEffect is where its hit flash plays, and degreeEnd is the angle of posEnd
    /// around the defender, which the next pass builds on.
    /// </summary>
    private class AttackInfo {
        public Vector3 posStart;
        public Vector3 posEnd;
        public Vector3 posEffect;
        public float degreeEnd;
    }

    /// <summary>
    /// Timeline for one defender, in seconds of effectTime: the wire shoots from timeStart, the
    /// unit is pulled until firstAttackStartTime (timeStart + moveTime), then one attackPeriod runs
    /// per AttackInfo until timeEnd. The flags make each sound or effect fire once per timeline.
    /// </summary>
    private class EffectInfo {
        // 動き
        public Vector3 posStart;
        /// <summary>
        /// posEnd is posEndWire pulled back toward posStart by the attack radius, so the unit stops
        /// short of the defender while the hook reaches it.
        /// </summary>
        public Vector3 posEnd;
        public Vector3 posEndWire;
        public float timeStart;
        public float timeEnd;
        public float firstAttackStartTime;
        /// <summary>
        /// Lets AddTarget merge consecutive targets on the same defender into this timeline.
        /// </summary>
        public int defenderUid;
        public Quaternion hookRotate;
        public List<AttackInfo> attackInfos;
        public bool isEffectCirclePlayed = false;
        public bool isEffectSmokePlayed = false;
        public bool isSeShootWirePlayed = false;

        public bool isEnd = false;
    }
    /// <summary>
    /// Timelines in play order; null after Dispose, so AddTarget needs a prior SetupEffect.
    /// </summary>
    private List<EffectInfo> effectInfos = null;
    /// <summary>
    /// Timeline now playing; -1 means idle, and a value equal to effectInfos.Count means the return
    /// phase.
    /// </summary>
    private int infoIndex = -1;
    /// <summary>
    /// Set in SetupEffect to half the spacing of two field slots; it is the circling radius
    /// (doubled for large defenders), and attackEffectDist is how far a flash sits from a pass
    /// midpoint toward the defender.
    /// </summary>
    private float attackDist;
    private float attackEffectDist;
    /// <summary>
    /// 4 divided by GamePlayManager.F_COL, scaling the hook and circle particle sizes; an F_COL of
    /// 8 gives 0.5.
    /// </summary>
    private float globalScale = 1f;

    private UnitController unit = null;
    /// <summary>
    /// Unit position captured in SetupEffect and restored at the end of the return and in Dispose.
    /// </summary>
    private Vector3 originalPos = Vector3.zero;
    /// <summary>
    /// Catmull-Rom control points for the return, built on the first return frame from where the
    /// unit stopped.
    /// </summary>
    private Vector2[] returnPos = null;
    /// <summary>
    /// Number of flash clones made in SetupSkillObject.
    /// </summary>
    private int maxAttackNum;
    /// <summary>
    /// Counts every PlayHitEffect call, hits and misses alike, so it follows the global attack
    /// order.
    /// </summary>
    private int hitCount;

    private EffectController effectCircle = null;
    private EffectController effectSmoke = null;
    /// <summary>
    /// Pool of flash effects cloned from co018_flash; PlayHitEffect picks one by index modulo the
    /// pool size.
    /// </summary>
    private List<EffectController> effectFlashs = new List<EffectController>();
    private AudioClip seShootWire = null;
    private AudioClip seAttack = null;

    /// <summary>
    /// Seconds since StartEffect, compared against the timeline times; returnTime counts only the
    /// return phase.
    /// </summary>
    private float effectTime = 0f;
    private float returnTime = 0f;
    /// <summary>
    /// Starts true so Update does nothing until StartEffect.
    /// </summary>
    private bool isEffectEnd = true;
    // Update is called once per frame
    void Update() {
        UpdateEffect();
    }
    private void UpdateEffect() {
        // Nothing runs before StartEffect or after Dispose.
        if (isEffectEnd || infoIndex == -1) {
            return;
        }
        effectTime += Time.deltaTime;

        // While a timeline remains it is played; past the last one the return runs.
        if (infoIndex < effectInfos.Count) {
            // A timeline already marked done is stepped over on this frame.
            if (effectInfos[infoIndex].isEnd) {
                ++infoIndex;
            } else {
                EffectInfo effectInfo = effectInfos[infoIndex];
                // Before timeStart (for the first timeline, the baseDelayTime given to AddTarget)
                // the frame only advances the clock.
                if (effectTime >= effectInfo.timeStart) {
                    if (effectTime < effectInfo.firstAttackStartTime) {
                        float time = effectTime - effectInfo.timeStart;
                        if (time < wireShootTime) {
                            // フックとワイヤーを伸ばす
                            float t = Mathf.Pow(time / wireShootTime, 0.33333334f);
                            wireRenderer.SetPosition(0, effectInfo.posStart);
                            Vector3 wireEndPos = Vector3.Lerp(effectInfo.posStart, effectInfo.posEndWire, t);
                            wireRenderer.SetPosition(1, wireEndPos);
                            hookSprite.transform.localPosition = wireEndPos;
                            hookSprite.transform.localRotation = effectInfo.hookRotate;
                            hookSprite.color = Color.white;
                        } else if (time < moveTime) {
                            // フックを縮めながら味方を移動
                            // イージング(pow(x)を使う)はかける
                            float t = Mathf.Pow((time - wireShootTime) / (moveTime - wireShootTime), movePowCoef);
                            unit.DefaultPosition = Vector3.Lerp(effectInfo.posStart, effectInfo.posEnd, t);
                            wireRenderer.SetPosition(0, unit.DefaultPosition);
                            wireRenderer.SetPosition(1, effectInfo.posEndWire);
                            hookSprite.transform.localPosition = effectInfo.posEndWire;
                            hookSprite.transform.localRotation = effectInfo.hookRotate;

                            // Makes the hook opaque again, since the attack phase of an earlier
                            // timeline hides it.
                            if (hookSprite.color.a < 1f) {
                                hookSprite.color = new Color(1f, 1f, 1f, 1f);
                            }

                            // 味方の移動に合わせ煙の発生位置をずらす
                            if (!effectInfo.isEffectSmokePlayed &&
                                effectSmoke != null &&
                                infoIndex == 0 &&
                                t > smokeEffectRatio) {
                                // Smoke plays only for the first timeline, once eased pull
                                // progress passes 0.15, and stays at the spot the unit left.
                                effectSmoke.Play();
                                effectSmoke.gameObject.transform.localPosition = effectInfo.posStart;
                                effectInfo.isEffectSmokePlayed = true;
                            }
                        }
                        // シュッという音
                        if (!effectInfo.isSeShootWirePlayed &&
                            seShootWire != null) {
                            // The wire sound plays once per timeline, on its first frame between
                            // timeStart and the first attack.
                            SoundManager.Instance.PlayOneShot(seShootWire);
                            effectInfo.isSeShootWirePlayed = true;
                        }
                    } else {
                        // Attack phase: the wire collapses to a point at posEnd and the hook is
                        // hidden.
                        wireRenderer.SetPosition(0, effectInfo.posEnd);
                        wireRenderer.SetPosition(1, effectInfo.posEnd);

                        // フックが見えていれば非表示に
                        if (hookSprite.color.a > 0) {
                            hookSprite.color = new Color(1f, 1f, 1f, 0);
                        }

                        // attackIndex picks the pass and turnTime the progress within it; with
                        // attackPeriod 0.1, time 0.25 gives pass 2 at t 0.5.
                        float time = effectTime - effectInfo.firstAttackStartTime;
                        float turnTime = time % attackPeriod;
                        int attackIndex = Mathf.FloorToInt(time / attackPeriod);

                        if (attackIndex < effectInfo.attackInfos.Count) {
                            AttackInfo attackInfo = effectInfo.attackInfos[attackIndex];
                            //------------移動
                            float t = turnTime / attackPeriod;
                            unit.DefaultPosition = Vector3.Lerp(attackInfo.posStart, attackInfo.posEnd, t);
                            //前面にあると被弾物一緒に動く感じになるため一応
                            if (effectCircle != null) {
                                if (!effectInfo.isEffectCirclePlayed) {
                                    effectCircle.Stop();
                                    effectCircle.Play();
                                    effectInfo.isEffectCirclePlayed = true;
                                }
                                effectCircle.gameObject.transform.localPosition = unit.DefaultPosition;
                            }
                            //-------------表示
                            if (time > unitHideTime) {
                                // After the first 0.1 s of attacks the unit sprite is hidden; it
                                // is shown again when the timeline ends or in Dispose.
                                unit.SpriteRoot.SetActive(false);
                            }
                        } else {
                            //一番下まで行ったら終了処理
                            if (effectInfo.attackInfos.Count > 0) {
                                // Snaps to the last pass end, the same point AddTarget used as the
                                // next timeline's posStart, so the next pull starts without a
                                // jump.
                                unit.DefaultPosition = effectInfo.attackInfos[effectInfo.attackInfos.Count - 1].posEnd;
                            } else {
                                unit.DefaultPosition = effectInfo.posEnd;
                            }
                            unit.SpriteRoot.SetActive(true);

                            //エフェクトを止めて次へ
                            if (effectCircle != null) {
                                effectCircle.gameObject.transform.localPosition = unit.DefaultPosition;
                                effectCircle.Stop();
                            }
                            // Marked done and advanced here, so the next timeline is picked up on
                            // the next frame.
                            effectInfo.isEnd = true;
                            ++infoIndex;
                        }
                    }
                }
            }
        } else {
            //終了後単に戻すのではなく、スプラインで合間を補間
            returnTime += Time.deltaTime;
            // The return lasts returnPeriod; the control points are made once, on its first frame.
            if (returnTime < returnPeriod) {
                // Points 0 and 4 sit returnOffsetY below the two ends, and point 2 sits at the
                // midpoint x, returnOffsetY above the higher end, so the path arcs upward. From
                // (100, 0) back to (0, 0) the points are (100, -50), (100, 0), (50, 50), (0, 0),
                // (0, -50).
                if (returnPos == null) {
                    returnPos = new Vector2[5];
                    returnPos[0] = new Vector2(unit.DefaultPosition.x, unit.DefaultPosition.y - returnOffsetY);
                    returnPos[1] = new Vector2(unit.DefaultPosition.x, unit.DefaultPosition.y);
                    returnPos[2] = new Vector2(((unit.DefaultPosition.x + originalPos.x) / 2), Mathf.Max(unit.DefaultPosition.y, originalPos.y) + returnOffsetY);
                    returnPos[3] = new Vector2(originalPos.x, originalPos.y);
                    returnPos[4] = new Vector2(originalPos.x, originalPos.y- returnOffsetY);
                }
                // t runs from 0 toward 1 over returnPeriod, and z is forced to basePosZ.
                float t = returnTime / returnPeriod;
                Vector2 vec2 = SplineUtil.CatmullRomSplinesGetVec2(returnPos, t);
                unit.DefaultPosition = new Vector3(vec2.x, vec2.y, basePosZ);
                //エフェクト後続させる
                if (effectCircle != null) {
                    effectCircle.gameObject.transform.localPosition = unit.DefaultPosition;
                }
            } else {
                //完全修了時
                unit.DefaultPosition = originalPos;
                isEffectEnd = true;
                //地味にここでDestroy
                Dispose();
            }
        }
    }
    /// <summary>
    /// Returns null instead of throwing for an index outside the array.
    /// </summary>
    private tk2dSprite GetSprite(tk2dSprite[] sprites, int index) {
        if (index < 0 || index >= sprites.Length) {
            return null;
        }
        return sprites[index];
    }
    /// <summary>
    /// Reuses or adds an EffectController and clears autoRemove, playAutomatically and useFactory,
    /// leaving playback to the Play and Stop calls in this class.
    /// </summary>
    private EffectController GetEffectController(GameObject obj) {
        EffectController e = obj.GetComponent<EffectController>();
        if (e == null) {
            e = obj.AddComponent<EffectController>();
        }
        e.autoRemove = false;
        e.playAutomatically = false;
        e.useFactory = false;
        return e;
    }
    /// <summary>
    /// Finds a child by name with Transform.Find; null when absent.
    /// </summary>
    private EffectController GetEffectControllerByNodeName(GameObject obj, string nodeName) {
        Transform tr = obj.transform.Find(nodeName);
        if (tr != null) {
            return GetEffectController(tr.gameObject);
        }
        return null;
    }
    /// <summary>
    /// Loads the skill object unless one is held, places it at this object's origin, and gathers
    /// the sprites, effects, wire and sounds the animation uses. It reads globalScale and
    /// maxAttackNum, which SetupEffect sets first.
    /// </summary>
    private void SetupSkillObject(int _assetId) {
        assetId = _assetId;
        if (skillObj == null) {
            skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
        }

        if (skillObj != null) {
            skillObj.transform.parent = this.gameObject.transform;
            skillObj.transform.localPosition = Vector3.zero;

            // Sprite collection for the hook; while it is null SetupEffect makes no hook.
            spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();


            // Runs after globalScale is set, as the circle sizes use it.
            SetMaterials(skillObj);

            effectCircle = GetEffectControllerByNodeName(skillObj, "co018_circle");
            GameUtility.ChangeLayersRecursively(effectCircle.gameObject, "Game");
            effectSmoke = GetEffectControllerByNodeName(skillObj, "co018_smoke");
            GameUtility.ChangeLayersRecursively(effectSmoke.gameObject, "Game");
            EffectController effectFlash = GetEffectControllerByNodeName(skillObj, "co018_flash");
            GameUtility.ChangeLayersRecursively(effectFlash.gameObject, "Game");
            if (effectFlash != null) {
                // One clone per possible attack, parented to this object; Dispose stops and
                // destroys them.
                for (int i = 0; i < maxAttackNum; ++i) {
                    GameObject flashObj = GameObject.Instantiate(effectFlash.gameObject);
                    flashObj.transform.parent = this.gameObject.transform;
                    flashObj.transform.localPosition = Vector3.zero;
                    effectFlashs.Add(GetEffectController(flashObj));
                }
            }

            //ワイヤー
            Transform wire = skillObj.transform.Find("wire");
            if (wire != null) {
                wireRenderer = wire.GetComponent<LineRenderer>();
                if (wireRenderer != null) {
                    GameUtility.ChangeLayersRecursively(wire.gameObject, "Game");
                    // This object is moved to basePosZ here, only when a wire renderer is found.
                    this.transform.localPosition = new Vector3(0f, 0f, basePosZ);
                    wireRenderer.SetColors(Color.white, Color.white);
                    wireRenderer.SetWidth(wireWidth, wireWidth);
                    // Two points in the wire's local coordinates, both starting at the origin.
                    wireRenderer.SetVertexCount(2);
                    wireRenderer.SetPosition(0, Vector3.zero);
                    wireRenderer.SetPosition(1, Vector3.zero);
                    wireRenderer.useWorldSpace = false;
                }
            }
            //SE
            AudioSource[] seAll = skillObj.GetComponents<AudioSource>();
            if (seAll != null) {
                for (int i = 0; i < seAll.Length; ++i) {
                    AudioSource seAudioSource = seAll[i];
                    if (seAudioSource == null || seAudioSource.clip == null) {
                        continue;
                    }

                    string seClipName = seAudioSource.clip.name;
                    if (seClipName == "co018r_skill_se01") {
                        seShootWire = seAudioSource.clip;
                    } else if (seClipName == "co018r_skill_se02") {
                        seAttack = seAudioSource.clip;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Assigns shared GameFactory meshes and materials to particle systems by name and scales the
    /// circle start sizes by globalScale; unlisted names are left as they are. With globalScale
    /// 0.5, co018_circle01 starts at 160.
    /// </summary>
    protected void SetMaterials(GameObject skillObj) {
        foreach (var ps in skillObj.GetComponentsInChildren<ParticleSystem>()) {
            switch (ps.name) {
                case "co018_flash01":
                    var mesh1 = ps.GetComponent<ParticleSystemRenderer>();
                    mesh1.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffHitLtDust2);
                    mesh1.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightIm02);
                    break;
                case "co018_flash02":
                    var mesh2 = ps.GetComponent<ParticleSystemRenderer>();
                    mesh2.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffHitLtDust1);
                    mesh2.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightIm01);
                    break;
                case "co018_smoke01a":
                case "co018_smoke01b":
                    var mesh3 = ps.GetComponent<ParticleSystemRenderer>();
                    mesh3.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffHitLtDust2);
                    break;
                case "co018_smoke02":
                    var mesh4 = ps.GetComponent<ParticleSystemRenderer>();
                    mesh4.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffHitLtDust2);
                    mesh4.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffFireSkillMt03);
                    break;
                case "co018_circle01":
                    ps.startSize = 320f * globalScale;
                    break;
                case "co018_circle02":
                case "co018_circle03":
                    ps.startSize = 250f * globalScale;
                    break;
            }
        }
    }

    /// <summary>
    /// プレイ前に一回呼びだす
    /// </summary>
    /// <param name="_fieldRoot"></param>
    /// <param name="_assetId"></param>
    /// <param name="_unit"></param>
    public void SetupEffect(FieldRootController _fieldRoot, int _assetId,
                                UnitController _unit , int _maxAttackNum) {
        // Order matters: globalScale and maxAttackNum must be set before SetupSkillObject reads
        // them, and originalPos is taken before any movement.
        this.gameObject.SetActive(true);
        globalScale = 4f / GamePlayManager.F_COL;

        // Half the distance between field slots [0,1] and [0,0]; slots 200 apart give a radius and
        // effect distance of 100.
        float dist = 0.5f * Mathf.Abs(Vector3.Distance(_fieldRoot.FiledDefaultPos[0, 1],
                                        _fieldRoot.FiledDefaultPos[0, 0]));
        attackDist = attackDistCoef * dist;
        attackEffectDist = attackEffectDistCoef * dist;

        maxAttackNum = _maxAttackNum;
        SetupSkillObject(_assetId);

        unit = _unit;
        originalPos = unit.DefaultPosition;


        //フック
        if (hookPrefab != null && spriteCollectionData != null) {
            GameObject hook = GameObject.Instantiate(hookPrefab);
            if (hook != null) {
                hookSprite = hook.GetComponent<tk2dSprite>();
                if (hookSprite != null) {
                    hook.name = "co018_hook";
                    GameUtility.ChangeLayersRecursively(hook, "Game");
                    hook.transform.SetParent(this.gameObject.transform);
                    hook.transform.localPosition = new Vector3(0f, 0f, basePosZ);
                    hook.transform.localScale = new Vector3(hookScale * globalScale,hookScale * globalScale, 1f);

                    hookSprite.SetSprite(spriteCollectionData, "co018_hook");
                    hookSprite.color = new Color(1f, 1f, 1f, 0f);
                } else {
                    // A copy without a tk2dSprite is discarded.
                    GameObject.DestroyObject(hook);
                }
            }
        }
        // Dispose nulls the list, so a new one is made when needed.
        if (effectInfos == null) {
            effectInfos = new List<EffectInfo>();
        } else {
            effectInfos.Clear();
        }
        hitCount = 0;
    }

    /// <summary>
    /// Wraps an angle into 0..360 by whole turns: -30 becomes 330 and 400 becomes 40, while 0 and
    /// 360 stay as given.
    /// </summary>
    private float ValidateDegree(float degree) {
        while (degree < 0f) {
            degree += 360;
        }
        while (degree > 360) {
            degree -= 360;
        }
        return degree;
    }

    /// <summary>
    /// Adds a defender with attackNum passes and returns when its attacks start, counted from
    /// StartEffect. Example: baseDelayTime 0.5 and 3 attacks give timeStart 0.5, first attack 0.8
    /// and end 1.1, returning 0.8. A different defender with 2 attacks then runs 1.1 to 1.6 and
    /// returns 1.4. The same defender again with 2 attacks would instead push the end from 1.1 to
    /// 1.3 and return 1.1.
    /// </summary>
    public float AddTarget(SkillController.StDefData defData, int attackNum, float baseDelayTime) {
        int infoCount = effectInfos.Count;
        int last = infoCount - 1;

        Vector3 targetPos = defData.defender.GetLocalPosition(0);
        // The radius doubles for large defenders.
        float attackDistForDefender = attackDist * ((UnityUtility.isLarge(defData.defender.Size)) ? 2 : 1);

        // The same defender as the last timeline continues from its last pass end and angle, with
        // no new wire shot.
        if (infoCount > 0 && effectInfos[last].defenderUid == defData.defender.Uid) {
            //同じ相手なら一連につながるアニメーション
            float oldTime = effectInfos[last].timeEnd;
            effectInfos[last].timeEnd = oldTime + attackPeriod * attackNum;
            List<AttackInfo> attacks = effectInfos[last].attackInfos;

            AttackInfo attackOld = attacks[attacks.Count - 1];
            AddAttackInfo(attacks, attackOld.posEnd, targetPos, attackOld.degreeEnd, attackNum, attackDistForDefender);

            return oldTime;
        } else {
            EffectInfo effectInfo = new EffectInfo();
            // The first timeline starts at the unit's own position; later ones start where the
            // previous one's last pass ended, which needs that timeline to have at least one pass.
            if (infoCount == 0) {
                effectInfo.timeStart = baseDelayTime;
                effectInfo.posStart = unit.GetLocalPosition(0);
                effectInfo.posStart = new Vector3(effectInfo.posStart.x, effectInfo.posStart.y, basePosZ);
            } else {
                effectInfo.timeStart = effectInfos[last].timeEnd;
                int idxAttack = effectInfos[last].attackInfos.Count - 1;
                effectInfo.posStart = effectInfos[last].attackInfos[idxAttack].posEnd;
            }

            effectInfo.posEndWire = new Vector3(targetPos.x, targetPos.y, basePosZ);
            effectInfo.posEnd = effectInfo.posEndWire;
            // posEnd moves back toward posStart by the radius: start (-100, 0), target (0, 0) and
            // radius 10 give posEnd (-10, 0).
            Vector3 vec = effectInfo.posStart - effectInfo.posEnd;
            vec.Normalize();
            vec *= attackDistForDefender;
            effectInfo.posEnd += vec;
            effectInfo.defenderUid = defData.defender.Uid;
            // The pull takes moveTime, then each attack adds one attackPeriod.
            effectInfo.firstAttackStartTime = effectInfo.timeStart + moveTime;
            effectInfo.timeEnd = effectInfo.firstAttackStartTime + attackPeriod * attackNum;
            
            float vecX = effectInfo.posEnd.x - effectInfo.posStart.x;
            float vecY = effectInfo.posEnd.y - effectInfo.posStart.y;
            // Direction of travel in degrees, used to turn the hook; approaching from the left
            // gives 0.
            float radian = Mathf.Atan2(vecY, vecX);
            float degree = radian * Mathf.Rad2Deg;
            effectInfo.hookRotate = Quaternion.AngleAxis(degree, Vector3.forward);

            if (effectInfo.attackInfos == null) {
                effectInfo.attackInfos = new List<AttackInfo>(attackNum);
            } else {
                effectInfo.attackInfos.Clear();
            }
            // The first pass measures its angle from the negated travel angle.
            AddAttackInfo(effectInfo.attackInfos, effectInfo.posEnd, targetPos, -degree, attackNum, attackDistForDefender);

            effectInfos.Add(effectInfo);
            return effectInfo.firstAttackStartTime;
        }
    }
    /// <summary>
    /// Appends attackNum passes around targetPos at the given radius. Each pass starts where the
    /// previous one ended, and its end angle is 90 to 150 degrees past the previous end angle, so
    /// the unit keeps circling in one direction. Its flash point is the pass midpoint moved
    /// attackEffectDist toward the target.
    /// </summary>
    private void AddAttackInfo(List<AttackInfo> attackInfos,
                                Vector3 startPos, Vector3 targetPos, float startDegree,
                                int attackNum, float attackDistForDefender) {
        for (int i = 0; i < attackNum; ++i) {
            AttackInfo attackInfo = new AttackInfo();
            float oldDegree = 0f;
            if (attackInfos.Count > 0) {
                attackInfo.posStart = attackInfos[attackInfos.Count - 1].posEnd;
                oldDegree = attackInfos[attackInfos.Count - 1].degreeEnd;
            } else {
                attackInfo.posStart = startPos;
                oldDegree = ValidateDegree(startDegree);
            }
            attackInfo.degreeEnd = UnityEngine.Random.Range(attackDegreeMin, attackDegreeMax);
            if (UnityEngine.Random.Range(1f, 1f) < 0f) {
                attackInfo.degreeEnd = -attackInfo.degreeEnd;
            }
            // Only the new step is wrapped, so the summed angle can pass 360; Cos and Sin accept
            // any value.
            attackInfo.degreeEnd = ValidateDegree(attackInfo.degreeEnd) + oldDegree;

            
            float radian = attackInfo.degreeEnd * Mathf.Deg2Rad;
            // Target (0, 0), radius 10, previous angle 0 and a roll of 120 give posEnd (-5, 8.66).
            float x = targetPos.x + attackDistForDefender * Mathf.Cos(radian);
            float y = targetPos.y + attackDistForDefender * Mathf.Sin(radian);
            attackInfo.posEnd = new Vector3(x, y, basePosZ);

            Vector3 posSum = (attackInfo.posStart + attackInfo.posEnd) ;
            Vector3 center = new Vector3(posSum.x * 0.5f, posSum.y * 0.5f, basePosZ);

            Vector3 attackPos = new Vector3(targetPos.x - center.x, targetPos.y - center.y, 0f);
            // A midpoint on the target has no direction, so the flash stays at the midpoint.
            if (attackPos.magnitude < 0.0001f) {
                attackPos = Vector3.zero;
            } else {
                attackPos.Normalize();
                attackPos *= attackEffectDist;
            }
            attackInfo.posEffect  = center + attackPos;

            attackInfos.Add(attackInfo);
        }
    }

    /// <summary>
    /// アニメーション再生開始
    /// </summary>
    public void StartEffect() {
        // With no targets there is nothing to play, so it tears down at once and IsEnd reads true.
        if (effectInfos != null && effectInfos.Count > 0) {
            infoIndex = 0;
            effectTime = 0f;
            returnTime = 0f;
            isEffectEnd = false;
        } else {
            Dispose();
        }
    }
    /// <summary>
    /// Aborts at any point; Dispose puts the unit back at originalPos with its sprite shown.
    /// </summary>
    public void StopEffect() {
        Dispose();
    }

    /// <summary>
    /// Resets the timeline state, releases what SetupEffect created and deactivates this
    /// GameObject, which also stops Update. Afterwards effectInfos is null, so AddTarget and
    /// PlayHitEffect need a new SetupEffect first.
    /// </summary>
    private void Dispose() {
        infoIndex = -1;
        effectTime = 0f;
        returnTime = 0f;
        isEffectEnd = true;
        if (hookSprite != null) {
            UnityEngine.Object.Destroy(hookSprite.gameObject);
            hookSprite = null;
        }
        if (wireRenderer != null) {
            // The wire belongs to skillObj, so only the reference is dropped.
            wireRenderer = null;
        }
        if (effectInfos != null) {
            effectInfos.Clear();
            effectInfos = null;
        }
        if (effectCircle != null) {
            effectCircle.Stop();
            effectCircle = null;
        }
        if (effectSmoke != null) {
            effectSmoke.Stop();
            effectSmoke = null;
        }
        // The flash clones are parented to this object, so they are destroyed here.
        for (int i = 0; i < effectFlashs.Count;  ++i) {
            if (effectFlashs[i] != null) {
                effectFlashs[i].Stop();
                GameObject.Destroy(effectFlashs[i].gameObject);
            }
        }
        effectFlashs.Clear();

        returnPos = null;
        globalScale = 0f;
        attackDist = 0f;
        attackEffectDist = 0f;
        hitCount = 0;
        spriteCollectionData = null;

        // Only a held object with a nonzero asset id goes back to UnitFactory.
        if (skillObj != null && assetId != 0) {
            UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
        }
        skillObj = null;
        assetId = 0;
        // Shows the unit sprite and restores its position even when the effect is stopped partway.
        if (unit != null) {
            unit.SpriteRoot.SetActive(true);
            unit.DefaultPosition = originalPos;
            unit = null;
        }
        seShootWire = null;
        seAttack = null;
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// ヒットしたときにエフェクトを入れる
    /// </summary>
    /// <param name="isHit"></param>
    public void PlayHitEffect(bool isHit) {
        // Maps hitCount to a pass across all timelines in order and plays a pooled flash at that
        // pass's posEffect. With timelines of 3 and 2 passes, hitCount 4 skips the first (4 - 3 =
        // 1) and uses pass 1 of the second, with flash 1 modulo the pool size.
        if (isHit) {
            int idx = hitCount;
            for (int i = 0; i < effectInfos.Count; ++i) {
                EffectInfo info = effectInfos[i];
                if (idx < info.attackInfos.Count) {
                    int idx2 = idx % effectFlashs.Count;
                    EffectController effect = effectFlashs[idx2];
                    effect.gameObject.transform.localPosition = info.attackInfos[idx].posEffect;
                    effect.Stop();
                    effect.Play();
                    break;
                } else {
                    idx -= info.attackInfos.Count;
                }
            }
            //攻撃音
            if (seAttack != null) {
                SoundManager.Instance.PlayOneShot(seAttack);
            }
        }
        // Counted on a miss too, so later hits still map to their own pass.
        hitCount++;
    }
    /// <summary>
    /// Seconds per pass, 0.1, the spacing between consecutive attacks on each timeline.
    /// </summary>
    public float AttackPeriod {
        get { return attackPeriod; }
    }

    public float SkillWaitTime {
        get { return skillWaitTime; }
    }

    /// <summary>
    /// エフェクトは終わったか
    /// </summary>
    public bool IsEnd {
        // True before StartEffect, once the return finishes, and after StopEffect.
        get { return isEffectEnd; }
    }
}
