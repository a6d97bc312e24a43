/*
 * Bolt marker that attaches to a living creature, is scaled to its size, and switches the
 * creature's bolt state on through setBoltBuff and off again when the effect ends.
 */
using UnityEngine;

public class BoltBuff : BaseBuff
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
        // For an enemy with BodySize[1] of 3, the scale is 300 and the height offset is 150. Any
        // other tag gets scale 100 and offset 50.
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

        target.setBoltBuff(this, true);
    }

    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if (target != null)
        {
            target.setBoltBuff(this, false);
            recover();
        }
    }
}
