/*
 * Rule-driven buff. buffInfo.effect_type picks one of nineteen actions from a table built in the
 * constructor, and that action runs on each firing tick and once more when the buff is recovered.
 * setBuffTo stores the info, the round count, the caster's attack and the target, then calls
 * afterARound. That call fires straight away unless temp_round still holds a count above 1. Each
 * action reads isEnable to tell applying from undoing, and _effectApplied stops stat boosts from
 * stacking on every tick. Marker buffs such as IceBuff or FireBuff are added to or removed from
 * the target by these actions.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillBuff : BaseBuff
{
    //可以有几个阵营 可以有几次效果
    public bool isEnable;
    public int temp_round;
    public float attack;
    public BuffInfo buffInfo;
    protected Dictionary<int, System.Action> _effectActionDic;
    private bool _effectApplied;


    /// <summary>
    /// Keys are the effect_type values that buffInfo may carry. A type with no entry makes both the
    /// tick and recover skip the action.
    /// </summary>
    private SkillBuff()
    {
        _effectActionDic = new Dictionary<int, System.Action>();
        _effectActionDic.Add(1, CauseHarm);
        _effectActionDic.Add(2, UpAttack);
        _effectActionDic.Add(3, Exterminate);
        _effectActionDic.Add(4, ReduceWaitRound);
        _effectActionDic.Add(5, ReplyLife);
        _effectActionDic.Add(6, InjuryReduction);
        _effectActionDic.Add(7, UpCriticalRate);
        _effectActionDic.Add(8, SetForzen);
        _effectActionDic.Add(9, SetBuring);
        _effectActionDic.Add(10, CauseHarmUseTargetAttack);
        _effectActionDic.Add(11, SetBolt);
        _effectActionDic.Add(12, SetBind);
        _effectActionDic.Add(13, IceBorken);
        _effectActionDic.Add(14, SpecailBorken);
        _effectActionDic.Add(15, VenoInfection);
        // Types 16 and 17 extend the target's existing type 8 and type 9 effects, which this table
        // maps to SetForzen and SetBuring.
        _effectActionDic.Add(16, () => { AddBuffRound(8); });
        _effectActionDic.Add(17, () => { AddBuffRound(9); });
        _effectActionDic.Add(18, SetStun);
        _effectActionDic.Add(19, SetSilence);
    }

    public override void recover()
    {
        // isEnable goes false before the action runs, so the action takes its undo branch:
        // UpAttack subtracts, SetBolt removes its marker, and CauseHarm does nothing.
        isEnable = false;
        if (buffInfo != null && _effectActionDic.ContainsKey(buffInfo.effect_type))
        {
            _effectActionDic[buffInfo.effect_type]?.Invoke();
        }
        if (target != null)
        {
            // The target drops this instance only after its undo has run.
            target.RemoveBuff(this);
        }
    }

    public override void afterARound()
    {
        if (round_num <= 0)
        {
            recover();
            return;
        }
        
        // temp_round counts the ticks between firings. With interval_round 2, round_num 3 and
        // temp_round starting at 0, the action fires on ticks 1, 3 and 5, and tick 6 recovers,
        // because round_num drops only when an action fires.
        if (--temp_round <= 0)
        {
            round_num--;
            temp_round = buffInfo.interval_round;
            if (_effectActionDic.ContainsKey(buffInfo.effect_type))
            {
                _effectActionDic[buffInfo.effect_type]?.Invoke();
                
            }
        }
    }
    public void setBuffTo(BuffInfo buffInfo , int maxRound , float attack , Creature c )
    {
        // Missing info, a missing target or a dead target recovers at once instead of attaching.
        if (buffInfo == null || c == null || c.life <= 0)
        {
            recover();
            return;
        }
        isEnable = true;
        // _effectApplied resets, so stat actions add their boost once for this new assignment.
        _effectApplied = false;
        this.buffInfo = buffInfo;
        round_num = maxRound;
        target = c;
        this.attack = attack;
        afterARound();
    }

    //目前存在buff类型 buff 可变 只需要改变更新效果即可
    public void UpdateEffect()
    {
        // Only effect type 8 does anything here. It re-adds IceBuff and refreshes a soldier's move
        // lock the same way SetForzen does.
        if (buffInfo.effect_type == 8)
        {
            
            target.AddBuffEffect<IceBuff>();
            if (target.tag == "Soldier")
            {
                Soldier s = target as Soldier;
                s.canMoveData.canMove = false;
                s.canMoveData.waitRound = round_num + 1;
                s.canMoveData.index = s.index;
                SoldierMaker.Instance.setCanMoveDataByIndex(s.index.x, s.index.y, s.canMoveData);
            }
            
        }
    }
    //有限制的
    protected void CauseHarm()
    {
        // The hit is the caster's attack times effect_value, so attack 200 with effect_value 0.5
        // passes 100 to underAttack on each firing.
        if (isEnable && target != null && target.life > 0)
        {
            target.underAttack(null, attack * buffInfo.effect_value);
        }
    }
    protected void UpAttack()
    {
        if (target != null && target.life > 0)
        {
            //增加当前攻击力
            if (isEnable)
            {
                // The boost is added once. With a 0.2 boost on baseAttack 100, attack rises by 20
                // on the first tick only, and the undo pass subtracts the same 20.
                if (!_effectApplied)
                {
                    target.attack += target.baseAttack * buffInfo.effect_value;
                    _effectApplied = true;
                }
                return;
            }
            target.attack -= target.baseAttack * buffInfo.effect_value;
        }
    }
    protected void Exterminate()
    {
        if (isEnable && target != null && target.life > 0)
        {
            // Enemies play PlayAbsorbedAni instead of taking damage. Any other tag takes damage
            // equal to its current life.
            if (target.tag == "Enemy")
            {
                (target as Enemy).PlayAbsorbedAni();
                return;
            }
            target.underAttack(null, target.life);
        }
    }
    protected void ReduceWaitRound()
    {
        // Only enemies are affected, and effect_value goes to DoReduceWaitRound on each firing.
        if (isEnable && target != null && target.tag == "Enemy" && target.life > 0)
        {
            (target as Enemy).DoReduceWaitRound(buffInfo.effect_value);
        }
    }
    protected void ReplyLife()
    {
        if (isEnable && target != null && target.life > 0)
        {
            // The heal is a share of maxLife, so maxLife 1000 with effect_value 0.1 gives 100 per
            // firing. It goes through OnGetCure for enemies and DoReplyLife for everything else.
            float oneTimeAdd = target.maxLife * buffInfo.effect_value;
            if (target.tag == "Enemy")
            {
                (target as Enemy).OnGetCure(oneTimeAdd);
                return;
            }
            target.DoReplyLife(oneTimeAdd);
        }
    }
    protected void InjuryReduction()
    {
        if (target != null && target.life > 0)
        {
            //减少
            if (isEnable)
            {
                // Applying adds to the rate once and removing subtracts it, so overlapping
                // reductions return to their earlier value.
                if (!_effectApplied)
                {
                    target.injuryReductionRate += buffInfo.effect_value;
                    _effectApplied = true;
                }
                return;
            }
            target.injuryReductionRate -= buffInfo.effect_value;
        }
    }
    protected void UpCriticalRate()
    {
        if (target != null && target.life > 0)
        {
            //增加
            if (isEnable)
            {
                if (!_effectApplied)
                {
                    // The rate is added once and taken back on recover, the same way as
                    // InjuryReduction.
                    target.criticalRate += buffInfo.effect_value;
                    _effectApplied = true;
                }
                return;
            }
            target.criticalRate -= buffInfo.effect_value;
        }
    }
    protected void SetForzen()
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
               
                // Each firing re-adds IceBuff. For a soldier it also locks movement and writes
                // that lock to SoldierMaker at the soldier's index.
                target.AddBuffEffect<IceBuff>();
                if (target.tag == "Soldier")
                {
                    Soldier s = target as Soldier;
                    s.canMoveData.canMove = false;
                    // waitRound is one more than the rounds left, so with round_num 2 the soldier
                    // waits 3.
                    s.canMoveData.waitRound = round_num + 1;
                    s.canMoveData.index = s.index;
                    SoldierMaker.Instance.setCanMoveDataByIndex(s.index.x, s.index.y, s.canMoveData);
                }
                
                return;
            }
            // The undo removes the IceBuff tied to this effect_type.
            target.RemoveBuffEffect<IceBuff>(buffInfo.effect_type);
        }
    }
    protected void SetBuring()
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                // Each firing adds the FireBuff marker and deals attack times effect_value.
                // SetBolt, SetBind, VenoInfection, SetStun and SetSilence follow the same
                // apply-or-remove pattern with their own markers.
                SoundManager.Instance.PlaySound(106);
                target.AddBuffEffect<FireBuff>();
                target.underAttack(null, attack * buffInfo.effect_value);
                return;
            }

            target.RemoveBuffEffect<FireBuff>(buffInfo.effect_type);
        }
    }
    protected void CauseHarmUseTargetAttack()//丧尸女的技能
    {
        if (target != null && target.life > 0 && isEnable)
        {
            // The damage comes from the target's own GetAttack, not from the caster attack stored
            // here.
            target.underAttack(null, target.GetAttack() * buffInfo.effect_value);
        }
    }
    protected void SetBolt()
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                target.AddBuffEffect<BoltBuff>();
                target.underAttack(null, attack * buffInfo.effect_value);
                return;
            }

            target.RemoveBuffEffect<BoltBuff>(buffInfo.effect_type);
        }
    }
    
    protected void SetBind()//技能束缚生效  
    {
         if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                target.AddBuffEffect<BindBuff>();
                target.underAttack(null, attack * buffInfo.effect_value);
                return;
            }

            target.RemoveBuffEffect<BindBuff>(buffInfo.effect_type);
        }
    }
    protected void IceBorken()//扫雷技能 和炸毁技能
    {
        if (target != null && target.life > 0 && isEnable)
        {
            // For a soldier, the move lock at its index is cleared with null and the wall takes
            // attack times effect_value. Any target then loses its type 8 buff and IceBuff marker.
            if (target.tag == "Soldier")
            {
                SoldierMaker.Instance.setCanMoveDataByIndex(target.index.x, target.index.y, null);
                WarManager.Instance.wall.underAttack(null, attack * buffInfo.effect_value);
            }
            target.RemoveBuff(8);
            target.RemoveBuffEffect<IceBuff>(8);
        }
    }
    protected void SpecailBorken()
    {
        // Only a Wall target acts. effect_value is truncated to an int for RemoveSpecail, so 3.7
        // becomes 3.
        if (target != null && target.life > 0 && isEnable && target.tag == "Wall")
        {
            SoldierManager.Instance.RemoveSpecail((int)buffInfo.effect_value);
        }
    }
    protected void VenoInfection()
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                target.AddBuffEffect<InfectionBuff>();
                target.underAttack(null, attack * buffInfo.effect_value);
                return;
            }
            target.RemoveBuffEffect<InfectionBuff>(buffInfo.effect_type);
        }
    }
    //在效果目标身上增加一个buff时间
    protected void AddBuffRound(int effect_type)
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                // Adds this buff's remaining rounds to the target's buff of the given type. With
                // maxRound 3, the first tick lowers round_num to 2, so 2 rounds are added.
                target.AddBuffRound(effect_type, round_num);
                
            }
            // Zeroing round_num makes the next tick recover this buff.
            round_num = 0;
        }
    }

    protected void SetStun()
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                target.AddBuffEffect<StunBuff>();
                target.underAttack(null, attack * buffInfo.effect_value);
                return;
            }
            target.RemoveBuffEffect<StunBuff>(buffInfo.effect_type);
        }
    }

    protected void SetSilence()
    {
        if (target != null && target.life > 0)
        {
            if (isEnable)
            {
                target.AddBuffEffect<SilenceBuff>();
                target.underAttack(null, attack * buffInfo.effect_value);
                return;
            }
            target.RemoveBuffEffect<SilenceBuff>(buffInfo.effect_type);
        }
    }
}
