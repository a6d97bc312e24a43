/*
 * Soldier that releases no skill: releaseSkills ignores its arguments, reports the battle step as
 * complete and returns to idle, and it has no per-level skin change.
 */
using System.Collections;
using OpenResty.Data;

public class EleminateFiveMage : Soldier {
    public override void ChangeSkinByLevel(int level) {
    }

    protected override void Init() {
        base.Init();
        lv1 = null;
        lv3 = null;
    }

    public override void releaseSkills(EleminateType eleminateType, System.Collections.Generic.List<int> skillIdArr) {
        StartCoroutine(AllSkillEnd());
    }

    public override void inBattleHideSelf() {
        hideFace();
        base.inBattleHideSelf();
    }

    public override IEnumerator AllSkillEnd() {
        // Sends both completion events back to back, false then true, which Fire splits between
        // shoot and AllSkillEnd.
        EventManager.Instance.CallAction(EventEnum.CompleteBattleOnce, attackKey, index, false);
        EventManager.Instance.CallAction(EventEnum.CompleteBattleOnce, attackKey, index, true);
        state = CreatureState.IDLE;
        yield break;
    }
}
