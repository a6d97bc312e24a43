/*
 * Shared boss logic that keeps a name-keyed list of child particle systems, a list of summoned
 * soldiers and a first-entry flag. Subclasses register particles in Init through
 * addParticleAniToList. They play one particle by name with playParticalAni, or several in turn
 * with PlayParticalAnis, whose coroutine waits out each system's start delay before it runs a
 * callback. While fristIn is set, the first onMoveEnd shows the enemy-entry UI and, when that
 * closes, starts SummonEffect. clear hides every registered particle and empties the soldier list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseBoss : Enemy
{
    public List<Enemy> summonSoldiers;
    /// <summary>
    /// Created lazily by addParticleAniToList, so it stays null when no particle was registered;
    /// each reader checks for null first.
    /// </summary>
    protected List<ParticleSystem> aniList;
    /// <summary>
    /// Set by subclasses in setType and cleared by the first onMoveEnd, so the entry UI appears
    /// only on the first arrival.
    /// </summary>
    protected bool fristIn;

    protected override void Init()
    {
        base.Init();
        summonSoldiers = new List<Enemy>();
        // A missing "summon" child gives null through the null-conditional, and
        // addParticleAniToList then ignores it.
        Transform transform = base.transform.Find("summon");
        addParticleAniToList(transform?.GetComponent<ParticleSystem>(), "summon");
    }

    public override void clear()
    {
        base.clear();
        summonSoldiers.Clear();
        if (aniList != null)
        {
            foreach (var item in aniList)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void addParticleAniToList(ParticleSystem ani, string name)
    {
        if (ani == null) return;
        if (aniList == null)
        {
            aniList = new List<ParticleSystem>();
        }

        // Renaming the object to the lookup key is what lets GetParticleInfo and the play methods
        // find it through item.name.
        ani.name = name;
        aniList.Add(ani);
        // Registered particles start hidden and are shown only when played.
        ani.gameObject.SetActive(false);
    }


    protected ParticleSystem GetParticleInfo(string name)
    {
        if (aniList == null) return null;

        foreach (var item in aniList)
        {
            if (name == item.name)
            {
                return item;
            }
        }

        return null;

    }

    protected void playParticalAni(string name)
    {
        if (aniList == null) return;

        foreach (var item in aniList)
        {
            if (name == item.name)
            {
                // Turning the object off and then on restarts it even if it is already active;
                // every other registered particle is hidden, so one plays at a time.
                item.gameObject.SetActive(false);
                item.gameObject.SetActive(true);
                item.Play();
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    protected void PlayParticalAnis(Action call, params string[] names)
    {
        if (aniList == null) return;
        // Matching follows registration order: index advances only when an item matches
        // names[index], so names must be listed in the order they sit in aniList. For example,
        // {"zhaohuan_1","zhaohuan_2"} registered in that order fills temp[0] and temp[1]; if a
        // name is not found, its slot and every later slot stay null.
        ParticleSystem[] temp = new ParticleSystem[names.Length];
        int index = 0;
        foreach (var item in aniList)
        {
            item.gameObject.SetActive(false);
            if (names[index] == item.name)
            {
                temp[index] = item;
                index++;
                if (index >= names.Length)
                    break;
            }
        }

        StartCoroutine(ParticleCoroutine(call, temp));
    }

    protected IEnumerator ParticleCoroutine(Action call, params ParticleSystem[] anis)
    {
        // Waits are cumulative: each one is this system's start delay minus the previous one's.
        // With delays 0.2 and 0.3, the first starts after 0.2 s and the second 0.1 s later, so
        // each starts at its own offset. Null slots are skipped, and the callback runs after the
        // last system starts.
        float delay2 = 0;
        if (anis != null)
        {
            foreach (var ps in anis)
            {
                if (ps == null) continue;
                yield return new WaitForSeconds(ps.main.startDelayMultiplier - delay2);
                delay2 = ps.main.startDelayMultiplier;
                ps.gameObject.SetActive(true);
                ps.Play();
            }
        }
        call?.Invoke();
    }


    public void onSummonSoldierDie(Enemy enemy)
    {
        summonSoldiers.Remove(enemy);
    }

    public Enemy getSummonSoldierByIndex(int x, int y)
    {
        foreach (var item in summonSoldiers)
        {
            if (item.index.x == x && item.index.y == y)
                return item;
        }
        return null;
    }

    /// <summary>
    /// The default only ends the action; bosses override it with their own summon sequence.
    /// </summary>
    protected virtual IEnumerator SummonEffect()
    {
        onActionEndCall();
        yield break;
    }


    protected override void onMoveEnd()
    {
        if (fristIn)
        {
            fristIn = false;
            EnemyEnterUI_C.ShowUI(enemyData, () =>
            {
                StartCoroutine(SummonEffect());
            });
        }
    }
}
