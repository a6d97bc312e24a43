/*
 * Shows one equipment slot for a part. Awake caches its children, treating the Add, tip, up,
 * inequip, equipType and recommend children as optional. SetInfo fills the slot from EquipData, or
 * shows it empty with the Add marker. A click on a filled slot opens ShipDetailUI_C and then
 * invokes EquipedClickCall.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class ShipItem : MonoBehaviour
{

    EquipPart part;
    Image icon;
    GameObject tip;
    GameObject InFightObj;
    public string equipid;
    Text qualitytext;
    Text lvtext;
    public EquipData curData;
    Image qualityImg;

    Transform add;
    /// <summary>
    /// Every SetInfo clears this callback, so callers must assign it after SetInfo.
    /// </summary>
    public System.Action EquipedClickCall;


    public void SetEquipPart(EquipPart part)
    {
        this.part = part;
    }
    void Awake()
    {
        icon = transform.Find("icon").GetComponent<Image>();
        add = transform.Find("Add");
        Transform ttip = transform.Find("tip");
        upTs = transform.Find("up");
        upTs?.gameObject.SetActive(false);

        if (ttip != null)
        {
            tip = ttip.gameObject;
            tip.SetActive(false);
        }

        Button btn = transform.GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.AddListener(() =>
            {
                SDKManager.Instance.ReportEvent("airship_pannel", "p_action", "equip_btn");
                // An empty slot only sends the report, and no detail panel opens.
                if (!string.IsNullOrEmpty(equipid))
                {
                    SoundManager.Instance.PlaySound(191);
                    ShipDetailUI_C.ShowUI(equipid);
                    EquipedClickCall?.Invoke();
                }

            });

        }
        qualitytext = transform.Find("quality").GetComponent<Text>();
        lvtext = transform.Find("lv").GetComponent<Text>();

        qualitytext.text = "";
        lvtext.text = "";

        Transform inequip = transform.Find("inequip");

        if (inequip != null)
        {
            InFightObj = inequip.gameObject;
            InFightObj.SetActive(false);
        }
        qualityImg = transform.GetComponent<Image>();
        equipTypeIcon = transform.Find("equipType")?.GetComponent<Image>();
        recommend = transform.Find("recommend");
    }
    Transform upTs;

    Image equipTypeIcon;
    Transform recommend;
    public void SetInfo(string equipid)
    {
        this.equipid = equipid;
        EquipedClickCall = null;
        EquipData data = PlayerManager.Instance.GetEquipData(equipid);
        curData = data;
        if (data != null)
        {
            icon.gameObject.SetActive(true);
            UIManager.Instance.LoadSpriteInIcon(icon, data.equipInfo.icon);
            icon.SetNativeSize();
            qualitytext.text = data.GetQualityAdd();
            lvtext.text = "Lv." + data.Level.ToString();
            UIManager.Instance.LoadSpriteInIcon(qualityImg, string.Format("quality_{0}", data.Quality));
            qualityImg.gameObject.SetActive(true);
            add?.gameObject.SetActive(false);
            // The up marker shows only when the item can level up, and the recommend marker only
            // when IsCommend is true.
            upTs?.gameObject.SetActive(data.IsCanUpLevel());
            recommend?.gameObject.SetActive(data.IsCommend());

            if (equipTypeIcon != null)
            {
                equipTypeIcon?.gameObject.SetActive(true);
                // Sprite name joins part number and colour index, e.g. part 1 and colour 2 gives
                // "type1_2".
                UIManager.Instance.LoadSpriteInIcon(equipTypeIcon, "type"+(int)data.Part+"_"+ data.GetColorIndex());
            }
        }
        else
        {
            icon.gameObject.SetActive(false);
            // An empty slot always uses the quality 3 frame and hides the level, type and markers.
            UIManager.Instance.LoadSpriteInIcon(qualityImg, string.Format("quality_{0}", 3));
            qualitytext.text = "";
            lvtext.text = "";
            add?.gameObject.SetActive(true);
            upTs?.gameObject.SetActive(false);
            equipTypeIcon?.gameObject.SetActive(false);
            recommend?.gameObject.SetActive(false);
        }
    }

}
