/*
 * Common base for creature buffs: setBuffTo adds the buff to WarManager's effect list, and recover
 * runs the base cleanup before clearing target.
 */
using UnityEngine;

public class BaseBuff : BaseEffect
{
    public int round_num;
    public Creature target { get; protected set; }

    public virtual void afterARound()
    { 
    }
    public virtual void onEffectEnd()
    {
    }
    public override void recover()
    {
        base.recover();
        target = null;
    }
    public virtual void setBuffTo(Creature creature)
    {
        WarManager.Instance.addToEffectList(this);
    }
}
