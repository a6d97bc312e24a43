/*
 * Enabling the hit effect registers it with WarManager and starts a coroutine that calls onAniEnd
 * after one second.
 */
using System.Collections;
using UnityEngine;

public class Hit : BaseEffect
{
    /// <summary>
    /// 激活动作
    /// </summary>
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
