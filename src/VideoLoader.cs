using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;
using UnityEngine;

/// <summary>
/// Fills the Videos screen: fetches the video list and the video details, makes one VideoThumb per
/// video under videos.contentHolder, fills the category dropdown and lays the tiles out in a grid.
///
/// List (GET ConfigManager.getVideoListUrl()), one object per video in display order, all values
/// strings:
///   { "videos": { "&lt;videoId&gt;": { "title": "...", "category": "...", "thumbnail": "&lt;image url&gt;",
///                                "likes": "12" } } }
/// Details (GET ConfigManager.getVideoDetailUrl()), the playable file of each video:
///   { "videos": { "&lt;videoId&gt;": { "url": "&lt;video url&gt;" } } }
/// A video without a url in the details is left out.
/// </summary>
public class VideoLoader : MonoBehaviour
{
    public Videos videos;
    public VideoThumb thumbTemplate;
    public int columns = 3;
    public Vector2 cellSize = new Vector2(400f, 300f);
    public Vector2 spacing = new Vector2(20f, 20f);
    /// <summary>
    /// Localization key of the dropdown's first item, which shows every video.
    /// </summary>
    public string allCategoriesKey = "VIDEOS/ALL";

    private readonly List<VideoThumb> thumbs = new List<VideoThumb>();

    void Start()
    {
        if (thumbTemplate != null)
            thumbTemplate.gameObject.SetActive(false);
        StartCoroutine(loadVideos());
    }

    private IEnumerator loadVideos()
    {
        WWW listRequest = new WWW(ConfigManager.instance.getVideoListUrl());
        yield return listRequest;
        LegoApi.Log(listRequest);
        WWW detailRequest = new WWW(ConfigManager.instance.getVideoDetailUrl());
        yield return detailRequest;
        LegoApi.Log(detailRequest);

        Dictionary<string, fsData> list = string.IsNullOrEmpty(listRequest.error)
            ? LegoApi.Child(LegoApi.ParseObject(listRequest.text), "videos") : null;
        Dictionary<string, fsData> details = string.IsNullOrEmpty(detailRequest.error)
            ? LegoApi.Child(LegoApi.ParseObject(detailRequest.text), "videos") : null;
        listRequest.Dispose();
        detailRequest.Dispose();
        if (list == null)
            yield break;

        foreach (KeyValuePair<string, fsData> entry in list)
        {
            Dictionary<string, fsData> video = LegoApi.Child(list, entry.Key);
            string url = LegoApi.Field(LegoApi.Child(details, entry.Key), "url");
            if (video == null || string.IsNullOrEmpty(url) || thumbTemplate == null)
                continue;
            int likes;
            int.TryParse(LegoApi.Field(video, "likes"), out likes);
            VideoThumb thumb = Instantiate(thumbTemplate.gameObject).GetComponent<VideoThumb>();
            thumb.name = "Video " + entry.Key;
            thumb.transform.SetParent(videos.contentHolder, false);
            thumb.gameObject.SetActive(true);
            thumb.setUp(videos, entry.Key, LegoApi.Field(video, "title"), LegoApi.Field(video, "category"),
                LegoApi.Field(video, "thumbnail"), url, likes);
            thumbs.Add(thumb);
        }

        if (videos.dropdown != null)
        {
            var categories = new List<string> { LocalizationManager.Instance.Translate(allCategoriesKey) };
            categories.AddRange(thumbs.Select(x => x.category).Where(x => x != "").Distinct());
            videos.dropdown.setItems(categories);
        }
        repositionThumbs();
    }

    /// <summary>
    /// Places the tiles shown by the filter in rows of columns, top left first, and sizes the
    /// scroll content to hold them.
    /// </summary>
    public void repositionThumbs()
    {
        int index = 0;
        foreach (VideoThumb thumb in thumbs)
        {
            if (thumb == null || !thumb.visibleInCategory)
                continue;
            int column = index % columns;
            int row = index / columns;
            thumb.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                spacing.x + column * (cellSize.x + spacing.x),
                -(spacing.y + row * (cellSize.y + spacing.y)));
            index++;
        }
        int rows = (index + columns - 1) / columns;
        RectTransform content = videos.contentHolder;
        content.sizeDelta = new Vector2(content.sizeDelta.x, spacing.y + rows * (cellSize.y + spacing.y));
    }
}
