/*
 * Enemy that never acts on its own turn: it strikes back at walls each time it is hit, changes its
 * shell sprite at half life, and dies only through AllSkillEnd, since its own OnDie is empty.
 */
using System.Collections;
using OpenResty.Data;
using UnityEngine;

public class SpikyShell : Enemy {
    protected AniCall ani;
    protected SpriteRenderer sp;

    protected override void Init() {
        base.Init();
        ani = transform.Find("t/luoke").GetComponent<AniCall>();
        // sp is the SpriteRenderer on the same object as the AniCall.
        sp = ani?.transform.GetComponent<SpriteRenderer>();
    }

    public override void setType(EnemyType type) {
        base.setType(type);

        // "luoke2" at or below half of maxLife, else "luoke1", loaded from the "tietu" bundle.
        var n = life <= maxLife / 2 ? "luoke2" : "luoke1";
        BundleManager.Instance.LoadSpriteInBundle("tietu", n, (s) => {
            sp.sprite = s;
        });
    }

    public override void releaseSkills() {
        onWaitAct();
    }

    public override void onEnterCombatReadiness() {
        SoundManager.Instance.PlaySound(167, false);

        WarManager.Instance.GetParticleEffect("luodi",obj => {
            if(obj == null) return;
            var pos = transform.position;
            pos.y += 0.4f;
            obj.transform.position = pos;
            obj.Play();
        });

        ani.Play("luoke_luodi");
    }

    protected override void AfterUnderAttack() {
        base.AfterUnderAttack();
        // A skill component left from an earlier hit is destroyed before a new one is added.
        if (curSkillCom != null && gameObject.activeSelf) {
            DestroyImmediate(curSkillCom);
            curSkillCom = null;
        }

        // Every hit rebuilds the skill from UnderAttackSkillData and releases it at once.
        curSkillData = UnderAttackSkillData;
        var type = SkillManager.Instance.GetSkillComp((int)curSkillData.release_type);
        if (type != null) {
            skill = curSkillCom = gameObject.AddComponent(type) as BaseSkill;
            curSkillCom.owner = this;
            curSkillCom.targetTag = "Wall";
            curSkillCom.setSkillData(curSkillData);

            curSkillCom.releaseSkills();
        }

        WarManager.Instance.GetParticleEffect("keshouji",obj => {
            if(obj == null) return;
            var pos = transform.position;
            pos.y += 0.4f;
            obj.transform.position = pos;
            obj.Play();
        });

        ani.Play("luoke");
        var n = life <= maxLife / 2 ? "luoke2" : "luoke1";
        BundleManager.Instance.LoadSpriteInBundle("tietu", n, (s) => {
            sp.sprite = s;
        });
    }

    public override IEnumerator AllSkillEnd() {
        // base.OnDie runs inside the keboom callback after the effect is placed; a null effect
        // returns before it, and a living shell only plays a sound.
        if (life <= 0) {
            SoundManager.Instance.PlaySound(177, false);

            WarManager.Instance.GetParticleEffect("keboom",obj => {
                if(obj == null) return;
                var pos = transform.position;
                pos.y += 0.4f;
                obj.transform.position = pos;
                obj.Play();
                base.OnDie(null, true);
            });
        } else {
            SoundManager.Instance.PlaySound(178, false);
        }

        yield break;
    }

    /// <summary>
    /// Empty, so the base death runs only from AllSkillEnd.
    /// </summary>
    protected override void OnDie(Creature creature, bool useBaseDieEffect = true) {
    }
}
