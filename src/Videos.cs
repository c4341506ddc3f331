/*
 * Drives the video screen: a grid of thumbnails filtered by category and a player overlay with
 * play, pause, sound and seek controls. playMovie loads a thumb's video, shows the overlay and
 * fades out ambient sound, and stopMovie reverses this. Update keeps the seek slider in step with
 * playback unless it is being dragged, and fades the controls toward a target alpha set by timers
 * and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class Videos : MonoBehaviour {

	public 	VideoLoader videoLoader;
	public 	GameObject 	videoUI;
	public 	MediaPlayerCtrl mediaPlayer;
	public 	RawImage 	videoTexture;
	public 	GameObject 	videoLoading;
	public 	RectTransform contentHolder;
	public 	DropdownButton dropdown;
	public 	Slider slider;
	public 	Button btnSound;
	public	Sprite soundOn, soundOff;
	public 	Button btnPlay;
	public	Sprite texPlay, texPause;
	public 	LikeButton	likeButton;
	public	CanvasGroup	videoControls;

	/// <summary>
	/// Always 1 or 0, because toggleSound flips it.
	/// </summary>
	float 	volume = 1;
	bool 	isDraggingSlider = false;
	/// <summary>
	/// Set at the end of playback, so the next play press reloads the file instead of resuming.
	/// </summary>
	bool 	moviePlayComplete = false;
	float 	videoControlsAlphaTarget = 1;
	VideoThumb playingThumb;

	void Start () {
		videoUI.SetActive(false);
		hideLoading();
		mediaPlayer.OnReady += videoReady;
		mediaPlayer.OnEnd += videoEnded;
		// Flips the video texture vertically on the macOS player; other platforms keep the scale
		// they already have.
		if(Application.platform == RuntimePlatform.OSXPlayer) {
			videoTexture.rectTransform.localScale = new Vector3(1,-1,1);
		} else if(Application.platform == RuntimePlatform.WindowsPlayer) {
			videoTexture.rectTransform.localScale = new Vector3(1,1,1);
		}
		dropdown.itemSelected += selectCategory;
	}

	void Update () {
		if(!isDraggingSlider) {
			// Maps the position into 5..95 of the slider, e.g. 30000 of 120000 gives 0.25 * 90 + 5
			// = 27.5; a zero position over a zero duration gives NaN, which is skipped.
			float progress = (float)mediaPlayer.GetSeekPosition() / (float)mediaPlayer.GetDuration();
			float sliderVal = (progress * 90f) + 5f;
			if(!float.IsNaN(sliderVal)) {
				slider.value = Mathf.Clamp(sliderVal, 0, 100);
			}
		}
		if(videoUI.activeSelf) {
			// At 2 units per second, a full fade between 0 and 1 takes half a second.
			videoControls.alpha = Mathf.MoveTowards(videoControls.alpha, videoControlsAlphaTarget, Time.deltaTime*2);
		}
	}

	public void playMovie(VideoThumb videoThumb) {
		// The shared like button's count, liked here or answered by the server, goes back to the
		// thumb it was showing, so that video shows it when played again.
		if(playingThumb != null) {
			playingThumb.likes = likeButton.likes;
		}
		playingThumb = videoThumb;
		likeButton.likes = videoThumb.getLikes();
		likeButton.itemId = videoThumb.videoId;

		string localFilePath = videoThumb.getVideoUrl();
		videoUI.SetActive(true);
		mediaPlayer.m_strFileName	= localFilePath;
		mediaPlayer.Load(localFilePath);
		btnPlay.image.sprite = texPause;
		slider.value = 0;

		videoControls.alpha = 1;
		showVideoControls();
		// Drops any pending hide from an earlier video, so the controls stay visible for a full 6
		// seconds.
		CancelInvoke("hideVideoControls");
		Invoke("hideVideoControls", 6f);

		AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_VIDEO_PLAY,
			new[] {
				Tuple.Create(AnalyticsManager.PARAM_VIDEO_ID, videoThumb.videoId.ToString()),
			}.ToDictionary(k => k.Item1, v => v.Item2));

		SoundManager.instance.fadeOutAmbients();
	}

	void hideVideoControls() {
		videoControlsAlphaTarget = 0;
	}

	public void showVideoControls() {
		videoControlsAlphaTarget = 1;
	}

	public void toggleVideoControls() {
		videoControlsAlphaTarget = 1 - videoControlsAlphaTarget;
	}

	public void stopMovie() {
		mediaPlayer.Stop();
		mediaPlayer.UnLoad();
		videoUI.SetActive(false);
		SoundManager.instance.fadeInAmbients();
	}

	void videoReady() {
		// The loading indicator stays up for half a second after the ready callback.
		Invoke("hideLoading", 0.5f);
		if(!mediaPlayer.isMoviePlaying()) {
			mediaPlayer.Play();
		}
	}

	void hideLoading() {
		videoLoading.SetActive(false);
	}

	public void showLoading() {
		videoLoading.SetActive(true);
	}

	void videoEnded() {
		Debug.Log("movie ended");
		btnPlay.image.sprite = texPlay;
		moviePlayComplete = true;
	}

	public void selectCategory(string selectedItem) {
		foreach(Transform thumb in contentHolder) {
			// Matches categories without regard to case; the dropdown's first item makes every
			// thumb visible.
			bool visible = thumb.GetComponent<VideoThumb>().category.ToUpper().Equals(selectedItem.ToUpper()) || dropdown.items[0].Equals(selectedItem);
			thumb.gameObject.SetActive(visible);
			thumb.GetComponent<VideoThumb>().visibleInCategory = visible;
		}
		contentHolder.offsetMin = new Vector2(0,0);
		videoLoader.repositionThumbs();
	}

	public void clickPlayButton() {
		if(moviePlayComplete) {
			mediaPlayer.Load(mediaPlayer.m_strFileName);
			moviePlayComplete = false;
			btnPlay.image.sprite = texPause;
		} else if(!mediaPlayer.isMoviePlaying()) {
			Debug.Log("play "+mediaPlayer.isEnded()+" "+mediaPlayer.GetCurrentState());
			mediaPlayer.Play();
			btnPlay.image.sprite = texPause;
		} else {
			Debug.Log("stop");
			mediaPlayer.Pause();
			btnPlay.image.sprite = texPlay;
		}
		// With the pending auto-hide cancelled, the controls stay visible until they are toggled.
		CancelInvoke("hideVideoControls");
	}

	public void toggleSound() {
		volume = 1 - volume;
		mediaPlayer.SetVolume(volume);
		btnSound.image.sprite = volume == 1 ? soundOn : soundOff;
		CancelInvoke("hideVideoControls");
	}

	public void startSliderDrag() {
		isDraggingSlider = true;
	}

	public void stopSliderDrag() {
		isDraggingSlider = false;
		// The inverse of Update's 5..95 display mapping, so the video goes to where the handle
		// was dropped, e.g. value 50 on a 120000 duration seeks to 60000, value 5 to 0.
		int value = Mathf.RoundToInt((slider.value - 5) / 90 * mediaPlayer.GetDuration());
		mediaPlayer.SeekTo(value);
	}

}
