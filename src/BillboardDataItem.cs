using UnityEngine;

/// <summary>
/// One page of the mission-bay billboard: its place in the feed, its image address, its title and
/// info text and, once downloaded, the image. BillboardItem loads and frees the texture.
/// </summary>
public class BillboardDataItem
{
    public int itemIndex;
    public string imageURL;
    public string title;
    public string text;

    public Texture2D itemTexture { get; set; }

    public BillboardDataItem(int itemIndex, string imageURL, string title, string text)
    {
        this.itemIndex = itemIndex;
        this.imageURL = imageURL;
        this.title = title;
        this.text = text;
    }
}
