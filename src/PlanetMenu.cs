/*
 * Runs the planet selection menu. A SnapScrollList of invisible UI cells supplies the selected
 * index, and Start converts one cell's screen width into a world spacing for the Planets
 * container. UpdateIndex, subscribed to index changes, refreshes the name, progress bar, features
 * and status labels, and moves the container to follow the scroll. Zoom switches between the
 * zoomed and overview layouts and swaps the zoom buttons. Show and Hide restore and save the last
 * index and zoom mode in PlayerPrefs.
 */
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class PlanetMenu : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys: zoom mode is stored as 1 or 0, and the last selected index is written by
    /// Hide and read by Show.
    /// </summary>
    public const string ZOOM_MODE_KEY = "KEY_ZOOM_MODE";
    private const string LAST_SELECTED_KEY = "KEY_LAST_SELECTED";

    public Map _map;
	public Droid _droid;
	public Animator _mapMenuAnimator;
	public ScrollRect _scrollRect;
    public SnapScrollList _snapScrollList;
    public Text _planetText;
    public Button _leftArrow;
    public Button _rightArrow;
    public Button _zoomInButton;
    public Button _zoomOutButton;
    public Planets _planetContainer;

    public Transform _zoomUI;
    public PlanetProgress _planetProgress;
    public PlanetFeatures _planetFeatures;

    bool zoomMode = false;
    float numberOfPlanets;
    /// <summary>
    /// With 5 planets and 3 steps between them this is 1 / (15 - 1) = 1/14.
    /// </summary>
    float planetStepDistance;

    Vector3 m_shipAxis;
    Quaternion m_planetRotation;
	Quaternion m_planetRotationFlat;
    Quaternion m_planetRotationInv;

    bool _useTutorialPlanet = false;

	bool showArrows = true;

    int currentIndex = 0;

    int stepsBetweenPlanets = 3;

    /// <summary>
    /// True before the first Show completes and again after Hide; while set, UpdateIndex refreshes
    /// the labels even when the index has not changed.
    /// </summary>
    bool bFirstInit = true;

    int scrollIndex {
        get {
            return _snapScrollList.CurrentItemIndex.Value;
        }
    }

    void Start() {
        zoomMode = PlayerPrefs.GetInt(ZOOM_MODE_KEY, 0) == 1;
		showArrows = true;

        numberOfPlanets = _planetContainer.planetPrefabs.Length;
        planetStepDistance = 1.0f / (numberOfPlanets * stepsBetweenPlanets - 1);

        Planets.OnSelect.AddListener(SelectClicked);

        //Find distance between planets
        RectTransform planetRT = _scrollRect.content.GetChild(0).GetComponent<RectTransform>();
        // Measures the world distance between neighbouring planets. The first cell's width is
        // scaled by pixelWidth / 200, and two rays are cast at that spacing around the screen
        // centre. Each ray is advanced until it has moved `distance` along z, the depth of planet
        // 0, and the difference of their x values is the spacing.
        Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        float distance = _planetContainer.GetPlanetItem(0).transform.position.z - Camera.main.transform.position.z;
        float sizeCorrection = planetRT.sizeDelta.x * (Camera.main.pixelWidth / 200f);
        Ray point1 = Camera.main.ScreenPointToRay(new Vector3(screenCenter.x - sizeCorrection * 0.5f, 0f, 0f));
        Ray point2 = Camera.main.ScreenPointToRay(new Vector3(screenCenter.x + sizeCorrection * 0.5f, 0f, 0f));
        float distanceBetweenPlanets = (point2.origin.x + point2.direction.x * (distance / point2.direction.z)) - (point1.origin.x + point1.direction.x * (distance / point1.direction.z));
        _planetContainer.distanceBetweenPlanets = Mathf.Abs(distanceBetweenPlanets);
        // Zoomed layout spaces planets twice as far apart.
        _planetContainer.distanceBetweenPlanetsZoomed = _planetContainer.distanceBetweenPlanets * 2;

        for (int i = 0; i < _planetContainer.planetPrefabs.Length; i++) {
            Vector3 pos = _planetContainer.GetPlanetItem(i).transform.localPosition;
            // Places planet i at i times the spacing, doubled in zoom mode; a spacing of 1.5 in
            // zoom puts planet 2 at x = 6.
            pos.x = i * distanceBetweenPlanets * (zoomMode ? 2f : 1f);
            _planetContainer.GetPlanetItem(i).transform.localPosition = pos;
        }
        
        StartReactive();

        // Applies the saved zoom mode without animation, after the index subscription exists.
        Zoom(PlayerPrefs.GetInt(ZOOM_MODE_KEY, 0) == 1, true);
    }
    
	bool _menuHidden;
	
	public void Show() {
		_menuHidden = false;

        gameObject.SetActive(true);
        
        _zoomUI.gameObject.SetActive(true);
        
        _planetContainer.Show();

        // Without a saved index, opens on index 1 when a tutorial planet was set and on index 0
        // otherwise.
        _snapScrollList.Snap(PlayerPrefs.GetInt(LAST_SELECTED_KEY, _useTutorialPlanet ? 1 : 0), true);

		// After 0.1 s the zoom is re-applied without animation and arrows and sounds are restored.
		// bFirstInit is cleared last, so index updates before this still refresh the labels.
		LeanTween.delayedCall(0.1f, () => {
			Zoom(PlayerPrefs.GetInt(ZOOM_MODE_KEY, 0) == 1, true);
			
			showArrows = true;
			UpdateArrowState();
			
			_planetText.enabled = true;
			
			SoundManager.instance.playSound(SoundEvent.DROID_SHOWMENU);
			SoundManager.instance.fadeIn(SoundEvent.DROID_MENU_LOOP);
			SoundManager.instance.fadeOut(SoundEvent.DROID_MOVE_LOOP);
			SoundManager.instance.fadeOut(SoundEvent.DROID_MOVETURN_LOOP);
			
			_droid.stopTalking();

			bFirstInit = false;
		});
	}

	/// <summary>
	/// Hides planets, features and menu sounds but leaves this menu active; Hide performs the
	/// deactivation and saving.
	/// </summary>
	public void HidePlanets() {
		
		_planetContainer.Hide();
		
		// Hide feature buttons
		_planetFeatures.HideAll();
		
		// SFX and sound
		SoundManager.instance.playSound(SoundEvent.DROID_HIDEMENU);
		SoundManager.instance.fadeOut(SoundEvent.DROID_MENU_LOOP);
		SoundManager.instance.fadeInVolume(SoundEvent.DROID_MOVE_LOOP);
		SoundManager.instance.fadeInVolume(SoundEvent.DROID_MOVETURN_LOOP);
		
		_droid.startTalking();
	}

    public void Hide() {
        bFirstInit = true;
        _menuHidden = true;
        _useTutorialPlanet = false;

        // Persists the index and zoom mode that Show and Start read back.
        PlayerPrefs.SetInt(LAST_SELECTED_KEY, currentIndex);
        PlayerPrefs.SetInt(ZOOM_MODE_KEY, zoomMode ? 1 : 0);
		
		showArrows = false;
		_zoomUI.gameObject.SetActive(false);
        _zoomInButton.gameObject.SetActive(false);
        _zoomOutButton.gameObject.SetActive(false);

        _snapScrollList.AbortSnap();

        gameObject.SetActive(false);
    }

    void UpdateArrowState() {
		// Arrows appear only in zoom mode with more than one planet, and each hides at its end;
		// with 4 planets at index 3 only the left arrow shows.
		bool arrows = numberOfPlanets > 1 && showArrows;
        _leftArrow.gameObject.SetActive(arrows && scrollIndex != 0 && zoomMode);
        _rightArrow.gameObject.SetActive(arrows && scrollIndex != (int)numberOfPlanets - 1 && zoomMode);
    }

    protected virtual void StartReactive() {
        // UniRx pushes a ReactiveProperty's current value on subscribe, and Skip(1) drops it.
        // AddTo(this) ends the subscription when this component's GameObject is destroyed.
        _snapScrollList.CurrentItemIndex.Skip(1).Subscribe(index => UpdateIndex(index)).AddTo(this);
    }

    /// <summary>
    /// The flag makes Show fall back to index 1; the planet's tutorial marker is activated and the
    /// list snaps to it.
    /// </summary>
    public void SetTutorialPlanet(Location location) {
		_useTutorialPlanet = true;
		PlanetItem item = _planetContainer.GetPlanetItem(location);
		if (item != null) {
            item.SetTutorialPlanet();
            _snapScrollList.Snap(item.id, false);
        } else {
            Debug.LogError("The tutorial planet selected was not found.");
		}
	}

    public void UpdateIndex(int index) {
        if (_menuHidden) return;
        // Ignores -1 and indices past the last planet, leaving currentIndex unchanged.
        if (_planetContainer.planetPrefabs.Length <= index || index == -1) {
            return;
        }

        RectTransform planetRT = _scrollRect.content.GetChild(0).GetComponent<RectTransform>();
        Vector2 canvasOffset;
        // Computes the scroll fraction from where the screen centre falls inside the first cell,
        // divided by the whole span of cells. With 200-wide cells, 5 cells and the centre 400 to
        // the right, amount = 400 / 800 = 0.5.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(planetRT, new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), Camera.main, out canvasOffset);
        float amount = canvasOffset.x / (planetRT.sizeDelta.x * (_scrollRect.content.childCount - 1));
        
        UpdateArrowState();

        if (index != currentIndex || bFirstInit) {
            // Locked planets show an empty name.
            _planetText.text = !_planetContainer.IsLocked(index) ? _planetContainer.planetPrefabs[index].name.ToUpper() : string.Empty;
            _planetProgress.gameObject.SetActive(!_planetContainer.IsLocked(index) && zoomMode);

            // Only one pending feature swap survives. The old planet's status hides at once, and
            // after 0.3 s the new planet's features and status appear, so quick scrolling cannot
            // apply a stale index.
            LeanTween.cancel(_planetFeatures.gameObject);
            _planetContainer.GetPlanetItem(currentIndex).HideStatusText();
            LeanTween.value(_planetFeatures.gameObject, 0.0f, 1.0f, 0.3f).setOnComplete(() => {
                _planetFeatures.SetFeatures(_planetContainer.GetPlanetFeatures(index));
                _planetContainer.GetPlanetItem(index).ShowStatusText();
            });

            if (zoomMode) {
                UpdateZoomUI(index);
            } else {
                UpdateUI(index);
            }
        }

        // Updated after the old planet's status was hidden and after UpdateZoomUI has unfocused
        // the old planet through currentIndex.
        currentIndex = index;

        // Continuing the example: with 5 planets and spacing 1.5, offsetX = 0.5 * -4 * 1.5 = -3,
        // half of the 6-unit row.
        float offsetX = amount * -(_planetContainer.planetPrefabs.Length - 1) * (_planetContainer.zoomMode ? _planetContainer.distanceBetweenPlanetsZoomed : _planetContainer.distanceBetweenPlanets);
        // While Planets reports a zoom transition, its position is left to that transition.
        if (!_planetContainer.zooming) {
            _planetContainer.transform.localPosition = new Vector3(offsetX, 0, 0);
        }
    }

    public void SelectClicked(int id, LocationScene location) {
        // Tapping the centred, unlocked planet opens its scene; any other tap scrolls to the
        // tapped planet.
        if (currentIndex == id && !_planetContainer.GetPlanetItem(id).isLocked) {
            //Arrived to scene
            _map.OnLocationSelected(location);

        } else {
            _snapScrollList.Snap(id, false);
        }
    }

    public void LeftClicked() {
        _snapScrollList.Snap(scrollIndex - 1, false);
    }

    public void RightClicked() {
        _snapScrollList.Snap(scrollIndex + 1, false);
    }

    public void ZoomIn() {
        Zoom(true);
    }

    public void ZoomOut() {
        Zoom(false);
    }

    void Zoom(bool zoom, bool skipAnimation = false) {
        zoomMode = zoom;
        if (zoomMode) {
            // Both arrows are switched on here, and UpdateArrowState at the end hides whichever
            // sits at an end.
            _leftArrow.gameObject.SetActive(true);
            _rightArrow.gameObject.SetActive(true);
            _planetProgress.gameObject.SetActive(!_planetContainer.IsLocked(currentIndex) && zoomMode);

            _zoomInButton.gameObject.SetActive(false);
            _zoomOutButton.gameObject.SetActive(true);

            // Dirty fix to avoid pressing the FADE button again.
            // Problem was "Up" event was lost on animation
            StartCoroutine(ActivateDelayed(_zoomInButton, 0.3f, false));
            StartCoroutine(ActivateDelayed(_zoomOutButton, 0.3f, true));

            // Every planet gets the plain zoomed offset first, and UpdateZoomUI then focuses the
            // current one.
            for (int i = 0; i < _planetContainer.planetPrefabs.Length; ++i) {
                _planetContainer.GetPlanetItem(i).SetTutorialArrowZoomed();
            }

            UpdateZoomUI(this.currentIndex, skipAnimation);

        } else {
            _leftArrow.gameObject.SetActive(false);
            _rightArrow.gameObject.SetActive(false);
            _planetProgress.gameObject.SetActive(false);
            
            _zoomInButton.gameObject.SetActive(true);
            _zoomOutButton.gameObject.SetActive(false);

            // Dirty fix to avoid pressing the FADE button again.
            // Problem was "Up" event was lost on animation
            StartCoroutine(ActivateDelayed(_zoomInButton, 0.3f, true));
            StartCoroutine(ActivateDelayed(_zoomOutButton, 0.3f, false));

			
			for (int i = 0; i < _planetContainer.planetPrefabs.Length; ++i)
            {
                // Back in the overview, every marker returns to its start position and every
                // planet's focused flag is cleared.
                _planetContainer.GetPlanetItem(i).ResetTutorialArrow();
            }
            
            UpdateUI(this.currentIndex, skipAnimation);
        }
		
		//Check if currentIndex is 0 or last
		if(zoomMode)
			UpdateArrowState();
	}

    void UpdateUI(int index, bool skipAnimation = false) {
        _planetContainer.UpdateZoomOut(index, skipAnimation);
    }

	void UpdateZoomUI(int index, bool skipAnimation = false) {
       // Unfocuses the planet at currentIndex before focusing index; this works because
       // UpdateIndex calls this before it overwrites currentIndex.
       _planetContainer.GetPlanetItem(currentIndex).SetTutorialArrowZoomed();
        _planetContainer.GetPlanetItem(index).SetTutorialArrowFocusedZoomed();

        _planetContainer.UpdateZoomIn(index, skipAnimation);

        // The progress bar is refreshed only while it is active, that is, in zoom mode on an
        // unlocked planet.
        if (_planetProgress.gameObject.activeSelf) _planetProgress.UpdateProgress(_planetContainer.GetLocation(index));
    }

    /// <summary>
    /// Toggles the component's enabled flag, such as a Button, not its GameObject, after the delay.
    /// </summary>
    IEnumerator ActivateDelayed(MonoBehaviour mb, float seconds, bool activate) {
        yield return new WaitForSeconds(seconds);
        mb.enabled = activate;
    }
}
