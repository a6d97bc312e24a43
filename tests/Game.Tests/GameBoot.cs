using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Boots the game the way the Player does, from a fresh state, and drives it with the Player's commands.</summary>
public static class GameBoot
{
    public static string DataDir;

    /// <summary>Clears the game's static singletons and the scene, then boots with an empty save into the main menu.</summary>
    public static void Fresh(string resUrl = null, string configUrl = null, float seconds = 20, Action<string> seed = null)
    {
        PlayerLoop.Reset();
        ClearStatics();
        PlayerPrefs.Reset();
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        seed?.Invoke(DataDir);
        PlayerLoop.Install();
        Host.Boot(DataDir, resUrl, configUrl);
        Host.Wait(seconds);
    }

    /// <summary>Boots again on the same save, as a second start of the program.</summary>
    public static void Restart(float seconds = 20, string resUrl = null)
    {
        End();
        Host.Boot(DataDir, resUrl);
        Host.Wait(seconds);
    }

    /// <summary>Ends the booted game and clears its statics, so the tests that follow start clean.</summary>
    public static void End()
    {
        Application.Quit();
        PlayerLoop.Reset();
        ClearStatics();
        PlayerPrefs.Reset();
    }

    public static void Run(params string[] commands)
    {
        foreach (string c in commands) Host.Execute(c, Console.Out);
    }

    public static string Text(string path) => GameObject.Find(path)?.GetComponent<Text>()?.text;

    static void ClearStatics()
    {
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral || f.FieldType == typeof(string)) continue;
                // Flags left set (a guide still running) go back to their defaults.
                if (f.FieldType.IsValueType) { if (!f.IsInitOnly) f.SetValue(null, Activator.CreateInstance(f.FieldType)); continue; }
                // Collections are emptied (a field initializer does not run again), arrays kept, other references dropped.
                object v = f.GetValue(null);
                if (v is IDictionary d) d.Clear();
                else if (v is IList l && !(v is Array)) l.Clear();
                else if (!f.IsInitOnly && !(v is Array)) f.SetValue(null, null);
            }
        }
    }
}
