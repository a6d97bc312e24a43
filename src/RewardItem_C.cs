/*
 * Renders one reward entry with a name, an "x"-prefixed count formatted by GetLifeText, an icon
 * shrunk to fit 90 units, and a background chosen by quality. Disabling the entry resets all of
 * these.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItem_C : BaseUI_C {
    protected Text num;
    protected Text nameText;
    protected Image icon;
    protected Image bg;
    protected RectTransform rectTransform;
    void Awake() {
        base.Awake();
        num = transform.Find("num").GetComponent<Text>();
        nameText = transform.Find("name").GetComponent<Text>();
        icon = transform.Find("mask/icon").GetComponent<Image>();
        bg = transform.Find("bg").GetComponent<Image>();
        rectTransform = icon.transform.GetComponent<RectTransform>();
    }

    void OnDisable() {
        base.OnDisable();
        clearRender();
    }

    public void setData(string name, int num, Sprite s,int qulity) {
       
        nameText.text = name;
        this.num.text = "x" + MYFunc.Instance.GetLifeText(num);

        if (s == null) {
            icon.gameObject.SetActive(false);
        }
        else {
            icon.gameObject.SetActive(true);
            icon.sprite = s;
            icon.SetNativeSize();
            var sizeX = icon.rectTransform.sizeDelta.x;
            var sizeY = icon.rectTransform.sizeDelta.y;;
            var scale = 1f;
            // The native size is scaled down by its larger side. A 180×120 sprite gets 90/180 =
            // 0.5, while a 60×60 sprite keeps a scale of 1.
            if (sizeX >= 90 || sizeY >= 90) {
                scale = 90 /Mathf.Max(sizeX, sizeY);
            }
            icon.rectTransform.localScale = new Vector3(scale, scale, scale);
        }
        // A quality of 2 gives "quality_2". Zero or a negative quality falls back to "quality_3",
        // the same sprite clearRender uses.
        string bgName = qulity>0?string.Format("quality_{0}", qulity):"quality_3";
        UIManager.Instance.LoadSpriteInIcon(bg, bgName);
    }

    protected void clearRender() {
        num.text = "";
        nameText.text = "";
        icon.sprite = null;
        icon.gameObject.SetActive(false);
        UIManager.Instance.LoadSpriteInIcon(bg, "quality_3");
    }
}
