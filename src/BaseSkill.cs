/*
 * Implements skills that a Creature owner casts against objects tagged with targetTag. BaseSkill
 * holds a deep-cloned copy of the configuration, applies configured buffs to the creatures that
 * SkillManager chooses, and reports completion through owner.OnSkillEnd(this). Subclasses override
 * the phases onSkillShakeBefore, onSkillShake and releaseSkills. FireSkill prepares bullets before
 * release, fires them one by one from a coroutine, and finishes only once its bullet list has
 * emptied through hits or leaving the field. ImpactEjection moves its own GameObject, first along
 * a curve to a tracked target or straight ahead, then bouncing between nearby targets, while the
 * other skills act at release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//技能基类
public class BaseSkill : MonoBehaviour
{
    public SkillDataStruct skillData;
    public Creature owner; //所有者
    public string targetTag;//针对目标tag
    public SkillDataStruct addSkill; //额外的作用效果

    void Awake()
    {
        Init();
    }

    public void setSkillData(SkillDataStruct skillData, List<SkillDataStruct> skillIdArr = null)
    {
        // Cloning keeps addValue here and the damage_multiplier changes made by ImpactEjection
        // away from the shared configuration. A null result ends the skill at once, which needs
        // owner to be set already.
        this.skillData = MYFunc.Instance.DeepClone(skillData);
        if (this.skillData == null)
        {
            OnSkillEnd();
            return;
        }
        //额外的作用效果
        if (skillIdArr != null)
        {
            foreach (var item in skillIdArr)
            {
                // Each extra entry is passed to addValue on the clone, in list order.
                this.skillData.addValue(item);
            }
        }
    }

    public bool canUse()
    {
        // An id of -1 marks unusable data; after clear has set skillData to null this throws
        // instead of returning false.
        return skillData.id == -1 ? false : true;
    }

    protected virtual void Init() { }

    public virtual void onSkillShakeBefore() { }
    public virtual void onSkillShake() { }
    public virtual void releaseSkills() { }


    //在技能作用范围内的 怪物/防御者 被子弹碰撞后 作用技能效果
    public virtual void OnSkillTriggerEnter(GameObject other, BaseBullet bullet) { }

    public virtual void clear()
    {
        // FireSkill and ImpactEjection call this first and then reset their own state.
        skillData = null;
        addSkill = null;
    }

    public string getAttackKey()
    {
        return owner == null ? "" : owner.attackKey;
    }

    //针对目标执行技能效果
    public virtual void hitCreature(Creature target)
    {
        // No data, for example after clear, or no buff list means no effect.
        if (skillData == null || skillData.skillbuff_id == null)
        {
            return;
        }

        for (int i = 0; i < skillData.skillbuff_id.Count; i++)
        {
            SkillBuffInfo config = SkillBuffConfig.Instance.GetItem(skillData.skillbuff_id[i]);
            if (config == null)
            {
                continue;
            }

            // SkillManager chooses the affected creatures from the buff config and this target,
            // which may be null as LockSkill passes it. A result that is not a List<Creature> is
            // treated as empty.
            var creatures = SkillManager.Instance.GetEffectCreatures(this, config, target) as List<Creature>;
            if (creatures == null || creatures.Count <= 0)
            {
                continue;
            }

            // Dead creatures are skipped and each living one gets the buff together with
            // owner.GetAttack(), so owner must not be null here.
            for (int j = creatures.Count - 1; j >= 0; j--)
            {
                if (creatures[j].life <= 0)
                {
                    continue;
                }
                //增益减益技能
                creatures[j].AddBuff(config, owner.GetAttack());
            }
        }
    }
    
    //技能执行结束
    public virtual void OnSkillEnd()
    {
        // Ends the skill on the owner without further checks; FireSkill and ImpactEjection wrap
        // this with their own conditions.
        owner.OnSkillEnd(this);
    }

}

//投射物技能
public class FireSkill : BaseSkill
{
    //追踪方式（技能配置 tracking）
    public static class Tracking
    {
        /// <summary>
        /// Values of the tracking setting; ImpactEjection.setTracked switches on the same numbers 1
        /// and 2.
        /// </summary>
        public const int FULL = 1; //全场随机追踪
        public const int LIFE = 2; //追踪血量最少的单位
    }

    /// <summary>
    /// Set while the skill is firing and cleared when the last bullet is gone.
    /// </summary>
    protected bool onUpdateFire; //正在发射状态
    public Vector3 extrapos; //额外偏移量

    /// <summary>
    /// Delay between shots in seconds; zero or less falls back to 0.04.
    /// </summary>
    public float fireRateTime;//发射弹丸的间隔时间
    public int bullets_num = 0;//发射弹丸的数量

    /// <summary>
    /// Bullets prepared by createBullet that no hit and no exit from the field has removed yet; the
    /// skill ends when this is empty.
    /// </summary>
    public List<BaseBullet> bullets; //弹丸实例

    protected override void Init()
    {
        bullets = new List<BaseBullet>();
    }

    public override void clear()
    {
        base.clear();
        // Stops the firing coroutine so no bullet is fired after the skill is cleared.
        StopAllCoroutines();
        bullets.Clear();
    }

    public override void onSkillShakeBefore()
    {
        bullets_num = skillData.bullets_num;
        // extra_bullet is read as [chance, count]: Range(0, 101) yields 0 to 100, so with [30, 2]
        // and bullets_num 3, rolls 0 to 29 give 5 bullets.
        if (skillData.extra_bullet != null && skillData.extra_bullet.Count == 2
        && UnityEngine.Random.Range(0, 101) < skillData.extra_bullet[0])
        {
            bullets_num += skillData.extra_bullet[1];
        }

        //发射点位要活泼一些，抬起来
        Vector3 temp = transform.position + extrapos;
        temp.y += .4f;

        //创建弹丸
        Vector3[] vArr = new Vector3[bullets_num];

        // Each bullet gets one aim point in vArr; entries left unset stay Vector3.zero, as all of
        // them do when scatter_rate is 1 or more.
        if (skillData.scatter_rate < 1) //按照概率打敌人 否则 按照攻击范围随机
        {
            //scatter_rate: 不满一枪时 打敌人的概率  ps： 贯穿子弹要射两个敌人
            int sNum = Mathf.FloorToInt(bullets_num * skillData.scatter_rate);
            // sNum is floor(bullets_num × scatter_rate): with 5 bullets and 0.6, the first 3
            // points are random target positions and the other 2 sit at the lowest y among them,
            // with x at -3.5 or 3.5.
            if (sNum > 0)
            {
                // 99 stays as the y of the side points if no target was found.
                float ty = 99;
                float[] wxArr = new float[] { -3.5f, 3.5f };
                //获取敌人的位置
                for (int i = 0; i < vArr.Length; i++)
                {
                    if (i < sNum)
                    {
                        Creature e = WarManager.Instance.getRandomCreature(targetTag);
                        if (e != null)
                        {
                            vArr[i] = e.transform.position;
                            if (vArr[i].y < ty)
                            {
                                ty = vArr[i].y;
                            }
                        }
                    }
                    else
                    {
                        vArr[i].y = ty;
                        vArr[i].x = wxArr[UnityEngine.Random.Range(0, wxArr.Length)];
                    }
                }

                //打乱顺序
                for (int i = 0; i < vArr.Length; i++)
                {
                    int index = UnityEngine.Random.Range(0, vArr.Length);
                    Vector3 swap = vArr[index];
                    vArr[index] = vArr[0];
                    vArr[0] = swap;
                }
            }
            else if (skillData.bullets_angle != null && skillData.bullets_angle.Count > 0)
            {
                // With no aimed bullets, each configured angle rotates the edge point about the z
                // axis around this skill's position, giving a fan of directions.
                var endPos = getEndPos();
                var piv = this.transform.position;
                for (int i = 0; i < skillData.bullets_angle.Count; i++)
                {
                    vArr[i] = MYFunc.Instance.RotatePointAroundPivot(endPos, piv, new Vector3(0, 0, skillData.bullets_angle[i]));
                }
            }
        }

        createBullet(temp, vArr);
    }

    /// <summary>
    /// Returns this position moved to the vertical edge the targets lie toward: up for Enemy, down
    /// for Soldier or Wall, unchanged for other tags.
    /// </summary>
    protected Vector3 getEndPos()
    {
        Vector3 temp = this.transform.position;
        switch (targetTag)
        {
            case "Enemy": temp.y = 12.4f; break;
            case "Soldier":
            case "Wall":
                temp.y = -12.4f;
                break;
        }
        return temp;
    }


    protected virtual void createBullet(Vector3 temp, Vector3[] vArr)
    {
        for (int i = 0; i < bullets_num; i++)
        {
            // Copying i is needed because the loop variable is shared by all closures; if the
            // prefab arrives later, each callback must still read its own vArr entry.
            int bulletIndex = i;
            WarManager.Instance.getBulletPrefabByType(skillData.bullet_res, (obj) =>
            {
                if (obj == null)
                {
                    return;
                }

                //取到预设中的维护组件，方便自定义子弹的飞行轨迹和逻辑
                Type t = System.Type.GetType(skillData.bullet_script);
                // The component type named by bullet_script is reused if the prefab already has
                // it, otherwise added.
                BaseBullet bullet = obj.GetComponent(t) as BaseBullet;
                if (bullet == null)
                {
                    bullet = obj.AddComponent(t) as BaseBullet;
                }

                bullet.owner = this;
                bullet.transform.position = temp;
                //设置子弹信息  查找目标 和 目标的tag
                bullet.setData(skillData, targetTag, vArr[bulletIndex]);
                // If this callback runs after releaseSkills has started firing, its bullet is not
                // among those fired.
                bullets.Add(bullet);
            });
        }
    }

    public override void onSkillShake()
    {
        if (skillData.shoot_res.Equals(""))
        {
            return;
        }

        //创建发射过程中的底层效果
        WarManager.Instance.getShootEffectByName(skillData.shoot_res, (ShootEffect shootEffect) => {
            if (shootEffect == null)
            {
                return;
            }
            Vector3 temp = transform.position;
            temp.y += .6f;
            shootEffect.transform.position = temp;
            shootEffect.shootEffectName = skillData.shoot_res;
            shootEffect.Play();
        });
    }


    public override void releaseSkills()
    {
        onUpdateFire = true;
        owner.state = CreatureState.RELEASE_SKILL;

        //开访问协程发射弹丸
        StartCoroutine(fireBullet());
    }

    protected IEnumerator fireBullet()
    {
        // With no bullets ready the owner is told at once through the base version, since there is
        // nothing left to wait for.
        if (bullets.Count == 0)
        {
            base.OnSkillEnd();
            yield break;
        }

        //一个一个的 发射
        for (int i = bullets.Count - 1; i >= 0; i--)
        {
            // Fires from the end backward, so removing an already fired bullet during a wait does
            // not move the unfired entries below it; null entries are skipped without a wait.
            if (bullets[i] != null)
            {
                bullets[i].fire();
                //发射弹丸后的等待时间
                yield return new WaitForSeconds(
                    fireRateTime > 0 ? fireRateTime : 0.04f
                    );
            }
        }
    }

    //技能命中
    public void onFireHit(Vector3 temp)
    {
        if (owner == null || skillData.hit_res.Equals(""))
        {
            return;
        }
        //创建命中技能的动画
        WarManager.Instance.getBoomEffectByName(skillData.hit_res, (boom) => {
            if (boom == null)
            {
                return;
            }
            // temp is this method's copy captured by the callback, so raising it by 0.6 does not
            // affect the caller.
            temp.y += .6f;
            boom.transform.position = temp;
            boom.boomEffectName = skillData.hit_res;
            boom.Play();
        });
    }


    /// <summary>
    /// Handles a bullet collision. A live target takes the effect, and the bullet then leaves the
    /// list only if canNotMove() returns true; a null bullet removes the first entry instead. A tag
    /// that is neither the target nor OutSide removes nothing. OnSkillEnd runs afterward in every
    /// case except the early return on a missing or dead target.
    /// </summary>
    public override void OnSkillTriggerEnter(GameObject other, BaseBullet bullet)
    {
        if (other != null)
        {
            if (other.tag == this.targetTag) //撞到目标
            {
                Creature target = other.GetComponent<Creature>();
                if (target == null || target.life <= 0)
                {
                    return;
                }

                //执行技能效果
                if (this.targetTag == "Wall") //攻击城墙
                {
                    // Wall hits go through WarManager instead of buffs, and owner must be an Enemy
                    // for this cast.
                    WarManager.Instance.onWallAttackedByEnemy((Enemy)this.owner);
                }
                else
                {
                    // The Creature that WarManager finds for this object receives the buffs and
                    // the impact, not the component read above.
                    Creature tc = WarManager.Instance.getCreatureByTagAndObj(other.gameObject, targetTag);
                    hitCreature(tc);

                    //对怪物造成冲击
                    WarManager.Instance.underAttackBetweenCreatures(owner, tc);
                }

                if (owner.tag == "Soldier") //如果是士兵消除
                {
                    Soldier soldier = owner as Soldier;
                    if (soldier.eType > EleminateType.THREE && soldier.eType == EleminateType.FIVE)
                    {
                        WarManager.Instance.shakeScreen();
                    }
                }

                if (bullet != null)
                {
                    if (bullet.canNotMove())
                        bullets.Remove(bullet);
                }
                else
                {
                    bullets.RemoveAt(0);
                }
            }
            else if (other.tag == "OutSide")
            {
                if (bullet != null)
                {
                    bullets.Remove(bullet);
                }
                else
                {
                    bullets.RemoveAt(0);
                }
            }
        }
        else
        {
            if (bullet != null)
            {
                bullets.Remove(bullet);
            }
            else
            {
                bullets.RemoveAt(0);
            }
        }
        OnSkillEnd();
    }

    /// <summary>
    /// Same removal as the OutSide branch above, for callers that report a bullet leaving the field
    /// directly.
    /// </summary>
    public void OnTriggerOutSide(BaseBullet bullet)
    {
        if (bullet != null)
        {
            bullets.Remove(bullet);
        }
        else
        {
            bullets.RemoveAt(0);
        }
        OnSkillEnd();
    }

    //技能结束后数量也为 0 了
    public override void OnSkillEnd()
    {
        // Every removal calls this, and the owner is told only when no bullet is left.
        if (bullets.Count == 0)
        {
            onUpdateFire = false;
            if (owner != null)
            {
                base.OnSkillEnd();
            }
        }
    }
}

/// <summary>
/// Moves this skill's own GameObject as a projectile: to a tracked target along a Bezier curve
/// through start, center and end with the owner's collider off, or straight ahead with it on. It
/// then bounces from target to target until the hit count passes ejection_count or the object
/// leaves the field.
/// </summary>
public class ImpactEjection : BaseSkill
{
    /// <summary>
    /// Counted hits; it rises only when the scatter_rate roll passes, and it also indexes
    /// ejection_damping.
    /// </summary>
    protected int hit_count;
    protected Vector3 forward; //运动方向
    protected bool canUpdate; //此技能是否有效
    /// <summary>
    /// Multiplies the straight step of 0.4 units per physics step.
    /// </summary>
    public float speedRate;
    protected Vector3 center;    //两段bezier曲线的中心控制点
    protected Vector3 start;     //起始点
    public Vector3 end; //为运动的终点
    /// <summary>
    /// Progress clock for the curve, rising 2.2 per second from 0.2.
    /// </summary>
    protected float moveTime;      //自身移动的耗时
    protected float totalTime;     //命中后下一目标自身移动的时间
    protected Creature tracked;
    /// <summary>
    /// Curve parameter from 0 to 1; the curved flight lands on reaching 1.
    /// </summary>
    protected float t1;

    private void OnEnable()
    {
        // Reset on every enable, so a reused object starts inactive at normal speed.
        speedRate = 1;
        canUpdate = false;
        totalTime = 2;
    }

    public override void clear()
    {
        base.clear();
        canUpdate = false;
        hit_count = 0;
        tracked = null;
    }

    public override void releaseSkills()
    {
        hit_count = 0;
        owner.state = CreatureState.RELEASE_SKILL;
        start = transform.position;
        setTracked();
        // Without a target it flies straight to the edge point and relies on OnTriggerEnter, so
        // the collider is enabled; with a target the collider stays off and FixedUpdate lands the
        // hit.
        if (tracked == null)
        {
            end = getEndPos();
            forward = (end - start).normalized;
            center = Vector3.zero;
            owner.enableCollider(true);
        }
        else
        {
            moveTime = 0.2f;
            t1 = 0f;
            owner.enableCollider(false);
            forward = (tracked.transform.position - transform.position).normalized;
            end = tracked.transform.position;
            center = MYFunc.Instance.GetMiddlePoint(start, end, 0.2f);
        }

        canUpdate = true;
    }

    /// <summary>
    /// Same edge point as FireSkill.getEndPos: y 12.4 for Enemy, -12.4 for Soldier or Wall.
    /// </summary>
    protected Vector3 getEndPos()
    {
        Vector3 temp = this.transform.position;
        switch (targetTag)
        {
            case "Enemy": temp.y = 12.4f; break;
            case "Soldier":
            case "Wall":
                temp.y = -12.4f;
                break;
        }
        return temp;
    }

    //==================================================
    //寻找指定的释放技能的目标
    protected void setTracked()
    {
        // Wall targets and data without attack_range get no tracked target.
        if ((owner != null && skillData.attack_range == null)
           || skillData.attack_range.Count == 0 || targetTag == "Wall")
        {
            tracked = null;
            return;
        }
        switch (skillData.tracking)
        {
            case 1: //随机追踪
                // Case 1 passes a range of (99, 99), which FULL describes as the whole field; case
                // 2 picks the lowest-life target; other values use the first attack_range entry.
                tracked = WarManager.Instance.getTracked(new Vector2Int(99, 99), targetTag, owner.index);
                break;
            case 2: //追踪磕血最少的单位
                tracked = WarManager.Instance.FindLowerLifeCreature(targetTag, skillData.attack_range[0], owner.index);
                break;
            default:
                tracked = WarManager.Instance.getTracked(skillData.attack_range[0], targetTag, owner.index);
                break;
        }
    }

    public override void OnSkillEnd()
    {
        canUpdate = false;
        if (owner != null)
        {
            base.OnSkillEnd();
        }
    }

    //命惩目标
    private void OnTriggerEnter(Collider other)
    {
        if (owner.state != CreatureState.RELEASE_SKILL || !canUpdate)
        {
            return;
        }
        // Only untracked flights are handled here; tracked hits come from OnHitTracked.
        if (tracked == null)
        {
            afterHit(other.gameObject);
        }
    }

    //==================================================
    //执行技能效果
    protected void afterHit(GameObject obj)
    {
        if (obj.tag == targetTag)
        {
            Creature c = obj.GetComponent<Creature>();
            if (c == null || c.life <= 0)
            {
                return;
            }

            //执行技能效果
            if (targetTag == "Wall")
            {
                WarManager.Instance.onWallAttackedByEnemy((Enemy)this.owner);
                OnSkillEnd();
                return;
            }

            Creature tc = WarManager.Instance.getCreatureByTagAndObj(obj, targetTag);
            if(tc == null)
            {
                OnSkillEnd();
                return; 
            }

            // From the second counted hit on, damage_multiplier is taken from
            // ejection_damping[hit_count - 1]. With [0.8, 0.5], the hit after one counted hit uses
            // 0.8 and the next 0.5, and beyond the list the last value stays.
            if (skillData.ejection_damping != null && skillData.ejection_damping.Count > 0
            && hit_count > 0 && hit_count - 1 >= 0 && hit_count - 1 < skillData.ejection_damping.Count)
            {
                skillData.damage_multiplier = skillData.ejection_damping[hit_count - 1];
            }
            // A float roll from 0 to 1 is compared with scatter_rate, so the hit counts with that
            // chance.
            if (UnityEngine.Random.Range(0f, 1f) <= skillData.scatter_rate)
            {
                //增加命中数量
                hit_count++;
            }

            hitCreature(tc);

            //对怪物造成冲击
            WarManager.Instance.underAttackBetweenCreatures(owner, tc);

            if (owner.tag == "Soldier") //如果是士兵消除
            {
                Soldier soldier = owner as Soldier;
                if (soldier.eType > EleminateType.THREE && soldier.eType == EleminateType.FIVE)
                {
                    WarManager.Instance.shakeScreen();
                }
            }

            // The skill ends once hit_count exceeds ejection_count; with ejection_count 2 it stops
            // after the third counted hit.
            if (hit_count > skillData.ejection_count)
            {
                OnSkillEnd();
                return;
            }

            // Only the direction changes toward the next target; FixedUpdate keeps moving straight
            // along it.
            Creature newTracked = WarManager.Instance.getRandomCreatureInRange(obj, targetTag, 4, 4);
            if (newTracked == null)
            {
                OnSkillEnd();
                return;
            }
            forward = (newTracked.transform.position - transform.position).normalized;
        }
        else if (obj.tag == "OutSide")
        {
            OnSkillEnd();
        }
    }
    //命中被跟踪的目标
    protected void OnHitTracked()
    {
        afterHit(tracked.gameObject);
        // Clearing tracked switches FixedUpdate to straight movement. The collider comes back only
        // if afterHit did not end the skill, so later bounces reach OnTriggerEnter.
        tracked = null;
        if (canUpdate)
        {
            owner.enableCollider(true);
        }
    }

    private void FixedUpdate()
    {
        if (!canUpdate)
        {
            return;
        }

        if (hit_count < 1)
        {
            if (tracked != null)
            {
                // Inside FixedUpdate Time.deltaTime is the fixed step, so moveTime rises 2.2 per
                // simulated second.
                moveTime += Time.deltaTime * 2.2f;

                // After the eased value passes 0.5, t1 advances 0.05 per step, so about ten more
                // steps reach 1.
                if (t1 > 0.5f)
                {
                    t1 += 0.05f;
                }
                else
                {
                    t1 = MYFunc.Instance.cubicIn(moveTime, 0, 1, totalTime);
                }
                if (t1 >= 1)
                {
                    transform.position = end;
                    OnHitTracked();
                }
                else
                {
                    transform.position = MYFunc.Instance.GetBezierPoint(t1, start, center, end);
                }
            }
            else
            {
                var p = transform.position;
                p += forward * 0.4f * speedRate;
                transform.position = p;
            }
        }
        else //自由运动
        {
            var p = transform.position;
            p += forward * 0.4f * speedRate;
            transform.position = p;
        }
    }

    private void Update()
    {
        if (canUpdate)
        {
            // These bounds lie inside the ±12.4 edge points, so a straight flight ends here before
            // reaching its end point.
            if (transform.position.x > 6f || transform.position.x < -6f || transform.position.y > 11f || transform.position.y < -11f)
            {
                OnSkillEnd();
            }
        }
    }
}
//终结技
public class LockSkill : BaseSkill
{
    /// <summary>
    /// Applies the effect at release and ends in the same call. Wall targets always get the buffs,
    /// but the wall attack counts only when the Enemy owner has the target in skill range; for
    /// other targets SkillManager chooses with no target passed.
    /// </summary>
    public override void releaseSkills()
    {
        base.releaseSkills();
        if (targetTag == "Wall")
        {
            hitCreature(WarManager.Instance.wall);
            if ((owner as Enemy).InSkillRange(skillData))
            {
                WarManager.Instance.onWallAttackedByEnemy((Enemy)owner);
            }
        }
        else
        {
            if (owner.tag == "Enemy")
            {
                WarManager.Instance.underAttackBetweenCreatures(owner, owner);
            }
            hitCreature(null);
        }
        OnSkillEnd();
    }
}

//靠近技能
public class MeleeFight : BaseSkill
{
    /// <summary>
    /// Only Wall targets get an effect here; other targets end the skill without one.
    /// </summary>
    public override void releaseSkills()
    {
        base.releaseSkills();
        if (targetTag == "Wall")
        {
            hitCreature(WarManager.Instance.wall);
            WarManager.Instance.onWallAttackedByEnemy((Enemy)owner);
        }
        OnSkillEnd();
    }
}

//移动技能
public class MoveSkill : BaseSkill
{
    public override void releaseSkills()
    {
        base.releaseSkills();
        // The skill ends in the Enemy's completion callback for the move over effect_range; other
        // owners end at once.
        if (owner.tag == "Enemy")
        {
            (owner as Enemy).DoMoveSkill(skillData.effect_range, () =>
            {
                OnSkillEnd();
            });
        }
        else
        {
            OnSkillEnd();
        }
    }
}
//占领技能
public class OccupySkill : BaseSkill
{
    public override void releaseSkills()
    {
        base.releaseSkills();
        // Only Soldier targets cause an occupation, and the skill ends when EnemyManager calls
        // back.
        if (targetTag == "Soldier")
        {
            EnemyManager.Instance.MakeOccupy(owner.transform.position, owner.index,
                skillData.attack_range, skillData.occupy_id, skillData.bullets_num, () =>
                {
                    OnSkillEnd();
                });
        }
        else
        {
            OnSkillEnd();
        }
    }
    public override void OnSkillEnd()
    {
        owner.OnSkillEnd(this);
    }
}

//被动技能
public class PassiveSkill : BaseSkill
{
    public override void releaseSkills()
    {
        base.releaseSkills();
        if (skillData == null || skillData.skillbuff_id == null)
        {
            OnSkillEnd();
            return;
        }

        for (int i = 0; i < skillData.skillbuff_id.Count; i++)
        {
            SkillBuffInfo config = SkillBuffConfig.Instance.GetItem(skillData.skillbuff_id[i]);
            if (config == null)
            {
                continue;
            }

            // Unlike hitCreature, no target is passed and the buff uses the owner's attack field
            // rather than GetAttack().
            var creatures = SkillManager.Instance.GetEffectCreatures(this, config) as List<Creature>;
            if (creatures == null || creatures.Count <= 0)
            {
                continue;
            }

            for (int j = creatures.Count - 1; j >= 0; j--)
            {
                if (creatures[j].life <= 0)
                {
                    continue;
                }
                //增益减益技能
                creatures[j].AddBuff(config, owner.attack);
            }
        }
        OnSkillEnd();
    }
    public override void OnSkillEnd()
    {
        owner.OnSkillEnd(this);
    }
}
//自杀技能
public class SelfExplosionSkill : BaseSkill
{
    public override void releaseSkills()
    {
        base.releaseSkills();
        if (targetTag == "Wall")
        {
            hitCreature(WarManager.Instance.wall);
            WarManager.Instance.onWallAttackedByEnemy((Enemy)owner);
        }
        OnSkillEnd();
    }

    public override void OnSkillEnd()
    {
        owner.OnSkillEnd(this);
        // After the end is reported, the owner takes damage equal to its remaining life, dealt by
        // itself.
        owner.underAttack(owner, owner.life);
    }
}
//召唤技能
public class SummonSkill : BaseSkill
{
    public override void releaseSkills()
    {
        base.releaseSkills();
        if (owner.tag == "Enemy")
        {
            // No OnSkillEnd is called here for Enemy owners; other owners end at once.
            EnemyManager.Instance.OnSummorSkill(this);
        }
        else
        {
            OnSkillEnd();
        }
    }
    public override void OnSkillEnd()
    {
        owner.OnSkillEnd(this);
    }
}
