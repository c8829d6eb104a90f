/*
 * Singleton MonoBehaviour that sends game requests to the server and routes the replies. Callers
 * use Send, or SendToPlayer, which prefixes the command name, player ID and session ID. The
 * parameters are joined into a '~'-separated string and POSTed from a coroutine while a loading UI
 * is shown. Replies are parsed as JSON: a non-empty _global_code produces a message box instead of
 * a callback, and transport errors show a disconnect box. VerifyOrder polls the server on a timer
 * after payment until it confirms the new gold balance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class Server : MonoBehaviour
{
    public static readonly string VERSION = "1.0.21";
    public static readonly string PAY_URL = "https://203.0.113.10/tankserver_newpay2/pay/newpay/requestOrder.php";
    private static readonly string SERVER_URL = Environment.GetEnvironmentVariable("TANK_SERVER_URL") ?? "https://203.0.113.10/tankserver_newpay2/main.php";
    public static readonly string SIGN_KEY = "YOUR_SIGN_KEY";

    /// <summary>
    /// Set in Awake, so Instance is null until the Server object has woken. The object then
    /// survives scene loads.
    /// </summary>
    static Server _instance = null;
    public static Server Instance
    {
        get { return Server._instance; }
    }
    private Server() { }

    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 向服务器发送的请求字符串应该先经过这里转换
    /// </summary>
    /// <param name="datas"></param>
    /// <returns></returns>
    private string ConvertParameters(object[] datas)
    {
        string str = string.Empty;
        for (int i = 0; i < datas.Length; i++)
        {
            object value = datas[i];
            string val = value.ToString();
            // Reserved characters are swapped for their full-width forms so '~' stays a pure
            // separator; {"buy", 5, "a~b"} becomes buy~5~a～b. A null element throws here, and Send
            // reports the error.
            val = val.Trim().Replace('&', '＆').Replace('?', '？').Replace('~', '～');
            str += val;
            if (i != datas.Length - 1)
            {
                str += "~";
            }
        }
        return str;
    }

    /// <summary>
    /// 处理消息的返回值
    /// </summary>
    /// <param name="json"></param>
    /// <returns>true 正常状态；false 异常状态</returns>
    private bool ProcessMsg(JSONNode json)
    {
        // An absent or empty _global_code means a normal reply. Any other value returns false, and
        // codes other than 1, 2 and 4 fail without a message.
        if (json["_global_code"].Value.Length <= 0)
        {
            return true;
        }

        switch (json["_global_code"].AsInt)
        {
            case 1: //服务器返回数据错误
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ServerDataErr), 0, string.Empty, string.Empty, null);
                break;
            case 2: //客户端异常,服务器返回的msg应该显示给玩家
                CUIMsgBox.Show(json["msg"].Value, 0, string.Empty, string.Empty, null);
                break;
            case 4: //显示一个消息框,点了确定跳转一个url
                // Code 4 shows msg and opens the reply's url from the message box callback.
                CUIMsgBox.Show(json["msg"].Value, true, (bool isOK) =>
                {
                    Debug.Log("Open: " + json["url"].Value);
                    Application.OpenURL(json["url"].Value);
                });
                break;
        }

        return false;
    }

    private void ProcessError(Exception e)
    {
        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ServerDisconnect), 0, string.Empty, string.Empty, null);
    }

    private System.Collections.IEnumerator POST(string data, OnData onDataDlg = null)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Loading);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/octet-stream");

        MD5.MD5 md5CheckSum = new MD5.MD5();
        // The self-sign header is MD5.MD5's FingerPrint with dashes removed and lower-cased, sent
        // with every request along with VERSION.
        string md5 = md5CheckSum.FingerPrint.Replace("-", string.Empty).ToLower();

        headers.Add("self-sign", md5);
        headers.Add("version", VERSION);

        WWW www = new WWW(SERVER_URL, Encoding.UTF8.GetBytes(data), headers);
        // Yielding on WWW suspends the coroutine until the request finishes. The loading UI is
        // hidden on both success and error.
        yield return www;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Loading, false);

        if (www.error != null)
        {
            // The URL with method= exists only in the log; the request itself sends data as the
            // body.
            Debug.LogError("Request:\n" + (SERVER_URL.IndexOf('?') == -1 ? SERVER_URL + '?' : SERVER_URL + '&') + "method=" + data + "\n" + www.error);
            ProcessError(new Exception(www.error));
            yield break;
        }

        string response = Encoding.GetEncoding("UTF-8").GetString(www.bytes, 0, www.bytes.Length);
        Debug.Log("Request:\n" + (SERVER_URL.IndexOf('?') == -1 ? SERVER_URL + '?' : SERVER_URL + '&') + "method=" + data + "\nServer response:\n" + response);

        // Without a callback, the reply is logged but never parsed.
        if (onDataDlg != null)
        {
            JSONNode json = JSON.Parse(response);
            if (ProcessMsg(json))
            {
                // Callback exceptions are logged and swallowed so they don't escape the coroutine.
                try
                {                                                                                 
                    onDataDlg(json);
                }
                catch (Exception dlgException)
                {
                    Debug.LogError(dlgException);
                }
            }
        }
    }

    /// <summary>
    /// 发送网络请求
    /// </summary>
    /// <param name="onDataDlg">当收到的不是错误消息时回调的方法</param>
    /// <param name="data">请求参数，按服务器的要求</param>
    public void Send(object[] data, OnData onDataDlg = null)
    {
        string finalData = string.Empty;
        try
        {
            finalData = ConvertParameters(data);
            // StartCoroutine returns at once, so network errors surface later inside POST. This
            // catch sees only conversion and start-up failures.
            this.StartCoroutine(POST(finalData, onDataDlg));
            
        }
        catch (Exception e)
        {
            Debug.LogError("Request:\n" + (SERVER_URL.IndexOf('?') == -1 ? SERVER_URL + '?' : SERVER_URL + '&') + "method=" + finalData + "\n" + e.Message + ": " + e);
            ProcessError(e);
        }
    }

    public void SendToPlayer(string szMsg, object[] data, OnData onDataDlg = null)
    {
        // Three fixed slots come first. Two data items give a 5-element array: szMsg, PlayerID,
        // SessionID, item0, item1.
        int length = data != null ? data.Length + 3 : 3;
        object[] obj = new object[length];
        obj[0] = szMsg;
        obj[1] = CPlayerInfo.Instance.PlayerID;
        obj[2] = CPlayerInfo.Instance.SessionID;
        
        if (data != null)
        {
            for (int idx = 3; idx < length; idx++)
            {
                obj[idx] = data[idx - 3];
            }
        }

        Send(obj, onDataDlg);
    }

    public void OnPayCallback(bool isSuccess)
    {
        // isSuccess is not checked; a verification poll starts in both cases.
        VerifyOrder();
    }

    public void VerifyOrder()
    {
        Guid timerID = Guid.NewGuid();
        // Each timer tick sends the query tagged with this GUID. A reply with code 1 sets Gold
        // from nowCash and stops the timer; otherwise polling continues.
        CTimeCtrlManager.Instance.StartTimer(timerID.ToString(), 0, 5, () =>
        {
            Instance.SendToPlayer("360Query", new object[] { timerID.ToString() }, (JSONNode json) =>
            {
                if (json["code"].AsInt == 1)
                {
                    CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
                    CTimeCtrlManager.Instance.StopTimer(timerID.ToString());
                }
            });
        });
    }
}
