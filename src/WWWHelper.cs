using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the game's HTTP requests and hands every finished one, with the id it was made with, to
/// each subscriber of OnHttpRequest.
/// </summary>
public class WWWHelper : MonoBehaviour
{
    public delegate void HttpRequestDelegate(int requestid, WWW www);
    public event HttpRequestDelegate OnHttpRequest;

    static WWWHelper instance;

    public static WWWHelper Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("WWWHelper");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<WWWHelper>();
            }
            return instance;
        }
    }

    public void get(int requestid, string url)
    {
        StartCoroutine(request(requestid, new WWW(url)));
    }

    public void post(int requestid, string url, WWWForm form)
    {
        StartCoroutine(request(requestid, new WWW(url, form)));
    }

    /// <summary>
    /// Shares a base: the map pack and its attacker limits go to ncoc_upload.php, which gives the
    /// map its number.
    /// </summary>
    public void post_upload_map(string title, byte[] pack, byte[] condition)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", s_data.key);
        form.AddField("title", title);
        form.AddBinaryData("map", pack);
        form.AddBinaryData("condition", condition);
        post((int)REQ.UPLOAD, s_data.host1 + "ncoc_upload.php", form);
    }

    IEnumerator request(int requestid, WWW www)
    {
        yield return www;
        if (OnHttpRequest != null)
        {
            OnHttpRequest(requestid, www);
        }
        www.Dispose();
    }
}
