/*
 * Particle effect that joins WarManager's list, stores the callback and ends itself through the
 * base onAniEnd after a fixed one-second wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackUpParticle : BaseEffect {

    public void Play(Action action) {
        WarManager.Instance.addToEffectList(this);
        myAction = action;
        StartCoroutine(PlayAni());
    }

    IEnumerator PlayAni() {
        yield return new WaitForSeconds(1.0f);
        onAniEnd();
    }
}
