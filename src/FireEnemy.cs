/*
 * A ranged enemy that plays its attack animation and waits about 0.43 seconds before running the
 * skill phases. This puts the shot on the animation's release frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireEnemy : Enemy
{
    protected override void onAttackSkill()
    {
        if (curSkillCom != null)
            StartCoroutine(Shoot());
        else
            onActionEndCall();
    }

    protected virtual void PlayAttackFaceAni()
    {
        playAni(null, 0, "gongji", GetIdleAniName());
    }
    protected virtual IEnumerator Shoot()
    {
        skillShakeSound();
        PlayAttackFaceAni();
        yield return new WaitForSeconds(0.43333f);
        curSkillCom.onSkillShakeBefore();
        curSkillCom.onSkillShake();
        curSkillCom.releaseSkills();
        releaseSkillSound();
    }

}
