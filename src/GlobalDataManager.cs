using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Client of the global score server, on the kept object "DataManager". The scene sets the
/// server's address, ending in '/'. POST upload sends a score and answers {"id":"N"}; GET scores
/// answers one board as a JSON object of rows {"rank","name","id","score"}.
/// </summary>
public class GlobalDataManager : MonoBehaviour
{
    public string serverAddress;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// On success the id the server gave is stored under "user_id_key" and the pending high score
    /// is marked as sent; callback says whether it worked.
    /// </summary>
    public void UploadData(int userId, string userName, int score, string quality, string mode, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", userId);
        form.AddField("name", userName);
        form.AddField("score", score);
        form.AddField("quality", quality);
        form.AddField("mode", mode);
        StartCoroutine(Upload(new WWW(serverAddress + "upload", form), callback));
    }

    IEnumerator Upload(WWW www, Action<bool> callback)
    {
        yield return www;
        Dictionary<string, object> answer = www.error == null ? Json.Deserialize(www.text) as Dictionary<string, object> : null;
        int id = 0;
        bool done = answer != null && answer.ContainsKey("id") && int.TryParse("" + answer["id"], out id);
        if (done)
        {
            PlayerPrefs.SetInt("user_id_key", id);
            PlayerPrefs.SetInt("updateHighScoreRequire", 0);
        }
        callback(done);
    }

    /// <summary>
    /// Fetches the four boards and hands each its rows, or null when it could not be had.
    /// </summary>
    public void DownloadGlobalData(Action<Dictionary<string, object>> timerAll, Action<Dictionary<string, object>> timerWeek,
        Action<Dictionary<string, object>> movesAll, Action<Dictionary<string, object>> movesWeek)
    {
        StartCoroutine(Download("Timer", "all", timerAll));
        StartCoroutine(Download("Timer", "week", timerWeek));
        StartCoroutine(Download("Moves", "all", movesAll));
        StartCoroutine(Download("Moves", "week", movesWeek));
    }

    IEnumerator Download(string mode, string period, Action<Dictionary<string, object>> callback)
    {
        WWW www = new WWW(serverAddress + "scores?mode=" + mode + "&period=" + period);
        yield return www;
        callback(www.error == null ? Json.Deserialize(www.text) as Dictionary<string, object> : null);
    }
}
