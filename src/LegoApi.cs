using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

/// <summary>
/// The game's calls to the maker's web services: request logging, private gallery images and likes.
/// One instance lives across scenes; it is created on first use.
///
/// Likes: POST getLikeUrl() + "/" + itemId with the form field "system" (ConfigManager.getSystem()).
/// The answer is the item's new count as a JSON object of strings: { "likes": "13" }.
/// </summary>
public class LegoApi : MonoBehaviour
{
    public delegate void LoadPrivateImageEvent(string url, Texture2D texture);

    /// <summary>
    /// Raised for every private image downloaded, with the url asked for; listeners pick their own.
    /// </summary>
    public event LoadPrivateImageEvent OnLoadPrivateImage;

    private static LegoApi _instance;

    public static LegoApi instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LegoApi");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LegoApi>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Prints a finished request: its url, then its error or its response headers.
    /// </summary>
    public static void Log(WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("LegoApi: " + www.url + " failed: " + www.error);
            return;
        }
        var headers = new System.Text.StringBuilder();
        if (www.responseHeaders != null)
        {
            foreach (KeyValuePair<string, string> header in www.responseHeaders)
                headers.Append("\n  ").Append(header.Key).Append(": ").Append(header.Value);
        }
        Debug.Log("LegoApi: " + www.url + headers);
    }

    /// <summary>
    /// Downloads the image for the signed-in player and raises OnLoadPrivateImage with it; without a
    /// sign-in, or when the download fails, it raises nothing.
    /// </summary>
    public void loadPrivateImage(string url)
    {
        if (!MyLego.LegoIdSdk.IsSignedIn)
        {
            Debug.Log("LegoApi: not signed in, private image not loaded: " + url);
            return;
        }
        StartCoroutine(loadPrivateImageAsync(url));
    }

    private IEnumerator loadPrivateImageAsync(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Log(www);
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            www.LoadImageIntoTexture(texture);
            if (OnLoadPrivateImage != null)
                OnLoadPrivateImage(url, texture);
        }
        www.Dispose();
    }

    /// <summary>
    /// Likes the item; done gets the new count from the server, or -1 when the request failed.
    /// </summary>
    public void like(string itemId, Action<int> done)
    {
        StartCoroutine(likeAsync(itemId, done));
    }

    private IEnumerator likeAsync(string itemId, Action<int> done)
    {
        WWWForm form = new WWWForm();
        form.AddField("system", ConfigManager.instance != null ? ConfigManager.instance.getSystem() : "");
        string likeUrl = ConfigManager.instance != null ? ConfigManager.instance.getLikeUrl() : "";
        WWW www = new WWW(likeUrl + "/" + Uri.EscapeDataString(itemId), form);
        yield return www;
        Log(www);
        int likes = -1;
        if (string.IsNullOrEmpty(www.error))
        {
            string value = Field(ParseObject(www.text), "likes");
            if (!int.TryParse(value, out likes))
                likes = -1;
        }
        www.Dispose();
        if (done != null)
            done(likes);
    }

    /// <summary>
    /// The top JSON object of text, or null when text is not a JSON object.
    /// </summary>
    public static Dictionary<string, fsData> ParseObject(string text)
    {
        try
        {
            fsData data = fsJsonParser.Parse(text);
            return data.IsNull ? null : data.AsDictionary;
        }
        catch (Exception e)
        {
            Debug.LogWarning("LegoApi: not a JSON object: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// The object under key of a parsed object, or null.
    /// </summary>
    public static Dictionary<string, fsData> Child(Dictionary<string, fsData> obj, string key)
    {
        fsData value;
        if (obj == null || !obj.TryGetValue(key, out value) || value == null || value.IsNull)
            return null;
        try
        {
            return value.AsDictionary;
        }
        catch (InvalidCastException)
        {
            return null;
        }
    }

    /// <summary>
    /// The string under key of a parsed object, or null.
    /// </summary>
    public static string Field(Dictionary<string, fsData> obj, string key)
    {
        fsData value;
        if (obj == null || !obj.TryGetValue(key, out value) || value == null || value.IsNull)
            return null;
        try
        {
            return value.AsString;
        }
        catch (InvalidCastException)
        {
            return null;
        }
    }
}
