/*
 * Sends ice along a line from a start cell. It first passes through enemy cells with decreasing x,
 * then through soldier cells from x 5 down to 0 on the same y, one cell every 0.05 seconds. A cell
 * holding a creature triggers hitCall and gets a broken-ice clone, and an empty cell gets an
 * ice-thorn clone. After the last cell, endCall runs and onAniEnd destroys the clones before the
 * base cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceBreath : BaseEffect
{
    protected GameObject iceThorn;
    protected GameObject iceBorken;
    private void Awake()
    {
        // Cleanup keeps children 0 and 1, so the two templates must be the first two children.
        iceThorn = transform.Find("iceThorn").gameObject;
        iceThorn.SetActive(false);
        iceBorken = transform.Find("iceBorken").gameObject;
        iceBorken.SetActive(false);
    }

    protected Vector3 SetEffectPos(Vector2Int index, Transform st_parnet)
    {
        Vector3 newPos = Vector3.zero;

        // Only the enemy layer uses the enemy grid layout; any other parent is treated as the
        // soldier layer.
        if (st_parnet == EnemyManager.Instance.baseEnemyLayer)
        {
            newPos = EnemyManager.Instance.GetSizePosition(index, Vector2Int.one);
        }
        else
        {
            newPos = SoldierManager.Instance.getSoldierPositionByIndex(index.x, index.y);
        }
        newPos = st_parnet.TransformPoint(newPos);
        //特效升高0.4f
        newPos.y += 0.4f;
        return newPos;
    }


    public void Play(Vector2Int start, System.Action<Creature> hitCall, System.Action endCall)
    {
        WarManager.Instance.addToEffectList(this);
        StartCoroutine(BoomCoroutine(start, hitCall, endCall));
    }

    protected IEnumerator BoomCoroutine(Vector2Int start, System.Action<Creature> hitCall, System.Action endCall)
    {
        List<List<Vector2Int>> move_indexs = new List<List<Vector2Int>>();

        //怪物冰面包
        move_indexs.Add(new List<Vector2Int>());
        // The start cell itself is skipped, and at most nine cells are listed, stopping at the
        // first illegal one. For example, start.x 3 gives 2, 1 and 0 when those are legal.
        for (int i = 1; i < 10; i++)
        {
            Vector2Int p = new Vector2Int(start.x - i, start.y);
            if (!EnemyMaker.Instance.isLegalIndex(p.x, p.y))
            {
                break;
            }
            move_indexs[0].Add(p);
        }


        //友方冰面包
        move_indexs.Add(new List<Vector2Int>());
        // Soldier cells are checked with the enemy grid's legality test and also stop at the first
        // illegal x.
        for (int i = 5; i >= 0; i--)
        {
            Vector2Int p = new Vector2Int(i, start.y);
            if (!EnemyMaker.Instance.isLegalIndex(p.x, p.y))
            {
                break;
            }
            move_indexs[1].Add(p);
        }


        // The enemy list drains first and then the soldier list, one cell per pass. For example, 4
        // enemy cells and 6 soldier cells take about half a second.
        while (true)
        {
            Vector2Int curIndex = Vector2Int.zero;
            Transform p_parent = null;
            Creature cc = null;
            if (move_indexs[0].Count > 0)
            {
                curIndex = move_indexs[0][0];
                move_indexs[0].RemoveAt(0);

                p_parent = EnemyManager.Instance.baseEnemyLayer;

                cc = (Creature)EnemyManager.Instance.getEnemyTarget(curIndex.x, curIndex.y);
            }
            else if (move_indexs[1].Count > 0)
            {
                curIndex = move_indexs[1][0];
                move_indexs[1].RemoveAt(0);
                p_parent = SoldierManager.Instance.baseSoldierLayer;
                cc = (Creature)SoldierManager.Instance.getSoldierByIndex(curIndex);
            }
            else
            {
                break;
            }

            if (cc != null)
            {
                // hitCall runs before the broken-ice clone appears at the creature's cell.
                hitCall?.Invoke(cc);
                GameObject effect = Instantiate(iceBorken, transform);
                if (effect != null)
                {
                    effect.transform.position = SetEffectPos(curIndex, p_parent);
                    effect.SetActive(true);
                }
            }
            else
            {
                GameObject effect = Instantiate(iceThorn, transform);
                if (effect != null)
                {
                    effect.transform.position = SetEffectPos(curIndex, p_parent);
                    effect.SetActive(true);
                }
            }

            yield return new WaitForSeconds(0.05f);
        }
        endCall?.Invoke();
        onAniEnd();
    }


    public override void onAniEnd()
    {
        // Destroys every child after the first two, which are the templates.
        for (int i = transform.childCount - 1; i >= 2; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        base.onAniEnd();
    }
}
