/*
 * Enemy that hops between cells and, when it has a death skill, explodes on death instead of dying
 * normally. Movement waits for the jump1 and jump2 clips before sliding, then lands with jump3 and
 * idles; attacks play fashe and target Soldier.
 */
using Spine.Unity;

public class IceBackThorn : FireEnemy
{
    /// <summary>
    /// The delay passed in is replaced by the jump clip length. Time 0.5 with clips totalling 0.8
    /// is stretched to 0.9, leaving 0.1 s of slide after the wait; time 1.0 with 0.6 is kept,
    /// leaving 0.4.
    /// </summary>
    public override void moveTo(UnityEngine.Vector3 endPos, float time, System.Action callBack = null, float delay = 0f){
        playAni(null, 0f, "jump1", "jump2");
        delay = findAnimationsTime("jump1", "jump2");
        if (delay >= time) {
            time += delay / 2f;
        }
        base.moveTo(endPos, time, () =>
        {
            callBack?.Invoke();
            playAni(null, 0f, "jump3", "daiji");
        },delay);
    }
    protected override void PlayAttackFaceAni()
    {
        playAni(null, 0f, "fashe", GetIdleAniName());
    }
    protected override void onAttackSkill() {
        if (curSkillCom != null) {
            curSkillCom.targetTag = "Soldier";
        }
        base.onAttackSkill();
    }
    protected override void releaseSkillSound() {
        SoundManager.Instance.PlaySound(154);
    }
    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(151);
    }
    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(152);
    }
    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        // Colliders go off while boom plays; the ice effect and death skill follow its end, and
        // the early return skips the base death.
        if (OnDeathSkillData != null)
        {
            transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
            var pos = transform.position;
            enableCollider(false);
            SoundManager.Instance.PlaySound(153);
            stopAllAni();
            playAni(() =>
            {
                WarManager.Instance.GetEffect<HIceBoom>(ice =>
                {
                    if (ice == null) return;
                    ice.Play(index, transform.parent);
                });
                ReleaseDeathSkill("Enemy");
            }, 0f, new string[] { "boom"});
            return;
        }
        base.OnDie(creature, useBaseDieEffect);
    }
}
