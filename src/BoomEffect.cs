/*
 * Explosion whose pool key is copied from boomEffectName at Play time; it plays a name-specific
 * sound, waits one second and then ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class BoomEffect : BaseEffect {
    public string boomEffectName;
    public void Play(Action action = null) {
        WarManager.Instance.addToEffectList(this);
        myAction = action;
        sign = boomEffectName;
        // Stopping earlier coroutines lets a replay restart the one-second timer instead of
        // leaving an older timer running.
        StopAllCoroutines();
        StartCoroutine(PlayAni());
       
    }

    IEnumerator PlayAni() {
        // Names other than the two listed play no sound.
        switch (boomEffectName)
        {
            case "fire_boom3":
                SoundManager.Instance.PlaySound(105);
                break;
            case "arcane_boom2":
                SoundManager.Instance.PlaySound(103);
                break;
        }
        yield return new WaitForSeconds(1.0f);
        onAniEnd();
    }
}
