/*
 * Displays one reward slot. Awake caches the child widgets and forwards button clicks to
 * buttonCall, which SetInfo replaces only when given a non-null callback. SetInfo fills the count
 * label, loads the icon and quality frame according to the reward type, then scales the icon down
 * to fit inside a square bound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AwardItemUI : MonoBehaviour
{
    public Image quility;
    public Image icon;
    public Text num;
    public Button button;
    /// <summary>
    /// Invoked by the click listener added in Awake, so it can be swapped after setup without
    /// rewiring the button.
    /// </summary>
    public Action buttonCall;
    private void Awake()
    {
        quility = transform.Find("Quility").GetComponent<Image>();
        icon = transform.Find("Icon").GetComponent<Image>();
        num = transform.Find("Num").GetComponent<Text>();
        button = transform.GetComponent<Button>();
        button?.onClick.AddListener(()=>
        {
            buttonCall?.Invoke();
        });
    }

    public void SetInfo(AwardItem itemData,Action btnCall = null,int board = 90)
    {
        if (btnCall != null)
        {
            buttonCall = btnCall;
        }
        
        // A count of zero leaves the label blank instead of showing "0".
        num.text = itemData.itemNum == 0 ? "" : MYFunc.Instance.GetLifeText(itemData.itemNum);
        // Frame used for type 1 and for any type other than 2 or 10.
        string bgIndex = "quality_3";

        if (itemData.type == 1)
        {
            string icnName = ItemConfig.Instance.GetInfo(itemData.itemId).icon;
            BundleManager.Instance.LoadSpriteInBundle("icon",icnName,(s) =>
            {
                icon.sprite = s;
            });
        }
        else if (itemData.type == 2)
        {
            EquipInfo data = EquipConfig.Instance.GetInfo(itemData.itemId);
            string icnName = data.icon;
            BundleManager.Instance.LoadSpriteInBundle("icon", icnName, (s) =>
            {
                icon.sprite = s;
            });
            // An item quality of 0 means "use the configured equipment quality".
            int quality = itemData.itemQuility == 0 ? data.quality : itemData.itemQuility;
            bgIndex = $"quality_{quality}";
        }
        else if (itemData.type == 10)
        {
            SoldierDataStruct data = SoldierConfig.Instance.GetItem(itemData.itemId);
            if (data != null)
            {
                UIManager.Instance.LoadSpriteInIcon(icon, data.icon);
                // Soldier quality is offset by one for the frame name, so quality 2 loads
                // "quality_3".
                bgIndex = $"quality_{data.quality + 1}";
            }
        }
        
        icon.SetNativeSize();
        float w = icon.rectTransform.sizeDelta.x;
        float h = icon.rectTransform.sizeDelta.y;
        float ratio = 1;
        // This only ever shrinks the icon. With board 100 and a 200x120 icon, ratio is 100/200 =
        // 0.5. An 80x60 icon keeps scale 1.
        if(w >= board || h >= board)
        {
            ratio = board / Mathf.Max(w, h);            
        }
        icon.rectTransform.localScale = new Vector3(ratio, ratio, ratio);
        UIManager.Instance.LoadSpriteInIcon(quility, bgIndex);
    }
}
