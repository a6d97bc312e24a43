/*
 * Turns the shot into one or more laser beams, each tracked as a RayLine with its own
 * LaserLineEffect. fire creates the first beam toward end. FixedUpdate grows every beam one unit
 * per physics step, CheckRayHit raycasts it against the OutSide and Enemy layers, and the
 * creatures struck in that step are reported to the owner together. totalTime holds the remaining
 * duration: it starts at skill_duration and loses skill_interval at the first hit and at each
 * later check, and the laser is cleared once it is no larger than skill_interval. Refraction can
 * spawn a second beam from a hit point toward a nearby creature.
 */
using System.Collections.Generic;
using UnityEngine;

public class RayBullet : BaseBullet
{
    [System.Serializable]
    protected class RayLine
    {
        public Vector3 end;//结束点
        public Vector3 forword;//方向
        public Vector3 cur;//当前点
        public Vector3 start;//开始点
        public bool isEnd;//是否终止
        public bool afterFristHit;//是否发生过碰撞
        public bool refraction;//折射
        public int pierce;//穿透
        public LaserLineEffect line;
    }

    [SerializeField]
    protected List<RayLine> lines;
    /// <summary>
    /// Creatures struck during the current physics step, without duplicates; FixedUpdate reports
    /// and empties it every step.
    /// </summary>
    protected List<GameObject> hits;
    protected float lastCheckTime = 0;
    /// <summary>
    /// Set when any beam first touches something; until then no interval checks run.
    /// </summary>
    protected bool fristHit = false;
    /// <summary>
    /// Declared with new, so it replaces the base Awake and must call it to get face and
    /// boxCollider.
    /// </summary>
    new void Awake()
    {
        base.Awake();
        lastCheckTime = 0f;
        lines = new List<RayLine>();
        hits = new List<GameObject>();
    }

    /// <summary>
    /// Base clear pools the object first; each beam effect is then ended and both lists emptied.
    /// </summary>
    public override void clear()
    {
        base.clear();
        for (int i = lines.Count - 1; i >= 0; i--)
        {
            lines[i].line?.onAniEnd();
        }
        lines.Clear();
        hits.Clear();
    }

    public override void fire()
    {
        base.fire();
        fristHit = false;
        // Hidden until the laser effect arrives, which keeps FixedUpdate and the inherited trigger
        // handling idle.
        hideFace = true;
        lastCheckTime = Time.time;
        totalTime = skillData.skill_duration;
        CreateLaserEffect(transform.position,end, skillData.pierce, skillData.refraction);
    }

    protected void CreateLaserEffect(Vector3 start,Vector3 end, int pierce = 1, bool refraction = false)
    {
        // The effect name is laserLine followed by the last character of bullet_res.
        var sign = skillData.bullet_res.Substring(skillData.bullet_res.Length - 1, 1);
        WarManager.Instance.GetLaserLine("laserLine" + sign, (effect) => {

            
            if (effect == null)
            {
                // Without an effect, the owner is told with a null object and the shot is pooled.
                if(owner != null)
                {
                    owner.OnSkillTriggerEnter(null, this);
                }
                clear();
                return ;
            }
            hideFace = false;
            RayLine ryline = new RayLine { start = start, end = end, cur = start, forword = (end - start).normalized,
            isEnd = false, afterFristHit = false, pierce = pierce, refraction = refraction,
            line = effect
            };
            ryline.line.transform.position = transform.position;
            ryline.line?.Play();
            

            lines.Add(ryline);
        });
    }

    /// <summary>
    /// Empty, which stops BaseBullet's bounds check from pooling the laser.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Runs every step until the beam's first contact, then only on interval ticks. The OutSide
    /// test reaches one unit past cur and the enemy tests ten units past cur, both measured from
    /// start.
    /// </summary>
    protected void CheckRayHit(RayLine ryline, bool canCheckHit)
    {

        if (!ryline.afterFristHit || canCheckHit)
        {
            RaycastHit hit;
            if (Physics.Raycast(ryline.start, ryline.forword, out hit, Vector3.Distance(ryline.start, ryline.cur + ryline.forword), 1 << LayerMask.NameToLayer("OutSide")))
            {
                ryline.isEnd = true;
                if (!ryline.afterFristHit)
                {
                    ryline.afterFristHit = true;
                    if (!fristHit)
                    {
                        fristHit = true;
                        lastCheckTime = Time.time;
                        totalTime -= skillData.skill_interval;
                    }
                }
            }
            // pierce is a local copy, so the beam's own count is unchanged. With pierce 1, the
            // first living enemy leaves it at 0 and the second at -1, ending the beam after two
            // enemies.
            int pierce = ryline.pierce;
            if (pierce > 0)
            {
                RaycastHit[] hits = Physics.RaycastAll(ryline.start, ryline.forword, Vector3.Distance(ryline.start, ryline.cur + ryline.forword * 10), 1 << LayerMask.NameToLayer("Enemy"));
                // Farthest first, so the backward loop below meets the nearest enemy first.
                System.Array.Sort(hits, (a, b) => b.distance.CompareTo(a.distance));
                if (hits.Length > 0)
                {
                    // Only newly added creatures go into hitL, and the beam's end point is chosen
                    // from these.
                    List<RaycastHit> hitL = new List<RaycastHit>();
                    for (int i = hits.Length - 1; i >= 0; i--)
                    {
                        RaycastHit hit2 = hits[i];
                        Creature creature = hit2.collider.gameObject.GetComponent<Creature>();
                        if (creature == null || creature.life <= 0)
                        {
                            continue;
                        }
                        if (!this.hits.Contains(hit2.collider.gameObject))
                        {

                            this.hits.Add(hit2.collider.gameObject);
                            hitL.Add(hit2);
                        }

                        // Until the first contact is recorded, every living enemy in the loop may
                        // spawn its own refracted beam. Refracted beams have refraction off, so
                        // they do not refract again.
                        if (ryline.refraction && !ryline.afterFristHit)
                        {
                            Creature target = WarManager.Instance.getRandomCreatureInRange(hit2.collider.gameObject, targetTag, 4, 4, owner?.getAttackKey());
                            if (target != null)
                            {
                                Vector3 end = target.transform.position;
                                end.y += 0.4f;
                                CreateLaserEffect(hit2.point, end, ryline.pierce, false);
                            }

                        }

                        pierce--;
                        if (pierce < 0)
                        {
                            ryline.isEnd = true;
                            break;
                        }
                    }
                    if (ryline.isEnd && hitL.Count > 0)
                    {
                        // Sorted by descending index.x, so the beam is cut, and the hit effect
                        // drawn, at the creature with the largest index.x.
                        hitL.Sort((a, b) => {
                            Creature ca = a.collider.transform.GetComponent<Creature>();
                            Creature cb = b.collider.transform.GetComponent<Creature>();
                            return -ca.index.x.CompareTo(cb.index.x);
                        });

                        ryline.line?.OnHit(hitL[0].point, true);
                        ryline.line?.SetPositions(new Vector3[] { ryline.start, hitL[0].point });
                    }

                    if (!ryline.afterFristHit)
                    {
                        ryline.afterFristHit = true;
                        if (!fristHit)
                        {
                            fristHit = true;
                            lastCheckTime = Time.time;
                            totalTime -= skillData.skill_interval;
                        }
                    }
                    // Returning here skips the single-ray branch, including its reset of isEnd.
                    return;
                }
            }
            else
            {
                // Without pierce, only the first enemy on the ray is hit and the beam stops there.
                RaycastHit hit1;
                if (Physics.Raycast(ryline.start, ryline.forword, out hit1, Vector3.Distance(ryline.start, ryline.cur + ryline.forword * 10), 1 << LayerMask.NameToLayer("Enemy")))
                {
                    if (!hits.Contains(hit1.collider.gameObject))
                    {

                        hits.Add(hit1.collider.gameObject);
                    }
                    ryline.isEnd = true;
                    if (!ryline.afterFristHit)
                    {
                        ryline.line?.SetPositions(new Vector3[] { ryline.start, hit1.point });
                        ryline.afterFristHit = true;
                        if (!fristHit)
                        {
                            fristHit = true;
                            lastCheckTime = Time.time;
                            totalTime -= skillData.skill_interval;
                        }

                        if (ryline.refraction)
                        {
                            Creature target = WarManager.Instance.getRandomCreatureInRange(hit1.collider.gameObject, targetTag, 4, 4, owner?.getAttackKey());
                            if (target != null)
                            {
                                Vector3 end = target.transform.position;
                                end.y += 0.4f;
                                CreateLaserEffect(hit1.point, end, ryline.pierce, false);
                            }

                        }
                    }

                    ryline.line?.OnHit(hit1.point, true);
                    return;
                }
                else
                {
                    // On a miss the beam is freed to grow again, for example after its target died
                    // or moved away.
                    if (ryline.isEnd)
                    {
                        ryline.isEnd = false;
                    }
                    ryline.line?.OnHit(Vector3.zero, false);
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (!canUpdate || hideFace)
        {
            return;
        }
        bool canCheckHit = false;
        // Example with skill_duration 3 and skill_interval 0.5: the first hit leaves 2.5. Ticks
        // more than 0.5 s apart then leave 2.0, 1.5, 1.0 and 0.5, and the last tick clears the
        // laser after reporting its hits.
        if (fristHit && Time.time - lastCheckTime > skillData.skill_interval)//每skill_interval检查一次射线碰撞
        {
            canCheckHit = true;
            lastCheckTime = Time.time;
            totalTime -= skillData.skill_interval;
        }
        // Going from the end means a beam appended during the loop is first handled on the next
        // step.
        for (int i = lines.Count - 1; i >= 0; i--)
        {
            RayLine ryline = lines[i];
            CheckRayHit(ryline, canCheckHit);
            if (!ryline.isEnd)
            {
                ryline.cur = ryline.cur + ryline.forword;
                ryline.line?.SetPositions(new Vector3[] { ryline.start, ryline.cur });
            }
            // Growth stops once cur is farther from start than end is.
            if (Vector3.Distance(ryline.cur, ryline.start) > Vector3.Distance(ryline.end, ryline.start))
            {
                ryline.isEnd = true;
            }
        }


        // Each creature hit this step gets one hit callback and one trigger callback.
        if (owner != null)
        {
            for (int j = hits.Count - 1; j >= 0; j--)
            {
                owner.onFireHit(hits[j].transform.position);
                owner.OnSkillTriggerEnter(hits[j], this);
            }
        }
        hits.Clear();

        // Checked after reporting, so the final tick's hits are still delivered; the owner is then
        // told with null.
        if (totalTime <= skillData.skill_interval)
        {
            clear();
            owner?.OnSkillTriggerEnter(null, this);
        }
    }

    /// <summary>
    /// Ignores ejection_count, since lasers track hits per step rather than in hit_count.
    /// </summary>
    public override bool canNotMove()
    {
        return !canUpdate || skillData == null;
    }

}
