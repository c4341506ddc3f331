using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

/// <summary>
/// The billboard in the mission bay. It fetches the billboard pages from the content feed and puts
/// the first page's image on the billboard's screen; a tap on the billboard opens billboardUI through
/// the overview controller and, the first time, hands it the pages.
///
/// Feed (GET ConfigManager.getVideoListUrl(), the content-promotion feed that also lists the
/// videos), one object per page in display order, all values strings:
///   { "billboard": { "&lt;pageId&gt;": { "image": "&lt;image url&gt;", "title": "...", "text": "..." } } }
/// </summary>
public class Billboard : MonoBehaviour
{
    public MissionsOverviewController missionsOverviewController;
    public BillboardUI billboardUI;

    private readonly List<BillboardDataItem> dataItems = new List<BillboardDataItem>();
    private bool pagesHandedOver;

    void Start()
    {
        StartCoroutine(loadBillboard());
    }

    private IEnumerator loadBillboard()
    {
        WWW www = new WWW(ConfigManager.instance.getVideoListUrl());
        yield return www;
        LegoApi.Log(www);
        Dictionary<string, fsData> pages = string.IsNullOrEmpty(www.error)
            ? LegoApi.Child(LegoApi.ParseObject(www.text), "billboard") : null;
        www.Dispose();
        if (pages == null)
            yield break;

        foreach (string id in pages.Keys)
        {
            Dictionary<string, fsData> page = LegoApi.Child(pages, id);
            string image = LegoApi.Field(page, "image");
            if (!string.IsNullOrEmpty(image))
                dataItems.Add(new BillboardDataItem(dataItems.Count, image, LegoApi.Field(page, "title"), LegoApi.Field(page, "text")));
        }
        if (dataItems.Count == 0)
            yield break;

        yield return StartCoroutine(showOnScreen(dataItems[0]));
    }

    /// <summary>
    /// Puts the page's image on the billboard's screen, in a texture of the screen's own: billboardUI
    /// frees the pages' textures as it pages.
    /// </summary>
    private IEnumerator showOnScreen(BillboardDataItem item)
    {
        WWW www = new WWW(item.imageURL);
        yield return www;
        LegoApi.Log(www);
        if (string.IsNullOrEmpty(www.error) && billboardUI.billboardImageRenderer != null)
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            www.LoadImageIntoTexture(texture);
            billboardUI.billboardImageRenderer.material.mainTexture = texture;
        }
        www.Dispose();
    }

    void Update()
    {
        // The overview controller is disabled while a menu or the billboard itself is open.
        if (dataItems.Count == 0 || missionsOverviewController == null || !missionsOverviewController.enabled
            || missionsOverviewController.menuUp || !InputHelper.didTap())
            return;

        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(InputHelper.inputPosition()), out hit)
            && hit.transform != null && (hit.transform == transform || hit.transform.IsChildOf(transform)))
        {
            missionsOverviewController.billBoardSelected();
            // Only now is the slider shown, so the pages made in it can start their downloads.
            if (!pagesHandedOver)
            {
                pagesHandedOver = true;
                billboardUI.setUpForDataItems(dataItems);
            }
        }
    }
}
