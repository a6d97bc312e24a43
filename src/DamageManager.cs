/*
 * Tracks the damage numbers showing on each enemy grid index, so a new number on an index pushes
 * the older ones on that index upward. PlayDamageAni gets a Damage from WarManager, fills it in
 * and registers it through AddDamageEffect. It also sets the Damage's myAction to call
 * RemoveDamageEffect with the index captured at spawn time. Clear calls onAniEnd on every tracked
 * effect and empties the lists. All of this state lives in one lazily created instance.
 */
using System.Collections.Generic;
using UnityEngine;


public class DamageManager
{

    /// <summary>
    /// One group per grid index, holding its numbers in the order they were added.
    /// </summary>
    class AddDamge
    {
        public Vector2Int index;
        public List<Damage> effects;
    }


    private static DamageManager _instance;
    public static DamageManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DamageManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// AddDamageEffect adds a group only when none matches the index, so there is at most one group
    /// per index.
    /// </summary>
    List<AddDamge> damages;

    private DamageManager()
    {
        damages = new List<AddDamge>();
    }

    public void Clear()
    {
        for (int i = damages.Count - 1; i >= 0; i--)
        {
            for (int j = damages[i].effects.Count - 1; j >= 0; j--)
            {
                damages[i].effects[j]?.onAniEnd();
            }
            damages[i].effects.Clear();

        }

        damages.Clear();
    }

    public void PlayDamageAni(Creature attacker, Enemy e, float hitDamage)
    {
        WarManager.Instance.GetEffect<Damage>((damage) =>
        {
            if (damage == null)
            {
                return;
            }
            // The index is copied here so the removal callback finds the same group even if
            // e.index changes later.
            Vector2Int index = e.index;
            bool isChaosAtk = false;
            damage.setDamageInfo(hitDamage, e.transform.position);
            damage.myAction = () =>
            {
                RemoveDamageEffect(index, damage);
            };
            // A Soldier attacker with eType FIVE gets a number drawn 1.2 times larger. Any other
            // attacker gets scale 1, including a null one, whose tag comparison is false.
            if(attacker?.tag == "Soldier")
            {
                if (((Soldier)attacker).eType == EleminateType.FIVE)
                {
                    isChaosAtk = true;
                }
            }

            if (isChaosAtk)
            {
                damage.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                damage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }

            AddDamageEffect(index, damage);
        });

    }

    public void PlayDamageAni(Enemy e, string info)
    {
        WarManager.Instance.GetEffect<Damage>((damage) =>
        {
            if (damage == null)
            {
                return;
            }
            Vector2Int index = e.index;
            damage.setDamageInfo(info, e.transform.position);
            damage.myAction = () =>
            {
                RemoveDamageEffect(index, damage);
            };
            damage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            AddDamageEffect(index, damage);
        });

    }


    /// <summary>
    /// Removes only the given Damage from the first group whose index matches. The group stays in
    /// the list even when it becomes empty.
    /// </summary>
    protected void RemoveDamageEffect(Vector2Int index, Damage damage)
    {
        for (int i = damages.Count - 1; i >= 0; i--)
        {
            if (index == damages[i].index)
            {
                for (int j = damages[i].effects.Count - 1; j >= 0; j--)
                {
                    if (damages[i].effects[j] == damage)
                    {
                        damages[i].effects.RemoveAt(j);
                        return;
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Before the new number is appended, every number already in the group moves up 0.12. With
    /// three arrivals, the first has risen 0.24 and the second 0.12 when the third appears. An
    /// existing empty group just receives the new entry.
    /// </summary>
    protected void AddDamageEffect(Vector2Int index, Damage damage)
    {
        bool b = false;
        for (int i = damages.Count - 1; i >= 0; i--)
        {
            if (index == damages[i].index)
            {
                b = true;
                for (int j = damages[i].effects.Count - 1; j >= 0; j--)
                {
                    Vector3 pos = damages[i].effects[j].transform.position;
                    pos.y += 0.12f;
                    damages[i].effects[j].transform.position = pos;
                }
                damages[i].effects.Add(damage);
            }
        }
        // No group matched, so a new group starts with this Damage as its only entry.
        if (!b)
        {
            this.damages.Add(new AddDamge() { index = index, effects = new List<Damage>() { damage } });
        }
    }



}
