/*
 * setBuffTo registers the effect, then ends it at once if the creature is null. Otherwise it
 * places itself 0.3 above the creature, plays a sound and ends after one second.
 */
using System.Collections;
using UnityEngine;
public class IceBrokenEffect : BaseEffect
{
    /// <summary>
    /// 设置动画坐标
    /// </summary>
    public void setBuffTo(Creature creature)
    {
        WarManager.Instance.addToEffectList(this);
        if (creature == null)
        {
            onAniEnd();
            return;
        }

        Vector3 temp = creature.transform.position;
        temp.y += 0.3f;
        transform.position = temp;
        SoundManager.Instance.PlaySound(110, false);
        StartCoroutine(playAni());
    }

    private IEnumerator playAni()
    {
        yield return new WaitForSeconds(1f);
        onAniEnd();
    }

}
