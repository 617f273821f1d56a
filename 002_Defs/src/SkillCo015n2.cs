/*
 * Runs a timed skill effect built from an uzu effect and a dome effect. StartEffect loads the
 * skill object, finds its two effect controllers and sound clips, and arms a clock that starts at
 * minus the delay. Each Update advances that clock and fires each phase once, guarded by its
 * played flag: the uzu and first sound after 1.0 s, the dome and second sound after 2.0 s, a run
 * of short field shakes from 2.2 s, and an explosion sound with a longer shake after 3.8 s. Past
 * 4.8 s, or on StopEffect, Dispose stops the effects, returns the skill object and deactivates the
 * component, while callers poll IsEffectEnd and the remaining-time properties.
 */
using System;
using UnityEngine;

//--------------------------------------------------------
//
//    宇宙巨神　ジエンディーム / sh_glloire
//
//--------------------------------------------------------
public class SkillCo015n2 : MonoBehaviour {

    private int assetId;
    private tk2dSpriteCollectionData spriteCollectionData;
    private GameObject skillObj;

    /// <summary>
    /// All played flags start true, so a component that was never started stays idle. StartEffect
    /// sets them false, and each one goes back to true the moment its phase fires.
    /// </summary>
    private bool isEffUzuPlayed = true;
    private bool isEffDomePlayed = true;
    private bool isEffDomeSePlayed = true;
    private bool isEffectEnd = true;  // true:エフェクト再生終了、false:エフェクト再生中

    private const float basePosZ = -120.0f;
    private UnitController unit;

    /// <summary>
    /// The number of short shakes before the explosion; it also decides when the explosion shake is
    /// due, since that shake fires while fieldShakeIndex is at most attackNum.
    /// </summary>
    private int attackNum = 1;

    private EffectController effUzu = null;
    private EffectController effDome = null;

    /// <summary>
    /// Times in seconds on the effectTime clock; uzuStartTime &lt; domeStartTime &lt;
    /// domeExplosionTime &lt; effectEndTime must hold for the else-if chain in UpdateEffect to
    /// reach each phase.
    /// </summary>
    private const float uzuStartTime = 1.0f;
    private const float domeStartTime = 2.0f;
    private const float domeEndTime = 4.3f;
    private const float domeExplosionTime = 3.8f;
    private const float effectEndTime = 4.8f;

    private AudioClip effectSe1 = null;
    private AudioClip effectSe2 = null;
    private AudioClip effectSe2Fast = null;

    private float effectTime = 0.0f;  // エフェクト開始からの経過時間

    private int fieldShakeIndex = 0;  // フィールドが揺れた回数

    private const float attackPeriod = 0.25f; // ダメージ発生タイミングの間隔
    private const float attackTimeOffset = 0.2f; //必殺技終了時の攻撃発生の誤差

    private const float shakeTime1 = 0.1f; // 小刻みに揺れる時間
    private const float shakeTime2 = 0.5f; // 音量とともに振れる時間
    private const float shakePowerMin = 4.0f;  // 揺れ量の最小値
    private const float shakePowerMax = 8.0f;  // 揺れ量の最大値

    private FieldRootController fieldRoot = null;

    // 無視バフ・デバフ解除のタイミング
    public float IgnoreBuffEffectStartTime { get { return uzuStartTime + 0.4f; } }
    private const float ignoreBuffEffectTime = 0.6f;

    // 必殺技終了までの残り時間
    public float Skill1EndTimeLeft { get { return domeEndTime - effectTime; } }
    public float Skill2EndTimeLeft { get { return effectEndTime - effectTime; } }
    
    // エフェクト再生終了の判定
    public bool IsEffectEnd { get { return isEffectEnd; } }

    private void Update() {
        UpdateEffect();
    }

    // エフェクトの再生
    private void UpdateEffect() {
        if (isEffectEnd) {  // 再生終了
            return;
        }

        effectTime += Time.deltaTime;

        // Later phases are tested first and the branches exclude each other, so one frame runs at
        // most one phase. A single long frame that jumps from under 1.0 s to over 2.0 s never
        // reaches the uzu start.
        if (effectTime > effectEndTime) {  // エフェクト再生終了
            isEffectEnd = true;
            Dispose();
        }
        else if (effectTime > domeStartTime) {
            // エフェクトドーム出現
            if (isEffDomePlayed == false) {
                isEffDomePlayed = true;
                if (effDome != null) {
                    effDome.gameObject.transform.localPosition = Vector3.zero;
                    effDome.Play();
                }
                // Picks the faster clip when battle speed-up is on.
                SoundManager.Instance.PlayOneShot((GamePlayManager.Instance.EnableBtlSpeed) ? effectSe2Fast : effectSe2);
            }
            // 揺れ開始
            if (effectTime > domeExplosionTime) {
                // 爆発時の攻撃音だけ別
                if (isEffDomeSePlayed == false) {
                    isEffDomeSePlayed = true;
                    SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.Co015n2Hit));
                }
                // Setting the index above attackNum makes this shake one-shot. If the field is
                // still shaking at that moment, PlayFieldShake skips it and it is not retried.
                if(fieldShakeIndex <= attackNum) {
                    fieldShakeIndex = attackNum + 1;
                    PlayFieldShake(shakeTime2);
                }
            } else if (effectTime > GetSkill1AttackTimes(fieldShakeIndex)) {
                if (fieldShakeIndex < attackNum) {
                    PlayFieldShake(shakeTime1);
                    // The index advances even when PlayFieldShake skipped the shake because the
                    // field was still shaking.
                    fieldShakeIndex++;
                }
            }
        }
        else if (effectTime > uzuStartTime) {
            // エフェクト渦の出現
            if (isEffUzuPlayed == false) {
                isEffUzuPlayed = true;
                if (effUzu != null) {
                    // The uzu is placed at the unit's local position, while the dome is placed at
                    // the origin.
                    effUzu.gameObject.transform.localPosition = unit.GetLocalPosition();
                    effUzu.Play();
                }
                SoundManager.Instance.PlayOneShot(effectSe1);
            }
        }        
    }

    // エフェクトの設定
    protected void SetMaterials(GameObject skillObj) {
        // Assigns shared materials and meshes by particle system name; systems with any other name
        // keep what they have.
        foreach (ParticleSystem ps in skillObj.GetComponentsInChildren<ParticleSystem>()) {
            switch (ps.name) {                
                case "co015_eff_fire_uzu":
                    var pr_uzu = ps.GetComponent<ParticleSystemRenderer>();
                    pr_uzu.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.Co015D02);
                    break;
                case "co015_eff_fire_pt":
                    {
                        var pr_pt = ps.GetComponent<ParticleSystemRenderer>();
                        pr_pt.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHitMt01);
                        // ShapeModule is a struct view onto the particle system, so setting mesh
                        // on this local copy still changes the system.
                        ParticleSystem.ShapeModule shape = ps.shape;
                        shape.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffElcSt);
                    }
                    break;
                case "co015_eff_fire_bomb01":
                case "co015_eff_fire_bomb02": {
                        var pr_bomb = ps.GetComponent<ParticleSystemRenderer>();
                        pr_bomb.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
                    }
                    break;
                case "co015_eff_fire_ciecle01": {
                        var pr_fog = ps.GetComponent<ParticleSystemRenderer>();
                        pr_fog.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSHit0201);
                    }
                    break;
                case "co015_eff_fire_fog":
                case "co015_eff_fire_bomb_fog01": {
                        var pr_fog = ps.GetComponent<ParticleSystemRenderer>();
                        pr_fog.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
                    }
                    break;
                case "co015_eff_fire_bomb_fog02": {
                        var pr_fog = ps.GetComponent<ParticleSystemRenderer>();
                        pr_fog.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
                        ParticleSystem.ShapeModule shape = ps.shape;
                        shape.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffElcSt);
                    }
                    break;
                case "co015_eff_fire_bomb_Circle": {
                        var pr_confetti = ps.GetComponent<ParticleSystemRenderer>();
                        pr_confetti.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.P01NormalAttack);
                        pr_confetti.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffFingerLight);
                    }
                    break;
            }
        }
    }

    // エフェクトコントローラーを取得し、必殺技エフェクト用の設定にして返す
    private EffectController GetEffectController(GameObject obj) {
        // Adds the component if the node lacks one, then turns off its autoRemove,
        // playAutomatically and useFactory flags. In this class, Play is called from UpdateEffect
        // and Stop from Dispose.
        var controller = obj.GetComponent<EffectController>();
        if (controller == null) {
            controller = obj.AddComponent<EffectController>();
        }
        controller.autoRemove = false;
        controller.playAutomatically = false;
        controller.useFactory = false;
        return controller;
    }

    // ノードの下にあるエフェクトにエフェクトコントローラーをつけて返す
    private EffectController GetEffectControllerByNodeName(GameObject obj, string nodeName) {
        // With a plain name, Transform.Find matches only a direct child of obj. A missing node
        // gives null, which UpdateEffect and Dispose both check for.
        Transform t = obj.transform.Find(nodeName);
        if (t != null) {
            return GetEffectController(t.gameObject);
        }
        return null;
    }

    // スキルオブジェクトの構築
    private void SetupSkillObject(int _assetId) {
        assetId = _assetId;
        // An object kept from an earlier run is reused instead of fetched again; Dispose clears
        // it, so a normal restart fetches a new one.
        if (skillObj == null) {
            skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
        }
        if (skillObj != null) {            
            skillObj.transform.parent = gameObject.transform;
            // Sits at z -120 relative to this component's object.
            skillObj.transform.localPosition = new Vector3(0.0f, 0.0f, basePosZ);                                 
            spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();
            effUzu = GetEffectControllerByNodeName(skillObj, "co015_eff_fire_uzu");
            effDome = GetEffectControllerByNodeName(skillObj, "co015_eff_fire_dome");
            SetMaterials(skillObj);

            // 音源の取得
            AudioSource[] sources = skillObj.GetComponents<AudioSource>();
            if (sources != null) {
                for (int i = 0; i < sources.Length; ++i) {
                    AudioSource source = sources[i];
                    if (source == null || source.clip == null) {
                        continue;
                    }
                    string key = source.clip.name;
                    if (key == "co015_eff_ss2_se1") {
                        effectSe1 = source.clip;
                    }
                    else if (key == "co015_eff_ss2_se2") {
                        effectSe2 = source.clip;
                    }
                    else if (key == "co015_eff_ss2_se2_fast") {
                        effectSe2Fast = source.clip;
                    }
                }
            }
        }
    }

    // エフェクト開始
    public void StartEffect(FieldRootController _fieldRoot, int _assetId, UnitController _unit, int _attackNum, float delayTime) {
        // Activated first so that Update runs; setup then records the asset id that Dispose needs.
        gameObject.SetActive(true);
        SetupSkillObject(_assetId);

        unit = _unit;

        attackNum = _attackNum;

        // Clearing the three flags re-arms every one-shot phase.
        isEffUzuPlayed = false;
        isEffDomePlayed = false;
        isEffDomeSePlayed = false;

        fieldRoot = _fieldRoot;
        fieldShakeIndex = 0;

        // Starting below zero folds the delay into the clock: with delayTime 0.5, the uzu starts
        // 1.5 s after this call and the effect ends 5.3 s after it.
        effectTime = -delayTime;
        isEffectEnd = false;
    }

    // エフェクト停止
    public void StopEffect() {
        Dispose();
    }

    #region Dispose

    // パーティクル等の破棄
    private void Dispose() {     
        // The flags go back to true and the clock to 0, so UpdateEffect returns at once. A second
        // call finds the references already cleared and only repeats the resets and the
        // deactivation.
        effectTime = 0.0f;
        isEffectEnd = true;
        isEffUzuPlayed = true;
        isEffDomePlayed = true;
        isEffDomeSePlayed = true;
        fieldShakeIndex = 0;
        if (effUzu != null) {
            effUzu.Stop();
            effUzu = null;
        }
        if (effDome != null) {
            effDome.Stop();
            effDome = null;
        }
        spriteCollectionData = null;
        // The object goes back through UnitFactory only when an asset id was recorded.
        if (skillObj != null && assetId != 0) {
            UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
        }
        skillObj = null;
        assetId = 0;

        // フィールドの揺れ止め
        if (fieldRoot != null) {
            fieldRoot.StopShake();
            fieldRoot = null;
        }

        unit = null;
        effectSe1 = null;
        effectSe2 = null;
        effectSe2Fast = null;
        // Deactivating stops Update until StartEffect reactivates the object.
        gameObject.SetActive(false);       
    }

    #endregion Dispose


    // フィールドを揺らす
    private void PlayFieldShake(float shakeTime) {
        // A shake already in progress is neither interrupted nor restarted; the power is drawn at
        // random between 4 and 8 each time.
        if (fieldRoot != null && fieldRoot.IsShaking() == false) {
            float shakePower = UnityEngine.Random.Range(shakePowerMin, shakePowerMax);
            fieldRoot.StartShake(shakeTime, shakePower);
        }
    }

    // エフェクト開始から何秒後に揺れを発生させるかを指定
    public float GetSkill1AttackTimes(int index) {
        // domeStartTime + 0.2 + 0.25 × index; for example, index 2 gives 2.7 s.
        return domeStartTime + 0.2f + attackPeriod * index;
    }
    // アニメーション終了の何秒前に発生させるかを指定
    public float GetSkill2AttackTime() {
        // Seconds left until 0.2 s before the dome ends, never negative: at effectTime 3.0 it is
        // 4.3 − 3.0 − 0.2 = 1.1, and from 4.1 on it is 0.
        float t = domeEndTime - effectTime - attackTimeOffset;
        return (t > 0.0f) ? t : 0.0f;
    }

}
