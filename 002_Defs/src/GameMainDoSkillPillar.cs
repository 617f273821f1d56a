/*
 * Runs one step of skill-pillar handling. While a pillar hit is pending, it plays the pillar
 * action, and the callback queues the post-move modules ending in another GameMainDoSkillPillar,
 * so this step repeats until no hit remains. After that, it queues the chain or auto skill module
 * for the current skill type and calls Finish.
 */
using UnityEngine;

public class GameMainDoSkillPillar : GameMainModule
{
    protected override void DoAction()
    {
        if (AwakenSkillPillar.HasHitSkillPillar())
        {
            // 死亡キャラを消去しておく
            handler.RemoveDeadUnits(false);

            // 能力セット
            handler.SetAbilityBuff();

            // Finish is not called on this path; SkillActionCallBack calls it once the pillar
            // action reports back.
            AwakenSkillPillar.SkillPillarAction(SkillActionCallBack);
            return;
        }

        // 移動後スキル発動
        switch (AwakenSkillPillar.CurrentSkillType)
        {
            case AwakenSkillPillar.SkillType.Chain:
                Enqueue(typeof(GameMainChainSkill.GameMainDoChainSkill));
                break;

            case AwakenSkillPillar.SkillType.Auto:
                Enqueue(typeof(GameMainAutoSkill.GameMainDoAutoSkill));
                break;
        }

        Finish();
    }

    private void SkillActionCallBack()
    {
        Enqueue(typeof(GameMainAbilityCounterAfterKnockback), true);
        Enqueue(typeof(GameMainSkillDmgCounter), true);
        Enqueue(typeof(GameMainTrapRelease));
        Enqueue(typeof(GameMainGetFieldItem));
        Enqueue(typeof(GameMainItemAbsorb));
        Enqueue(typeof(GameMainStompOnFieldSkill));
        Enqueue(typeof(GameMainStompOnFieldObj));
        Enqueue(typeof(GameMainStompMoveFlagReset));
        Enqueue(typeof(GameMainIsEnd));
        Enqueue(typeof(GameMainDoSkillPillar));
        Finish();
    }
}
