/*
 * Shows a purchase result panel that names an item and the amount received. ShowUI opens it on the
 * top layer and reuses or attaches this controller. OnInit then stores the id and calls
 * UpdateInfo, which looks that id up in the item config and fills the title, name, count and icon.
 * Awake caches those references and wires the close button before OnInit runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using XGame;

public class BuySucTipUI_C : BaseUI_C
{

    private int storeid;

    private Text nametext;
    private Text numtext;
    private Text slidertext;
    private Image icon;
    private Text title;

    public static string prefabPath = "BuySucTipUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI(int storeid,int num)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            var uiCtrl = ui.GetComponent<BuySucTipUI_C>();
            if (uiCtrl == null)
            {
                uiCtrl = ui.AddComponent<BuySucTipUI_C>();
            }
            uiCtrl.OnInit(storeid, num);
        }, uiLayer.topui);
    }
    private void OnInit(int storeid, int num)
    {
        this.storeid = storeid;
        UpdateInfo(num);
    }
    private void Awake()
    {
        base.Awake();
        Transform closeTrans = transform.Find("closebutton");


        closeTrans.GetComponent<Button>().onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });
        title = transform.Find("content").GetComponent<Text>();
        nametext = transform.Find("Item/name").GetComponent<Text>();
        numtext = transform.Find("Item/num").GetComponent<Text>();
        slidertext = transform.Find("Item/exp").GetComponent<Text>();
        icon = transform.Find("Item/icon").GetComponent<Image>();
    }
    private void UpdateInfo(int num)
    {
        var itemInfo = ItemConfig.Instance.GetInfo(storeid);
        // If the id has no item config, every field keeps whatever the previous call set.
        if (itemInfo != null)
        {
            title.text = TextConfig.Instance.GetText("text_27",itemInfo.name);
            // For example, a num of 3 shows x3. The experience label is emptied because this panel
            // shows no progress.
            numtext.text = "x" + num;
            nametext.text = itemInfo.name;
            slidertext.text = "";
            // Items with no icon name hide the icon object rather than showing a sprite left from
            // an earlier call.
            if (!string.IsNullOrEmpty(itemInfo.icon))
            {
                icon.gameObject.SetActive(true);
                UIManager.Instance.LoadSpriteInIcon(icon, itemInfo.icon);
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
           
        }
    }
}
