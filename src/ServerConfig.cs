using System.IO;
using LitJson;

/// <summary>
/// Server addresses as read from StreamingAssets/serverconfig.json. Relative entries are folders under
/// StreamingAssets; every address ends with '/'.
/// </summary>
public class ServerInfo
{
    public string serverUrl = "http://127.0.0.1/";  // game server API
    public string configUrl = "";   // config server (ServerLoad)
    public string resUrlPath = "";  // resource server (hot update)
}

/// <summary>
/// Game server, config server and resource server addresses, and the version files of the hot update.
/// </summary>
public class ServerConfig
{
    private const string SettingsFile = "serverconfig.json";
    private const string VersionFile = "version.txt";
    private const string FileListFile = "filelist.json";

    private static ServerConfig instance;
    public static ServerConfig Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ServerConfig();
            }
            return instance;
        }
    }

    /// <summary>
    /// Set by the host to point the config server or the resource server elsewhere.
    /// </summary>
    public static string ConfigUrlOverride;
    public static string ResUrlOverride;

    private ServerInfo info;

    private ServerConfig()
    {
        string json = FileHelper.ReadFileToString(Path.Combine(PathHelper.AppResPath, SettingsFile));
        info = string.IsNullOrEmpty(json) ? new ServerInfo() : JsonMapper.ToObject<ServerInfo>(json);
    }

    // Relative entries are resolved on each call, against the current StreamingAssets folder.
    private static string ToBase(string url)
    {
        url = url ?? "";
        if (!url.Contains("://") && !Path.IsPathRooted(url))
        {
            url = Path.Combine(PathHelper.AppResPath, url);
        }
        return url.EndsWith("/") ? url : url + "/";
    }

    public string GetServerUrl()
    {
        return ToBase(info.serverUrl);
    }

    public string GetConfigUrl()
    {
        return ToBase(ConfigUrlOverride ?? info.configUrl);
    }

    public ServerInfo GetServerInfo()
    {
        return new ServerInfo { serverUrl = GetServerUrl(), configUrl = GetConfigUrl(), resUrlPath = ToBase(ResUrlOverride ?? info.resUrlPath) };
    }

    //version text on the resource server
    public string GetDownVerPath()
    {
        return GetServerInfo().resUrlPath + VersionFile;
    }

    //file list on the resource server
    public string GetFileVerNetUrl()
    {
        return GetServerInfo().resUrlPath + FileListFile;
    }

    //version of the downloaded files
    public string GetLocalVerPath()
    {
        return Path.Combine(PathHelper.persistentDataPath, VersionFile);
    }

    //file list of the downloaded files
    public string GetFileVerLocalUrl()
    {
        return Path.Combine(PathHelper.persistentDataPath, FileListFile);
    }

    //file list shipped with the app
    public string GetFileVerStreamUrl()
    {
        return Path.Combine(PathHelper.AppResPath, FileListFile);
    }

    public void Dispose()
    {
        instance = null;
    }
}
