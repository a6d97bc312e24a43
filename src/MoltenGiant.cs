/*
 * Boss that jumps between cells and summons after taking a set amount of damage. summon_life
 * starts at 20% of maxLife, and underAttack subtracts damage from it whenever the boss is not
 * invincible. When it reaches zero, afterARound resets it and runs SummonEffect instead of
 * counting down. SummonEffect plays "zhaohuan_1" then "zhaohuan_2" and asks EnemyManager to
 * summon; when that reports back, SummonEnd waits 0.5 s and resumes the countdown. Attacks play
 * "normal_attack" and "boom" in turn before releasing the skill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoltenGiant : BaseBoss
{

    protected float summon_life;
    protected override void Init()
    {
        base.Init();
        Transform transform = base.transform.Find("zhaohuan_1");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "zhaohuan_1");

        transform = base.transform.Find("zhaohuan_2");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "zhaohuan_2");

        transform = base.transform.Find("normal_attack");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "normal_attack");

        transform = base.transform.Find("boom");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "boom");
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0)
    {
        playAni(null, 0, new string[] { "jump1", "jump2" });
        // The move starts after the two jump animations. If their total is at least the move time,
        // the move grows by half of it: time 0.5 and jumps of 0.8 give time 0.9.
        delay = findAnimationsTime(new string[] { "jump1", "jump2" });
        if (delay >= time)
        {
            time += delay / 2;
        }
        base.moveTo(endPos, time, () =>
        {
            // The landing animation plays only after onMoveEnd and the caller's callback have run.
            onMoveEnd();
            callBack?.Invoke();
            playAni(null, 0, new string[] { "jump3", "daiji" });
        }, delay);
    }

    public override void setType(EnemyType type)
    {
        base.setType(type);
        fristIn = true;
        // With maxLife 1000, 200 damage must land before a summon.
        summon_life = maxLife * 0.2f;
    }

    protected override IEnumerator SummonEffect()
    {
        stopAllAni();
        playAni(null, 0, new string[] { "zhaohuan", "daiji" });
        // Returns at once; the summon and the countdown continue through the particle callback and
        // then SummonEnd.
        PlayParticalAnis(() =>
        {
            EnemyManager.Instance.OnMoltenGiantSummon(this, () =>
            {
                StartCoroutine(SummonEnd());
            });
        }, new string[] { "zhaohuan_1", "zhaohuan_2" });
        yield break;
    }

    protected IEnumerator SummonEnd()
    {
        yield return new WaitForSeconds(0.5f);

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
    }

    public override void afterARound()
    {
        // A boss that was just summoned spends this round and clears the flag.
        if (onSummoned)
        {
            onSummoned = false;
            onActionEndCall();
            return;
        }
        baseAfterARound();
        clearUnderAttackKey();

        if (!canMove)
        {
            onActionEndCall();
            return;
        }

        // Reset before summoning, so damage taken during the summon counts toward the next one.
        if (summon_life <= 0)
        {
            summon_life = maxLife * 0.2f;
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

    public override void underAttack(Creature creature, float damage)
    {
        base.underAttack(creature, damage);
        if (!invincible)
        {
            summon_life -= damage;
        }
    }

    protected override void onAttackSkill()
    {
        if (curSkillCom != null)
        {
            stopAllAni();
            skillShakeSound();
            playAni(null, 0, new string[] { "gongji_huikan", "daiji" });
            // The skill is released only after both particles have started, each at its own
            // start-delay offset.
            PlayParticalAnis(() =>
            {
                curSkillCom.releaseSkills();
            }, new string[] { "normal_attack", "boom" });

        }
        else
        {
            onActionEndCall();
        }
    }

    protected override void skillShakeSound()
    {
        // Move, attack-shake, hit and death sounds are overridden with this boss's own ids.
        SoundManager.Instance.PlaySound(187);
    }

    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(188);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(186);
    }

    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(190);
    }
}
