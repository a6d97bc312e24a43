/*
 * Background glow for a soldier: Awake fixes its pool key and caches the glow1 and glow2 particle
 * systems along with the alpha values 200 and 64. Play only joins WarManager's list, OnAniEnd
 * leaves it, and recover pools the object under the fixed key.
 */
using System.Collections.Generic;
using UnityEngine;

public class DingBgEffect : BaseEffect
{

    protected List<ParticleSystem> dingPs;
    protected List<float> alphas;
    private void Awake()
    {
        sign = "dingBg_effect";
        dingPs = new List<ParticleSystem>();
        dingPs.Add(transform.Find("glow1").GetComponent<ParticleSystem>());
        dingPs.Add(transform.Find("glow2").GetComponent<ParticleSystem>());
        alphas = new List<float>() { 200, 64 };
    }

    public void Play(SoldierType sType)
    {
        WarManager.Instance.addToEffectList(this);
    }

    public void OnAniEnd()
    {
        WarManager.Instance.removeEffectFromList(this);

    }

    public override void recover()
    {
        StopAllCoroutines();
        MYPool.Instance.recover("dingBg_effect", gameObject);
    }
}
