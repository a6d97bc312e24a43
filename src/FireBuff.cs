/*
 * Fire marker that attaches to a living creature and switches its fire state through setFireBuff.
 * After each round it requests a "fire_buff_boom" particle and plays it slightly above where the
 * target stood.
 */
using UnityEngine;

public class FireBuff : BaseBuff
{
    public override void setBuffTo(Creature creature)
    {
        base.setBuffTo(creature);
        if (creature == null || creature.life <= 0)
        {
            recover();
            return;
        }
        round_num = 0;
        target = creature;
        transform.SetParent(target.transform);
        if (creature.tag == "Enemy")
        {
            int a = (creature as Enemy).BodySize[1];
            transform.localScale = new Vector3(100 * a, 100 * a, 100 * a);
            transform.localPosition = new Vector3(0, 50 * a, 0);
        }
        else
        {
            transform.localScale = new Vector3(100, 100, 100);
            transform.localPosition = new Vector3(0, 50, 0);
        }
        target.setFireBuff(this, true);
    }

    public override void afterARound()
    {
        base.afterARound();
        if (target == null)
        {
            return;
        }
        // Vector3 is a struct, so temp is a copy taken now, and the callback places the particle
        // where the target stood when the round ended.
        Vector3 temp = target.transform.position;
        WarManager.Instance.GetParticleEffect("fire_buff_boom", (BaseParticleEffect obj) =>
        {
            // A null particle skips the boom without error.
            if (obj == null)
            {
                return;
            }
            // Only the copy is raised by 0.4 units; the target's own transform is left unchanged.
            temp.y += 0.4f;
            obj.transform.position = temp;
            obj.Play();
        });
    }

    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if (target != null)
        {
            target.setFireBuff(this, false);
            recover();
        }
    }
}
