/*
 * Melee enemy that hops with the jump clips like IceBackThorn, attacks with gongji_huikan and
 * plays its own sounds.
 */
using Spine.Unity;

public class SnowMan : MeleeEnemy
{
    /// <summary>
    /// The passed delay is replaced by the jump clip length, and time grows by half of it when the
    /// clips are at least as long.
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
        }, delay);
    }
    protected override void PlayAttackFaceAni()
    {
        playAni(null, 0f, "gongji_huikan", GetIdleAniName());
    }
    protected override void skillShakeSound()
    {
        SoundManager.Instance.PlaySound(157);
        SoundManager.Instance.PlaySound(158);
    }
    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(159);
    }
    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(156);
    }
    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(160);
    }
}
