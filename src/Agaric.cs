/*
 * Gives a melee enemy its own sound cues and a hopping move. If a death skill is set, its death is
 * replaced: it plays an explosion animation and a particle effect, then releases that skill
 * against soldiers.
 */
using UnityEngine;

/// <summary>
/// 蛾伞
/// </summary>
public class Agaric : MeleeEnemy
{
    protected override void skillShakeSound()
    {
        SoundManager.Instance.PlaySound(124);
    }

    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(125);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(123);
    }

    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(126);
    }

    public override void moveTo(Vector3 endPos, float time, System.Action callBack = null, float delay = 0F)
    {
        playAni(null, 0F, "jump1", "jump2");
        // The passed-in delay is replaced by the length of the two takeoff animations, so the
        // slide starts after they finish. If that length is at least the move time, the move is
        // lengthened by half of it: a delay of 0.6 and a time of 0.5 give a time of 0.8.
        delay = findAnimationsTime("jump1", "jump2");
        if (delay >= time)
        {
            time += delay / 2F;
        }
        BaseMoveTo(endPos, time, () =>
        {
            callBack?.Invoke();
            playAni(null, 0F, "jump3", "daiji");
        }, delay);
    }

    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        if (OnDeathSkillData != null)
        {
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            stopAllAni();
            playAni(() =>
            {
                WarManager.Instance.GetParticleEffect("mgboom_1", obj =>
                {
                    if (obj != null)
                    {
                        var v3	= transform.position;
                        v3.y	+= 0.4F;
                        obj.transform.position = v3;
                        obj.Play(1.5F);
                    }
                    ReleaseDeathSkill("Soldier");
                });
            }, 0F, "boom");
        }
        else
        {
            base.OnDie(creature, useBaseDieEffect);
        }
    }
}
