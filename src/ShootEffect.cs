/*
 * Play registers this muzzle effect and removes it from WarManager's list directly after one
 * second. recover stops that coroutine and returns the object to MYPool.
 */
using System.Collections;
using UnityEngine;

public class ShootEffect : BaseEffect
{
    public string shootEffectName;
    /// <summary>
    /// 激活动作
    /// </summary>
    public void Play()
    {
        WarManager.Instance.addToEffectList(this);
        StartCoroutine(PlayAni());
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    private IEnumerator PlayAni()
    {
        yield return new WaitForSeconds(1f);
        WarManager.Instance.removeEffectFromList(this);
    }


    public override void recover()
    {
        StopAllCoroutines();
        // The pool key is "shoot_effect_" plus the name, so a name of "abc" gives
        // "shoot_effect_abc".
        MYPool.Instance.recover("shoot_effect_" + shootEffectName, this.gameObject);
    }

}
