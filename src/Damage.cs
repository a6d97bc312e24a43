/*
 * Shows a floating damage number or text message over a target. Awake caches the animator and text
 * and starts an async font load. Each time the object is enabled, OnEnable registers it with
 * WarManager, plays the "shanghai" clip from its first frame and calls onAniEnd one second later.
 * Callers set the text and position through setDamageInfo, and recover clears the text before
 * reuse.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Damage : BaseEffect
{
    private Animator animator;

    private Text damage_txt;

    private void Awake()
    {
        animator = transform.Find("ani").GetComponent<Animator>();
        damage_txt = transform.Find("ani/ca/damage_txt").GetComponent<Text>();
        damage_txt.text = "";
        SetFont();
    }

    private void SetFont()
    {
        BundleManager.Instance.LoadObjectInBundle("war/ui", "damage", (o) =>
        {
            damage_txt.font = o as Font;
        });
    }

    /// <summary>
    /// 激活动作
    /// </summary>
    private void OnEnable()
    {
        WarManager.Instance.addToEffectList(this);
        StartCoroutine(PlayAni());
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    private IEnumerator PlayAni()
    {
        animator.Play("shanghai", 0, 0);
        yield return new WaitForSeconds(1f);
        onAniEnd();
    }

    public void setDamageInfo(float damageValue, Vector3 temp) {
        // The int cast truncates toward zero, so 12.9 shows as "-12".
        damage_txt.text = string.Format("-{0}", (int)(damageValue));
        transform.position = temp;
    }

    public void setDamageInfo(string info, Vector3 temp)
    {
        // A null key becomes an empty key before the TextConfig lookup.
        damage_txt.text = TextConfig.Instance.GetText(info??"");
        transform.position = temp;
    }

    public override void recover()
    {
        base.recover();
        damage_txt.text = "";
    }
}
