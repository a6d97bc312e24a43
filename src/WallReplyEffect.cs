/*
 * Shows a wall heal number using the "cure" font. setInfo writes the truncated value with a plus
 * sign, so 7.8 shows as "+7", and registers the effect. After 2.2 seconds it runs the optional
 * callback and removes the effect from WarManager's list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WallReplyEffect : BaseEffect
{
    protected Text damage_txt;

    protected System.Action endAct;

    private void Awake()
    {
        damage_txt = transform.Find("ani/ca/damage_txt").GetComponent<Text>();
        damage_txt.text = "";
        BundleManager.Instance.LoadObjectInBundle("war/ui", "cure", (o) =>
        {
            damage_txt.font = o as Font;
        });
    }
    public void setInfo(float damageValue, System.Action act = null)
    {
        endAct = act;

        damage_txt.text = string.Format("+{0}", (int)(damageValue));

        WarManager.Instance.addToEffectList(this);
        StartCoroutine(OnAniEnd());
    }

    public IEnumerator OnAniEnd()
    {
        yield return new WaitForSeconds(2.2f);
        endAct?.Invoke();
        WarManager.Instance.removeEffectFromList(this);
    }
}
