/*
 * Silence marker that switches a creature's silence state through setSilenceBuff. It sits above
 * the creature and off to one side, not straight overhead.
 */
using UnityEngine;

public class SilenceBuff : BaseBuff {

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
            // The offset scales with BodySize[1], so size 2 gives (70, 140, 0). Non-enemies use
            // (35, 70, 0).
            transform.localPosition = new Vector3(35 * a, 70 * a, 0);
        }
        else
        {
            transform.localScale = new Vector3(100, 100, 100);
            transform.localPosition = new Vector3(35, 70, 0);
        }

        target.setSilenceBuff(this, true);
    }

    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if (target != null)
        {
            target.setSilenceBuff(this, false);
            recover();
        }
    }
}
