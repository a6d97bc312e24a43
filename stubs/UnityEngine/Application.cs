// Stand-in for UnityEngine.Application and Screen: a Linux player whose paths and screen size the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Set by the host (the game's StreamingAssets folder).</summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Set by the host (tests use a temporary folder).</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        /// <summary>From the LANG environment variable; English when unset or not known.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                string code = lang.Split('.', '@')[0].Replace('-', '_');
                switch (code.Split('_')[0].ToLowerInvariant())
                {
                    case "es": return SystemLanguage.Spanish;
                    case "pt": return SystemLanguage.Portuguese;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "ru": return SystemLanguage.Russian;
                    case "zh":
                        string region = code.Length > 3 ? code.Substring(3).ToUpperInvariant() : "";
                        return region == "TW" || region == "HK" || region == "MO" || region == "HANT"
                            ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>Set by Quit; the host ends its loop when it sees it.</summary>
        public static bool QuitRequested { get; set; }
        static bool s_QuitDone;

        /// <summary>Asks to quit; at the end of the frame (at once outside a frame) scripts get OnApplicationQuit and PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            s_QuitDone = false;
            if (!PlayerLoop.InFrame) FinishQuit();
        }

        internal static void FinishQuit()
        {
            if (!QuitRequested || s_QuitDone) return;
            s_QuitDone = true;
            Lifecycle.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    public static class Screen
    {
        /// <summary>Set by the host.</summary>
        public static int width { get; set; } = 1080;
        /// <summary>Set by the host.</summary>
        public static int height { get; set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
