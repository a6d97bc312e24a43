/*
 * Plays the child "dyq" animation once and calls onAniEnd when the clip ends, and recover hides
 * that child again. Awake tolerates a missing child, but Play needs it to exist.
 */
using UnityEngine;
public class MantisDieEffect : BaseEffect
{
    protected AniCall dieEffect;

    private void Awake()
    {
        dieEffect = transform.Find("dyq")?.GetComponent<AniCall>();
        dieEffect?.gameObject.SetActive(false);
    }

    public void Play()
    {
        dieEffect.gameObject.SetActive(true);
        dieEffect.DelAllEvent();
        
        float et = dieEffect.GetAniTime("dyq");

        dieEffect.AddEvent("dyq", et, () =>
        {
            onAniEnd();
        });

        dieEffect.Play("dyq");
    }

    public override void recover()
    {
        base.recover();
        dieEffect?.gameObject.SetActive(false);
    }
}
