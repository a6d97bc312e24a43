/*
 * Gives a melee enemy its own sound cues. If a death skill is set, its death becomes a
 * self-destruct: collider off, explosion animation, an ice effect at the saved spot, then the
 * death skill aimed at walls.
 */
using UnityEngine;

/// <summary>
/// 寒冰蝠
/// </summary>
public class ColdBat : MeleeEnemy
{
    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(98);
    }

    protected override void releaseSkillSound()
    {
        SoundManager.Instance.PlaySound(148);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(147);
    }

    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        if (OnDeathSkillData != null)
        {
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            // The position is captured before the animation, so the ice effect lands where the bat
            // stood when it died.
            var temp				= transform.position;
            enableCollider(false);
            SoundManager.Instance.PlaySound(149);
            stopAllAni();
            playAni(() =>
            {
                WarManager.Instance.GetEffect<BatIceBoom>(ice =>
                {
                    SoundManager.Instance.PlaySound(150);
                    // The second sound plays even when no effect object is returned.
                    if (ice == null)
                    {
                        return;
                    }
                    ice.transform.position	= temp;
                });
                ReleaseDeathSkill("Wall");
            }, 0F, "zibao");
        }
        else
        {
            base.OnDie(creature, useBaseDieEffect);
        }
    }
}
