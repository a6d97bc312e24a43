/*
 * Effect that joins WarManager's list when played and ends itself through the base end routine one
 * second later.
 */
using System.Collections;
using UnityEngine;

public class EleminateFour : BaseEffect
{

    public void Play()
    {
        WarManager.Instance.addToEffectList(this);
        StartCoroutine(PlayAni());
    }

    IEnumerator PlayAni()
    {
        yield return new WaitForSeconds(1f);
        onAniEnd();
    }
}
