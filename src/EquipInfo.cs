/*
 * Declares a plain data record for one equipment entry, with public fields named as the config
 * rows name them.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class EquipInfo
{
    public int id;
    public string name;
    public EquipPart part;
    public int quality;
    public int maxlv;
    public int atk;
    public int hp;
    public string icon;
    public List<int> synthtype;
    public List<int> synthnum;
    public List<int> unlockquality;
    public List<int> termlist; 
    public string value1;
    public string value2;
    public string value3;
    public string value4;
    public string value5;
    public string desc;
    public int gold;
    public int dimond;
    public int scroll;
    public string report_info;

}
