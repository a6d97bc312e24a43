/*
 * Floating toast messages. ShowUI loads the panel asynchronously and, once it exists, resolves the
 * text id with its arguments through TextConfig, falling back to the raw id when nothing comes
 * back. Each message clones a hidden template row, leaves it in place for half a second, slides it
 * up and destroys it. A count of live clones closes the panel when the last toast finishes, so
 * overlapping toasts share one panel.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommonTips_C : BaseUI_C
{
    public static string prefabPath = "CommonTips";

    private List<string> textcontent;
    private TimeCalculationInfo updatetime;

    GameObject baseItem;
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath, false);
    }
    public static void ShowUI(string textid, params object[] args)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            CommonTips_C t = ui.GetComponent<CommonTips_C>();
            if (t == null)
                t = ui.AddComponent<CommonTips_C>();
            t.OnInit(textid, args);
        }, uiLayer.tip, "uiprefob");
    }

    private void OnInit(string textid, params object[] args)
    {
        string content = TextConfig.Instance.GetText(textid, args);
        if (string.IsNullOrEmpty(content))
        {
            content = textid;
        }
        CreateTips(content);
    }
    private void Awake()
    {
        base.Awake();
        textcontent = new List<string>();
        // The template stays disabled, and only its clones under the same parent are seen.
        baseItem = base.transform.Find("back").gameObject;
        baseItem.SetActive(false);
        showCount = 0;
    }
    int showCount=0;
    void CreateTips(string content)
    {
        showCount++;
        var item = GameObject.Instantiate(baseItem, baseItem.transform.parent);
        if (item != null)
        {
            item.SetActive(true);
            Vector3 pos = item.transform.localPosition;
            pos.y += 100;
            item.transform.Find("content").GetComponent<Text>().text = content;
            // After a 0.5 s delay the clone moves over 0.3 s to 100 units above its start. With
            // two toasts started close together the count goes to 2, then to 1 when the first
            // ends, so the panel stays, then to 0 when the second ends, which closes it.
            item.transform.DOLocalMoveY(pos.y, 0.3f, false).SetDelay(0.5f).OnComplete(delegate () {
                GameObject.Destroy(item);
                item = null;
                showCount--;
                if(showCount<=0)
                    CloseUI();
            });
        }
    }
    void UpdateText(string content)
    {
        if (updatetime == null)
        {
            updatetime = new TimeCalculationInfo();
        }

        if (updatetime != null)
        {
            updatetime.SetInfo(0, 2000, delegate (int id)
            {
                textcontent.RemoveAt(0);
                if (textcontent.Count > 0)
                {
                    UpdateText(textcontent[0]);
                }
                else
                {
                    CloseUI();
                }
            }, null, false);
        }
    }

}
