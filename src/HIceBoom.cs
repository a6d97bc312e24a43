/*
 * Plays an ice burst spreading sideways along a row of the enemy grid. Play lowers the start x by
 * one, shows the child-0 template at that cell, then plays a sound and clones the template one
 * more cell to the left and right. The clones repeat every 0.12 seconds until both sides leave the
 * legal grid. onAniEnd destroys the clones, hides the template and then runs the base cleanup.
 */
using System.Collections;
using UnityEngine;

public class HIceBoom : BaseEffect
{
    protected GameObject baseItem;
    private void Awake()
    {
        // Child 0 is the template, and clones are added after it, so cleanup keeps only index 0.
        baseItem = transform.GetChild(0).gameObject;
        baseItem.SetActive(false);
    }
    public void Play(Vector2Int start, Transform st_parnet)
    {
        WarManager.Instance.addToEffectList(this);
        // start is a struct copy, so this decrement does not change the caller's value.
        start.x -= 1;
        StartCoroutine(BoomCoroutine(start, st_parnet));
    }

    protected Vector3 SetEffectPos(Vector2Int index, Transform st_parnet)
    {
        // The 1x1 cell position is computed in layer space and converted to world space through
        // st_parnet.
        Vector3 newPos  = EnemyManager.Instance.GetSizePosition(index, Vector2Int.one);
        newPos = st_parnet.TransformPoint(newPos);
        //特效升高0.4f
        newPos.y += 0.4f;
        return newPos;
    }
    protected IEnumerator BoomCoroutine(Vector2Int start, Transform st_parnet)
    {
        Vector2Int left = new Vector2Int(start.x, start.y - 1);
        Vector2Int right = new Vector2Int(start.x, start.y + 1);
        EnemyMaker maker = EnemyMaker.Instance;

        bool c_left = maker.isLegalIndex(left.x, left.y);
        bool c_right = maker.isLegalIndex(right.x, right.y);

        baseItem.transform.position = SetEffectPos(start, st_parnet);
        baseItem.SetActive(true);
        SoundManager.Instance.PlaySound(155, false);
        yield return new WaitForSeconds(0.1f);

        // Example: if y 0 to 5 are legal and start.y is 2, the left side covers 1 and 0 and the
        // right side covers 3, 4 and 5. The loop runs three times before both checks fail.
        while (c_left || c_right)
        {
            SoundManager.Instance.PlaySound(155, false);
            if (c_left)
            {
                GameObject effect = Instantiate(baseItem, transform);
                if (effect != null)
                {
                    effect.transform.position = SetEffectPos(left, st_parnet);
                    effect.SetActive(true);
                }
            }
            if (c_right)
            {
                GameObject effect = Instantiate(baseItem, transform);
                if (effect != null)
                {
                    effect.transform.position = SetEffectPos(right, st_parnet);
                    effect.SetActive(true);
                }
            }

            yield return new WaitForSeconds(0.12f);
            left = new Vector2Int(left.x, left.y -1);
            c_left = maker.isLegalIndex(left.x, left.y);
            right = new Vector2Int(right.x, right.y + 1);
            c_right = maker.isLegalIndex(right.x, right.y);

        }

        onAniEnd();
    }

    public override void onAniEnd()
    {
        // Stops at index 1 so the template survives for the next Play.
        for (int i = transform.childCount - 1; i >= 1; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        baseItem.SetActive(false);
        base.onAniEnd();
    }
}
