/*
 * Drives one pooled projectile. setData aims it in one of two ways: along a straight line, or
 * along a Bezier curve through start, center and end when a target is found. fire then lets
 * FixedUpdate move it. Hits arrive through the trigger collider, or for tracked shots when the
 * curve reaches its end. afterHit counts each hit, reports it to the owning FireSkill, and then
 * bounces to a nearby creature, spends a pierce, or returns the object to MYPool through clear.
 * setData must run before fire, because movement and hit handling read the skillData, targetTag
 * and end it sets.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BaseBullet : MonoBehaviour
{
    public FireSkill owner;//发射者
    public Vector3 forward;//方向
    /// <summary>
    /// Set only by setTracked. While it is non-null the collider stays off and the hit comes from
    /// the curve finishing; OnHitTracked resets it to null.
    /// </summary>
    protected Creature tracked;//追踪目标
    protected SkillDataStruct skillData;//子弹数据
    protected bool canUpdate = false;//是否可以更新
    protected GameObject face;//贴图gameObject
    /// <summary>
    /// Counts hits on living targets. Once it is 1 or more, FixedUpdate moves the shot straight,
    /// and canNotMove turns true when it reaches ejection_count.
    /// </summary>
    protected int hit_count = 0;//计算碰撞次数

    protected string targetTag;//目标标签

    protected Vector3 center = Vector3.zero;//贝塞尔曲线控制点
    protected Vector3 start = Vector3.zero;//贝塞尔曲线开始点
    public Vector3 end = Vector3.zero;//贝塞尔曲线结束点
    protected float moveTime = 0f;//子弹移动时间
    protected float totalTime = 0f;//子弹总时间

    protected BoxCollider boxCollider;//碰撞体组件

    protected bool hideFace = false;//是否隐藏子弹本体

    /// <summary>
    /// Pool key taken from bullet_res in setData and handed back to MYPool.recover by clear.
    /// </summary>
    protected string sign;//子弹标识
    /// <summary>
    /// Copied from skillData.pierce and reduced by hits that no longer bounce; the shot is pooled
    /// when it drops to 0 or below.
    /// </summary>
    protected int pierce = 0;//贯通次数
    protected Vector3 hitPos;//碰撞位置
    protected void Awake()
    {
        hit_count = 0;

        // The first child must be the sprite object; it stays hidden until setData aims the shot.
        face = transform.GetChild(0).gameObject;
        face.SetActive(false);
        boxCollider = transform.GetComponent<BoxCollider>();
    }
    /// <summary>
    /// Resets per-shot state and returns the object to the pool under sign. owner is left set, so
    /// code that runs after clear, such as the end of afterHit, can still notify it.
    /// </summary>
    public virtual void clear()
    {
        canUpdate = false;
        skillData = null;
        tracked = null;
        hit_count = 0;
        moveTime = 0;
        face.SetActive(false);
        face.transform.rotation = Quaternion.Euler(0, 0, 0);
        boxCollider.enabled = false;
        hideFace = false;
        pierce = 0;
        StopAllCoroutines();
        MYPool.Instance.recover(sign, this.gameObject);
    }

    protected float t1 = 0f;
    /// <summary>
    /// skillData and targetTag are stored before setTracked because it reads both.
    /// </summary>
    public virtual void setData(SkillDataStruct skillData, string targetTag, Vector3 end)
    {
        this.sign = skillData.bullet_res;

        this.skillData = skillData;
        this.targetTag = targetTag;
        this.start = transform.position;
        t1 = 0f;
        setTracked();
        if (tracked == null)
        {
            // With scatter_rate 1 the passed end is ignored and the shot flies straight up or down
            // from its current x. For example, an Enemy-bound shot at (2, -8) gets end (2, 12.4)
            // and forward (0, 1).
            if (skillData.scatter_rate == 1)
            {
                this.end = getEndPos();
            }
            else
            {
                this.end = end;
            }

            forward = (this.end - start).normalized;

            center = Vector3.zero;

            // Untracked shots rely on the trigger for hits and use 0.8 as the moveTime span of
            // their acceleration.
            boxCollider.enabled = true;
            totalTime = 0.8f;
        }
        else
        {
            // Tracked shots keep the collider off so creatures passed mid-curve are not hit; the
            // hit is delivered by OnHitTracked instead.
            totalTime = 1.4f;
            boxCollider.enabled = false;
            forward = (tracked.transform.position - transform.position).normalized;
            this.end = tracked.transform.position;
            center = MYFunc.Instance.GetMiddlePoint(start, this.end);
        }


        // Turns forward into a z rotation with up as zero. Forward (0, 1) gives 360, the same as
        // no rotation, and (1, 0) gives 270, turning the sprite to face right.
        float angle = 360 - Mathf.Atan2(forward.x, forward.y) * 180 / Mathf.PI;
        face.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, angle);

        face.SetActive(true);

        this.pierce = skillData.pierce;
    }
    /// <summary>
    /// Keeps x and z and moves y to 12.4 for Enemy or -12.4 for Soldier and Wall, beyond the ±11
    /// limit where Update pools shots; any other tag returns the current position.
    /// </summary>
    protected Vector3 getEndPos()
    {
        Vector3 pos = this.transform.position;

        switch (targetTag)
        {
            case "Enemy":
                pos.y = 12.4f;
                break;
            case "Soldier":
            case "Wall":
                pos.y = -12.4f;
                break;
        }
        
        return pos;
    }
    /// <summary>
    /// No target is sought without an owning creature or an attack range list, or for Wall targets.
    /// FULL searches a 99 by 99 range, LIFE asks WarManager for a low-life creature within the
    /// first range, and any other mode uses the first range directly.
    /// </summary>
    protected void setTracked()
    {
        if (owner == null || owner.owner == null || skillData.attack_range == null || skillData.attack_range.Count == 0|| targetTag== "Wall")
        {
            tracked = null;
            return;
        }

        Vector2Int attack_range;

        switch (skillData.tracking)
        {
            case FireSkill.Tracking.FULL:
                attack_range = new Vector2Int(99, 99);
                break;
            case FireSkill.Tracking.LIFE:
                tracked = WarManager.Instance.FindLowerLifeCreature(this.targetTag, skillData.attack_range[0], owner.owner.index);
                return;
            default:
                attack_range = skillData.attack_range[0];
                break;
        }

        tracked  = WarManager.Instance.getTracked(attack_range, targetTag, owner.owner.index, false);
    }

    public virtual void fire()
    {
        canUpdate = true;
    }

    public virtual bool canNotMove()
    {
        return !canUpdate || skillData == null || skillData.ejection_count <= hit_count;
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (!canUpdate || hideFace)
        {
            return;
        }
        // Tracked shots ignore trigger contacts, and the shooter's own creature is skipped so a
        // shot cannot hit it.
        if (tracked == null)
        {
            if (owner != null && owner.owner != null && other.gameObject == owner.owner.gameObject)
            {
                return;
            }
            hitPos = other.transform.position;
            afterHit(other.gameObject);
        }
    }

    /// <summary>
    /// Runs when the curve reaches end. It hits the tracked creature wherever that creature is now,
    /// then re-enables the collider so a surviving shot can collide while it flies straight on.
    /// </summary>
    protected void OnHitTracked()
    {
        hitPos = tracked.transform.position;
        afterHit(tracked.gameObject);
        tracked = null;
        if (canUpdate)
        {
            boxCollider.enabled = true;
        }
    }

    /// <summary>
    /// Only a living creature with the target tag counts, and dead ones return before the owner
    /// callback. Bounces continue while hit_count is below ejection_count: with ejection_count 3,
    /// the first two hits redirect and the third spends pierce, which clears at once when pierce is
    /// 1 and allows one more hit when it is 2.
    /// </summary>
    protected virtual void afterHit(GameObject hit)
    {
        if (skillData != null)
        {
            if (hit.tag == targetTag)
            {
                Creature creature = hit.GetComponent<Creature>();
                if (creature == null || creature.life <= 0)
                {
                    return;
                }

                hit_count++;
                if (owner != null)
                {
                    // A zero hitPos skips the hit callback. Enemy hits report the struck object's
                    // position, other targets the shot's own position.
                    if (!hitPos.Equals(Vector3.zero))
                    {
                        if(targetTag == "Enemy")
                        {
                            owner.onFireHit(hitPos);
                        }else
                        {
                            owner.onFireHit(this.transform.position);
                        }
                    }

                    if (hit_count < skillData.ejection_count)//跳射
                    {
                        Creature g = WarManager.Instance.getRandomCreatureInRange(hit, targetTag, 4, 4,"");
                        if (g == null)
                        {
                            clear();
                        }
                        else
                        {
                            // The straight path restarts from here. moveTime is not reset, so
                            // NomralMove continues from the same point on its speed curve.
                            this.start = transform.position;
                            this.forward = (g.transform.position - start).normalized;
                            // A zero direction occurs when the new target sits on the shot; up is
                            // used so the shot still moves.
                            if (forward.Equals(Vector3.zero))
                            {
                                forward = Vector3.up;
                            }
                        }
                    }
                    else
                    {
                        pierce--;
                        if (pierce <= 0)
                        {
                            clear();
                        }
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
        // The owner hears about every contact that reaches this point, even after clear has pooled
        // the object or when the tag matched nothing.
        if (owner != null)
        {
            owner.OnSkillTriggerEnter(hit, this);
        }
    }

    void Update()
    {
        if (hideFace)
        {
            return;
        }
        // Leaving x within [-6, 6] or y within [-11, 11] pools the shot and tells the owner;
        // hidden shots are exempt.
        if (transform.position.x > 6f || transform.position.x < -6f ||
            transform.position.y > 11f || transform.position.y < -11f
            )
        {
            clear();

            if (owner != null)
            {
                owner.OnTriggerOutSide(this);
            }
        }
    }

    void FixedUpdate()
    {
        if (!canUpdate || hideFace)
        {
            return;
        }

        // Inside FixedUpdate, Time.deltaTime is the fixed step. At 0.02 s, moveTime grows 0.044
        // per step and passes the 0.8 totalTime after about 19 steps.
        moveTime += Time.deltaTime * 2.2f;
        // Only the first flight can follow the curve; after any hit the shot moves straight.
        if (hit_count < 1 )
        {
           if( tracked != null) { 
                // Past 0.5 the easing is dropped and t1 grows a fixed 0.05 per step, so the rest
                // of the curve takes at most 10 steps.
                if (t1 > 0.5f){
                    t1 += 0.05f;
                }
                else{
                    t1 = MYFunc.Instance.backIn(moveTime, 0, 1, totalTime);
                }
                if (t1 >= 1f)
                {
                    // end is where the target stood at setData time. The shot snaps there and the
                    // hit goes to the tracked creature.
                    this.forward = (end - transform.position).normalized;
                    float angle = 360 - Mathf.Atan2(forward.x, forward.y) * 180 / Mathf.PI;
                    face.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, angle);

                    transform.position = end;
                    OnHitTracked();
                }
                else
                {
                    transform.position = MYFunc.Instance.GetBezierPoint(t1, start, center, end);
                    // The sprite faces the target's live position, not the direction of the curve.
                    this.forward = (tracked.transform.position - transform.position).normalized;
                    float angle = 360 - Mathf.Atan2(forward.x, forward.y) * 180 / Mathf.PI;
                    face.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, angle);

                }
            }
            else
            {
                NomralMove();
            }
            
               
        }
        else
        {
            NomralMove();
        }
    }
    /// <summary>
    /// Moves the shot along forward once per physics step. The step length comes from cubicIn over
    /// moveTime until totalTime, after which it stays at 0.4 units.
    /// </summary>
    protected void NomralMove()
    {
        Vector3 pos = transform.position;

        if (moveTime < totalTime)
        {
            float speed = MYFunc.Instance.cubicIn(moveTime, 0, 0.4f, totalTime);
            pos += forward * speed;
        }
        else
        {
            pos += forward * 0.4f;
        }
        transform.position = pos;
    }
}
