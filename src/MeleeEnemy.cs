/*
 * Melee enemy that plays an attack face animation, staggers its attack particles by their start
 * delays, then releases the current skill component; moving plays the walk animation, then idle on
 * arrival.
 */
using System;
using System.Collections;
using UnityEngine;

public class MeleeEnemy : Enemy {
    protected ParticleSystem[] anis;

    protected override void onAttackSkill() {
        // Skills that aren't normal attacks play the anis array, normal attacks play only
        // NormalAttackPart, and with no skill component the turn ends at once.
        if (curSkillCom != null) {
            if (!curSkillData.is_normal_attack) {
                StartCoroutine(AttackAni(anis));
            } else {
                StartCoroutine(AttackAni(NormalAttackPart));
            }
        } else {
            onActionEndCall();
        }
    }

    protected virtual void PlayAttackFaceAni() {
        playAni(null, 0, "gongji", GetIdleAniName());
    }

    protected IEnumerator AttackAni(params ParticleSystem[] anis) {
        PlayAttackFaceAni();
        skillShakeSound();

        // Delays are counted from the start, so each wait subtracts the last delay used: delays
        // 0.2 and 0.5 wait 0.2, then 0.3 seconds.
        float yanchi = 0;
        if (anis != null && anis.Length > 0) {
            for (int i = 0; i < anis.Length; i++) {
                ParticleSystem ps = anis[i];
                if (ps == null) {
                    continue;
                }
                yield return new WaitForSeconds(ps.main.startDelayMultiplier - yanchi);
                yanchi = ps.main.startDelayMultiplier;
                ps.gameObject.SetActive(true);
                ps.Play();
            }
        }

        releaseSkillSound();

        curSkillCom.releaseSkills();
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0) {
        playFaceAnimation(0, "walk", true);
        base.moveTo(endPos, time, () => {
            playFaceAnimation(0, GetIdleAniName(), true);
            callBack?.Invoke();
        }, delay);
    }

    /// <summary>
    /// Moves without the walk and idle animations that moveTo adds around the base move.
    /// </summary>
    protected void BaseMoveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0) {
        base.moveTo(endPos, time, callBack, delay);
    }

    public override void clear() {
        base.clear();
        if (anis != null) {
            foreach (var ps in anis) {
                ps?.gameObject.SetActive(false);
            }
        }
    }
}
