/*
 * Clears the trap cells in an ability range. For each cell it plays a release animation, fades the
 * cell's field skill, and removes that skill after ALPHA_TIME seconds. trapMax counts the cells
 * still pending, and endCallBack runs when it reaches zero, or at once when the list is empty.
 * Build must supply the field root before StartTrapRelease is called.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 罠無効の効果範囲コントローラ
/// </summary>
public class AbilityTrapReleaseController : MonoBehaviour
{
    public AudioClip sndTrapRelease;   //! 罠解除時のSE		
    static float ALPHA_TIME = 1f;
    FieldRootController fieldRoot;
    int trapMax;

    Action endCallBack;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Build(FieldRootController fieldRootCtrl)
    {
        fieldRoot = fieldRootCtrl;
    }

    public void StartTrapRelease(AbilityRangeHelper range, Action endAction)
    {

        range.ClearGuides();

        endCallBack = endAction;

        System.Collections.Generic.List<GameUtility.Number2> posList = range.GetTrapReleasePosList();

        // 解除マスの数をセットしておく
        trapMax = posList.Count;
        // With no cells the callback fires here, because no coroutine would ever bring the count
        // to zero.
        if (trapMax == 0) {
            endCallBack();
        }

        if (posList.Count > 0) {
            for (int i = 0; i < posList.Count; i++) {
                PlayTrapReleaseEffect(posList[i].col, posList[i].row);
            }
            // 罠解除時のSE
            if (sndTrapRelease != null) {
                SoundManager.Instance.PlayOneShot(sndTrapRelease);
            }
        }


    }


    /// <summary>
    /// The effect object goes back to the factory when its animation ends, or at once if it has no
    /// AnimationController.
    /// </summary>
    private void PlayTrapReleaseEffect(int col, int row)
    {

        Vector3 pos = UnitRootController.PosToVec3(col, row);

        GameObject animObj = GameFactory.Instance.CreateAnimationEffect(AnimationEffectType.TrapRelease);
        if (animObj != null) {
            AnimationController animCtrl = animObj.GetComponent<AnimationController>();
            if (animCtrl != null) {
                animObj.transform.localPosition =
                new Vector3(pos.x, pos.y, UnitController.layer1);
                animCtrl.PlayToDisable(null, delegate ()
                {
                    GameFactory.Instance.DestroyAnimationEffect(animObj, AnimationEffectType.TrapRelease);
                });
            }
            else {
                GameFactory.Instance.DestroyAnimationEffect(animObj, AnimationEffectType.TrapRelease);
            }
        }

        // 罠の解除エフェクト
        FieldSkillController fieldCtrl = fieldRoot.GetFieldSkillController(col, row);
        if (fieldCtrl != null) {
            fieldCtrl.SetTrapAlpahParam(0f, ALPHA_TIME, 1f, 0f);
            // Removal waits the same ALPHA_TIME that is given to the fade. Cells without a field
            // skill controller start no coroutine, so they never lower trapMax.
            StartCoroutine(RemoveFieldSkill(col, row, ALPHA_TIME));
        }

    }

    private IEnumerator RemoveFieldSkill(int col, int row, float delay)
    {
        yield return new WaitForSeconds(delay);

        fieldRoot.RemoveFieldSkill(col, row);


        // 解除するマスの数を1つへらす
        if ((--trapMax) == 0) {
            // 解除するマスが0になったら終わり
            endCallBack();
        }
    }

}
