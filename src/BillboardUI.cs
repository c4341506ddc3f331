/*
 * Runs a paged billboard that scrolls sideways: it builds one BillboardItem per data item side by
 * side in a ScrollRect and moves between pages with the arrow buttons. It also swaps the close,
 * info and arrow buttons when a page's info overlay opens or closes. Each page change keeps
 * textures only for pages near the current one and frees the rest. A PlayerPrefs flag chooses
 * between showing the disclaimer and the slider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BillboardUI : MonoBehaviour
{
	
	public MeshRenderer billboardImageRenderer;
	
	public MissionsOverviewController missionsOverviewController;
	
	public ScrollRect scrollRect;
	
	public GameObject baseItem;
	
	public GameObject slider;
	
	public GameObject disclaimer;
	
	public Button infoButton;
	
	public Button backButton;
	
	public Button closeButton;
	
	public Button leftButton;
	
	public Button rightButton;

	const string KEY_APPROVED = "KEY_APPROVED";

    List<BillboardItem> billboardItems = new List<BillboardItem>();

	int currentIndex;
	
	
	/// <summary>
	/// Example: with textureBuffer 3 at index 5, pages 3 to 7 are kept, which is five textures, and
	/// every other page's texture is destroyed.
	/// </summary>
	[Tooltip("Keeps textureBuffer*2-1 in memory")]
	[Range(2f, 10f)]

	public int textureBuffer = 3;





	void Start()
	{
		// Start sets the approval flag, so every later showDisclaimer(true) goes straight to the
		// slider.
		PlayerPrefs.SetInt(KEY_APPROVED, 1);
		this.showSlider(false);
	}



	public void setUpForDataItems(List<BillboardDataItem> dataItems) 
	{
		
		this.backButton.gameObject.SetActive(false);
		
		// Each page is 2560 wide, so three items land at x 0, 2560 and 5120, and the content width
		// becomes 7680.
		float xOffset = 0f;
		
		foreach (BillboardDataItem dataItem in dataItems) 
		{
			
			BillboardItem billboardItem = Instantiate(this.baseItem).GetComponent<BillboardItem>();
			
			billboardItem.transform.SetParent(this.scrollRect.content);
            
			billboardItem.showForBillboardDataItem(dataItem, this.GetComponent<RectTransform>().sizeDelta);
			
			billboardItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset, 0f);
			
			xOffset += billboardItem.GetComponent<RectTransform>().rect.width;
			
			billboardItems.Add(billboardItem);
		}

		
		this.scrollRect.content.GetComponent<RectTransform>().sizeDelta = new Vector2(xOffset, this.scrollRect.content.GetComponent<RectTransform>().sizeDelta.y);
		
		// currentIndex is still 0 here, which matches the index the display callback reads. With
		// an empty list this indexes billboardItems[0] and throws.
		this.scrollToIndex(0);
	}

	public void showDisclaimer(bool shouldShow)
	{
		
		if (shouldShow && PlayerPrefs.HasKey(KEY_APPROVED)) {
			this.showSlider (true);
			return;
		}

		this.GetComponent<Canvas>().enabled = shouldShow;
		
		this.disclaimer.SetActive(shouldShow);
		
		this.slider.SetActive(!shouldShow);	
	}

	public void showSlider(bool shouldShow)
	{
		
		if (shouldShow && !PlayerPrefs.HasKey(KEY_APPROVED)) {
			PlayerPrefs.SetInt (KEY_APPROVED, 1);
		}
		
		this.GetComponent<Canvas>().enabled = shouldShow;
		
		this.disclaimer.SetActive(!shouldShow);
		
		this.slider.SetActive(shouldShow);
		
	}

	void scrollToIndex(int index)
	{	
		// The arrows stay active but hide their graphics until the page image is ready, so the
		// display callback decides which ones reappear.
		this.leftButton.image.enabled = false;
		
		this.rightButton.image.enabled = false;

		billboardItems [index].display(() => {
		
			// The callback reads currentIndex, which the arrow handlers set before calling, rather
			// than the index argument.
			this.leftButton.image.enabled = currentIndex > 0;
			
			this.rightButton.image.enabled = currentIndex < billboardItems.Count - 1;
			
			
			// The target x is the negative page offset, so index 2 moves the content to -5120 over
			// half a second.
			LeanTween.move(this.scrollRect.content.GetComponent<RectTransform>(), new Vector2(-index * 2560, 0), 0.5f).setEase(LeanTweenType.easeOutQuad);

			
			for (int i = 0; i < billboardItems.Count; ++i ) 
			{
				
				if (i < index + textureBuffer &&  i > index - textureBuffer) 
				{
					billboardItems [i].preloadTexture();
				}
				else
				{
					billboardItems [i].destroyTexture();
				}

			}
			
		});
	}
	
	public void leftArrowSelected()
	{	
		// On the first page the clamp keeps the index at 0, and that page is shown again.
		currentIndex = Mathf.Clamp(currentIndex - 1, 0, billboardItems.Count - 1);
		
		scrollToIndex(currentIndex);
	}
	
	public void rightArrowSelected()
	{	
		// On the last page the clamp keeps the index at Count - 1.
		currentIndex = Mathf.Clamp(currentIndex + 1, 0, billboardItems.Count - 1);
		
		scrollToIndex(currentIndex);
	}

	public void closeButtonSelected()
	{
		this.missionsOverviewController.billBoardCloseSelected();
	}

	public void backButonSelected()
	{
		// Only the current page's overlay is toggled; other pages keep whatever state they had.
		billboardItems [currentIndex].backButtonSelected();
		
		this.closeButton.gameObject.SetActive(true);
		
		this.backButton.gameObject.SetActive(false);
		
		this.infoButton.gameObject.SetActive(true);
		
		this.leftButton.gameObject.SetActive(true);
		
		this.rightButton.gameObject.SetActive(true);
	}

	public void infoButtonSelected()
	{
		billboardItems [currentIndex].infoButtonSelected();

		this.closeButton.gameObject.SetActive(false);
		
		this.backButton.gameObject.SetActive(true);
		
		this.infoButton.gameObject.SetActive(false);
		
		this.leftButton.gameObject.SetActive(false);
		
		this.rightButton.gameObject.SetActive(false);
	}
}
