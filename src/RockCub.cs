/*
 * Melee enemy whose attack face animation is "zhuang" and which plays one fixed sound id each for
 * skill shake, release, hit, move and death, whatever its level.
 */
using UnityEngine;

public class RockCub : MeleeEnemy {
    protected override void PlayAttackFaceAni() {
        playAni(null, 0, "zhuang", GetIdleAniName());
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
