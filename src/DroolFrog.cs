/*
 * Gives a ranged enemy its sounds and a hopping move. Its skill release attaches a new skill
 * component aimed at walls, but only while a target is in range.
 */
using UnityEngine;

/// <summary>
/// 流涎蛙
/// </summary>
public class DroolFrog : FireEnemy
{
    protected override void releaseSkillSound()
    {
        // Skills of type 7 are released without this sound.
        if (curSkillData.type != 7)
        {
            SoundManager.Instance.PlaySound(140);
        }
    }

    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(141);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(139);
    }

    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(142);
    }

    public override void moveTo(Vector3 endPos, float time, System.Action callBack = null, float delay = 0F)
    {
        playAni(null, 0F, "jump1", "jump2");
        // The length of the takeoff animations replaces the delay. If it reaches the move time,
        // the time grows by half of it before base.moveTo runs.
        delay = findAnimationsTime("jump1", "jump2");
        if (delay >= time)
        {
            time += delay / 2F;
        }
        base.moveTo(endPos, time, () =>
        {
            callBack?.Invoke();
            playAni(null, 0F, "jump3", "daiji");
        }, delay);
    }
    
    public override void releaseSkills()
    {
        // Out of range, no skill is created and the action ends at once.
        if (inAttackRange())
        {
            afterReleaseSkill();
            state = CreatureState.RELEASE_SKILL;
            if (curSkillData != null)
            {
                var skillType		= SkillManager.Instance.GetSkillComp(curSkillData.release_type);
                if (skillType != null)
                {
                    // The component type is looked up from the skill's release type and added to
                    // this object. Owner, target tag and data are set before onAttackSkill runs.
                    skill			= curSkillCom = gameObject.AddComponent(skillType) as BaseSkill;
                    curSkillCom.owner	= this;
                    curSkillCom.targetTag	= "Wall";
                    curSkillCom.setSkillData(curSkillData);
                }
            }
            onAttackSkill();
            return;
        }
        onActionEndCall();
    }
}
