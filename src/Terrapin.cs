/*
 * MushRoomSnail variant that always targets Wall, so shooted only changes its idle clip and death
 * path.
 */
using Spine.Unity;
using UnityEngine;

public class Terrapin : MushRoomSnail
{
    /// <summary>
    /// Looks up children boom1 to boom3 as the skill particle systems and hides them; a missing
    /// child leaves a null entry.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        int n = 3;
        anis = new ParticleSystem[n];
        for (int i = 0; i < n; i++)
        {
            anis[i] = transform.Find($"boom{i + 1}")?.GetComponent<ParticleSystem>();
            anis[i]?.gameObject.SetActive(false);
        }
    }
    protected override void skillShakeSound()
    {
        if (!curSkillData.is_normal_attack)
        {
            SoundManager.Instance.PlaySound(128);
        }
    }
    public override void hitCreature(Creature creature)
    {
        if (curSkillData.is_normal_attack)
        {
            SoundManager.Instance.PlaySound(130);
        }
        else
        {
            SoundManager.Instance.PlaySound(129);
        }
    }
    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(127);
    }
    protected override string GetAttackTarget()
    {
        return "Wall";
    }
    /// <summary>
    /// When a death skill exists and shooted is false it is released at once with no clip; once
    /// shooted, MushRoomSnail.OnDie plays boom2 and releases it at Wall.
    /// </summary>
    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        if (OnDeathSkillData != null && !shooted)
        {
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            SoundManager.Instance.PlaySound(131);
            ReleaseDeathSkill("Enemy");
            return;
        }
        base.OnDie(creature, useBaseDieEffect);
    }
}
