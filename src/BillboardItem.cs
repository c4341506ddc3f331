/*
 * Shows one billboard page: it fills titles and text from a data item, switches between a plain
 * view and an info overlay, and downloads the page image into a texture stored on the data item.
 * display, preloadTexture and destroyTexture each decide from whether that texture exists, so the
 * slider can free a texture and have it fetched again later. Pending downloads are kept in a list
 * so that display can dispose of them before it starts its own load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class BillboardItem : MonoBehaviour
{
	public GameObject preloader;
	
	public RawImage image;
	
	public Image darkenImage;
	
	public Text text;
	
	public Text topTitle;
	
	public Text bottomTitle;
	
	
	
	
	

	BillboardDataItem dataItem;
	
	Vector2 size;

	List<WWW> downloads = new List<WWW>();





	public void showForBillboardDataItem(BillboardDataItem dataItem, Vector2 screenSize) 
	{
		this.name = "BillboardItem: "+dataItem.itemIndex;
		
		this.dataItem = dataItem;
		
		this.transform.localScale = Vector3.one;

		// The fixed 2560 width must match the 2560 step BillboardUI scrolls by, because the slider
		// places pages using this rect width.
		GetComponent<RectTransform>().sizeDelta = new Vector2(2560f,0);

		this.topTitle.text = this.bottomTitle.text = dataItem.title;
		
		this.text.text = dataItem.text;
		
		this.darkenImage.gameObject.SetActive(false);
		
		this.text.gameObject.SetActive(false);
		
		this.topTitle.gameObject.SetActive(false);
		
		this.gameObject.SetActive(true);
		
		// The image stays transparent until a texture is ready; display or loadTexture turns it
		// white.
		this.image.color = Color.clear;
		
		this.preloader.SetActive(false);
	}

	public void backButtonSelected()
	{
		this.bottomTitle.gameObject.SetActive(true);
		
		this.darkenImage.gameObject.SetActive(false);
		
		this.topTitle.gameObject.SetActive(false);
		
		this.text.gameObject.SetActive(false);
	}

	public void infoButtonSelected()
	{
		this.bottomTitle.gameObject.SetActive(false);
		
		this.darkenImage.gameObject.SetActive(true);
		
		this.topTitle.gameObject.SetActive(true);
		
		this.text.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The callback runs at once when the texture is cached, otherwise after the download, even a
	/// failed one. StopAllCoroutines cancels a pending preload, whose request is disposed here, so
	/// the load restarts with this callback.
	/// </summary>
	public void display(Action callback)
	{

		if (this.dataItem.itemTexture == null) 
		{
			
			StopAllCoroutines();
			
			downloads.ForEach(download => download.Dispose());
			
			downloads.Clear();

			preloader.SetActive(true);
			
			StartCoroutine(loadTexture(callback));
		}
		else 
		{
			
			this.image.color = Color.white;
			
			callback();
		}
		
	}
	
	public void preloadTexture() 
	{
		if (this.dataItem.itemTexture == null) 
		{
			
			// A second call while an earlier load is still pending starts another request, since
			// itemTexture stays null until a download succeeds.
			StartCoroutine(loadTexture(null));
		}
		else 
		{
			
			
			
		}
        
	}
	
	public void destroyTexture() 
	{
		if (this.dataItem.itemTexture != null) 
		{
			// Under Unity's object equality a destroyed texture compares equal to null, so the
			// next display or preload downloads it again. Passing true allows it to be destroyed
			// even when it is an asset.
			DestroyImmediate(this.dataItem.itemTexture, true);
		}
		else 
		{
			
			
		}
        
	}
	
	IEnumerator loadTexture(Action callback) 
	{
		
		WWW www = new WWW(dataItem.imageURL);
		
		// Registered so that display can dispose of this request if a new load replaces it.
		downloads.Add(www);
		
		yield return www;

		LegoApi.Log(www);

		if (string.IsNullOrEmpty(www.error)) 
		{
			
			// On error itemTexture stays null and the image stays hidden, so the next display tries
			// again.
			dataItem.itemTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
			
			// LoadImageIntoTexture resizes the 1x1 texture to the size of the downloaded image.
			www.LoadImageIntoTexture(dataItem.itemTexture);
			
			this.image.texture = dataItem.itemTexture;
		}
		
		downloads.Remove(www);
		
		www.Dispose();
		
		www = null;
		
		this.preloader.SetActive(false);
		
		this.image.color = dataItem.itemTexture != null ? Color.white : Color.clear;
		
		if (callback != null) 
		{
			
			callback();
		}
	}
	
	
}
