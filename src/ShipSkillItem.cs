/*
 * Fills one ship skill row: the description comes from the term config entry for the skill id, the
 * level text is always level 1, and the lock icon and background follow the ship's unlock flag.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShipSkillItem : MonoBehaviour
{
    Text lvtext;
    Text destext;
    Image backimgae;

    Transform lockT;

    void Awake()
    {
        lvtext = transform.Find("lv").GetComponent<Text>();
        destext = transform.Find("value").GetComponent<Text>();
        lockT = transform.Find("lock");
        backimgae = transform.GetComponent<Image>();
    }

    public void SetInfo(int skillid,FlyShipData fData)
    {
        var info= TermConfig.Instance.GetItem(skillid);

        if (info != null)
        {
            destext.text = info.GetDesc();
            lvtext.text = "等级：1";
        }
        // Null ship data counts as locked, so the lock icon shows and the locked background sprite
        // loads.
        bool unLock = fData != null && fData.UnLock;
        string image = unLock ? "com_feichuan1" : "com_miaosuhui";
        lockT.gameObject.SetActive(!unLock);
        UIManager.Instance.LoadSpriteInUIAltas(backimgae, image);
    }
}
