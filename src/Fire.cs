/*
 * Soldier whose shake-release skills run through the shoot coroutine: shake hooks, the shake
 * sound, the release, the release sound, then a first completion event. AllSkillEnd later sends
 * the second event and resets the state to idle. The shown subclasses change only the sounds.
 */
using System.Collections;
using OpenResty.Data;

public class Fire : Soldier {
    protected override void OnReleaseSkill(BaseSkill bs) {
        // Shake-release works on the soldier's own skill field, not on bs.
        if (bs.skillData.passive == (int)SkillCategory.SHAKE_RELEASE) {
            StartCoroutine(shoot());
            return;
        }
        bs.releaseSkills();
    }

    protected virtual IEnumerator shoot(float t = 0.02f) {
        skill.onSkillShakeBefore();
        skill.onSkillShake();
        skillShakeSound();
        skill.releaseSkills();
        releaseSkillSound();
        EventManager.Instance.CallAction(EventEnum.CompleteBattleOnce, attackKey, index, false);
        yield break;
    }

    public override IEnumerator AllSkillEnd() {
        EventManager.Instance.CallAction(EventEnum.CompleteBattleOnce, attackKey, index, true);
        state = CreatureState.IDLE;
        yield break;
    }

    protected override void releaseSkillSound() {
        if (level > 1) {
            SoundManager.Instance.PlaySound(104, false);
        }
    }
}
