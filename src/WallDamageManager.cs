/*
 * Stacks floating wall-damage numbers in six rows, moving the earlier numbers of a row up when a
 * new one appears. playDamageAni gets an effect from WarManager and places it. It registers a
 * callback that removes the effect from its row, shifts the row's active effects, then adds the
 * new one.
 */
#region Using

using System.Collections.Generic;
using UnityEngine;

#endregion

public class WallDamageManager {
    private static WallDamageManager _instance = null;

    /// <summary>
    /// One list per row index 0 to 5; an effect with a row outside that range still plays but is
    /// not tracked.
    /// </summary>
    protected List<List<WallDamageEffect>> wallDamages;

    public static WallDamageManager Instance {
        get {
            if (_instance == null) {
                _instance = new WallDamageManager();
            }

            return _instance;
        }
    }

    private WallDamageManager() {
        wallDamages = new List<List<WallDamageEffect>>();
        for (int i = 5; i >= 0; i--) {
            wallDamages.Add(new List<WallDamageEffect>());
        }
    }

    /// <summary>
    /// Only empties the row lists; the effects themselves are left untouched.
    /// </summary>
    public void Clear() {
        for(int i = wallDamages.Count - 1; i >= 0; i--) {
            wallDamages[i].Clear();
        }
    }

    public void playDamageAni(int y, Vector3 pos, float hitDamage) {
        WarManager.Instance.GetEffect<WallDamageEffect>(delegate (WallDamageEffect wallDamageEffect) {
            if (wallDamageEffect != null) {
                wallDamageEffect.transform.position = pos;
                wallDamageEffect.setDamageInfo(hitDamage, delegate () {
                    if(wallDamages.Count > y && y >= 0)
                        wallDamages[y].Remove(wallDamageEffect);
                });
                if (wallDamages.Count > y && y >= 0) {
                    // Each active older effect in row y moves up 0.1 units before the new one
                    // joins, so the numbers stack instead of overlapping.
                    for (int i = wallDamages[y].Count - 1; i >= 0; i--) {
                        if (wallDamages[y][i].gameObject.activeSelf) {
                            Vector3 p = wallDamages[y][i].transform.position;
                            p.y += .1f;
                            wallDamages[y][i].transform.position = p;
                        }
                    }
                    wallDamages[y].Add(wallDamageEffect);
                }
            }
        });
    }

}
