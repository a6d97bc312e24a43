/*
 * A melee mantis with its own sounds and a self-destruct death. If its death skill reaches a
 * target, the mantis casts it at soldiers. Otherwise it plays a mantis death effect in place of
 * the usual one.
 */
using UnityEngine;

public class FlyMantis : MeleeEnemy
{


    protected override void skillShakeSound()
    {
        SoundManager.Instance.PlaySound(118, false, 1f);
    }

    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(119, false, 1f);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(121, false, 1f);

    }

    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(122, false, 1f);
    }

    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {

        if (OnDeathSkillData != null)
        {
            //播放自爆被动技能动画
            //有亡语技能
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            // The self-destruct sound plays whether the death skill is cast or not.
            SoundManager.Instance.PlaySound(120, false, 1f);
            if (InSkillRange(OnDeathSkillData))
            {

                ReleaseDeathSkill("Soldier");
            }
            else
            {
                // The collider is switched off so the dying mantis takes no more hits while its
                // effect plays.
                enableCollider(false);
                WarManager.Instance.GetEffect<MantisDieEffect>((MantisDieEffect md) =>
                {
                    if (md == null) return;
                    Vector3 pos = this.transform.position;
                    pos.y += 0.3f;
                    md.transform.position = pos;
                    md.Play();
                    void rw(Creature creature, bool useBaseDieEffect)
                    {
                        base.OnDie(creature, useBaseDieEffect);
                    }
                    // The base death runs with the shared die effect turned off, because the
                    // mantis effect has already been played.
                    rw(creature, false);
                });
            }

            return;
        }

        base.OnDie(creature, useBaseDieEffect);
    }

}
