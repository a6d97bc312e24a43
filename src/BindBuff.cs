/*
 * Bind marker that attaches to a living creature and drives a Spine animation on its "face" child.
 * setBuffTo positions and scales it, then plays "chuxian" once. afterARound loops "gongji", and
 * onEffectEnd clears the creature's bind state, plays "xiaoshi" and recycles the marker.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class BindBuff : BaseBuff
{
    protected SkeletonAnimation face;

    void Awake()
    {
        face = transform.Find("face").GetComponent<SkeletonAnimation>();
    }

    public bool PlayFaceAnimation(string name, bool loop = false, int trackIndex = 0)
    {
        // PlayFaceAnimation returns false instead of playing when face holds no SkeletonAnimation,
        // and callers here ignore that result.
        if (face == null)
        {
            return false;
        }
        face.AnimationState.SetAnimation(trackIndex, name, loop);
        return true;
    }
    public override void setBuffTo(Creature creature)
    {
        // The base registration runs before the null and dead check, so a buff that recovers at
        // once is still on WarManager's list.
        base.setBuffTo(creature);
        if (creature == null || creature.life <= 0)
        {
            recover();
            return;
        }
        round_num = 0;
        target = creature;
        transform.SetParent(target.transform);
        if (creature.tag == "Enemy")
        {
            // Enemies scale with BodySize[1]. With a size of 2, the scale becomes 200 on each axis
            // and the marker sits 100 units up, while other creatures use scale 100 and height 50.
            int a = (creature as Enemy).BodySize[1];
            transform.localScale = new Vector3(100 * a, 100 * a, 100 * a);
            transform.localPosition = new Vector3(0, 50 * a, 0);
        }
        else
        {
            transform.localScale = new Vector3(100, 100, 100);
            transform.localPosition = new Vector3(0, 50, 0);
        }

        target.setBindBuff(this, true);
        PlayFaceAnimation("chuxian", false);
        SoundManager.Instance.PlaySound(116);
    }

    public override void afterARound()
    {
        PlayFaceAnimation("gongji", true);
    }


    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if (target != null)
        {
            target.setBindBuff(this, false);
            PlayFaceAnimation("xiaoshi", false);
            // recover runs only when a target was set, so an unattached bind is not recycled here.
            recover();
        }
    }
}
