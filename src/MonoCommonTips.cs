using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tip that needs no bundle, for failures while bundles load: a title, a text and two buttons
/// built by code on the Canvas's Tip layer. Either button closes it.
/// </summary>
public static class MonoCommonTips
{
    public static void ShowUI(string title, string content, Action sure, Action cancel)
    {
        Debug.LogWarning(title + "\n" + content);
        GameObject layer = GameObject.Find("Canvas/Tip");
        GameObject root = new GameObject("MonoCommonTips");
        root.transform.SetParent(layer != null ? layer.transform : null, false);
        AddText(root, "title", title);
        AddText(root, "content", content);
        AddButton(root, "sure", sure);
        AddButton(root, "cancel", cancel);
    }

    private static Text AddText(GameObject root, string name, string text)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(root.transform, false);
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    private static void AddButton(GameObject root, string name, Action action)
    {
        Button button = AddText(root, name, name).gameObject.AddComponent<Button>();
        button.onClick.AddListener(() =>
        {
            GameObject.Destroy(root);
            action?.Invoke();
        });
    }
}
