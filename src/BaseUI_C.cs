/*
 * Base for UI panels that localize their labels. On wake it records every child Text whose
 * authored string contains "text", treating that string as a key, fills each label from
 * TextConfig, and fills them again whenever the UpdateText event fires. The subscription made in
 * Awake is removed in OnDestroy, so subclasses that define their own Awake or OnDestroy call the
 * base versions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseUI_C : MonoBehaviour
{
    protected bool isDestroy = false;
    public void OnInit(params object[] args)
    {

    }
    private Dictionary<Text, string> changeTextDic;
    protected virtual void Awake()
    {
        isDestroy = false;
        if (changeTextDic == null)
        {
            changeTextDic = new Dictionary<Text, string>();
        }
        // The true argument includes inactive children, so labels on hidden objects are localized
        // too.
        Text[] texts = GetComponentsInChildren<Text>(true);
        for (int i = 0; i < texts.Length; i++)
        {
            string txt = texts[i].text;
            if (txt.IndexOf("text") != -1)
            {
                changeTextDic.Add(texts[i], txt);
            }
        }
        UpdateText();
        EventManager.Instance.AddAction(EventEnum.UpdateText, GetValue);

    }

    private void GetValue(EventEnum eventtype, params object[] value)
    {
        if (eventtype == EventEnum.UpdateText)
        {
            UpdateText();
        }
    }

    public void UpdateText()
    {
        foreach (var item in changeTextDic)
        {
            // A destroyed Text compares equal to null in Unity, so labels removed since Awake are
            // skipped.
            if (item.Key != null)
            {
                item.Key.text = TextConfig.Instance.GetText(item.Value);
                ContentSizeFitter resize = item.Key.gameObject.GetComponent<ContentSizeFitter>();
                if (resize != null)
                {
                    resize.SetLayoutHorizontal();
                }
            }
        }
    }
    protected virtual void Start()
    {

    }
    protected virtual void OnEnable()
    {

    }
    protected virtual void OnDisable()
    {

    }

    protected virtual void OnDestroy()
    {
        isDestroy = true;
        EventManager.Instance.RemoveAction(EventEnum.UpdateText, GetValue);
    }

}
