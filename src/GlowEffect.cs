/*
 * Play registers the effect with WarManager, stores the optional action in myAction and calls
 * onAniEnd after half a second.
 */
using System.Collections;
using UnityEngine;
public class GlowEffect : BaseEffect
{
    public void Play(System.Action action = null)
    {
        WarManager.Instance.addToEffectList(this);
        myAction = action;
        StartCoroutine(PlayAni());
    }

    private IEnumerator PlayAni()
    {
        yield return new WaitForSeconds(.5f);
        onAniEnd();
    }
}
