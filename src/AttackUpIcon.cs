/*
 * Icon that rises to a local height of 40 while fading in, holds for 0.2 seconds and then calls
 * the base end routine, which runs the stored callback and removes the icon from WarManager's
 * list.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AttackUpIcon : BaseEffect {

    protected SpriteRenderer sp;

    void Awake() {
        sp = transform.GetComponent<SpriteRenderer>();
    }

    public void Play(Action action) {
        WarManager.Instance.addToEffectList(this);
        myAction = action;
        StartCoroutine(PlayAni());
    }

    IEnumerator PlayAni() {
        Vector3 temp = transform.localPosition;
        temp.y = 40;
        float t = 0;
        while (t < 0.5f) {
            t += Time.deltaTime;
            // Alpha changes only after 0.2 s, and Lerp(0, 1, t / 0.5) makes it jump to about 0.4
            // at that moment before reaching 1 at 0.5 s.
            if (t > 0.2f) {
                float a = Mathf.Lerp(0, 1, t / 0.5f);
                sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, a);
            }
            // Each frame lerps from the current position rather than the start, so the rise eases
            // out; the line after the loop snaps it to the target.
            transform.localPosition = Vector3.Lerp(transform.localPosition, temp, t / 0.5f);
            yield return 0;
        }
        transform.localPosition = temp;
        sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 1);
        yield return new WaitForSeconds(0.2f);
        onAniEnd();
    }


}
