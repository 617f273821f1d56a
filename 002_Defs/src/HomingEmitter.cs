/*
 * Spawns a volley of pooled homing projectiles from a user unit toward a target. It builds each
 * projectile's control points and tracks live objects by instance ID so they can be returned to
 * the pool. SetupAndGo reuses one point array across shots, which is possible because
 * HomingController.Setup copies it. CB_HitHoming applies the hit, CB_FinishHoming returns the
 * projectile through DestroyBullet, and Dispose returns every tracked projectile and releases the
 * skill object fetched on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class HomingEmitter
{
    private HomingType type;

    private GameObject spcollectAndSe;
    private int assetID;
    public static float HOMING_TIME = 0.4f;
    private int multipleShotNum = 4;

    private Dictionary<int, GameObject> dicObj = new Dictionary<int, GameObject>(50);

    public GameObject SetupAndGo(UnitRootController unitRoot, float minDist, float maxDist, int shotNum, HomingType type, int assetId, UnitController userUnit, UnitController targetUnit, float z, bool isMeleeSkill, HomingController.AddInfo addInfo = null)
    {
        Vector2 fromPos = userUnit.GetLocalPosition();
        Vector2 toPos = targetUnit.GetLocalPosition();
        float moveRadian = UnityEngine.Mathf.Atan2(toPos.y - fromPos.y, toPos.x - fromPos.x) * Mathf.Rad2Deg;

        // Default path is three Bézier points: shooter, a side control point, target. The witch
        // path is two points for a straight drop.
        int posNum = 3;
        float homingTime = HOMING_TIME;

        if (addInfo != null && addInfo.IsCol013_Witch)
        {
            fromPos.y = 1250f;
            posNum = 2;
        }

        // Filled and overwritten per shot; sharing it is possible only because Setup copies the
        // values.
        Vector2[] vs = new Vector2[posNum];
        vs[0] = fromPos;
        vs[vs.Length - 1] = toPos;

        this.type = type;
        assetID = assetId;
        multipleShotNum = shotNum;

        GameUtility.CategoryId colId = userUnit.Model.Category;
        // Fetched once per emitter and reused by later volleys until Dispose releases it.
        if (spcollectAndSe == null)
        {
            spcollectAndSe = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
        }

        for (int i = 0; i < multipleShotNum; ++i)
        {
            GameObject go = GameFactory.Instance.CreateSkillEmitter(GameFactory.SkillEmitterType.HomingObj);
            go.SetActive(true);
            go.transform.parent = unitRoot.transform;
            go.transform.localPosition = new Vector3(fromPos.x, fromPos.y, z);

            HomingController hc = go.GetComponent<HomingController>();
            if (hc != null)
            {
                if (addInfo == null)
                {
                    float rad = moveRadian + 90f;
                    // Fans the control points out sideways using integer division. With 4 shots,
                    // (2 - i) gives 2, 1, 0, -1 times minDist, perpendicular to the line of
                    // travel.
                    float dist = (multipleShotNum / 2 - i) * minDist;
                    vs[1].x = fromPos.x + Mathf.Cos(rad * Mathf.Deg2Rad) * dist;
                    vs[1].y = fromPos.y + Mathf.Sin(rad * Mathf.Deg2Rad) * dist;

                    // Then pulls the control point back behind the shooter by a random
                    // minDist–maxDist, so shots swing out before curving in.
                    rad = moveRadian + 180f;
                    dist = UnityEngine.Random.Range(minDist, maxDist);
                    vs[1].x += Mathf.Cos(rad * Mathf.Deg2Rad) * dist;
                    vs[1].y += Mathf.Sin(rad * Mathf.Deg2Rad) * dist;
                }
                else
                {
                    addInfo.shotNum = multipleShotNum;

                    if (addInfo.IsCol013_Witch)
                    {
                        float eularAngle = 0f;
                        float degree = 0f;
                        float r = 1250f;
                        homingTime = 0.3f;
                        // Targets in rows below F_ROW / 2 get wheels from 45° (upper right, tilted
                        // -30°); the rest come from 135°. With an odd row count, the middle row
                        // splits by column parity.
                        if (GamePlayManager.F_ROW % 2 == 0)
                        {
                            if (targetUnit.Row < (GamePlayManager.F_ROW / 2))
                            {
                                eularAngle = -30f;
                                degree = 45f;
                            }
                            else
                            {
                                eularAngle = 30f;
                                degree = 135f;
                            }
                        }
                        else
                        {
                            if (targetUnit.Row < (GamePlayManager.F_ROW / 2))
                            {
                                eularAngle = -30f;
                                degree = 45f;
                            }
                            else if (targetUnit.Row > (GamePlayManager.F_ROW / 2))
                            {
                                eularAngle = 30f;
                                degree = 135f;
                            }
                            else
                            {
                                if (targetUnit.Col % 2 == 1)
                                {
                                    eularAngle = -30f;
                                    degree = 45f;
                                }
                                else
                                {
                                    eularAngle = 30f;
                                    degree = 135f;
                                }
                            }
                        }
                        go.transform.rotation = Quaternion.Euler(0f, 0f, eularAngle);

                        // The integer Range adds 0–29°. The landing point is jittered around the
                        // target, and the start is placed 1250 units from it at that angle.
                        degree += UnityEngine.Random.Range(0, 30);
                        vs[1].x = toPos.x + UnityEngine.Random.Range(-40f, 40f);
                        vs[1].y = toPos.y + UnityEngine.Random.Range(-30f, 40f);
                        vs[0].x = vs[1].x + Mathf.Cos(Mathf.Deg2Rad * degree) * r;
                        vs[0].y = vs[1].y + Mathf.Sin(Mathf.Deg2Rad * degree) * r;
                    }
                }

                int id = go.GetInstanceID();
                // A pooled object whose instance ID is already tracked is neither tracked again
                // nor set up.
                if (!dicObj.ContainsKey(id))
                {
                    dicObj[id] = go;
                    hc.Setup(assetId, i, type, vs, homingTime, z, userUnit, targetUnit, CB_HitHoming, CB_FinishHoming, spcollectAndSe, isMeleeSkill, addInfo);
                }
            }
        }

        return spcollectAndSe;
    }

    void CB_HitHoming(UnitController targetUnit, GameObject obj, bool isMeleeSkill, HomingController.AddInfo addInfo)
    {
        if (addInfo != null && addInfo.IsCol013_Witch)
        {
            GameObject smoke = GameFactory.Instance.CreateEffect(GameEffect.Co013Smoke2);
            smoke.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, -30f);
            EffectController ec = smoke.GetComponent<EffectController>();
            ec.Play();

            UnityUtility.Deactive(obj);

            if (addInfo.fieldRoot != null)
            {
                addInfo.fieldRoot.StartShake(0.5f, 2f);
            }
        }
        else
        {
            // Forwards the hit only when the HomingType value also names an Attr; melee skills
            // skip it.
            if (targetUnit != null && targetUnit.gameObject.activeSelf && (int)type < (int)GameUtility.Attr.TOTAL)
            {
                GameUtility.Attr atr = (GameUtility.Attr)type;
                if (!isMeleeSkill)
                {
                    targetUnit.CB_HomingHit(atr);
                }
            }
        }
    }

    void CB_FinishHoming(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        DestroyBullet(obj);
    }

    public void DestroyBullet(GameObject objHomingBullet)
    {
        if (objHomingBullet == null)
        {
            return;
        }
        HomingController homingController = objHomingBullet.GetComponent<HomingController>();
        if (homingController != null)
        {
            homingController.Dispose();
        }
        // Returns the object to the pool only if it is tracked, so a second call for the same
        // object does not return it twice.
        int id = objHomingBullet.GetInstanceID();
        if (dicObj.ContainsKey(id))
        {
            GameFactory.Instance.DestroySkillEmitter(GameFactory.SkillEmitterType.HomingObj, dicObj[id]);
            dicObj.Remove(id);
        }
    }

    public void Dispose()
    {
        if (dicObj != null)
        {
            var keys = dicObj.Keys;
            if (keys.Count > 0)
            {
                // Keys are copied first because DestroyBullet removes entries from dicObj during
                // the loop.
                int[] id = new int[keys.Count];
                keys.CopyTo(id, 0);
                for (int i = 0; i < id.Length; i++)
                {
                    if (dicObj.ContainsKey(id[i]))
                    {
                        DestroyBullet(dicObj[id[i]]);
                    }
                }
            }
            dicObj.Clear();
        }

        if (spcollectAndSe != null)
        {
            UnitFactory.Instance.DestroySkillObject(assetID, spcollectAndSe);
        }
    }
}
