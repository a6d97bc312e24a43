/*
 * Boot loading screen that brings downloaded assets up to date and then hands off to
 * GameManager.InitGame. When enabled it either starts the game at once or first fetches the server
 * version string. If that string differs from the stored one, it compares the server manifest with
 * the local one by bundle name and MD5, downloads the changes into persistent storage and, only
 * when all succeed, stores the new version and manifest. Failed URLs are collected for the final
 * analytics report. LoadPreAsset later loads a bundle list one bundle at a time on the same
 * progress bar, while a coroutine changes the gameplay tip every 1.5 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using XGame;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoadingUI_C : BaseUI_C
{
    public static string prefabPath = "loading/loadingui";

    /// <summary>
    /// Static handle to the live loading screen, set in Awake and cleared in OnDestroy.
    /// </summary>
    public static LoadingUI_C instance;

    private Slider processslider;
    private Text processText;
    private Text version;
    private Text prepartip;
    /// <summary>
    /// CheckResVer fills _netVer and _localVerPath, and CheckRes or DownRes write them out later,
    /// so those must run after it.
    /// </summary>
    private string _netVer;
    private string _localVerPath;
    /// <summary>
    /// URLs that failed or were rejected. DoReport turns a non-empty list into network_error 1 and
    /// then clears it.
    /// </summary>
    private List<string> _errorAssets;

    private List<GameObject> tipsIcons;
    private Text tipsTxt;
    private List<string> tipsTxtList;
    private DateTime dTime;
    /// <summary>
    /// Tip indices not yet shown in the current round of LoopTips.
    /// </summary>
    private List<int> temp;

    private void Awake()
    {
        base.Awake();
        instance = this;
        processslider = this.transform.Find("Process").GetComponent<Slider>();
        var tran = this.transform.Find("ShowText");
        processText = tran.GetComponent<Text>();
        version = this.transform.Find("version").GetComponent<Text>();
        prepartip = this.transform.Find("prepartip").GetComponent<Text>();
        _errorAssets = new List<string>();
        tipsIcons = new List<GameObject>();
        // Five icon objects, tips/icon1 to tips/icon5, are looked up. LoopTips uses the same index
        // into tipsTxtList, so each language case below adds five tips.
        for (int i = 1; i <= 5; i++)
        {
            GameObject go = this.transform.Find(string.Format("tips/icon{0}", i)).gameObject;
            go.SetActive(false);
            tipsIcons.Add(go);
        }
        tipsTxt = this.transform.Find("tips/txt").GetComponent<Text>();
        tipsTxt.text = "";
        tipsTxtList = new List<string>();
    }

    private void OnEnable()
    {
        base.OnEnable();
        version.text = "";
        // In resload mode the version check is skipped and InitGame is called at once; otherwise
        // the version check chain runs first.
        if (Init.Instance.ResLoadPath == ResLoadPath.resload)
        {
            ToLoadRes();
        }
        else
        {
            CopyToLocal();
        }
        // Sets the preparing label and five tips for the current language; Spanish and Portuguese
        // reuse the English label.
        switch (GameManager.Instance.CurrentLanguage)
        {
            case Language.ChineseTraditional:
                prepartip.text = "準備資源中...";
                tipsTxtList.Add("奧術飛彈可以追蹤任意位置的敵人");
                tipsTxtList.Add("寒冰升級後可以凍結敵人");
                tipsTxtList.Add("火焰升級後可以使敵人持續燃燒");
                tipsTxtList.Add("激光升級後可以貫穿整列");
                tipsTxtList.Add("彈射可以對敵人造成多次傷害");
                break;
            case Language.English:
                prepartip.text = "In preparing resources...";
                tipsTxtList.Add("Arcane missiles can track enemies at any location");
                tipsTxtList.Add("Ice can be upgraded to freeze enemies");
                tipsTxtList.Add("The fire can be upgraded to keep enemies burning");
                tipsTxtList.Add("The laser can be upgraded to penetrate the entire column");
                tipsTxtList.Add("The ricochet can cause multiple damage to the enemy");
                break;
            case Language.Chinese:
                prepartip.text = "准备资源中……";
                tipsTxtList.Add("奥术飞弹可以追踪任意位置的敌人");
                tipsTxtList.Add("寒冰升级后可以冻结敌人");
                tipsTxtList.Add("火焰升级后可以使敌人持续燃烧");
                tipsTxtList.Add("激光升级后可以贯穿整列");
                tipsTxtList.Add("弹射可以对敌人造成多次伤害");
                break;
            case Language.Spanish:
                prepartip.text = "In preparing resources...";
                tipsTxtList.Add("Los misiles arcanos pueden rastrear enemigos en cualquier lugar.");
                tipsTxtList.Add("El hielo se puede mejorar para congelar a los enemigos.");
                tipsTxtList.Add("El fuego se puede mejorar para mantener a los enemigos ardiendo.");
                tipsTxtList.Add("El láser se puede actualizar para penetrar toda la columna.");
                tipsTxtList.Add("El rebote puede causar múltiples daños al enemigo.");
                break;
            case Language.Portuguese:
                prepartip.text = "In preparing resources...";
                tipsTxtList.Add("Mísseis Arcanos podem rastrear inimigos em qualquer local");
                tipsTxtList.Add("O gelo pode ser atualizado para congelar os inimigos");
                tipsTxtList.Add("O fogo pode ser atualizado para manter os inimigos queimando");
                tipsTxtList.Add("O laser pode ser atualizado para penetrar em toda a coluna");
                tipsTxtList.Add("O ricochete pode causar múltiplos danos ao inimigo");
                break;
        }
        // Start time for the load_time value that DoReport sends.
        dTime = System.DateTime.Now;
        SDKManager.Instance.ReportEvent("load", "firstframe", 1);
        StartCoroutine(LoopTips());
    }

    protected IEnumerator LoopTips()
    {
        if (temp == null)
        {
            temp = new List<int>();
        }
        while (true)
        {
            // The list is refilled with every icon index when a round runs out, so all five tips
            // appear once in random order before any repeats.
            if (temp.Count == 0)
            {
                for (int k = tipsIcons.Count - 1; k >= 0; k--)
                {
                    temp.Add(k);
                }
            }
            // The int overload of Range excludes its upper bound, so index is always a valid
            // position in temp; with three entries left it is 0, 1 or 2.
            int index = UnityEngine.Random.Range(0, temp.Count);
            int step = temp[index];
            temp.RemoveAt(index);
            tipsTxt.text = tipsTxtList[step];
            for (int j = tipsIcons.Count - 1; j >= 0; j--)
            {
                // Only the icon that matches the shown tip stays active.
                tipsIcons[j].SetActive(j == step);
            }
            yield return new WaitForSeconds(1.5f);
        }
    }

    void CopyToLocal()
    {
        CheckResVer();
    }

    //用下载的文件复写本地文件
    void DownWithLocal()
    {
        string localfilePath = ServerConfig.Instance.GetFileVerStreamUrl();
        WebRequestDownInfo down = new WebRequestDownInfo();
        StartCoroutine(down.Down(localfilePath, (downinfo) =>
        {
            Debug.Log(downinfo.text);
            List<FileVersionInfo> localfileVersionList = JsonHelper.FromJson<List<FileVersionInfo>>(downinfo.text);
            UpdateLocalFile(localfileVersionList);
        }, (process) =>
        {

        }, () =>
        {
        }));
    }

    void UpdateLocalFile(List<FileVersionInfo> localfileVersionList)
    {
        int filenum = 0;
        for (int i = 0; i < localfileVersionList.Count; i++)
        {
            FileVersionInfo info = localfileVersionList[i];
            string downurl = Path.Combine(PathHelper.AppResPath, info.BundleFile);
            string localpath = Path.Combine(PathHelper.persistentDataPath, PathHelper.NetResUrl + info.BundleFile);
            if (!IsUnderResFolder(localpath))
            {
                Debug.Log("资源下载报错" + downurl);
                _errorAssets.Add(downurl);
                continue;
            }
            WebRequestDownInfo down = new WebRequestDownInfo();
            StartCoroutine(down.DownFile(downurl, localpath, (downinfo) =>
            {
                filenum++;
                if (filenum >= localfileVersionList.Count)
                {
                    //全部完成
                    Debug.Log("下载完成");
                    //写入本地总版本信息
                    FileHelper.WriteFileToString(ServerConfig.Instance.GetFileVerLocalUrl(), JsonHelper.ToJson(localfileVersionList));
                    CheckResVer();
                }
            }, (process) =>
            {

            }, () =>
            {
                Debug.Log("资源下载报错" + downurl);
                _errorAssets.Add(downurl);
            }));
        }
    }
    //检测下载服务器版本信息
    void CheckResVer()
    {
        // Fetches the server version text and compares it as a whole string with the stored one.
        // Any difference, not only a higher number, leads to the manifest check, while equal
        // strings go straight to loading.
        string downVerpath = ServerConfig.Instance.GetDownVerPath();
        WebRequestDownInfo down = new WebRequestDownInfo();
        StartCoroutine(down.Down(downVerpath, (downinfo) =>
        {
            Debug.Log(downinfo.text);
            _netVer = downinfo.text;
            string localvrPath = ServerConfig.Instance.GetLocalVerPath();
            string localver = FileHelper.ReadFileToString(localvrPath);
            _localVerPath = localvrPath;
            if (downinfo.text != localver)
            {
                //重新检查资源是否需要下载
                version.text = "ver:" + downinfo.text;
                PlayerManager.Instance.version = downinfo.text;
                CheckRes();
            }
            else
            {
                version.text = "ver:" + localver;
                PlayerManager.Instance.version = localver;
                ToLoadRes();
            }
        }, (process) =>
        {

        }, () =>
        {
            // When the version fetch fails, the URL is recorded and loading goes on without an
            // update.
            Debug.Log("版本号下载报错" + downVerpath);
            _errorAssets.Add(downVerpath);
            ToLoadRes();
        }));

    }

    //检测资源下载信息
    void CheckRes()
    {
        // Fetches the server manifest and builds the download list. An entry is queued when no
        // local entry has the same BundleFile, or when a matching entry's MD5 differs. For
        // example, local {a:m1, b:m2} against server {a:m1, b:m3, c:m4} queues b and c, and
        // maxSize becomes the sum of their two sizes.
        Debug.Log("进入资源清单检查");
        long maxSize = 0;
        string codeverurl = ServerConfig.Instance.GetFileVerNetUrl();
        WebRequestDownInfo down = new WebRequestDownInfo();
        StartCoroutine(down.Down(codeverurl, (downinfo) =>
        {
            Debug.Log(downinfo.text);
            List<FileVersionInfo> donwList = new List<FileVersionInfo>();
            List<FileVersionInfo> netList = JsonHelper.FromJson<List<FileVersionInfo>>(downinfo.text);

            string sourceinfo = FileHelper.ReadFileToString(ServerConfig.Instance.GetFileVerLocalUrl());
            List<FileVersionInfo> orignalList;
            // A missing or empty local manifest reads as an empty list, so every server entry is
            // queued.
            if (string.IsNullOrEmpty(sourceinfo))
            {
                orignalList = new List<FileVersionInfo>();
            }
            else
            {
                orignalList = JsonHelper.FromJson<List<FileVersionInfo>>(sourceinfo);
            }
            for (int i = 0; i < netList.Count; i++)
            {
                bool havefile = false;
                for (int a = 0; a < orignalList.Count; a++)
                {
                    if (netList[i].BundleFile == orignalList[a].BundleFile)
                    {
                        havefile = true;
                        if (netList[i].MD5 != orignalList[a].MD5)
                        {
                            donwList.Add(netList[i]);
                            maxSize += netList[i].Size;
                        }
                    }
                }
                if (!havefile)
                {
                    donwList.Add(netList[i]);
                    maxSize += netList[i].Size;
                }
            }
            // When nothing is queued, only the version string is written, because the local
            // manifest already holds every server entry with the same MD5.
            if (donwList.Count > 0)
            {
                DownRes(donwList, maxSize, netList);
            }
            else
            {
                //写入本地版本信息
                FileHelper.WriteFileToString(_localVerPath, _netVer.ToString());
                ToLoadRes();
            }
        }, (process) =>
        {

        }, () =>
        {
            Debug.Log("资源下载报错" + codeverurl);
            _errorAssets.Add(codeverurl);
            ToLoadRes();
        }));
    }


    //下载资源
    void DownRes(List<FileVersionInfo> downList, long maxSize, List<FileVersionInfo> NetList)
    {
        // Starts every queued download at once. Each comes from the resource URL plus its
        // BundleFile and goes into persistent storage under NetResUrl.
        Debug.Log("进入资源下载  " + maxSize);
        string url = ServerConfig.Instance.GetServerInfo().resUrlPath + PathHelper.NetResUrl;
        long curSize = 0;
        long cutsize = 0;
        int doneNum = 0;
        bool hasError = false;
        // Each entry calls this exactly once, whether it succeeded, failed or was rejected, so the
        // final step runs once, after all entries are accounted for.
        Action onFileDone = () =>
        {
            doneNum++;
            if (doneNum >= downList.Count)
            {
                //全部完成
                Debug.Log("下载完成");
                // Version and manifest are written only when nothing failed. After a partial
                // failure the stored version still differs from the server's, so the next check
                // queues the work again. Loading goes ahead in both cases.
                if (!hasError)
                {
                    //写入本地版本信息
                    FileHelper.WriteFileToString(_localVerPath, _netVer.ToString());
                    //写入本地总版本信息
                    FileHelper.WriteFileToString(ServerConfig.Instance.GetFileVerLocalUrl(), JsonHelper.ToJson(NetList));
                }
                ToLoadRes();
            }
        };
        for (int i = 0; i < downList.Count; i++)
        {
            FileVersionInfo info = downList[i];
            string downurl = Path.Combine(url, info.BundleFile);
            string localpath = Path.Combine(PathHelper.persistentDataPath, PathHelper.NetResUrl + info.BundleFile);
            // An entry whose path would resolve outside the resource folder is not fetched and
            // counts as failed.
            if (!IsUnderResFolder(localpath))
            {
                Debug.Log("资源下载报错" + downurl);
                _errorAssets.Add(downurl);
                hasError = true;
                onFileDone();
                continue;
            }
            WebRequestDownInfo down = new WebRequestDownInfo();
            StartCoroutine(down.DownFile(downurl, localpath, (downinfo) =>
            {
                // curSize sums the sizes of finished files only; the progress callback adds the
                // share of the file still running.
                curSize += info.Size;
                onFileDone();

            }, (process) =>
            {
                // For example, with maxSize 1000, curSize 400 and a 200-byte file at process 0.5,
                // dosize is 500 and value is 0.5, shown as 50%. cutsize keeps the last dosize, so
                // only growth is logged.
                long dosize = curSize + (long)(info.Size * process);
                float value = (float)dosize / maxSize;
                long diff = dosize - cutsize;
                cutsize = dosize;
                if (diff > 0)
                {
                    Debug.Log(downurl + " " + process + "  " + diff + "byte");
                }
                SetProcess(value, "");
            }, () =>
            {
                Debug.Log("资源下载报错" + downurl);
                _errorAssets.Add(downurl);
                hasError = true;
                onFileDone();
            }));
        }
    }

    //本地资源路径必须位于资源目录内
    private static bool IsUnderResFolder(string localpath)
    {
        // Resolves both roots and the target to full paths, which collapses ".." segments. The
        // target passes only if it starts with the data root and with the resource root and is
        // longer than the resource root. A BundleFile that climbs out with ".." no longer starts
        // with the resource root, and a path equal to that root fails the length test.
        string dataRoot = Path.GetFullPath(PathHelper.persistentDataPath);
        // With a separator appended, a sibling folder whose name only begins with the data
        // folder's name cannot match.
        if (!dataRoot.EndsWith(Path.DirectorySeparatorChar.ToString()) && !dataRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            dataRoot += Path.DirectorySeparatorChar;
        }
        string resRoot = Path.GetFullPath(Path.Combine(PathHelper.persistentDataPath, PathHelper.NetResUrl));
        string full = Path.GetFullPath(localpath);
        return full.StartsWith(dataRoot, StringComparison.Ordinal)
            && full.StartsWith(resRoot, StringComparison.Ordinal)
            && full.Length > resRoot.Length;
    }

    //进入初始化场景
    void ToLoadRes()
    {
        // The update chain started by CheckResVer ends here after both successes and failures.
        Debug.Log("开始加载本地资源");
        GameManager.Instance.InitGame();
    }
    public void LoadPreAsset(List<string> bundlelist, Action loadend)
    {
        // Starts the chain at index 0; loadend runs after every bundle in the list has been
        // handled.
        StartCoroutine(PreLoadBundle(bundlelist, loadend, 0));
    }
    IEnumerator PreLoadBundle(List<string> bundlelist, Action loadend, int process)
    {
        // Each step waits 0.01 s, handles one bundle, then starts a new coroutine for the next, so
        // bundles load one after another. With three bundles the label shows Loading 1/3, 2/3 and
        // 3/3, and the call with process 3 hides the labels, sends the report and invokes loadend.
        // An empty list goes straight to that end.
        yield return new WaitForSeconds(0.01f);
        if (process >= bundlelist.Count)
        {
            processText.gameObject.SetActive(false);
            version.gameObject.SetActive(false);
            prepartip.gameObject.SetActive(false);
            DoReport();
            loadend?.Invoke();
        }
        else
        {
            SetConfigProcess(process + 1, bundlelist.Count);
            //开始加载资源
            if (!BundleManager.Instance.isHaveBundle(bundlelist[process]))
            {
                //webgl 类型 使用webrequest
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    BundleManager.Instance.LoadBundleOnWeb(bundlelist[process], () =>
                    {
                        StartCoroutine(PreLoadBundle(bundlelist, loadend, process + 1));
                    });
                }
                else
                {
                    BundleManager.Instance.LoadAssets(bundlelist[process], (suc) =>
                    {
                        StartCoroutine(PreLoadBundle(bundlelist, loadend, process + 1));
                    });
                }
            }
            else
            {
                // Bundles that BundleManager already holds are passed over without loading.
                StartCoroutine(PreLoadBundle(bundlelist, loadend, process + 1));
            }
        }
    }

    void DoReport()
    {
        KVItems keyValues = new KVItems();
        keyValues.Add("endframe", 1);
        var useTime = (System.DateTime.Now - dTime).TotalSeconds;
        // Seconds are rounded to two places through the f2 string, so 3.14159 becomes "3.14" and
        // then 3.14.
        float load_time = float.Parse(useTime.ToString("f2"));
        keyValues.Add("load_time", load_time);
        keyValues.Add("network_error", _errorAssets.Count > 0 ? 1 : 0);
        SDKManager.Instance.ReportMultipleEvent("load", keyValues);
        // Cleared so that a later report starts with no recorded failures.
        _errorAssets.Clear();
    }


    /// <summary>
    /// 设置进度条
    /// </summary>
    public void SetConfigProcess(float curvalue, float maxvalue)
    {
        // For example, curvalue 2 and maxvalue 5 give a slider value of 0.4 and the label Loading
        // 2/5.
        processslider.value = curvalue / maxvalue;
        processText.text = "Loading " + curvalue + "/" + maxvalue;
    }


    void SetProcess(float value, string downspeed)
    {
        processslider.value = value;
        // The cast truncates rather than rounds, so 0.537 shows as 53%, followed by the speed
        // text, which DownRes passes as empty.
        processText.text = ((int)(value * 100f)) + "%" + downspeed;
    }

    /// <summary>
    /// 检验md5
    /// </summary>
    /// <param name="NetMd5"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    bool CheckMD5(string NetMd5, string filePath)
    {
        if (File.Exists(filePath))
        {
            //文件存在进行比对
            string localjson = FileHelper.ReadFileToString(filePath);
            FileVersionInfo info = JsonHelper.FromJson<FileVersionInfo>(localjson);
            if (info.MD5 == NetMd5)
            {
                return true;
            }
        }
        return false;
    }

    string GetDownSize(long downsize)
    {
        string downspeed = " ";
        if (downsize > 1024)
        {
            long downsizek = downsize / 1024;
            if (downsizek > 1024)
            {
                float downsizem = (float)System.MathF.Round((float)downsizek / 1024, 2);
                downspeed = downsizem + "MB/s";
            }
            else
            {
                downspeed = (float)System.MathF.Round((float)downsizek, 2) + "KB/s";
            }
        }
        else
        {
            downspeed = downsize + "byte/s";
        }
        return downspeed;
    }

    void OnDisable()
    {
        base.OnDisable();
        // Stops every coroutine this component started, including LoopTips, the downloads and the
        // bundle chain, so disabling it mid-update halts the flow.
        StopAllCoroutines();
    }

    void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
