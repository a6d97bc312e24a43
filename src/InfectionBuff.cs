/*
 * Infection marker that switches a creature's infection state through setInfectionBuff. When the
 * marker is recycled from an enemy whose index.x is less than its BodySize[1], it summons a
 * SMALL_VENOM occupant at that enemy's index and position before the base cleanup.
 */
using UnityEngine;

public class InfectionBuff : BaseBuff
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

        target.setInfectionBuff(this, true);
    }

    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if(target != null)
        {
            target.setInfectionBuff(this, false);
            recover();
        }
    }

    public override void recover()
    {
        // This check runs before base.recover clears target, which is why target can still be read
        // here.
        if (target != null && target.tag == "Enemy")
        {
            //召唤小虫子
            Enemy e = target as Enemy;
            // An enemy at x 1 with size 2 gives -1 and summons. The same enemy at x 3 gives 1 and
            // does not.
            if (e.index.x - e.BodySize[1] < 0)
            {
                EnemyManager.Instance.SummonOccupy(e.index, e.transform.position, EnemyType.SMALL_VENOM);
            }
        }
        base.recover();
    }
}
