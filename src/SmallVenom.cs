/*
 * Melee enemy with an optional ball object and an optional AniCall child. Readiness swaps the ball
 * for the child's entrance animation, then its idle animation. Attacks play an animation for the
 * release type, and the skill fires when it ends. On the temporary enemy layer its turn only calls
 * EnemyOccupy and then ends.
 */
using OpenResty.Data;
using UnityEngine;

public class SmallVenom : MeleeEnemy {
    protected GameObject qiu;
    protected AniCall ani;

    protected override void Init() {
        base.Init();
        // Either child may be missing, and every use checks them for null.
        qiu = transform.Find("qiu")?.gameObject;
        ani = transform.Find("duye")?.GetComponent<AniCall>();
        ani?.gameObject.SetActive(false);
    }

    public override void setType(EnemyType type) {
        base.setType(type);
        // Each new type shows the ball and hides the animated child again.
        qiu?.SetActive(true);
        ani?.gameObject.SetActive(false);
    }

    public override void onEnterCombatReadiness() {
        qiu?.SetActive(false);
        if (ani != null) {
            ani.gameObject.SetActive(true);
            // Clears events before adding the one that switches to dy_daiji once dy_sc1 has run
            // its length.
            ani.DelAllEvent();
            var time = ani.GetAniTime("dy_sc1");
            ani.AddEvent("dy_sc1", time, () => {
                ani.Play("dy_daiji");
            });
            ani.Play("dy_sc1");
        }
    }

    protected override void onAttackSkill() {
        if (curSkillCom != null) {
            // The ball hides for any attack, even a release type the switch does not handle.
            qiu?.SetActive(false);
            var type = curSkillData.release_type;
            switch (type) {
                // Release type 4 strikes walls and type 7 strikes soldiers, both after their
                // animation ends, or at once when there is no animation. Any other type does
                // nothing and the turn never ends here.
                case 4: {
                    if (ani == null) {
                        SoundManager.Instance.PlaySound(143, false);
                        curSkillCom.targetTag = "Wall";
                        curSkillCom.releaseSkills();
                        break;
                    }
                    ani.gameObject.SetActive(true);
                    ani.DelAllEvent();
                    // The skill fires when dy_gj has run its full length, then the idle animation
                    // resumes.
                    var time = ani.GetAniTime("dy_gj");
                    ani.AddEvent("dy_gj", time, () => {
                        SoundManager.Instance.PlaySound(143, false);
                        curSkillCom.targetTag = "Wall";
                        curSkillCom.releaseSkills();
                        ani.Play("dy_daiji");
                    });
                    ani.Play("dy_gj");
                }
                    break;
                case 7: {
                    if (ani == null) {
                        SoundManager.Instance.PlaySound(144, false);
                        curSkillCom.targetTag = "Soldier";
                        curSkillCom.releaseSkills();
                        break;
                    }
                    ani.gameObject.SetActive(true);
                    ani.DelAllEvent();
                    var time = ani.GetAniTime("dy_sc2");
                    ani.AddEvent("dy_sc2", time, () => {
                        SoundManager.Instance.PlaySound(144, false);
                        curSkillCom.targetTag = "Soldier";
                        curSkillCom.releaseSkills();
                        ani.Play("dy_daiji");
                    });
                    ani.Play("dy_sc2");
                }
                    break;
            }
        } else {
            onActionEndCall();
        }
    }

    public override void releaseSkills() {
        afterReleaseSkill();
        state = CreatureState.RELEASE_SKILL;
        // On the temporary enemy layer no skill is built, and the turn ends in the EnemyOccupy
        // callback.
        if (transform.parent == EnemyManager.Instance.tempEnemyLayer) {
            EnemyManager.Instance.EnemyOccupy(this, () => {
                onActionEndCall();
            });
        } else {
            if (curSkillData != null) {
                var type = SkillManager.Instance.GetSkillComp((int)curSkillData.release_type);
                if (type != null) {
                    skill = curSkillCom = gameObject.AddComponent(type) as BaseSkill;
                    curSkillCom.owner = this;
                    // "Soldier" is the default; onAttackSkill sets the tag again for each type, to
                    // "Wall" for type 4.
                    curSkillCom.targetTag = "Soldier";
                    curSkillCom.setSkillData(curSkillData);
                }
            }

            // With curSkillData null no component is added, and onAttackSkill then sees whatever
            // curSkillCom already holds.
            onAttackSkill();
        }
    }
}
