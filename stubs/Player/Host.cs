// Stand-in for the Unity player: lays out the first scene, runs frames and carries out typed commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    public static string RepoRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>Sets the paths and screen, builds the scene objects the game looks up, and adds Init.</summary>
    public static Init Boot(string dataDir, string resUrl = null, string configUrl = null)
    {
        // Unity sets both paths itself and they are read-only there; here they are assigned, with
        // streaming assets under the folder RepoRoot finds.
        Application.streamingAssetsPath = Path.Combine(RepoRoot(), "StreamingAssets");
        Application.persistentDataPath = dataDir;
        // The screen is always 1080 by 1920, whatever display runs it, where a Unity player takes
        // its size from the device.
        Screen.SetResolution(1080, 1920, true);

        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        var camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 9.6f;
        cam.transform.position = new Vector3(0, 0, -10);

        // The canvas draws in screen pixels through its own camera.
        var uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 960;
        uiCamera.transform.position = new Vector3(540, 960, -10);
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>().worldCamera = uiCamera;
        var root = canvas.AddComponent<RectTransform>();
        root.sizeDelta = new Vector2(1080, 1920);
        root.position = new Vector3(540, 960, 0);
        foreach (string layer in new[] { "Back", "UI", "DragLayer", "Tip", "TopUI" })
        {
            var child = new GameObject(layer);
            var rt = child.AddComponent<RectTransform>();
            rt.SetParent(canvas.transform, false);
            rt.sizeDelta = new Vector2(1080, 1920);
        }
        new GameObject("Main").AddComponent<Main_C>();

        var initObject = new GameObject("Init");
        initObject.SetActive(false);
        Init init = initObject.AddComponent<Init>();
        ServerConfig.ResUrlOverride = resUrl;
        ServerConfig.ConfigUrlOverride = configUrl;
        if (resUrl != null) init.ResLoadPath = ResLoadPath.netload;
        if (configUrl != null) init.ConfigLoadPath = ConfigLoadPath.ServerLoad;
        initObject.SetActive(true);
        return init;
    }

    /// <summary>Carries out one typed command; false when the program should end.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        string[] parts = Split(line);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
        switch (parts[0])
        {
            case "wait":
                Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "click":
                GameObject target = FindNth(parts[1]);
                if (target == null) output.WriteLine("no active object at " + parts[1]);
                else if (!EventSystem.Click(target)) output.WriteLine("nothing to click at " + parts[1]);
                Wait(PlayerLoop.Step);
                break;
            case "drag":
                float[] p = parts.Skip(1).Take(4).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                break;
            case "show":
                output.Write(Show(parts.Length > 1 ? parts[1] : null));
                break;
            case "menu":
                output.WriteLine(Menu(parts[1], parts[2], parts[3]));
                break;
            case "select":
                Dropdown dropdown = FindNth(parts[1])?.GetComponent<Dropdown>();
                if (dropdown == null) output.WriteLine("no active dropdown at " + parts[1]);
                else dropdown.value = int.Parse(parts[2]);
                Wait(PlayerLoop.Step);
                break;
            case "seed":
                UnityEngine.Random.InitState(int.Parse(parts[1]));
                break;
            case "quit":
                Application.Quit();
                return false;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
        return !Application.QuitRequested;
    }

    /// <summary>GameObject.Find, where a segment "name#N" takes the N-th active child of that name (cloned list tiles).</summary>
    static GameObject FindNth(string path)
    {
        int hash = path.LastIndexOf('#'), slash = path.LastIndexOf('/', Math.Max(hash, 0)), end = hash < 0 ? -1 : path.IndexOf('/', hash);
        if (hash < 0 || slash < 0 || !int.TryParse(end < 0 ? path.Substring(hash + 1) : path.Substring(hash + 1, end - hash - 1), out int n)) return GameObject.Find(path);
        Transform parent = GameObject.Find(path.Substring(0, slash))?.transform;
        for (int i = 0; parent != null && i < parent.childCount; i++)
        {
            GameObject c = parent.GetChild(i).gameObject;
            if (c.name == path.Substring(slash + 1, hash - slash - 1) && c.activeInHierarchy && --n == 0) return end < 0 ? c : c.transform.Find(path.Substring(end + 1))?.gameObject;
        }
        return null;
    }

    public static void Wait(float seconds)
    {
        // Time advances in whole fixed steps, not real time, and at least one frame runs. For
        // example, a wait of 0 runs one frame, and a wait of 2.5 steps runs three frames.
        int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / PlayerLoop.Step));
        for (int i = 0; i < frames && !Application.QuitRequested; i++) PlayerLoop.Frame();
    }

    /// <summary>Presses at one screen point and releases at the other over a few frames.</summary>
    public static void Drag(Vector2 from, Vector2 to, int steps = 6)
    {
        Input.SetMouse(from, true);
        EventSystem.PointerDown(from);
        PlayerLoop.Frame();
        for (int i = 1; i <= steps; i++)
        {
            Vector2 at = Vector2.Lerp(from, to, i / (float)steps);
            Input.SetMouse(at, true);
            EventSystem.PointerMove(at);
            PlayerLoop.Frame();
        }
        Input.SetMouse(to, false);
        EventSystem.PointerUp(to);
        PlayerLoop.Frame();
        PlayerLoop.Frame();
    }

    /// <summary>Prints the active hierarchy under a path: names, texts, toggle/slider/button state, sprites.</summary>
    public static string Show(string path)
    {
        var sb = new StringBuilder();
        if (string.IsNullOrEmpty(path))
        {
            foreach (var root in GameObject.SceneRoots()) Print(root.transform, 0, sb);
        }
        else
        {
            GameObject go = FindNth(path);
            if (go == null) sb.AppendLine("no active object at " + path);
            else Print(go.transform, 0, sb);
        }
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return;
        sb.Append(' ', depth * 2).Append(t.name);
        var text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
        var slider = t.GetComponent<Slider>();
        if (slider != null) sb.Append(" [slider ").Append(slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
        var button = t.GetComponent<Button>();
        if (button != null) sb.Append(button.interactable ? " [button]" : " [button off]");
        var image = t.GetComponent<Image>();
        if (image != null && image.sprite != null) sb.Append(" <").Append(image.sprite.name).Append('>');
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, sb);
    }

    /// <summary>Runs a [ContextMenu] method of a component, as the editor does.</summary>
    static string Menu(string path, string component, string menuName)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) return "no active object at " + path;
        var comp = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == component);
        if (comp == null) return "no " + component + " at " + path;
        var method = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == menuName);
        if (method == null) return "no menu \"" + menuName + "\" on " + component;
        method.Invoke(comp, null);
        PlayerLoop.Frame();
        return "ran " + menuName;
    }

    static string[] Split(string line)
    {
        var parts = new System.Collections.Generic.List<string>();
        var sb = new StringBuilder();
        bool quoted = false;
        foreach (char ch in line.Trim())
        {
            if (ch == '"') { quoted = !quoted; continue; }
            if (ch == ' ' && !quoted) { if (sb.Length > 0) { parts.Add(sb.ToString()); sb.Clear(); } continue; }
            sb.Append(ch);
        }
        if (sb.Length > 0) parts.Add(sb.ToString());
        return parts.ToArray();
    }
}
