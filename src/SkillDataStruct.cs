/*
 * Carries one skill's configured parameters. addValue merges another skill's data into this
 * instance in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class SkillDataStruct
{
    public int id;                                  //技能ID
    public string skill_name;                       //技能名称
    public int type;                                //技能类型    1 solider_skill      2 weapon_skill      3 accessory_skill
    public int release_type;                        //释放类型   1主动释放 active  2被动释放只会触发一次 passive  3被动释放一直会触发 passive_trigger
    public string desc;                             //描述
    public List<Vector2Int> attack_range;           //攻击范围
    public List<Vector2Int> effect_range;           //影响范围
    public float damage_multiplier;                 //基础伤害倍数
    public int bullets_num;                         //子弹数量
    public int ejection_count;                      //弹射次数
    public int repel;                               //击退的距离
    public int tracking;                            //追踪强度
    public int unlock_level;                        //解锁玩家等级
    public float critical_rate;                     //进制你触发比例 
    public float scatter_rate;
    public int electric_num;                        //电击数量
    public int readinesstime;                       //提前冷却时间
    public int coolingtime;                         //冷却时间
    public int passive;                             //是否是被动技能，指不需要英雄释放的技能， 1：被动
    public float terminate_percent;                 //中断概率
    public List<int> skillbuff_id;                  //技能buff
    public int add_exp;                             //增加Exp值
    public float cur_life_damage;                   //当前生命
    public float max_life_damage;                   //最大生命值
    public string effect_res;                       //特效
    public float effect_duration;                   //特效时间
    public List<float> ejection_damping;            //弹射阻碍   0 - 1    0为不阻碍  1为完全阻碍
    public string bullet_res;                       //子弹资源
    public string shoot_res;                        //发射音效
    public string hit_res;                          //击中音效
    public string bullet_script;                    //脚本
    public bool remove_after_release;               //释放之后移除英雄
    public float skill_interval;                    //在释放技能一定时间关掉冷却时间;
    public float skill_duration;                    //技能持续时间
    public bool refraction;//是否穿透
    public int pierce;//穿透
    public int occupy_id;
    public bool is_normal_attack;                   //是否是普通攻击
    public List<float> bullets_angle;
    public List<int> extra_bullet;

    /// <summary>
    /// Counts are summed: bullets, ejections, repel, tracking, critical rate, electric count and
    /// terminate chance. Damage multiplier, current and max life damage and pierce keep the larger
    /// value, and refraction is ORed. Fields not handled here, such as ranges, cooldowns and ids,
    /// keep this instance's values.
    /// </summary>
    public void addValue(SkillDataStruct data)
    {
        bullets_num += data.bullets_num;
        ejection_count += data.ejection_count;
        repel += data.repel;
        tracking += data.tracking;
        damage_multiplier = Mathf.Max(damage_multiplier, data.damage_multiplier);
        // List merges run only when both lists are non-null. effect_range becomes a union with no
        // duplicate cells.
        if (data.effect_range != null && this.effect_range != null)
        {
            foreach (Vector2Int v2 in data.effect_range)
            {
                if (this.effect_range.IndexOf(v2) == -1)
                {
                    this.effect_range.Add(v2);
                }
            }
        }

        critical_rate += data.critical_rate;
        electric_num += data.electric_num;
        terminate_percent += data.terminate_percent;
        if (data.skillbuff_id != null && this.skillbuff_id != null)
        {
            if (data.skillbuff_id.Count > 0)
            {

                // Buff ids are appended even when already present and then sorted, so duplicates
                // survive.
                foreach (int tempInt in data.skillbuff_id)
                {
                    this.skillbuff_id.Add(tempInt);
                }
            }
            this.skillbuff_id.Sort();
        }
        if (data.ejection_damping != null && this.ejection_damping != null)
        {
            // Damping is replaced rather than merged, so an empty incoming list still clears the
            // current one.
            this.ejection_damping.Clear();
            foreach (float tempFloat in data.ejection_damping)
            {
                this.ejection_damping.Add(tempFloat);
            }
        }
        // Equals is called on them, so bullet_res and the incoming bullet_res, shoot_res and
        // hit_res must be non-null.
        if(!bullet_res.Equals("") && !data.bullet_res.Equals(""))
        {
            int cur_level = 0;
            // The last character of each name is read as a level digit. For example, a current
            // name ending in "2" and an incoming one ending in "3" takes the incoming resource. A
            // non-digit parses as 0, and ties keep the current name.
            int.TryParse(bullet_res.Substring(bullet_res.Length - 1, 1), out cur_level);
            int next_level = 0;
            int.TryParse(data.bullet_res.Substring(data.bullet_res.Length - 1, 1), out next_level);
            if (next_level > cur_level)
            {
                bullet_res = data.bullet_res;
            }
        }
        // Sound names are overwritten by any non-empty incoming value.
        if (!data.shoot_res.Equals(""))
        {
            this.shoot_res = data.shoot_res;
        }
        if (!data.hit_res.Equals(""))
        {
            this.hit_res = data.hit_res;
        }
        this.cur_life_damage = Mathf.Max(this.cur_life_damage, data.cur_life_damage);
        this.max_life_damage = Mathf.Max(this.max_life_damage, data.max_life_damage);
        this.pierce = Mathf.Max(data.pierce, this.pierce);
        this.refraction = this.refraction || data.refraction;
        // Angles and extra bullets are replaced only when the incoming list has entries, unlike
        // ejection_damping.
        if(data.bullets_angle!=null && this.bullets_angle!=null && data.bullets_angle.Count>0)
        {
            this.bullets_angle.Clear();
            foreach(float tempFloat in data.bullets_angle)
            {
                this.bullets_angle.Add(tempFloat);
            }
        }
        
        if(data.extra_bullet!=null && this.extra_bullet!=null && data.extra_bullet.Count>0)
        {
            this.extra_bullet.Clear();
            foreach(int tempInt in data.extra_bullet)
            {
                this.extra_bullet.Add(tempInt);
            }
        }
    }
}
