using UnityEngine;

/// <summary>
/// One page of the mission-bay billboard: its place in the feed, its image address and, once
/// downloaded, the image. BillboardItem loads and frees the texture.
/// </summary>
public class BillboardDataItem
{
    public int itemIndex;
    public string imageURL;

    public Texture2D itemTexture { get; set; }

    public BillboardDataItem(int itemIndex, string imageURL)
    {
        this.itemIndex = itemIndex;
        this.imageURL = imageURL;
    }
}
