/*
 * Melee enemy that gets three actions per round. In attack range each action either attacks or
 * moves by a rotating chance; out of range it moves. Every move and every finished attack calls
 * releaseSkills again after half a second, until the count runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OpenResty.Data;
using UnityEngine;

public class SmallSnowMan : MeleeEnemy {
    /// <summary>
    /// Actions left this round; afterARound sets it to 3 and releaseSkills spends one per call.
    /// </summary>
    protected int ActCount;
    protected List<List<float>> ActRate; //double act 	计数为0时发动近身攻击几率 移动几率
    /// <summary>
    /// Which ActRate row applies next; reset to 0 when the round's actions are spent.
    /// </summary>
    protected int rateIndex;

    protected override void Init() {
        base.Init();
        ActRate = new List<List<float>> {
            new List<float> { 0.5f, 0.5f },
            new List<float> { 0.2f, 0.8f }
        };
    }

    public override void afterARound() {
        ActCount = 3;
        base.afterARound();
    }

    public override void releaseSkills() {
        // With ActCount 3, the calls leave 2, 1 and 0 and act; the fourth leaves -1 and ends the
        // turn.
        if ((--ActCount) < 0) {
            rateIndex = 0;
            onActionEndCall();
            setWaitRound();
            return;
        }

        if (inAttackRange()) {
            // Row 0 attacks on a roll up to 0.5, row 1 on one up to 0.2; the row alternates only
            // when in range.
            if ((UnityEngine.Random.Range(0f, 1f) <= ActRate[rateIndex][0])) {
                afterReleaseSkill();
                state = CreatureState.RELEASE_SKILL;
                curSkillData = SkillDataArr[0];
                if (curSkillData != null) {
                    var type = SkillManager.Instance.GetSkillComp((int)curSkillData.release_type);
                    if (type != null) {
                        skill = curSkillCom = gameObject.AddComponent(type) as BaseSkill;
                        curSkillCom.owner = this;
                        curSkillCom.targetTag = "Wall";
                        curSkillCom.setSkillData(curSkillData);
                    }
                }

                onAttackSkill();
            } else {
                StartCoroutine(onMoveSkill());
            }

            rateIndex = (rateIndex + 1) % ActRate.Count;
        } else {
            StartCoroutine(onMoveSkill());
        }
    }

    protected override void PlayAttackFaceAni() {
        playAni(null, 0, "gongji_huikan", GetIdleAniName());
    }

    /// <summary>
    /// Editor context-menu command that runs one move step by hand.
    /// </summary>
    [ContextMenu("测试移动")]
    public void testMove() {
        setMoveIndex();
        setIndex(index);
        moveTo(EnemyManager.Instance.getPosition(this), .25f);
    }

    protected override void setMoveIndex() {
        var targetEnemy = EnemyManager.Instance.getEnemyTarget(index.x - 1, index.y);
        // A cell ahead held by an enemy, or index.x - bodySize[1] below 0, means trying a side
        // step; otherwise GetMoveToX is asked for a move in x.
        if (targetEnemy != null || index.x - bodySize[1] < 0) {
            var tempIndexArr = new List<Vector2Int> {
                new Vector2Int(0, 1), new Vector2Int(0, -1)
            };
            var offsetIndex = Vector2Int.zero;
            var canMove = false;
            // The two side offsets are tried in random order; the first enterable empty cell wins,
            // and if neither qualifies, the index is left unchanged.
            while (tempIndexArr.Count > 0) {
                var tempIndex = UnityEngine.Random.Range(0, tempIndexArr.Count);
                offsetIndex = tempIndexArr[tempIndex];
                tempIndexArr.RemoveAt(tempIndex);
                // A cell that cannot be entered is skipped, so the search goes on to the other side.
                if (CanMoveTo(index + offsetIndex)) {
                    targetEnemy = EnemyManager.Instance.getEnemyTarget(index.x + offsetIndex.x, index.y + offsetIndex.y);
                    if (targetEnemy == null) {
                        canMove = true;
                        break;
                    }
                }
            }

            if (canMove) {
                index.y = GetMoveToY(-offsetIndex.y, index.y);
            }
        } else {
            index.x = GetMoveToX(1, index.x);
        }
    }

    protected override IEnumerator onMoveSkill() {
        // Stops the sound that playMoveSound starts before moving again.
        SoundManager.Instance.StopSound(161);
        setMoveIndex();
        setIndex(index);
        moveTo(EnemyManager.Instance.getPosition(this), .25f);
        yield return new WaitForSeconds(.5f);

        releaseSkills();
    }

    public override IEnumerator AllSkillEnd() {
        // After an attack, the next action follows in half a second through the same count check.
        setWaitRound();
        yield return new WaitForSeconds(.5f);

        releaseSkills();
    }

    protected override void skillShakeSound() {
        SoundManager.Instance.PlaySound(162, false);
    }

    protected override void releaseSkillSound() {
        SoundManager.Instance.PlaySound(163, false);
    }

    public override void hitCreature(Creature creature) {
        SoundManager.Instance.PlaySound(164, false);
    }

    protected override void playMoveSound() {
        SoundManager.Instance.PlaySound(161, false);
    }

    protected override void PlayDeadSound() {
        SoundManager.Instance.PlaySound(165, false);
    }
}
