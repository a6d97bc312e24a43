/*
 * Flying enemy that starts with its collider off and shows an animation named after waitRound -
 * tempWaitRound + 1. On its turn in range it hides, frees its grid cell and attacks walls. Its
 * death plays one of two effects, then runs the base death without the default effect.
 */
using System.Collections;
using OpenResty.Data;
using UnityEngine;

public class SmallAgaric : FlyMantis {
    protected override void OnEnable() {
        base.OnEnable();
        enableCollider(false);
    }

    protected override void OnDie(Creature creature, bool useBaseDieEffect = true) {
        enableCollider(false);
        transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
        StartCoroutine(PlayDieEffect(creature));
    }

    protected IEnumerator PlayDieEffect(Creature creature) {
        // Killed by itself, it plays NormalAttackPart and waits one second; otherwise it places a
        // SmallAgaricDie effect 0.3 above itself and goes on to the base death at once.
        if (creature == this) {
            NormalAttackPart?.gameObject.SetActive(true);
            NormalAttackPart?.Play();
            yield return new WaitForSeconds(1f);
        } else {
            WarManager.Instance.GetEffect<SmallAgaricDie>((die) => {
                if (die == null) {
                    return;
                }

                var pos = transform.position;
                pos.y += 0.3f;
                die.transform.position = pos;
            });
        }

        base.OnDie(creature, false);
    }

    public override void setType(EnemyType type) {
        base.setType(type);
        ChangeSkin("daiji");
    }

    public override void onEnterCombatReadiness() {
        SoundManager.Instance.PlaySound(134, false);
        playAni(() => {
            // With waitRound 3 and tempWaitRound 1 this plays animation "3".
            playFaceAnimation(0, $"{waitRound - tempWaitRound + 1}", true);
        }, 0, "chuxian");
    }

    protected override void AfterUnderAttack() {
        base.AfterUnderAttack();
        // The skin switches to "posui" once life is at or below half of maxLife.
        ChangeSkin(life <= maxLife / 2 ? "posui" : "daiji");
    }

    public override void afterARound() {
        base.afterARound();
        SoundManager.Instance.PlaySound(137, false);

        playFaceAnimation(0, $"{waitRound - tempWaitRound + 1}", true);
    }

    public override void releaseSkills() {
        if (inAttackRange()) {
            afterReleaseSkill();
            state = CreatureState.RELEASE_SKILL;
            // curSkillData is not chosen here; whatever it already holds becomes the new skill,
            // aimed at walls.
            if (curSkillData != null) {
                var type = SkillManager.Instance.GetSkillComp((int)curSkillData.release_type);
                if (type != null) {
                    skill = curSkillCom = gameObject.AddComponent(type) as BaseSkill;
                    curSkillCom.owner = this;
                    curSkillCom.targetTag = "Wall";
                    curSkillCom.setSkillData(curSkillData);
                }
            }

            SoundManager.Instance.PlaySound(138, false);

            inBattleHideSelf();

            // Its cell is cleared in both grids before the attack starts.
            SoldierMaker.Instance.setMapDataByIndex(index, 0);
            SoldierMaker.Instance.setCanMoveDataByIndex(index.x, index.y);
            onAttackSkill();
        } else {
            onActionEndCall();
        }
    }
}
