/*
 * Fills one airship thumbnail in the ship picker: Awake caches child widgets, and SetInfo loads
 * icon, quality text, quality icon and frame from FlyShipConfig for the given id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipInfoItem : MonoBehaviour
{

    Text qualitytext;//品质
    Image icon;//图标
    Image quailtyIcon;
    Image kuangIcon;
    GameObject mask;

    void Awake()
    {
        icon = transform.Find("icon").GetComponent<Image>();
        qualitytext = transform.Find("quality").GetComponent<Text>();
        mask = transform.Find("mask").gameObject;
        quailtyIcon = transform.Find("qualityicon").GetComponent<Image>();
        kuangIcon = transform.GetComponent<Image>();
    }


    public void SetInfo(int shipid)
    {
        FlyShipInfo info = FlyShipConfig.Instance.GetInfo(shipid);
        if (info != null)
        {
            FlyShipData data = PlayerManager.Instance.GetFlyShipData(shipid);
            UIManager.Instance.LoadSpriteInIcon(icon, info.res);
            qualitytext.text = FlyShipConfig.Instance.GetQualityText(info.quality);
            UIManager.Instance.LoadSpriteInIcon(quailtyIcon, FlyShipConfig.Instance.GetQualityIcon(info.quality));
            UIManager.Instance.LoadSpriteInIcon(kuangIcon, FlyShipConfig.Instance.GetQualityKuang(info.quality));
            // The mask covers the item when the player has no data for the ship or it is not
            // unlocked.
            mask.SetActive(data == null || !data.UnLock);
        }
        else
        {
            // An id without config hides the whole item.
            gameObject.SetActive(false);
        }
            
    }

}
