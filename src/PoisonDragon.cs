/*
 * Boss whose skills work with occupied cells and small venom enemies. Each round it summons when
 * its ten-round timer runs out and EnemyMaker allows it, or else counts down to releaseSkills.
 * releaseSkills attaches a skill component, and onAttackSkill sets its target tag by id and runs
 * Shoot, Roar or Infection. AllSkillEnd ends the action and picks the next skill; for id 6001 it
 * first waits for EnemyManager to make an occupied area. setWaitRound chooses 6003 while fristIn
 * is set or uninfected cells remain. Otherwise it chooses 6002 with 60% odds once five small venom
 * occupants exist, and 6001 as the fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonDragon : BaseBoss
{
    /// <summary>
    /// Rounds left before the next summon; set to 10 in setType and again after each SummonEffect.
    /// </summary>
    protected int TempSummorTime;

    protected override void Init()
    {
        base.Init();
        Transform transform = base.transform.Find("boom");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "boom");

        transform = base.transform.Find("tui");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "tui");
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0)
    {
        base.moveTo(endPos, time, () =>
        {
            onMoveEnd();
            callBack?.Invoke();
            playFaceAnimation(0, "daiji");
        }, delay);
    }

    public override void setType(EnemyType type)
    {
        // fristIn stays true until the first onMoveEnd; until then setWaitRound selects skill
        // 6003.
        fristIn = true;
        TempSummorTime = 10;
        base.setType(type);
    }


    public override void afterARound()
    {
        baseAfterARound();
        clearUnderAttackKey();

        if (!canMove)
        {
            onActionEndCall();
            return;
        }

        // The timer decrements every round, even while summoning is blocked, since it is evaluated
        // before CanSummor. A summon round also takes one from tempWaitRound.
        if (--TempSummorTime <= 0 && EnemyMaker.Instance.CanSummor())
        {
            --tempWaitRound;
            StartCoroutine(SummonEffect());
            return;
        }

        //开始倒数预备
        if (--tempWaitRound <= 0)
        {
            //倒数完成，可以准备释放技能了
            releaseSkills();
        }
        else
        {
            //continue wait
            onWaitAct();
        }

        int num = tempWaitRound > 0 ? tempWaitRound : 1;
        txtWaitRound.text = $"{num}";
    }

    public override void releaseSkills()
    {
        if (inAttackRange())
        {
            afterReleaseSkill();
            state = CreatureState.RELEASE_SKILL;
            //真正执行技能的必要数据
            if (curSkillData != null)
            {
                Type t = SkillManager.Instance.GetSkillComp(curSkillData.release_type);
                if (t != null)
                {
                    // targetTag is left to onAttackSkill, which sets it per skill id.
                    curSkillCom = gameObject.AddComponent(t) as BaseSkill;
                    skill = curSkillCom;
                    curSkillCom.owner = this;
                    curSkillCom.setSkillData(curSkillData);
                }
            }
            onAttackSkill();
        }
        else
        {
            onActionEndCall();
        }
    }

    protected override void onAttackSkill()
    {
        if (curSkillCom != null)
        {
            switch (curSkillData.id)
            {
                case 6001:
                    // 6001 and 6002 target "Wall", and 6003 targets "Enemy".
                    curSkillCom.targetTag = "Wall";
                    StartCoroutine(Shoot());
                    break;
                case 6002:
                    curSkillCom.targetTag = "Wall";
                    StartCoroutine(Roar());
                    break;
                case 6003:
                    curSkillCom.targetTag = "Enemy";
                    StartCoroutine(Infection());
                    break;
                default:
                    // Ids without a sequence end the skill immediately.
                    curSkillCom.OnSkillEnd();
                    break;
            }
        }
        else
        {
            onActionEndCall();
            // With no skill component, the turn ends and the next skill is chosen at once.
            setWaitRound();
        }
    }


    protected virtual IEnumerator Shoot()
    {
        stopAllAni();
        playAni(null, 0, new string[] { "he_tui", "daiji" });
        ParticleSystem ps = GetParticleInfo("tui");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("tui");

        // After the "tui" start delay, the skill runs its pre-shake, shake and release steps in
        // that order.
        curSkillCom.onSkillShakeBefore();
        curSkillCom.onSkillShake();
        curSkillCom.releaseSkills();
    }


    public override IEnumerator AllSkillEnd()
    {
        // For 6001 the action ends, and the next skill is chosen, only inside MakeOccupy's
        // callback at the boss's ground position; every other id waits a fixed 0.5 s instead.
        if (curSkillData.id == 6001)
        {
            var pos = transform.position;
            pos.y = 0;
            EnemyManager.Instance.MakeOccupy(pos, index, new List<Vector2Int>() { new Vector2Int(99, 99) }, 2007, UnityEngine.Random.Range(3, 4), () =>
            {
                onActionEndCall();
                setWaitRound();
            });
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            onActionEndCall();
            setWaitRound();
        }
    }


    protected IEnumerator Roar()
    {
        stopAllAni();
        playAni(null, 0, new string[] { "boom", "daiji" });
        ParticleSystem ps = GetParticleInfo("boom");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("boom");
        // After the "boom" start delay, EnemyManager kills the occupying SMALL_VENOM enemies
        // through the skill, and the skill is released only when that completes.
        EnemyManager.Instance.KillOccupyEnemy(curSkillCom, EnemyType.SMALL_VENOM, () =>
        {
            curSkillCom.releaseSkills();
        });
    }

    protected IEnumerator Infection()
    {
        stopAllAni();
        playAni(null, 0, new string[] { "boom", "daiji" });
        ParticleSystem ps = GetParticleInfo("boom");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("boom");
        // Infection releases right after the particle starts, with no extra step.
        curSkillCom.releaseSkills();
    }


    protected override IEnumerator SummonEffect()
    {
        stopAllAni();
        playAni(null, 0, new string[] { "boom", "daiji" });
        ParticleSystem ps = GetParticleInfo("boom");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("boom");
        // Summons without checking CanSummor, because afterARound checks it first. After 1.1 s it
        // resumes the countdown without decrementing and restarts the ten-round timer.
        EnemyManager.Instance.OnBossSummonSoldier(this);
        yield return new WaitForSeconds(1.1f);

        //开始倒数预备
        if (tempWaitRound <= 0)
        {
            //倒数完成，可以准备释放技能了
            releaseSkills();
        }
        else
        {
            //continue wait
            onWaitAct();
        }

        TempSummorTime = 10;
    }

    protected override void setWaitRound()
    {
        curSkillData = null;
        ExeCuteSkillDataArr.Clear();
        criticalRate = 0;

        // Checks run in priority order, and a later branch runs only when the earlier ones fail.
        if (fristIn)
        {
            curSkillData = GetSelfSkill(6003);
        }
        else if (EnemyManager.Instance.GetUnInfectionCount(index) > 0)
        {
            curSkillData = GetSelfSkill(6003);
        }
        else if (EnemyManager.Instance.GetOccupyEnemyCount(EnemyType.SMALL_VENOM) >= 5 && UnityEngine.Random.Range(0f, 1f) <= 0.6f)
        {
            curSkillData = GetSelfSkill(6002);
        }
        // Also used when GetSelfSkill finds no data for the chosen id.
        if (curSkillData == null)
        {
            curSkillData = GetSelfSkill(6001);
        }

        if (curSkillData != null)
        {
            // A readinesstime of 0 falls back to the level's move-speed value, and the label below
            // never shows less than 1.
            tempWaitRound = waitRound = curSkillData.readinesstime == 0 ? UpgradeConfig.Instance.GetLevelValue(enemyData.move_speed_id, level) : curSkillData.readinesstime;
            criticalRate = curSkillData.critical_rate;
        }
        else
        {
            tempWaitRound = waitRound = UpgradeConfig.Instance.GetLevelValue(enemyData.move_speed_id, level);
        }

        int num = tempWaitRound > 0 ? tempWaitRound : 1;
        txtWaitRound.text = $"{num}";
    }
}
