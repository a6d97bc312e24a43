/*
 * Desert boss that vanishes, moves and reappears on each move, and uses damage taken to trigger
 * summons and relocation. hited_life starts at 30% of maxLife in setType, and underAttack
 * subtracts damage from it whenever the boss is not invincible. Once it reaches zero, afterARound
 * runs SummonEffect instead of counting down. SummonEffect summons if EnemyMaker allows it, picks
 * a new cell with setMoveIndex (possibly making a pit, healing and raising attack) and moves
 * there. It then resumes the skill countdown and resets the threshold. The attack plays
 * "normal_attack" and then fires the skill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertDragon : BaseBoss
{
    protected float hited_life;
    protected override void Init()
    {
        base.Init();
        Transform transform = base.transform.Find("normal_attack");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "normal_attack");
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0)
    {
        // Life text and slider stay hidden through the vanish and the move, and are shown again
        // only after the reappear animations end.
        txtLife.gameObject.SetActive(false);
        slider.gameObject.SetActive(false);
        playFaceAnimation(0, "xiaoshi", false, false);
        // The caller's delay is replaced by the "xiaoshi" length, so movement starts after the
        // vanish. If that length is at least the move time, the move is lengthened by half of it:
        // time 0.5 with delay 0.6 gives time 0.8.
        delay = findAnimationsTime(new string[] { "xiaoshi" });
        if (delay >= time)
        {
            time += delay / 2;
        }
        base.moveTo(endPos, time, () =>
        {
            callBack?.Invoke();
            enableCollider(true);
            var temp = findAnimationsTime(new string[] { "daiji" });
            // On arrival it plays "chuxian" then "daiji". The completion shows the UI again and
            // calls onMoveEnd, which can start the first-entry summon.
            playAni(() =>
            {
                txtLife.gameObject.SetActive(true);
                slider.gameObject.SetActive(true);
                onMoveEnd();
            }, temp, new string[] { "chuxian", "daiji" });
        }, delay);
    }

    public override void setType(EnemyType type)
    {
        base.setType(type);
        fristIn = true;
        // Summon threshold: with maxLife 1000, 300 damage must land before damage triggers a
        // summon.
        hited_life = maxLife * 0.3f;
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

        // Threshold reached; SummonEffect moves and resumes the countdown itself, so tempWaitRound
        // is not decremented this round.
        if (hited_life <= 0)
        {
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

    protected override IEnumerator SummonEffect()
    {
        if (EnemyMaker.Instance.CanSummor())
        {
            stopAllAni();
            playAni(null, 0, new string[] { "tu", "daiji" });
            ParticleSystem ps = GetParticleInfo("normal_attack");
            if (ps != null)
            {
                yield return new WaitForSeconds(ps.main.startDelayMultiplier);
            }
            playParticalAni("normal_attack");
            EnemyManager.Instance.OnBossSummonSoldier(this);
            yield return new WaitForSeconds(1.1f);
        }

        // Runs only for a damage-triggered summon, not for the first-entry one while damage is
        // under the threshold; the cell chosen by setMoveIndex is applied before its world
        // position is requested for a 0.5 s move.
        if (hited_life <= 0)
        {
            setMoveIndex();
            setIndex(index);
            moveTo(EnemyManager.Instance.getPosition(this), 0.5f);
            yield return new WaitForSeconds(1.1f);
        }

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

        // Resets after every run, including the first-entry summon, so damage taken before entry
        // no longer counts.
        hited_life = maxLife * 0.3f;

    }


    public override void underAttack(Creature creature, float damage)
    {
        base.underAttack(creature, damage);
        if (!invincible)
        {
            hited_life -= damage;
        }
    }


    protected override void setMoveIndex()
    {
        enableCollider(false);
        Vector3 pos = transform.position;
        // Only a position below y 5 makes a pit at the old cell, heals 10% of maxLife and
        // multiplies attack by 1.2. The new cell is picked at random from GetCanMoveIndexList's
        // result, and index is left unchanged when that result is null or empty.
        if (pos.y < 5)
        {
            //下坑
            EnemyManager.Instance.MakePit(new Vector2Int(index.x, index.y), bodySize, pos);
            DoReplyLife(maxLife * 0.1f);
            attack *= 1.2f;
        }
        var indexs = EnemyManager.Instance.GetCanMoveIndexList(this, 5, 5, true);
        if (indexs != null && indexs.Count > 0)
        {
            index = indexs[UnityEngine.Random.Range(0, indexs.Count)];
        }
    }

    protected override void onAttackSkill()
    {
        if (curSkillCom != null)
        {
            stopAllAni();
            skillShakeSound();
            playAni(null, 0, new string[] { "tu", "daiji" });
            // The skill is shaken and released only in the coroutine's callback, after the
            // "normal_attack" start delay.
            PlayParticalAnis(() =>
            {
                (curSkillCom as FireSkill).extrapos = new Vector3(1.5f, 0f, 0f);
                curSkillCom.onSkillShakeBefore();
                curSkillCom.onSkillShake();
                curSkillCom.releaseSkills();
                releaseSkillSound();
            }, new string[] { "normal_attack" });

        }
        else
        {
            onActionEndCall();
        }
    }
}
