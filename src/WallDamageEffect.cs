/*
 * Shows a wall damage number. setDamageInfo writes the value with a minus sign, registers the
 * effect and waits 2.2 seconds. It then runs the callback and removes the effect from WarManager.
 * recover stops that wait and returns the object to MYPool under "wall_damage".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class WallDamageEffect : BaseEffect
{
    protected Text damage_txt;

    protected System.Action endAct;

    private void Awake()
    {
        damage_txt = transform.Find("ani/ca/damage_txt").GetComponent<Text>();
        damage_txt.text = "";
        BundleManager.Instance.LoadObjectInBundle("war/ui", "damage", (o) =>
        {
            damage_txt.font = o as Font;
        });
    }
    public void setDamageInfo(float damageValue, System.Action act)
    {
        endAct = act;

        // The int cast truncates, so 9.7 shows as "-9".
        damage_txt.text = string.Format("-{0}", (int)(damageValue));

        WarManager.Instance.addToEffectList(this);
        StartCoroutine(OnAniEnd());
    }

    public IEnumerator OnAniEnd()
    {
        yield return new WaitForSeconds(2.2f);
        // The callback runs before removal, while the effect is still in WarManager's list.
        endAct?.Invoke();
        WarManager.Instance.removeEffectFromList(this);
    }

    public override void recover()
    {
        StopAllCoroutines();
        MYPool.Instance.recover("wall_damage", this.gameObject);
    }
}
