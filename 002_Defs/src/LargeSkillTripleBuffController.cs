/*
 * Applies up to three buffs packed in Model.prm1 to each target of a large skill, spacing them 0.3
 * s apart. PlayAction counts the packed buffs into nSkill before the base action runs and
 * stretches the finish delay to cover the last buff. DoAction then starts one delayed coroutine
 * per buff; all of them share checkTable, and the last is flagged as the final order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LargeSkillTripleBuffController : LargeSkillBuffController
{
    const string TAG="LargeSkillTripleBuffController";
    const int mask = 0x3FF;
    int nSkill;
    float skillSeparateDelay = 0.3f;

    protected override void PlayAction (float _param) // for LargeSkill
    {
        nSkill = checkNumSkill ();// 何個のスキルが含まれているかを調べる

        base.PlayAction (0f);
        // With nSkill = 3, the finish comes after 1 + 0.3 × 2 = 1.6 s.
        StartCoroutine (FinishAfterDelay (1f + skillSeparateDelay * (nSkill-1)));
    }

    /// <summary>
    /// Reads prm1 as three 10-bit fields, starting from the low end. It counts fields up to the
    /// first one equal to 0x3FF, so the result is 0 to 3.
    /// </summary>
    private int checkNumSkill ()
    {
        int i = 0;
        for (int j = 0; j < 30; j += 10)
        {
            var m = (Model.prm1 >> j) & mask;
            if (m != mask)
            {
                i++;
            }
            else
            {
                return i;
            }
        }
        return i;
    }
    new public static int GetBuffTypeByPrm1 (int idx, SkillMasterModel m)
    {
        return SkillTripleBuffController.GetBuffTypeByPrm1 (idx, m);
    }
    new public static void GetPrm3and4 (int idx, SkillMasterModel m, out int prm3, out int prm4)
    {
        SkillTripleBuffController.GetPrm3and4 (idx, m, out prm3, out prm4);
    }

    protected override void DoAction (int col, int row, int selfCol, int selfRow)
    {
        for (int idx = 0; idx < nSkill; idx++)
        {
            int prm1 = GetBuffTypeByPrm1 (idx, Model);
            int prm2 = Model.prm2;
            int prm3, prm4;
            GetPrm3and4 (idx, Model, out prm3, out prm4);
            var coroutine = DoBuffAction (col, row, prm1, prm2, prm3, prm4, this.checkTable, idx == nSkill - 1, skillSeparateDelay * idx);
            StartCoroutine (coroutine);
        }
    }

    IEnumerator DoBuffAction(int col, int row, int prm1, int prm2, int prm3, int prm4, Hashtable checkTable, bool isFinalOrder, float delayTime)
    {
        yield return new WaitForSeconds (delayTime);
        CheckAndDoBuff (col, row, prm1, prm2, prm3, prm4, 0, 0, 0, 0, checkTable, isFinalOrder);
    }
}
