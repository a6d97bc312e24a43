/*
 * Play registers the effect with WarManager, stores the optional action in myAction and calls
 * onAniEnd after one second.
 */
using System.Collections;
using UnityEngine;
public class WallUnderAttack : BaseEffect
{
    /// <summary>
    /// 激活动作
    /// </summary>
    public void Play(System.Action action = null)
    {
        WarManager.Instance.addToEffectList(this);
        myAction = action;
        StartCoroutine(PlayAni());
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    private IEnumerator PlayAni()
    {
        yield return new WaitForSeconds(1f);
        onAniEnd();
    }
}
