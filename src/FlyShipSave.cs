/*
 * Plain data records for a saved ship and saved equipment, holding fields only and no behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyShipSaveData
{
    public int id;
    public int level;
    public bool unlock;
    public List<string> equiplist;
}

public class EquipSaveData
{
    public string uid;
    public int id;
    public int level;
    public int quality;
}
