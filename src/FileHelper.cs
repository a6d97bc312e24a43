using System.IO;
using LitJson;

/// <summary>
/// One entry of a hot-update file list.
/// </summary>
public class FileVersionInfo
{
    public string BundleFile;   // bundle path relative to the resource folder
    public string MD5;
    public long Size;   // bytes
}

public static class FileHelper
{
    /// <summary>
    /// The file's text, or an empty string when there is no such file.
    /// </summary>
    public static string ReadFileToString(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    public static void WriteFileToString(string path, string content)
    {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllText(path, content);
    }
}

public static class JsonHelper
{
    public static T FromJson<T>(string json)
    {
        return JsonMapper.ToObject<T>(json);
    }

    public static string ToJson(object obj)
    {
        return JsonMapper.ToJson(obj);
    }
}
