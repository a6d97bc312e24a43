/*
 * A melee enemy that moves with a jump animation and explodes when it dies after being hit by
 * someone else. The explosion uses its death skill and is aimed at soldiers. The flag that records
 * the hit is reset by clear for pooled reuse.
 */
using System;
using UnityEngine;

public class FireElf : MeleeEnemy
{
    protected bool underattacked = false;

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0f)
    {
        playAni(null, 0, "jump1", "jump2");
        // The jump's animation length becomes the start delay. If it reaches the move time, the
        // time grows by half of it; for example, time 0.5 with delay 0.6 becomes 0.8.
        delay = findAnimationsTime(new string[] { "jump1", "jump2" });
        if (delay >= time) time += delay / 2f;
        BaseMoveTo(endPos, time, () =>
       {
           if (callBack != null) callBack();
           playAni(null, 0, "jump3", "daiji");

       }, delay);
    }

    public override void clear()
    {
        base.clear();
        underattacked = false;

    }

    public override void underAttack(Creature creature, float damage)
    {
        base.underAttack(creature, damage);
        // Only hits from another creature count, so self-inflicted or attacker-less damage, such
        // as an absorb, never arms the explosion.
        if (creature != this && creature != null)
            underattacked = true;
    }
    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        //火精灵装填状态死亡触发死亡技能
        if (OnDeathSkillData != null && underattacked)
        {
            //有亡语技能
            //播放爆炸特效
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            stopAllAni();
            playAni(delegate
            {
                WarManager.Instance.GetParticleEffect("fire_boom3", delegate (BaseParticleEffect obj)
                {
                    if (obj != null)
                    {
                        Vector3 pos = this.transform.position;
                        pos.y += 0.4f;
                        obj.transform.position = pos;
                        obj.Play(1.5f, null);
                    }
                    //播放亡语技能
                    ReleaseDeathSkill("Soldier");
                });
            }, 0, "boom");
            return;
        }

        base.OnDie(creature, useBaseDieEffect);
    }
    protected override void releaseSkillSound()
    {
        SoundManager.Instance.PlaySound(184, false, 1f);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(183, false, 1f);
    }

    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(185, false, 1f);
    }
}
