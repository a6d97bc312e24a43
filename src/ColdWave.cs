/*
 * Sweeping particle effect: Awake collects the child transforms, parks them at world y 10 and
 * hides them. PlayParticle shows them and moves every child's y from 10 down to -10 over the given
 * time. onAniEnd hides and re-parks them before the base end routine, so the next Play starts from
 * the top again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColdWave : BaseParticleEffect
{
    protected List<Transform> list;
    private void Awake()
    {
        list = new List<Transform>();
        // Children are stored in reverse order, so index 0 is the last child; the order has no
        // effect because all of them move together.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform t = transform.GetChild(i);
            Vector3 p = t.position;
            t.position = new Vector3(p.x,10,p.z);
            t.gameObject.SetActive(false);
            list.Add(t);
        }
        
    }

    protected override IEnumerator PlayParticle(float total)
    {
        for (int i = list.Count - 1; i >= 0; i--)
        {
            list[i].gameObject.SetActive(true);
        }
        float t = 0f;
        Vector3 star = new Vector3(0, 10, 0);
        Vector3 end = new Vector3(0,-10, 0);
        while (t < total)
        {
            t += Time.deltaTime;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Only y comes from the lerp, so each child keeps its own x and z. With total 1.5
                // and t 0.75 the result is y 0, and Vector3.Lerp clamps t / total, so an overshoot
                // on the last frame still ends at -10.
                Vector3 target = Vector3.Lerp(star, end, t / total);
                Vector3 y = list[i].transform.position;
                y.y = target.y;
                list[i].transform.position = y;
            }
            
            
            yield return null;
        }
        onAniEnd();
    }

    public override void onAniEnd()
    {
        
        // Re-parking at y 10 also covers an early end, so a later Play never starts from a partly
        // moved position.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            list[i].gameObject.SetActive(false);
            Vector3 p = list[i].position;
            list[i].transform.position = new Vector3(p.x, 10, p.z);
        }
        
        base.onAniEnd();
    }
}
