/*
 * Stun marker that switches a creature's stun state through setStunBuff. It sits higher above the
 * creature than the bind, bolt, fire and ice markers.
 */
using UnityEngine;

public class StunBuff : BaseBuff {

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
            // The height is 80 per BodySize[1], so size 2 puts it at 160. Non-enemies sit at 80.
            transform.localPosition = new Vector3(0, 80 * a, 0);
        }
        else
        {
            transform.localScale = new Vector3(100, 100, 100);
            transform.localPosition = new Vector3(0, 80, 0);
        }

        target.setStunBuff(this, true);
    }

    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if (target != null)
        {
            target.setStunBuff(this, false);
            recover();
        }
    }
}
