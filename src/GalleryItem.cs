/// <summary>
/// One entry of the gallery feed, as Gallery reads it.
/// </summary>
[System.Serializable]
public class GalleryItem
{
    public string id;
    public string title;
    public string description;
    public string category;
    public string imageUrl;
    public bool isPublic;
    /// <summary>
    /// Empty, or GalleryThumb.STATUS_INMODERATION or STATUS_REJECTED.
    /// </summary>
    public string moderationStatus;
    public int likes;
}
