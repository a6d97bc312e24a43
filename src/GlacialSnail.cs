/*
 * A melee snail whose attacks are aimed at soldiers and which never moves toward its target. When
 * it is out of range, the turn simply ends.
 */
using UnityEngine;

public class GlacialSnail : MeleeEnemy
{


    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(168, false, 1f);
    }

    protected override void releaseSkillSound()
    {
        // No sound plays when there is no current skill or when the release type is 8.
        if (this.curSkillData == null || this.curSkillData.release_type == 8)
            return;

        SoundManager.Instance.PlaySound(166, false, 1f);
    }


    public override void releaseSkills()
    {
        // Unlike the base version, no obstacle check is made, and being out of range never leads
        // to a move.
        if (inAttackRange())
        {
            afterReleaseSkill();
            state = CreatureState.RELEASE_SKILL;
            if (curSkillData != null)
            {
                var c = SkillManager.Instance.GetSkillComp(curSkillData.release_type);
                if (c != null)
                {
                    skill = curSkillCom = gameObject.AddComponent(c) as BaseSkill;
                    curSkillCom.owner = this;
                    curSkillCom.targetTag = "Soldier";
                    curSkillCom.setSkillData(curSkillData);
                }

            }
            // The fashe face animation plays even when no skill component was created;
            // onAttackSkill then just ends the turn.
            playFaceAnimation(0, "fashe");
            onAttackSkill();
        }
        else
        {
            onActionEndCall();
        }
    }

}
