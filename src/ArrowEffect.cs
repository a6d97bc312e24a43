/*
 * Arrow marker that joins WarManager's effect list on Play and leaves it on OnAniEnd; recover
 * stops its coroutines and returns it to the pool under its fixed key.
 */
using UnityEngine;

public class ArrowEffect : BaseEffect
{
    private void Awake()
    {
        sign = "arrow_effect";
    }

    public void Play()
    {
        WarManager.Instance.addToEffectList(this);
    }

    public void OnAniEnd()
    {
        WarManager.Instance.removeEffectFromList(this);
    }

    public override void recover()
    {
        StopAllCoroutines();
        MYPool.Instance.recover("arrow_effect", gameObject);
    }
}
