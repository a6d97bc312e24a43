/*
 * Soldier that fires its shake-release skill at once, shows a trail object only for release type
 * 2, and on ending hides itself, waits half a second, then reports completion.
 */
using System;
using System.Collections;
using OpenResty.Data;
using UnityEngine;

public class Projectile : Soldier {
    protected GameObject tuowei;

    protected override void Init() {
        base.Init();
        // The trail child is optional, and every later use checks it for null.
        var tr = transform.Find("ui/face/tuowei");
        if (tr != null) {
            tuowei = tr.gameObject;
            tuowei.SetActive(false);
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
        tuowei?.SetActive(false);
    }

    protected override void OnReleaseSkill(BaseSkill bs) {
        if (bs.skillData.passive == (int)SkillCategory.SHAKE_RELEASE) {
            OnReleaseSkill();
            return;
        }

        bs.releaseSkills();
    }

    public virtual void OnReleaseSkill() {
        skill.onSkillShakeBefore();
        skill.onSkillShake();
        if (skill?.skillData?.release_type == 2) {
            tuowei?.SetActive(true);
        }
        skill.releaseSkills();
        releaseSkillSound();
        EventManager.Instance.CallAction(EventEnum.CompleteBattleOnce, attackKey, index, false);
    }

    /// <summary>
    /// Recovery is immediate: clear, then the callback, with no animation.
    /// </summary>
    public override void onRecoverSelf(Action action) {
        clear();
        action?.Invoke();
    }

    /// <summary>
    /// Unlike Fire, this leaves state unchanged and sends the final completion event only after the
    /// 0.5 second wait.
    /// </summary>
    public override IEnumerator AllSkillEnd() {
        hideFace();
        tuowei?.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        EventManager.Instance.CallAction(EventEnum.CompleteBattleOnce, attackKey, index, true);
    }

    protected override void releaseSkillSound() {
        if (level > 1) {
            SoundManager.Instance.PlaySound(111, false);
        }
    }

    public override void hitCreature(Creature creature) {
        SoundManager.Instance.PlaySound(112, false);
    }

    /// <summary>
    /// Empty, so no sound plays on skill shake.
    /// </summary>
    protected override void skillShakeSound() {
    }
}
