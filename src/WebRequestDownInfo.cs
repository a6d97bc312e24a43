/*
 * Coroutine helpers around UnityWebRequest that fetch text, save a file to disk or load an asset
 * bundle. Each sends one request and waits for it to finish, then either calls the error callback,
 * or reports progress 1 and passes the result to the completion callback. On failure the text and
 * file helpers also open the shared CommonTip dialog. That dialog opens only when none is showing,
 * so many parallel failures produce one dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

//网络下载
public class WebRequestDownInfo
{
    //获取网页文本信息
    public IEnumerator Down(string url, Action<DownloadHandler> CompleteAct, Action<float> ProcessAct, Action ErrorAct)
    {
        // The request is disposed when the coroutine ends, right after the callbacks return, so
        // CompleteAct must read the handler's text or data inside the callback, as the callers do.
        using var web = UnityWebRequest.Get(url);

        // The token header is added only when WebRequestManager holds a non-empty token.
        string token = WebRequestManager.Instance.token;
        if (!string.IsNullOrEmpty(token))
        {
            web.SetRequestHeader("token",token);
        }
        web.timeout = 10;
        // Yielding the send operation resumes the coroutine once the request has finished.
        yield return web.SendWebRequest();
        while (!web.isDone)
        {
                if (ProcessAct != null)
                    ProcessAct(web.downloadProgress);

            //进度条更新间隔 时间间隔==频繁变动程度
            yield return new WaitForSeconds(0.01f);
        }
        Debug.Log("获取完成:  " + url);
        // Only connection and protocol errors go to ErrorAct; any other result takes the success
        // branch.
        if (web.result == UnityWebRequest.Result.ConnectionError ||
            web.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError(web.error + "\n" + web.downloadHandler.text);
            // The localized message is used when one is found, otherwise the fixed fallback; both
            // get the request error appended.
            var other = TextConfig.Instance.GetText("text_1223");
            if (!string.IsNullOrEmpty(other))
            {
                CommonTip_C.ShowUI("Notification", other + "\n" + web.error, null, null, TextConfig.Instance.GetText("text_1000"), TextConfig.Instance.GetText("text_1001"));
            }
            else
            {
                other = "Update fail";
                CommonTip_C.ShowUI("Notification", other + "\n" + web.error, null, null, TextConfig.Instance.GetText("text_1000"), TextConfig.Instance.GetText("text_1001"));
            }
            if (ErrorAct != null)
                ErrorAct();
        }
        else
        {
            if (ProcessAct != null)
                ProcessAct(1);
            if (CompleteAct != null)
                CompleteAct(web.downloadHandler);
        }
    }



    //网络下载文件
    public IEnumerator DownFile(string url, string localPath, Action<DownloadHandler> CompleteAct, Action<float> ProcessAct, Action ErrorAct)
    {
        using var web = UnityWebRequest.Get(url);
        if (!string.IsNullOrEmpty(localPath))
        {
            // DownloadHandlerFile writes the body straight to localPath; with an empty path the
            // default buffer handler keeps it in memory.
            web.downloadHandler = new DownloadHandlerFile(localPath);
        }
        //开始向url界面发送信息请求
        yield return web.SendWebRequest();
        while (!web.isDone)
        {
            if (ProcessAct != null)
                ProcessAct(web.downloadProgress);

            //进度条更新间隔 时间间隔==频繁变动程度
            yield return new WaitForSeconds(0.01f);
        }
        Debug.Log("下载完成:  " + url);
        if (web.result == UnityWebRequest.Result.ConnectionError ||
            web.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError(web.error + "\n");
            var other = TextConfig.Instance.GetText("text_1223");
            if (!string.IsNullOrEmpty(other))
            {
                CommonTip_C.ShowUI("Notification", other + "\n" + web.error, null, null, TextConfig.Instance.GetText("text_1000"), TextConfig.Instance.GetText("text_1001"));
            }
            else
            {
                other = "Update fail";
                CommonTip_C.ShowUI("Notification", other + "\n" + web.error, null, null, TextConfig.Instance.GetText("text_1000"), TextConfig.Instance.GetText("text_1001"));
            }
            if (ErrorAct != null)
                ErrorAct();
        }
        else
        {
            if (ProcessAct != null)
                ProcessAct(1);
            if (CompleteAct != null)
                CompleteAct(web.downloadHandler);
        }
    }

    public IEnumerator GetBundle(string path, Action<AssetBundle> completeaction, Action<float> ProcessAct, Action ErrorAct)
    {
        using var web = UnityWebRequestAssetBundle.GetAssetBundle(path);
        //开始向url界面发送信息请求
        yield return web.SendWebRequest();
        while (!web.isDone)
        {
            if (ProcessAct != null)
                ProcessAct(web.downloadProgress);
            //进度条更新间隔 时间间隔==频繁变动程度
            yield return new WaitForSeconds(0.01f);
        }
        Debug.Log("下载完成: " + path);
        // Bundle loads also count a data processing error, such as bytes that are not a valid
        // bundle, as a failure.
        if (web.result == UnityWebRequest.Result.ConnectionError ||
            web.result == UnityWebRequest.Result.ProtocolError ||
            web.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.LogError(web.error + "\n");
            MonoCommonTips.ShowUI("Notification", "Update fail" + "\n" + web.error, () => { }, () => { });
            if (ErrorAct != null)
                ErrorAct();
        }
        else
        {
            if (ProcessAct != null)
                ProcessAct(1);
            if (completeaction != null)
                completeaction(DownloadHandlerAssetBundle.GetContent(web));
        }
    }
}
