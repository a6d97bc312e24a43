/*
 * Ice boss with three scripted skills and a summon on a ten-round timer. setType resets the
 * counters and the face position. afterARound spends the round if the boss was just summoned,
 * summons when TempSummorTime runs out and EnemyMaker allows it, or else counts tempWaitRound down
 * to releaseSkills. releaseSkills attaches a fresh skill component aimed at "Soldier", and
 * onAttackSkill dispatches by skill id to Shoot, CallIceBreath or CallColdWave. Each of these
 * plays a mouth sprite, body animation and particle before driving the skill component. Taking a
 * hit moves the boss one or two cells through AfterUnderAttack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Goethhage : BaseBoss
{

    /// <summary>
    /// True only while AfterUnderAttack calls setMoveIndex, so moves started from anywhere else
    /// pick no new cell.
    /// </summary>
    protected bool UnderAttacked;
    /// <summary>
    /// Counts setWaitRound calls since setType; each multiple of four selects skill 3010.
    /// </summary>
    protected int release_skill_count;
    /// <summary>
    /// Rounds left before the next summon; set to 10 in setType and again after each SummonEffect.
    /// </summary>
    protected int TempSummorTime;
    /// <summary>
    /// Children of the face's "zui" node, collected in reverse child order and all hidden in Init;
    /// PlayZuiAni shows one by name.
    /// </summary>
    protected List<GameObject> zuilist;

    protected override void Init()
    {
        base.Init();
        Transform transform = base.transform.Find("bingjin_tu");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "bingjin_tu");

        transform = base.transform.Find("tuxi");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "tuxi");

        transform = base.transform.Find("summon_hc");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "summon_hc");

        zuilist = new List<GameObject>();
        // Requires face to have a child named "zui".
        var zui = face.transform.Find("zui");
        for (int i = zui.childCount - 1; i >= 0; i--)
        {
            GameObject go = zui.GetChild(i).gameObject;
            go.SetActive(false);
            zuilist.Add(go);
        }
    }

    /// <summary>
    /// Shows the child whose name equals name and hides the rest; clear passes null, which no name
    /// matches, so all are hidden.
    /// </summary>
    protected void PlayZuiAni(string name)
    {
        for (int i = zuilist.Count - 1; i >= 0; i--)
        {
            if (zuilist[i].name == name)
            {
                zuilist[i].SetActive(true);
            }
            else
            {
                zuilist[i].SetActive(false);
            }
        }
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(169);
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0)
    {
        playFaceAnimation(0, "run");
        // On arrival, onMoveEnd runs first (possibly starting the first-entry summon), then the
        // caller's callback, then the idle face animation.
        base.moveTo(endPos, time, () =>
        {
            onMoveEnd();
            callBack?.Invoke();
            playFaceAnimation(0, "daiji");
        }, delay);
    }

    /// <summary>
    /// Summons without checking CanSummor, because afterARound checks it before starting this.
    /// After a fixed 1.1 s it resumes the countdown without decrementing it, since afterARound
    /// already did, and then restarts the ten-round timer.
    /// </summary>
    protected override IEnumerator SummonEffect()
    {
        stopAllAni();
        playAni(null, 0, new string[] { "zhaohuan", "daiji" });
        ParticleSystem ps = GetParticleInfo("summon");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("summon");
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


    public override void setType(EnemyType type)
    {
        release_skill_count = 0;
        base.setType(type);
        fristIn = true;
        UnderAttacked = false;
        TempSummorTime = 10;
        // Puts the face back at a fixed anchored position, undoing any offset left by
        // CallIceBreath's local-X tween.
        var rec = face.GetComponent<RectTransform>();
        rec.anchoredPosition = new Vector2(0, 11.1f);
    }

    public override void afterARound()
    {
        // When onSummoned is set, the round is spent without ticking any counter, and the flag is
        // cleared for the next round.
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

        // TempSummorTime is decremented every round, even while summoning is blocked, because it
        // is evaluated before CanSummor. Once it hits zero the boss summons on the first round
        // CanSummor allows. A summon round still uses up one wait round: tempWaitRound 2 becomes
        // 1, and SummonEffect then calls onWaitAct.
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

    protected override void AfterUnderAttack()
    {
        base.AfterUnderAttack();
        // The flag brackets setMoveIndex so a hit produces a one- or two-cell move; setIndex and
        // moveTo then apply it over 0.5 s.
        UnderAttacked = true;
        setMoveIndex();
        UnderAttacked = false;
        setIndex(index);
        moveTo(EnemyManager.Instance.getPosition(this), 0.5f);
    }


    [ContextMenu("测试受击")]
    public void testUnderAttack()
    {
        AfterUnderAttack();
    }

    protected override void setMoveIndex()
    {

        // The integer Random.Range excludes its upper bound, so count is 1 or 2 when hit and 0
        // otherwise, and 0 keeps the current index.
        int count = UnderAttacked ? UnityEngine.Random.Range(1, 3) : 0;
        if (count <= 0)
            return;


        var indexs = EnemyManager.Instance.GetCanMoveIndexList(this, count, count, true);
        // index changes only when at least one candidate cell is returned.
        if (indexs.Count > 0)
        {
            index = indexs[UnityEngine.Random.Range(0, indexs.Count)];
        }
    }

    public override void releaseSkills()
    {
        // Out of range, the turn ends without creating a skill component.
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
                    // A new component is added on every release; targetTag is fixed here, so every
                    // skill of this boss targets "Soldier".
                    curSkillCom = gameObject.AddComponent(t) as BaseSkill;
                    skill = curSkillCom;
                    curSkillCom.owner = this;
                    curSkillCom.targetTag = "Soldier";
                    curSkillCom.setSkillData(curSkillData);
                }
            }
            // Runs even if no component was created; in that case onAttackSkill ends the action
            // and picks the next skill.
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
            // Only ids 3007, 3009 and 3010 have scripted sequences; any other id ends the skill at
            // once.
            switch (curSkillData.id)
            {
                case 3007:
                    StartCoroutine(Shoot());
                    break;
                case 3009:
                    StartCoroutine(CallIceBreath());
                    break;
                case 3010:
                    StartCoroutine(CallColdWave());
                    break;
                default:
                    curSkillCom.OnSkillEnd();
                    break;
            }
        }
        else
        {
            onActionEndCall();
            // With no skill component, the action ends and setWaitRound chooses the next skill and
            // resets the countdown.
            setWaitRound();
        }
    }

    public override void clear()
    {
        base.clear();
        // Stops face tweens still running at clear time and hides every mouth sprite.
        face.GetComponent<RectTransform>().DOKill();
        PlayZuiAni(null);
    }

    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(175);
    }


    protected virtual IEnumerator CallIceBreath()
    {
        // Shows the "tuxi_1" mouth sprite and slides the face right over 0.3 s. When the "tuxi"
        // animation ends, the face returns to x 0 and idles.
        PlayZuiAni("tuxi_1");
        RectTransform rect = face.GetComponent<RectTransform>();
        rect.transform.DOLocalMoveX(18.83334f, 0.3f);
        SoundManager.Instance.PlaySound(170);
        stopAllAni();
        playAni(() =>
        {
            playFaceAnimation(0, "daiji");
            rect.transform.DOLocalMoveX(0, 0.3f);
        }, 0, "tuxi");

        ParticleSystem ps = GetParticleInfo("tuxi");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("tuxi");
        SoundManager.Instance.PlaySound(171);
        // After the particle's start delay, an IceBreath effect is requested and played from this
        // boss's cell. Every creature it reaches, except the boss itself, goes to the skill's
        // hitCreature. The skill ends when the effect finishes, or at once if no effect was
        // provided.
        WarManager.Instance.GetEffect<IceBreath>((obj) =>
        {
            if (obj == null)
            {
                curSkillCom.OnSkillEnd();
            }
            else
            {
                obj.Play(this.index, (c) =>
                {
                    if (c.gameObject == this.gameObject) return;
                    curSkillCom.hitCreature(c);
                }, () =>
                {
                    curSkillCom.OnSkillEnd();
                });
            }
        });
    }

    protected virtual IEnumerator CallColdWave()
    {
        PlayZuiAni("hancao_1");
        stopAllAni();
        playAni(null, 0, new string[] { "hancao", "daiji" });
        SoundManager.Instance.PlaySound(176);
        ParticleSystem ps = GetParticleInfo("summon_hc");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        playParticalAni("summon_hc");
        // When the ColdWave effect's callback fires, soldiers handle the wave in a coroutine and
        // EnemyManager applies it to enemies. Only the soldier coroutine's completion ends the
        // skill, and a missing effect ends it at once.
        WarManager.Instance.GetEffect<ColdWave>((obj) =>
         {
             if (obj == null)
             {
                 curSkillCom.OnSkillEnd();
             }
             else
             {
                 obj.Play(0.5f, () =>
                 {
                     StartCoroutine(SoldierManager.Instance.OnGetColdWave(curSkillCom, () =>
                      {
                          curSkillCom.OnSkillEnd();
                      }));
                     EnemyManager.Instance.OnGetColdWave(curSkillCom);
                 });

             }
         });
    }
    protected virtual IEnumerator Shoot()
    {
        PlayZuiAni("bingjing_1");
        stopAllAni();
        playAni(null, 0, new string[] { "bingjing", "daiji" });
        SoundManager.Instance.PlaySound(172);
        ParticleSystem ps = GetParticleInfo("bingjin_tu");
        if (ps != null)
        {
            yield return new WaitForSeconds(ps.main.startDelayMultiplier);
        }
        SoundManager.Instance.PlaySound(171);
        playParticalAni("bingjin_tu");

        // After the "bingjin_tu" start delay, the skill component runs its pre-shake, shake and
        // release steps in that order.
        curSkillCom.onSkillShakeBefore();
        curSkillCom.onSkillShake();
        curSkillCom.releaseSkills();
    }

    protected override void setWaitRound()
    {
        curSkillData = null;
        ExeCuteSkillDataArr.Clear();
        criticalRate = 0;

        // Pre-increment means the 4th, 8th, 12th... calls pick 3010; other calls pick 3009 when a
        // uniform draw exceeds 0.5 and 3007 otherwise, about even odds.
        if (++release_skill_count % 4 == 0)
        {
            curSkillData = GetSelfSkill(3010);
        }
        else
        {
            var randomData = UnityEngine.Random.Range(0f, 1f) > 0.5f ? 3009 : 3007;
            curSkillData = GetSelfSkill(randomData);
        }

        if (curSkillData != null)
        {
            // A readinesstime of 0 falls back to the level's move-speed value from UpgradeConfig;
            // both counters get the same start value.
            tempWaitRound = waitRound = curSkillData.readinesstime == 0 ? UpgradeConfig.Instance.GetLevelValue(enemyData.move_speed_id, level) : curSkillData.readinesstime;
            criticalRate = curSkillData.critical_rate;
        }
        else
        {
            tempWaitRound = waitRound = UpgradeConfig.Instance.GetLevelValue(enemyData.move_speed_id, level);
        }

        // The label never shows less than 1, even when the countdown is at or below zero.
        int num = tempWaitRound > 0 ? tempWaitRound : 1;
        txtWaitRound.text = $"{num}";
    }
    [ContextMenu("测试攻击")]
    public void testAttack()
    {
        releaseSkills();
    }
}
