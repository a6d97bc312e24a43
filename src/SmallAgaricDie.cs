/*
 * Enabling the object registers it with WarManager and starts a one-second coroutine that then
 * calls onAniEnd.
 */
using System.Collections;
using UnityEngine;
public class SmallAgaricDie : BaseEffect
{
    private void OnEnable()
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
        onAniEnd();
    }

}
