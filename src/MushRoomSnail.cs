/*
 * Melee enemy with two phases tracked by shooted: its first non-normal skill sets the flag, after
 * which it idles on daiji2, aims at Wall instead of Soldier and dies with boom2. clear resets the
 * flag so a reused unit starts in the first phase.
 */
using Spine.Unity;

public class MushRoomSnail : MeleeEnemy{
    protected bool shooted = false;

    protected override void releaseSkillSound()
    {
        if (!curSkillData.is_normal_attack)
        {
            SoundManager.Instance.PlaySound(133);
        }
    }
    public override void hitCreature(Creature creature)
    {
        if (curSkillData.is_normal_attack)
        {
            SoundManager.Instance.PlaySound(135);
        }
        
    }
    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(132);
    }
    protected override string GetIdleAniName()
    {
        return shooted ? "daiji2" : "daiji";
    }
    protected virtual string GetAttackTarget() {
        return shooted ? "Wall" : "Soldier";
    }
    public override void clear() {
        base.clear();
        shooted = false;
    }
    protected override void onAttackSkill()
    {
        if (curSkillCom != null) {
            // The target is read before shooted is set, so the first non-normal skill still aims
            // at Soldier and later ones at Wall; a normal attack plays NormalAttackPart alone.
            curSkillCom.targetTag = GetAttackTarget();
            if (!curSkillData.is_normal_attack)
            {
                shooted = true;
                StartCoroutine(AttackAni(anis));
            }
            else
            {
                StartCoroutine(AttackAni(new UnityEngine.ParticleSystem[] { NormalAttackPart }));
            }
        } else {
            // Without a skill component the action ends at once.
            onActionEndCall();
        }
    }
    protected override void PlayAttackFaceAni()
    {
        // Skill id 2002 plays gongji, any other fashe, then the phase's idle clip.
        playAni(null, 0f, curSkillData.id == 2002 ? "gongji" : "fashe", GetIdleAniName());
    }
    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        // The death skill is released inside the particle callback, even when no particle was
        // returned.
        if (OnDeathSkillData != null)
        {
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            stopAllAni();
            playAni(() => {
                SoundManager.Instance.PlaySound(136);
                WarManager.Instance.GetParticleEffect("mg_boom",(obj)=> {
                    if (obj != null)
                    {
                        var endp = transform.position;
                        endp.y += 0.4f;
                        obj.transform.position = endp;
                        obj.Play(1.5f);
                    }
                    ReleaseDeathSkill("Wall");
                });
            }, 0f, new string[] { shooted ? "boom2": "boom" });
            return;
        }
        base.OnDie(creature, useBaseDieEffect);
    }
}
