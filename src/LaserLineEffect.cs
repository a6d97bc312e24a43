/*
 * Runs a laser in three animation phases. Play shows the muzzle parts and plays "jgl1", which
 * chains into "jgloop" when it finishes. While it runs, callers update the beam with SetPositions
 * and the impact with OnHit. onAniEnd plays "jgl2", and only when that clip ends does it hide the
 * parts, run the base cleanup and stop sound 100.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserLineEffect : BaseEffect
{
    [SerializeField]
    protected AniCall ani;
    [SerializeField]
    protected List<LineRenderer> lines;
    [SerializeField]
    protected GameObject Shoot;
    [SerializeField]
    protected GameObject ShootBoot;
    [SerializeField]
    protected GameObject Hit;

    //预发射
    public void Play()
    {
        SoundManager.Instance.PlaySound(99, false);
        
        Hit.SetActive(false);
        Shoot.transform.position = transform.position;
        ShootBoot.transform.position = transform.position;
        Shoot.SetActive(true);
        ShootBoot.SetActive(true);

        // Earlier events are removed before new ones are added to the animation.
        ani.DelAllEvent();
        float t = ani.GetAniTime("jgl1");
        // The event sits at the clip's full length, so the loop starts when "jgl1" ends.
        ani.AddEvent("jgl1", t, () => 
        {
            ani.Play("jgloop");
        });
        ani.Play("jgl1");
    }

    public void SetPositions(Vector3[] positions)
    {
        // Every line gets the same point array, and null entries are skipped.
        foreach(var line in lines)
        {
            line?.SetPositions(positions);
        }
    }

    public void OnHit(Vector3 hitPos, bool activeShow)
    {
        Hit.transform.position = hitPos;
        Hit.SetActive(activeShow);
        if (activeShow)
        {
            SoundManager.Instance.PlaySound(100, false);
        }
    }

    public override void onAniEnd()
    {
        ani.DelAllEvent();
        float t = ani.GetAniTime("jgl2");
        ani.AddEvent("jgl2", t, () =>
        {
            Hit.SetActive(false);
            Shoot.SetActive(false);
            ShootBoot.SetActive(false);
            base.onAniEnd();
            SoundManager.Instance.StopSound(100);
        });
        ani.Play("jgl2");
    }
}
