/*
 * Fetches config text and offers static parsers that turn cell strings into numbers, vectors,
 * colours and collections. LoadFile picks a per-language folder, then reads the text from a server
 * URL or from a local bundle, depending on Init.Instance.ConfigLoadPath. It hands the text to the
 * callback, and the callback gets an empty string when the local asset is missing. The parsers
 * share one convention: ';' separates components, '[ ]' wraps 2D items and '( )' wraps 3D and 4D
 * items or int groups. They also use invariant-culture float parsing, so "1.5" reads the same on
 * every device locale.
 */
using System;
using System.Globalization;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class CSVLoad
{
    public static CSVLoad Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CSVLoad();
            }

            return instance;
        }
    }
    private CSVLoad() { }
    private static CSVLoad instance;

    /// <summary>
    /// Completes only through the callback. When ConfigLoadPath is neither ServerLoad nor
    /// LocalLoad, the callback is never invoked.
    /// </summary>
    public void LoadFile(string configname, Action<string> action)
    {
        // Starts as the Chinese folder, so any language not listed in the switch falls back to
        // "configcn".
        string foldername = "configcn";
        var lang = GameManager.Instance.CurrentLanguage;
        switch (lang)
        {
            case Language.English:
                foldername = "configen";
                break;
            case Language.Chinese:
                foldername = "configcn";
                break;
            case Language.ChineseTraditional:
                foldername = "configcnt";
                break;
            case Language.Portuguese:
                foldername = "configpt";
                break;
            case Language.Spanish:
                foldername = "configes";
                break;
        }
        if (Init.Instance.ConfigLoadPath == ConfigLoadPath.ServerLoad)
        {
            // For example, English with configname "buffconfig" gives fileurl +
            // "configen/buffconfig.json".
            string path = WebRequestManager.Instance.fileurl + foldername + "/" + configname + ".json";
            WebRequestManager.Instance.GetConfig(path, action);
        }
        else if (Init.Instance.ConfigLoadPath == ConfigLoadPath.LocalLoad)
        {
            BundleManager.Instance.GetConfigInBundle(foldername, configname, (TextAsset ta) =>
            {
                if (ta != null)
                {
                    Debug.Log("加载本地配置成功:" + ta.text);
                    string configArr = ta.text;
                    action?.Invoke(configArr);
                }
                else
                {
                    Debug.LogWarning("加载本地配置 获取失败  " + configname);
                    // Passes "" rather than skipping the callback, so the loaders leave their
                    // cached data alone but still signal completion.
                    action?.Invoke("");
                }
            });
        }
    }
    /// <summary>
    /// Splits the text into rows and then into cells. Rows that are exactly empty are skipped. Each
    /// row is split on both ',' and '\r', so a CRLF row "a,b\r" yields ["a", "b", ""].
    /// </summary>
    public List<string[]> ComfirmFile(string t)
    {
        List<string[]> arr = new List<string[]>();
        string[] a = GetSplite(t);
        for (int i = 0; i < a.Length; i++)
        {
            if (!getIsNullOrEmpty(a[i]))
            {
                // Turns the two-character escape backslash-n written in a cell into a real line
                // break, after the row split so it cannot create extra rows.
                string d = a[i].Replace("\\n", "\n");
                arr.Add(d.Split(new char[2] { ',', '\r' }));
            }
        }
        return arr;
    }

    private string[] GetSplite(string s)
    {
        return s.Split('\n');
    }

    #region 解析
    public static bool getIsNullOrEmpty(string s)
    {
        if (s == null || s == "")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Splits on ';' and keeps every part. A part that fails to parse becomes 0 because TryParse
    /// zeroes its out value, so "1;x;3" gives [1, 0, 3]. A null or empty string gives an empty
    /// list.
    /// </summary>
    public static List<int> GetStrToIntList(string s)
    {
        List<int> intArr = new List<int>();
        if (!string.IsNullOrEmpty(s))
        {
            var dt = s.Split(';');
            foreach (var item in dt)
            {
                Int32.TryParse(item, out int a);
                intArr.Add(a);
            }
        }
        return intArr;
    }

    /// <summary>
    /// Returns 0 for null, empty or unparsable text.
    /// </summary>
    public static int GetStrToInt(string s)
    {
        if (getIsNullOrEmpty(s)) 
        {
            return 0;
        }
        Int32.TryParse(s, out int a);
        return a;
    }

    /// <summary>
    /// Parses each ';' part as a float and drops any part whose value is 0, whether it was written
    /// as 0 or failed to parse. For example, "1;0;2.5" gives [1, 2.5].
    /// </summary>
    public static List<float> GetStrToFloatList(string s)
    {
        List<float> floatArr = new List<float>();
        var dt = s.Split(';');
        foreach (var item in dt)
        {
            float.TryParse(item, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float a);
            if (a != 0)
            {
                floatArr.Add(a);
            }
        }
        return floatArr;
    }

    /// <summary>
    /// Returns 0 for null, empty or unparsable text. AllowThousands means "1,000.5" reads as
    /// 1000.5.
    /// </summary>
    public static float GetStrToFloat(string s)
    {
        if (getIsNullOrEmpty(s))
        {
            return 0;
        }
        float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float a);
        return a;
    }

    /// <summary>
    /// Expects at least three ';' parts, and a part that fails to parse leaves its component at 0.
    /// Empty input gives Vector3.zero.
    /// </summary>
    public static Vector3 GetStrToVector3(string s)
    {
        if (getIsNullOrEmpty(s))
        {
            return Vector3.zero;
        }
        Vector3 v = new Vector3();
        var dt = s.Split(';');

        float.TryParse(dt[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.x);
        float.TryParse(dt[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.y);
        float.TryParse(dt[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.z);
        return v;
    }

    /// <summary>
    /// Same as the Vector3 parser but needs four parts, for example "1;2;3;4".
    /// </summary>
    public static Vector4 GetStrToVector4(string s)
    {
        if (getIsNullOrEmpty(s))
        {
            return Vector4.zero;
        }
        Vector4 v = new Vector4();
        var dt = s.Split(';');

        float.TryParse(dt[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.x);
        float.TryParse(dt[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.y);
        float.TryParse(dt[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.z);
        float.TryParse(dt[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.w);
        return v;
    }
    /// <summary>
    /// Needs at least two ';' parts. Empty input gives Vector2.zero.
    /// </summary>
    public static Vector2 GetStrToVector2(string s)
    {
        if (getIsNullOrEmpty(s))
        {
            return Vector2.zero;
        }
        Vector2 v = new Vector2();
        var dt = s.Split(';');

        float.TryParse(dt[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.x);
        float.TryParse(dt[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v.y);

        return v;
    }

    /// <summary>
    /// Parses each part as a float and then truncates it toward zero. For example, "2.7;-1.9"
    /// becomes (2, -1).
    /// </summary>
    public static Vector2Int GetStrToVector2Int(string s)
    {
        if (getIsNullOrEmpty(s))
        {
            return Vector2Int.zero;
        }
        Vector2Int v = new Vector2Int();
        var dt = s.Split(';');
        float x = 0;
        float y = 0;
        float.TryParse(dt[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
        float.TryParse(dt[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
        v.x = (int)x;
        v.y = (int)y;
        return v;
    }
    /// <summary>
    /// Each channel above 1 is treated as a 0–255 byte and divided by 255, and values of 1 or less
    /// are kept as fractions. For example, "255;128;0;1" gives r=1, g≈0.502, b=0, a=1. Empty input
    /// gives white, not black.
    /// </summary>
    public static Color GetStrToColor(string s)
    {
        if (getIsNullOrEmpty(s))
        {
            return Color.white;
        }
        Color c = new Color();
        var dt = s.Split(';');
        float cr = GetStrToFloat(dt[0]);
        if (cr > 1)
        {
            cr /= 255;
        }
        c.r = cr;
        float cg = GetStrToFloat(dt[1]);
        if (cg > 1)
        {
            cg /= 255;
        }
        c.g = cg;
        float cb = GetStrToFloat(dt[2]);
        if (cb > 1)
        {
            cb /= 255;
        }
        c.b = cb;
        float ca = GetStrToFloat(dt[3]);
        if (ca > 1)
        {
            ca /= 255;
        }
        c.a = ca;
        return c;
    }


    public static List<Vector2> GetStrToListVector2(string s)
    {
        List<Vector2> vectors = new List<Vector2>();
        if (string.IsNullOrEmpty(s))
        {
            return vectors;
        }
        // Splitting "[1;2][3;4]" on both brackets gives "", "1;2", "", "3;4", "". The empty pieces
        // are skipped, so two vectors result.
        var dt = s.Split('[', ']');
        for (int i = 0; i < dt.Length; i++)
        {
            if (!string.IsNullOrEmpty(dt[i]))
            {
                vectors.Add(GetStrToVector2(dt[i]));
            }
        }
        return vectors;
    }

    /// <summary>
    /// Uses the same bracket format as the Vector2 list, with each item truncated to ints by
    /// GetStrToVector2Int.
    /// </summary>
    public static List<Vector2Int> GetStrToListVector2Int(string s)
    {
        List<Vector2Int> vectors = new List<Vector2Int>();
        if (string.IsNullOrEmpty(s))
        {
            return vectors;
        }
        var dt = s.Split('[', ']');
        for (int i = 0; i < dt.Length; i++)
        {
            if (!string.IsNullOrEmpty(dt[i]))
            {
                vectors.Add(GetStrToVector2Int(dt[i]));
            }
        }
        return vectors;
    }

    public static List<Vector3> GetStrToListVector3(string s)
    {
        List<Vector3> vectors = new List<Vector3>();
        if (string.IsNullOrEmpty(s))
        {
            return vectors;
        }
        // Uses parentheses instead of brackets, so "(1;2;3)(4;5;6)" yields two Vector3 values.
        var dt = s.Split('(', ')');
        for (int i = 0; i < dt.Length; i++)
        {
            if (!string.IsNullOrEmpty(dt[i]))
            {
                vectors.Add(GetStrToVector3(dt[i]));
            }
        }
        return vectors;
    }

    /// <summary>
    /// Uses the parenthesis format with four parts per item.
    /// </summary>
    public static List<Vector4> GetStrToListVector4(string s)
    {
        List<Vector4> vectors = new List<Vector4>();
        if (string.IsNullOrEmpty(s))
        {
            return vectors;
        }
        var dt = s.Split('(', ')');
        for (int i = 0; i < dt.Length; i++)
        {
            if (!string.IsNullOrEmpty(dt[i]))
            {
                vectors.Add(GetStrToVector4(dt[i]));
            }
        }
        return vectors;
    }

    /// <summary>
    /// Each parenthesised group becomes its own int list, so "(1;2)(3)" gives [[1, 2], [3]].
    /// </summary>
    public static List<List<int>> GetStrToListInList(string s)
    {
        List<List<int>> da = new List<List<int>>();
        if (string.IsNullOrEmpty(s))
        {
            return da;
        }
        var dt = s.Split('(', ')');
        for (int i = 0; i < dt.Length; i++)
        {
            if (!string.IsNullOrEmpty(dt[i]))
            {
                da.Add(GetStrToIntList(dt[i]));
            }
        }
        return da;
    }

    /// <summary>
    /// Reads "[key;value]" pairs, so "[1;5][2;7]" gives {1: 5, 2: 7}. Fractional parts are
    /// truncated, and a repeated key makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<int, int> GetStrToDic(string s)
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        if (string.IsNullOrEmpty(s))
        {
            return dic;
        }
        var dt = s.Split('[', ']');
        for (int i = 0; i < dt.Length; i++)
        {
            if (!string.IsNullOrEmpty(dt[i]))
            {
                var vector2Int = GetStrToVector2Int(dt[i]);
                dic.Add(vector2Int.x, vector2Int.y);
            }
        }
        return dic;
    }

    /// <summary>
    /// Turns every '+' into a line break, for multi-line text stored in a single cell.
    /// </summary>
    public static string GetAddExchange(string s) 
    {
        string str = s.Replace('+', '\n');
        return str;
    }
    /// <summary>
    /// Only "0", null and empty count as false. Any other text, including "false", gives true.
    /// </summary>
    public static bool GetStrToBool(string s) 
    {
        if (s == "0" || string.IsNullOrEmpty(s))
        {
            return false;
        }
        else 
        {
            return true;
        }
    }

    #endregion

    /// <summary>
    /// Drops the static instance, so the next Instance access builds a new loader.
    /// </summary>
    public void Dispose()
    {
        instance = null;
    }

}
