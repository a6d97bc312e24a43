/*
 * Fills one reward slot: SetInfo looks up the icon and name for an id by reward type, fits the
 * icon into a 120-pixel box and writes the formatted count.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightRewardItem : MonoBehaviour
{
    Text numtext;
    Image iconimage;
    Text desc;
    void Awake()
    {
        numtext = transform.Find("num").GetComponent<Text>();
        iconimage = transform.Find("icon").GetComponent<Image>();
        desc = transform.Find("desc").GetComponent<Text>();
    }
    
    public void SetInfo(int id, int _type, int num)
    {
        // Cleared first so a reused slot shows no old name when the type is not 1, 2 or 10 or its
        // config lookup returns null.
        desc.text = "";
        switch (_type)
        {
            case 1:
                ItemInfo iteminfo = ItemConfig.Instance.GetInfo(id);
                if (iteminfo != null)
                {
                    UIManager.Instance.LoadSpriteInIcon(iconimage, iteminfo.icon);
                    desc.text = iteminfo.name;
                }
                break;
            case 2:
                EquipInfo equipinfo = EquipConfig.Instance.GetInfo(id);
                if (equipinfo != null)
                {
                    UIManager.Instance.LoadSpriteInIcon(iconimage, equipinfo.icon);
                    desc.text = equipinfo.name;
                }
                break;
            case 10:
                SoldierDataStruct solinfo = SoldierConfig.Instance.GetItem(id);
                if (solinfo != null)
                {
                    UIManager.Instance.LoadSpriteInIcon(iconimage, solinfo.icon);
                    desc.text = solinfo.name;
                }
                break;
            default:
                
                break;

        }
        iconimage.SetNativeSize();
        var width = iconimage.rectTransform.sizeDelta.x;
        var height = iconimage.rectTransform.sizeDelta.y;
        var scale = 1f;
        // Only icons reaching 120 on a side are shrunk, keeping aspect: a 240x160 sprite gets
        // scale 120/240 = 0.5 and shows as 120x80; smaller ones keep scale 1.
        if ( width >=120 || height>=120)
        {
            scale = 120f / (Mathf.Max( width, height));
        }
        iconimage.rectTransform.localScale = new Vector3(scale, scale, scale);

        numtext.text = MYFunc.Instance.GetLifeText(num);
    }
}
