/*
 * Play registers the effect, stores the given action in myAction and calls onAniEnd after one
 * second.
 */
using System.Collections;
using UnityEngine;

public class EnemyDie : BaseEffect
{
    public void Play(System.Action action)
    {
        WarManager.Instance.addToEffectList(this);
        myAction = action;
        StartCoroutine(PlayAni());
    }

    private IEnumerator PlayAni()
    {
        yield return new WaitForSeconds(1f);
        onAniEnd();
    }
}
