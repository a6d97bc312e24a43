/*
 * Timed particle effect: Play stores the callback, joins WarManager's list and starts
 * PlayParticle, which by default waits endTime seconds (1.5 unless given) before onAniEnd;
 * subclasses replace PlayParticle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseParticleEffect : BaseEffect
{
    public virtual void Play(float endTime = 1.5f,Action call = null)
    {
        myAction = call;
        WarManager.Instance.addToEffectList(this);
        StartCoroutine(PlayParticle(endTime));
    }

    protected virtual IEnumerator PlayParticle(float endTime)
    {
        yield return new WaitForSeconds(endTime);
        onAniEnd();
    }
}
