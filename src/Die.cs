/*
 * Enabling this death effect registers it with WarManager and starts a 1.5-second wait, after
 * which onAniEnd is called.
 */
using UnityEngine;

public class Die : BaseEffect
{
    private void OnEnable()
    {
        WarManager.Instance.addToEffectList(this);
        StartCoroutine(PlayAni());
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator PlayAni()
    {
        yield return new WaitForSeconds(1.5f);
        onAniEnd();
    }
}
