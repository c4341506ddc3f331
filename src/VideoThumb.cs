/*
 * Shows one video's title and thumbnail and passes a click on to the Videos screen. VideoLoader
 * fills each tile through setUp. The thumbnail download starts in setUp if the tile is already
 * active, otherwise in OnEnable once it becomes active. thumbnailLoaded stops a second download
 * while one is running or after one has succeeded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One video tile, made by VideoLoader. It downloads its thumbnail when shown; a click plays the
/// video on the Videos screen.
/// </summary>
public class VideoThumb : MonoBehaviour
{
    public RawImage thumbnail;
    public Text titleText;

    [System.NonSerialized] public Videos videos;
    [System.NonSerialized] public string videoId;
    [System.NonSerialized] public string category = "";
    [System.NonSerialized] public string thumbnailUrl;
    [System.NonSerialized] public string videoUrl;
    [System.NonSerialized] public int likes;

    /// <summary>
    /// False while the dropdown filter hides this tile; VideoLoader skips it when laying out.
    /// </summary>
    public bool visibleInCategory { get; set; }

    private bool thumbnailLoaded;

    void Awake()
    {
        // The auto-property starts out false, so it is set here to keep every tile shown until the
        // filter hides it.
        visibleInCategory = true;
        Button button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(click);
    }

    void OnEnable()
    {
        if (!thumbnailLoaded && !string.IsNullOrEmpty(thumbnailUrl))
            StartCoroutine(loadThumbnail());
    }

    public void setUp(Videos videos, string videoId, string title, string category, string thumbnailUrl, string videoUrl, int likes)
    {
        this.videos = videos;
        this.videoId = videoId;
        // A missing category becomes "", so it matches the "" that VideoLoader leaves out of the
        // dropdown.
        this.category = category ?? "";
        this.thumbnailUrl = thumbnailUrl;
        this.videoUrl = videoUrl;
        this.likes = likes;
        if (titleText != null)
            titleText.text = title;
        if (isActiveAndEnabled && !thumbnailLoaded && !string.IsNullOrEmpty(thumbnailUrl))
            StartCoroutine(loadThumbnail());
    }

    private IEnumerator loadThumbnail()
    {
        // This is set before the first yield, so an OnEnable or setUp call during the download
        // starts no second request.
        thumbnailLoaded = true;
        WWW www = new WWW(thumbnailUrl);
        yield return www;
        LegoApi.Log(www);
        if (string.IsNullOrEmpty(www.error) && thumbnail != null)
        {
            // The 1x1 size is only a placeholder, because LoadImageIntoTexture resizes the texture
            // to the downloaded image.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            www.LoadImageIntoTexture(texture);
            thumbnail.texture = texture;
        }
        else
        {
            // Clearing the flag lets the next OnEnable or setUp try the download again.
            thumbnailLoaded = false;
        }
        www.Dispose();
    }

    public int getLikes()
    {
        return likes;
    }

    public string getVideoUrl()
    {
        return videoUrl;
    }

    public void click()
    {
        // A tile with no screen or no video url ignores the click.
        if (videos == null || string.IsNullOrEmpty(videoUrl))
            return;
        videos.showLoading();
        videos.playMovie(this);
    }
}
