/*
 * Shows one gallery tile with a thumbnail picture and a title, loading the picture when the tile
 * is enabled and freeing it when it is disabled. Public pictures are downloaded by a coroutine,
 * while private ones are requested from LegoApi, and the tile then waits for that API's load
 * event. On success the tile tells its owning gallery through imageLoaded. A moderation status
 * hides the like button and shows a pending or rejected overlay. imgUrl, isPublic and gallery must
 * be set before the tile is enabled, because OnEnable starts the load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using MyLego;
using MyLego.Model;
using ArabicSupport;
using CaptureAndSave;
using UniRx;
using System.Linq;
using UnityEngine.Events;

public class GalleryThumb : MonoBehaviour {
    public RawImage thumbNail;
    public Text textTitle;

    [NonSerialized]
    public string title;
    [NonSerialized]
    public string description;
    [NonSerialized]
    public string category;
    [NonSerialized]
    public string imgUrl;
    [NonSerialized]
    public Gallery gallery;
    [NonSerialized]
    public RectTransform rectTransform;
    [NonSerialized]
    public bool visibleInCategory = true;
    [NonSerialized]
    public bool isPublic;

    bool thumbLoaded;
    WWW www;

    public GalleryItem galleryItem;
    public LikeButton likeButton;
    public GameObject pendingDisplay;
    public GameObject rejectedDisplay;

    /// <summary>
    /// The moderationStatus setter compares against these exact strings, so any other non-empty
    /// status only hides the like button.
    /// </summary>
    public static string STATUS_INMODERATION = "InModeration";
    public static string STATUS_REJECTED = "Rejected";

    string _moderationStatus;
    public string moderationStatus {
        get {
            return _moderationStatus;
        }
        // An empty or null status changes nothing, and the setter only ever switches overlays on;
        // Awake and ResetForPool are what switch them off.
        set {
            _moderationStatus = value;
            if(!string.IsNullOrEmpty(_moderationStatus)){
                likeButton.gameObject.SetActive(false);
                if(_moderationStatus.Equals(STATUS_INMODERATION)){
                    pendingDisplay.SetActive(true);
                }
                if(_moderationStatus.Equals(STATUS_REJECTED)){
                    rejectedDisplay.SetActive(true);
                }
            }
        }
    }

    void Awake () {
        rectTransform = GetComponent<RectTransform>();
        thumbNail.enabled = false;
        pendingDisplay.SetActive(false);
        rejectedDisplay.SetActive(false);
        // The dark blue tint is the placeholder look shown until a picture arrives; OnDisable
        // restores the same colour.
        thumbNail.color = new Color(0.02f, 0.16f, 0.57f, 1f);
    }

    /// <summary>
    /// With no URL nothing loads and the tile stays hidden. The private-image event is shared by
    /// every tile, which is why the handler below filters by URL.
    /// </summary>
    public void loadThumbNail(){        
        if(imgUrl != null){ 
            if(!isPublic){
                LegoApi.instance.loadPrivateImage(imgUrl);
                LegoApi.instance.OnLoadPrivateImage += OnLoadPrivateImage;
            }else{
                 StartCoroutine(loadThumbNailIntoImage());
            }          
        }
    }

    void OnLoadPrivateImage(string imgUrl, Texture2D texture){
        // Every private image the API loads reaches every subscribed tile, so only a matching URL
        // is applied, and unsubscribing means only the first match is used.
        if(this.imgUrl.Equals(imgUrl) && thumbNail!=null){
            LegoApi.instance.OnLoadPrivateImage -= OnLoadPrivateImage;
            thumbNail.enabled = true;
			thumbNail.texture = texture;
            thumbNail.color = Color.white;
			thumbLoaded = true;
			gallery.imageLoaded(this);
        }
    }

	/// <summary>
	/// The 1x1 texture is only a target: LoadImageIntoTexture resizes it to the downloaded picture.
	/// On an error thumbLoaded stays false, so the next enable tries again.
	/// </summary>
	public IEnumerator loadThumbNailIntoImage () {
		www = new WWW (imgUrl);
		yield return www;

		if (string.IsNullOrEmpty (www.error)) {
            thumbNail.texture = new Texture2D (1, 1, TextureFormat.RGB24, false);
			www.LoadImageIntoTexture (thumbNail.texture as Texture2D);
			thumbNail.enabled = true;
			thumbLoaded = true;
		    thumbNail.color = Color.white;
			gallery.imageLoaded(this);
		}
		// Disposing and nulling here in every case means OnDisable finds no request left to
		// dispose.
		www.Dispose();
		www = null;
	}

	public void OnEnable(){
		if (!thumbLoaded){
			loadThumbNail();
		}
	}

    public void ResetForPool(){
        thumbNail.enabled = false;
        pendingDisplay.SetActive(false);
        rejectedDisplay.SetActive(false);
    }

	public void OnDisable(){		
        // Stops a running download or the wait for a private picture so neither can fill a tile
        // that is already disabled. The next enable loads it again.
        StopAllCoroutines();
        if(www != null){
            www.Dispose();
            www = null;
        }
        LegoApi.instance.OnLoadPrivateImage -= OnLoadPrivateImage;
		// The texture is destroyed only when one was loaded, and thumbLoaded is cleared so the
		// next enable reloads it.
		if(thumbLoaded){
			thumbLoaded = false;
			DestroyImmediate(thumbNail.texture);
            thumbNail.texture = null;
			Resources.UnloadUnusedAssets();
            thumbNail.color = new Color(0.02f, 0.16f, 0.57f, 1f);
		}
	}

    internal void setTitle(string title){
        textTitle.text = title;
        this.title = title;
    }

    public void clickThumb () {
        gallery.showDetail(this);
    }

    /// <summary>
    /// Passes the API, the item id and the current like count on to the like button for this tile.
    /// </summary>
    public void setupLikeButton(LegoApi legoApi, string itemId, int likes) {
        likeButton.setLegoApi(legoApi);
        likeButton.itemId = itemId;
        likeButton.likes = likes;
    }
}
