using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gallery screen: fetches the gallery feed, makes one GalleryThumb per item under content,
/// lays the tiles out in a grid and shows an item large when its tile is clicked. Tiles load their
/// own pictures, public ones directly and private ones through LegoApi.
///
/// Feed (GET ConfigManager.getGalleryUrl()), one object per item in display order, all values
/// strings:
///   { "items": { "&lt;itemId&gt;": { "title": "...", "description": "...", "category": "...",
///                               "image": "&lt;image url&gt;", "public": "true" | "false",
///                               "moderationStatus": "" | "InModeration" | "Rejected",
///                               "likes": "3" } } }
/// </summary>
public class Gallery : MonoBehaviour
{
    public GalleryThumb thumbTemplate;
    public RectTransform content;
    public int columns = 3;
    public Vector2 cellSize = new Vector2(400f, 400f);
    public Vector2 spacing = new Vector2(20f, 20f);

    public GameObject detailPanel;
    public RawImage detailImage;
    public Text detailTitle;
    public Text detailDescription;

    private readonly List<GalleryThumb> thumbs = new List<GalleryThumb>();

    public int loadedImages { get; private set; }

    void Start()
    {
        if (thumbTemplate != null)
            thumbTemplate.gameObject.SetActive(false);
        closeDetail();
        StartCoroutine(loadGallery());
    }

    private IEnumerator loadGallery()
    {
        WWW www = new WWW(ConfigManager.instance.getGalleryUrl());
        yield return www;
        LegoApi.Log(www);
        Dictionary<string, fsData> items = string.IsNullOrEmpty(www.error)
            ? LegoApi.Child(LegoApi.ParseObject(www.text), "items") : null;
        www.Dispose();
        if (items == null || thumbTemplate == null)
            yield break;

        foreach (string id in items.Keys)
        {
            Dictionary<string, fsData> entry = LegoApi.Child(items, id);
            if (entry == null)
                continue;
            GalleryItem item = new GalleryItem();
            item.id = id;
            item.title = LegoApi.Field(entry, "title") ?? "";
            item.description = LegoApi.Field(entry, "description") ?? "";
            item.category = LegoApi.Field(entry, "category") ?? "";
            item.imageUrl = LegoApi.Field(entry, "image");
            item.isPublic = LegoApi.Field(entry, "public") != "false";
            item.moderationStatus = LegoApi.Field(entry, "moderationStatus") ?? "";
            int.TryParse(LegoApi.Field(entry, "likes"), out item.likes);
            addThumb(item);
        }
        repositionThumbs();
    }

    private void addThumb(GalleryItem item)
    {
        GameObject go = Instantiate(thumbTemplate.gameObject);
        go.name = "GalleryThumb " + item.id;
        go.transform.SetParent(content, false);
        GalleryThumb thumb = go.GetComponent<GalleryThumb>();
        // Filled in before activation, because an enabled tile starts loading its picture.
        thumb.gallery = this;
        thumb.galleryItem = item;
        thumb.imgUrl = item.imageUrl;
        thumb.isPublic = item.isPublic;
        thumb.description = item.description;
        thumb.category = item.category;
        thumb.setTitle(item.title);
        thumb.setupLikeButton(LegoApi.instance, item.id, item.likes);
        go.SetActive(true);
        thumb.moderationStatus = item.moderationStatus;
        thumbs.Add(thumb);
    }

    /// <summary>
    /// Places the tiles shown by the filter in rows of columns, top left first, and sizes the
    /// content to hold them.
    /// </summary>
    public void repositionThumbs()
    {
        int index = 0;
        foreach (GalleryThumb thumb in thumbs)
        {
            if (thumb == null || !thumb.visibleInCategory)
                continue;
            thumb.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                spacing.x + (index % columns) * (cellSize.x + spacing.x),
                -(spacing.y + (index / columns) * (cellSize.y + spacing.y)));
            index++;
        }
        int rows = (index + columns - 1) / columns;
        content.sizeDelta = new Vector2(content.sizeDelta.x, spacing.y + rows * (cellSize.y + spacing.y));
    }

    /// <summary>
    /// Called by a tile when its picture has arrived.
    /// </summary>
    public void imageLoaded(GalleryThumb thumb)
    {
        loadedImages++;
        if (detailPanel != null && detailPanel.activeSelf && detailTitle != null && detailTitle.text == thumb.title && detailImage != null)
            detailImage.texture = thumb.thumbNail.texture;
    }

    public void showDetail(GalleryThumb thumb)
    {
        if (detailPanel == null)
            return;
        detailPanel.SetActive(true);
        if (detailImage != null)
            detailImage.texture = thumb.thumbNail.texture;
        if (detailTitle != null)
            detailTitle.text = thumb.title;
        if (detailDescription != null)
            detailDescription.text = thumb.description;
    }

    public void closeDetail()
    {
        if (detailPanel != null)
            detailPanel.SetActive(false);
    }
}
