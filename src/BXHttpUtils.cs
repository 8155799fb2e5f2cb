using System;
using System.Text;

using BestHTTP;

/// <summary>
/// 游戏服务器的HTTP请求
/// </summary>
public class BXHttpUtils
{
    private static BXHttpUtils _instance;

    public static BXHttpUtils getInstance()
    {
        if (_instance == null)
        {
            _instance = new BXHttpUtils();
        }
        return _instance;
    }

    /// <summary>
    /// POST the JSON body; the callback gets the answer, or null when none comes.
    /// </summary>
    public void PostJson(string url, string json, OnRequestFinishedDelegate callback)
    {
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, callback);
        request.AddHeader("Content-Type", "application/json");
        request.RawData = Encoding.UTF8.GetBytes(json);
        request.Send();
    }
}
