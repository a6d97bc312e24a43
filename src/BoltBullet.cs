/*
 * Makes the projectile jump between creatures. The first trigger hit freezes and hides the shot,
 * and each later jump is drawn as a BoltLineEffect. Each effect's finish callback counts the hit
 * and calls afterHit again on the new target. Jumps continue while hit_count is below
 * ejection_count, and before each hit is reported to the owner the skill's damage_multiplier is
 * set from ejection_damping.
 */
using UnityEngine;

public class BoltBullet : BaseBullet
{
    protected Vector3 lastHit = Vector3.zero;
    /// <summary>
    /// Copied in setData, before base.setData, so the first hit of a shot can restore the
    /// multiplier after earlier jumps overwrote it.
    /// </summary>
    protected float baseMultiplier;

    public override void setData(SkillDataStruct skillData, string targetTag, Vector3 end)
    {
        baseMultiplier = skillData.damage_multiplier;
        base.setData(skillData, targetTag, end);
    }
    
    public override void clear()
    {
        base.clear();
        lastHit = Vector3.zero;
    }

    protected override void afterHit(GameObject hit)
    {
        // Shots that are pooled or not yet fired ignore late effect callbacks and contacts.
        if (!canUpdate)
        {
            return;
        }

        if (skillData != null)
        {
            if (hit.tag == targetTag)
            {
                Creature creature = hit.GetComponent<Creature>();
                if (creature == null || creature.life <= 0)
                {
                    // While a chain is running (hideFace), a dead or missing target ends the shot
                    // instead of leaving it frozen.
                    if (hideFace)
                    {
                        clear();
                    }
                    return;
                }

                if (owner != null)
                {
                    if (!hitPos.Equals(Vector3.zero))
                    {
                        owner.onFireHit(hitPos);
                    }

                    if (skillData.ejection_damping != null && skillData.ejection_damping.Count > 0)
                    {
                        // damage_multiplier is written onto the skill's shared skillData before each
                        // hit: jump n takes ejection_damping[n-1], and each shot's first hit the
                        // skill's own multiplier again.
                        if (hit_count > 0 && hit_count -1 >= 0 && hit_count -1 < skillData.ejection_damping.Count)
                        {
                            skillData.damage_multiplier = skillData.ejection_damping[hit_count - 1];
                        }
                        else if (hit_count == 0)
                        {
                            skillData.damage_multiplier = baseMultiplier;
                        }
                    }

                    // Example with ejection_count 2 and ejection_damping [0.8]: the trigger hit
                    // has hit_count 0 and jumps. The first line callback makes it 1, sets 0.8 and
                    // jumps again. The second makes it 2, keeps 0.8 because index 1 is out of
                    // range, and clears.
                    if (hit_count < skillData.ejection_count)//跳射
                    {
                        Creature g = WarManager.Instance.getRandomCreatureInRange(hit, targetTag, 4, 4, owner.getAttackKey());
                        if (g == null)
                        {
                            clear();
                        }
                        else
                        {
                            // The shot stops moving and colliding; from here only the line
                            // callbacks drive hits.
                            hideFace = true;
                            this.face.SetActive(false);
                            boxCollider.enabled = false;
                            makeBoltLine(g);
                        }
                    }
                    else
                    {
                        clear();
                    }
                }
                else//没有主体直接删除子弹
                {
                    clear();

                }
            }
            else if (hit.tag == "OutSide")//碰到界限线清除子弹
            {
                clear();
            }
        }
        else
        {
            clear();
        }
        if (owner != null)
        {
            owner.OnSkillTriggerEnter(hit, this);
        }
    }

    protected void makeBoltLine(Creature target) {
        WarManager.Instance.GetEffect<BoltLineEffect>((boltLine) =>
        {
            if (boltLine != null)
            {
                // Later segments start from lastHit, which only the first segment sets.
                if (lastHit.Equals(Vector3.zero))
                {
                    boltLine.setLine(new Vector3[] { transform.position, target.transform.position });
                    lastHit = target.transform.position;
                }
                else
                {
                    boltLine.setLine(new Vector3[] { lastHit, target.transform.position });
                }

                boltLine.Play(() =>
                {
                    // The hit is counted before afterHit so the damping index and the jump limit
                    // both see the new count.
                    hit_count++;
                    afterHit(target.gameObject);
                    if (owner != null)
                    {
                        WarManager.Instance.hitNearlyCreatureInInductive(owner.owner, target);
                    }

                });
            }

        });
       

    }
}
