using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Controls the planets behaviour.
/// </summary>
public class Planets : MonoBehaviour {

	/// <summary>
	/// Planets event triggered on planet selection.
	/// </summary>
	public static MapPlanetSelectEvent OnSelect;

	/// <summary>
	/// Distance the clicker need to move without triggering a planet selection.
	/// </summary>
	public float distanceToNotCountAsClick;

	/// <summary>
	/// Seconds the user can keep its finger down and still trigger a planet selection.
	/// </summary>
	public float secondsDownToNotCountAsClick;

	/// <summary>
	/// Seconds that the zoom transisiton will take.
	/// </summary>
	public float zoomInSeconds;

	/// <summary>
	/// Distance between planets not zoomed.
	/// </summary>
	public float distanceBetweenPlanets;

	/// <summary>
	/// Distance between planhets zoomed.
	/// </summary>
	public float distanceBetweenPlanetsZoomed;

	/// <summary>
	/// Test variable. Not currently being used.
	/// </summary>
	public float testValue = 1.0f;

	/// <summary>
	/// Starting position for the whole hierarchy of planets.
	/// </summary>
	public Vector3 startingPos;

	/// <summary>
	/// Scale velocity used to interpolate the planet scales.
	/// </summary>
	public float scaleVelocity;

	/// <summary>
	/// Minimum scale when the planet is not selected and not zoomed.
	/// </summary>
	public float minScale;
	
	/// <summary>
	/// Minimum scale when the planet is not selected and is zoomed. Should be the same as <see cref="minScale"/>
	/// </summary>
	public float minScaleZoom;
	
	/// <summary>
	/// Maximum scale when the planet is selected and not zoomed.
	/// </summary>
	public float maxScale;
	
	/// <summary>
	/// Maximum scale whne the planet is selected and zoomed.
	/// </summary>
	public float maxScaleZoom;

    private Transform[] planetInstances;
    private PlanetItem[] planetItems;
    public Transform[] planetPrefabs;

	/// <summary>
	/// Multiplier used to control the offset between each planet when the user swipes.
	/// The higher it is the bigget the distance beteween planets when the user starts
	/// swiping.
	/// </summary>
	public float planetOffsetMultiplier;

	/// <summary>
	/// Whether the planets are currently zoomed or not.
	/// </summary>
	public bool zoomMode = false;

    private float timeSincePressed;
    private Vector3 posSincePressed;

    private int currentPlanetIndex;

    [System.NonSerialized]
    public bool zooming;
    [System.NonSerialized]
    public int testIndex;

    public float baseOffset;
    private float zoomPercentage;

    public class MapPlanetSelectEvent : UnityEvent<int,LocationScene>
    {
    }

    /// <summary>
    /// Initializes the planets.
    /// </summary>
    void Awake() {
		zoomMode = PlayerPrefs.GetInt ("KEY_ZOOM_MODE", 0) == 1 ? true : false;
		OnSelect = new MapPlanetSelectEvent();

		timeSincePressed = 0.0f;

		// Need to instantiate the object because it won't be recognized as a raycast hit. Can't use any other prefab via drag and drop in the final project.
		planetInstances = new Transform[planetPrefabs.Length];
		planetItems = new PlanetItem[planetPrefabs.Length];
		for (int i = 0; i < planetPrefabs.Length; i++) {
            // Each planet starts one distanceBetweenPlanets further along x from startingPos, so
            // index i sits at i times the spacing and centring on index n means moving the parent
            // to -n times the spacing.
            planetInstances[i] = Instantiate(planetPrefabs[i], new Vector3(startingPos.x + distanceBetweenPlanets * i, startingPos.y, startingPos.z), Quaternion.identity);
            planetInstances[i].SetParent(transform);
			planetInstances [i].localRotation = Quaternion.identity;

            planetItems[i] = planetInstances[i].GetComponent<PlanetItem>();
            planetItems[i].id = i;

            // A planet that matches the current location is marked current even if it is also
            // locked or new; only one of the three states is applied per planet.
            if (GameStateManager.instance.currentLocationScene.location == planetItems[i].planetSceneType.location)
            {
                planetItems[i].SetCurrentPlanet(true);
                currentPlanetIndex = i;
            }
            else if (planetItems[i].isLocked)
            {
                planetItems[i].SetLockedStatus();
            }
            else if (planetItems[i].isNew)
            {
                planetItems[i].SetNewStatus();
            }
        }

		// The offset is run once before the first scale update so the first frame already has the
		// swipe spacing in place.
		UpdateOffset ();
		UpdatePlanetScales();
    }

    /// <summary>
    /// Touch handling and scale updates.
    /// </summary>
    void Update() {
		// A tap counts as a selection only if it is released within secondsDownToNotCountAsClick
		// of the press and has moved less than distanceToNotCountAsClick pixels; longer or wider
		// gestures are left as swipes.
		if (Input.GetMouseButtonDown (0)) {
			timeSincePressed = Time.time;
			posSincePressed = Input.mousePosition - Vector3.zero;
		} else if (Input.GetMouseButtonUp (0)) {
			if (Time.time - timeSincePressed <= secondsDownToNotCountAsClick) {
				if ((posSincePressed - (Input.mousePosition - Vector3.zero)).magnitude < distanceToNotCountAsClick) {
						RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						// The ray is limited to 100 units, so planets further from the camera than
						// that cannot be selected.
						if (Physics.Raycast(ray, out hit, 100)) {
							// The hit collider may sit on a child of the planet, so the PlanetItem
							// is looked up through the parents.
							PlanetItem planetItem = hit.transform.GetComponentInParent<PlanetItem>();
							if (planetItem != null) {
								OnSelect.Invoke(planetItem.id, planetItem.planetSceneType);
							}
						}
				}
			}
		}

        UpdatePlanetScales();
    }

    void LateUpdate()
    {
        // The offset is applied in LateUpdate so it uses the parent position after anything that
        // moved it during Update.
        UpdateOffset();
    }

    /// <summary>
    /// Shows all the planets with the appopriate animation.
    /// </summary>
    public void Show() {
		for (int i = 0; i < planetItems.Length; i++) {
            planetItems[i].AnimateIn(i * 0.1f);
        }
    }

    /// <summary>
    /// Hides the hierarchy of planets with an animation.
    /// </summary>
    public void Hide() {
		if (planetItems == null) {
			return;
		}
		for (int i = 0; i < planetItems.Length; i++) {
            // Delays run in reverse order, so the last planet starts hiding first; with 4 planets
            // the delays are 0.2, 0.15, 0.1 and 0.05 seconds.
            planetItems[i].AnimateOut((planetItems.Length - i) * 0.05f);
            planetItems[i].HideStatusText();
        }
    }

	/// <summary>
	/// Updates the planets scales depending of their position on screen.
	/// </summary>
	private void UpdatePlanetScales() {
		// While a zoom tween runs, LeanTween owns the scales, and lerping here would fight it.
		if (zooming) {
			return;
		}
		for (int i = 0; i < planetInstances.Length; i++) {
			var planetInstance = planetInstances [i];

			// Screen position is the parent offset plus the planet's own local position, so a
			// planet at the centre of the view has x near 0.
			var destinationScale = destinationScaleForPosition (planetInstance.transform.parent.localPosition + planetInstance.transform.localPosition, zoomMode);

			// The lerp factor depends on frame time; if scaleVelocity * deltaTime reaches 1 the
			// scale snaps straight to the target.
			var newScale = Mathf.Lerp(planetInstance.localScale.x, destinationScale, scaleVelocity * Time.deltaTime);

			planetInstance.localScale = new Vector3(newScale, newScale, newScale);
		}
    }

	/// <summary>
	/// Updates the label title text alpha
	/// </summary>
	private void UpdateTitleVisibility() {
		for (int i = 0; i < planetItems.Length; i++) {
			var planetItem = planetItems [i];

			var extraDistance = distanceBetweenPlanets * 0.3f;
			var fadeDistance = distanceBetweenPlanets * 0.5f;
			
			var distance = planetItem.transform.parent.localPosition.x + planetItem.transform.localPosition.x;
			distance = Mathf.Abs(distance);
			distance -= extraDistance;

			// The title stays fully visible within 0.3 spacings of the centre and fades to zero
			// over the next 0.5 spacings; for a spacing of 10, x = 5.5 gives alpha 1 - 2.5/5 =
			// 0.5.
			var titleAlpha = 1 - (Mathf.Min(1.0f, Mathf.Max(0, distance) / fadeDistance));

			planetItem.titleAlpha = titleAlpha;
		}
    }

	/// <summary>
	/// Updates the position offset when swiping planets.
	/// </summary>
	public void UpdateOffset() {
		for (int i = 0; i < planetItems.Length; i++) {

			// The spacing blends between the normal and zoomed distance by zoomPercentage, which
			// is 0 when zoomed out and 1 when zoomed in.
			var distanceBetweenPlanetsAnimated = distanceBetweenPlanets + (distanceBetweenPlanetsZoomed - distanceBetweenPlanets) * zoomPercentage;

			var planetItem = planetItems [i];

			var distance = planetItem.transform.parent.localPosition.x + planetItem.transform.localPosition.x;
			var normalizedDistance = distance / distanceBetweenPlanetsAnimated;

			float multiplier = 0.0f;
			if (normalizedDistance != 0.0f) {
				// This keeps only the sign (-1, 0 or 1), so the offset pushes each planet away
				// from the centre on its own side.
				multiplier = normalizedDistance / Mathf.Abs(normalizedDistance);
			}
			
			// Planets within one spacing of the centre get no push; beyond that the push grows
			// with the square of the extra distance.
			normalizedDistance = Mathf.Max(0, Mathf.Abs(normalizedDistance) - 1.0f);
			
			// The lower bound of -2 spacings at zoom 0 shrinks to 0 at full zoom, but the squared
			// term is never negative, so in practice the offset is that term.
			var offset = Mathf.Max(-((1.0f - zoomPercentage) * 2.0f) * distanceBetweenPlanetsAnimated, normalizedDistance * normalizedDistance * (planetOffsetMultiplier * distanceBetweenPlanetsAnimated));

			planetItem.offset.localPosition = new Vector3(offset * multiplier, 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// Destinations the scale for position.
	/// </summary>
	/// <returns>The scale for position.</returns>
	/// <param name="position">Position represented as a float.</param>
	/// <param name="zMode">If set to <c>true</c> uses the zoomde planet scale.</param>
	private float destinationScaleForPosition(Vector3 position, bool zMode) {
		var distance = position.x;

		// Scale falls linearly from max at the centre to min at four normal spacings away and
		// stays at min beyond; at two spacings it is halfway between.
		var normalizedDistanceToCenter = 1 - Mathf.Min(1.0f, Mathf.Abs(distance) / (4 * distanceBetweenPlanets));

		var zoomMin = zMode ? minScaleZoom : minScale;
		var zoomMax = zMode ? maxScaleZoom : maxScale;

		return zoomMin + (zoomMax - zoomMin) * normalizedDistanceToCenter;
	}

    /// <summary>
    /// Gets the index of the current planet.
    /// </summary>
    /// <returns>The current planet index.</returns>
    public int GetCurrentPlanetIndex()
    {
        return currentPlanetIndex;
    }

    /// <summary>
    /// Returns whether the planet at the given index is locked or not.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <returns>true, if locked was planets.</returns>
    public bool IsLocked(int index){
		bool locked = true;
		// A negative index is not checked here and would throw; an index past the end reads as
		// locked.
		if (index < planetItems.Length)
			locked = planetItems [index].isLocked;

		return locked;
	}
    
	/// <summary>
	/// Gets the location of the planet at the given index.
	/// </summary>
	/// <returns>The location.</returns>
	/// <param name="index">Index.</param>
    public Location GetLocation(int index)
    {
		Location loc = Location.None;
		// The bound uses planetInstances but indexes planetItems; both arrays are sized from
		// planetPrefabs, so their lengths match.
		if (planetInstances.Length > index) {
			loc = planetItems[index].planetSceneType.location;
		}

		return loc;
    }

    /// <summary>
    /// Gets the planet item located at the given location.
    /// </summary>
    /// <returns>The planet item.</returns>
    /// <param name="location">Location.</param>
    public PlanetItem GetPlanetItem(Location location)
    {
        for (int i = 0; i < planetItems.Length; i++)
        {
            if (planetItems[i].planetSceneType.location == location)
                return planetItems[i];
        }
        return null;
    }

    /// <summary>
    /// Gets the planet item at the given index.
    /// </summary>
    /// <returns>The planet item.</returns>
    /// <param name="index">Index.</param>
    public PlanetItem GetPlanetItem(int index)
    {
        // Only -1 is rejected among negative values; other negative indexes would throw.
        if (planetItems.Length > index && index != -1)
        {
            return planetItems[index];
        }
        return null;
    }
    
	/// <summary>
	/// Gets an array of the planet features of a planet located at a given index.
	/// </summary>
	/// <returns>The planet features.</returns>
	/// <param name="index">Index.</param>
	public PlanetFeature[] GetPlanetFeatures(int index){
		PlanetFeature[] features = new PlanetFeature[0];
		if (planetInstances.Length > index) {
			features = planetItems[index].planetFeatures;
		}
		
		return features;
	}
    
    /// <summary>
    /// Updates the zoom in.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="skipAnimation">If set to <c>true</c> skips the animation.</param>
    public void UpdateZoomIn(int index, bool skipAnimation = false){
		UpdateZoom (distanceBetweenPlanetsZoomed, index, true, skipAnimation);
    }

    /// <summary>
    /// Updates the zoom out.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="skipAnimation">If set to <c>true</c> skips the animation.</param>
    public void UpdateZoomOut(int index, bool skipAnimation = false) {
		UpdateZoom (distanceBetweenPlanets, index, false, skipAnimation);
    }

	/// <summary>
	/// Updates the zoom depending on the destination zoom distance and planet index.
	/// </summary>
	/// <param name="distance">Distance.</param>
	/// <param name="focusIndex">Focus index.</param>
	/// <param name="zMode">If set to <c>true</c> zooms in and sets zoomMode to true. If <c>false</c> zooms out and sets zoomMode to false.</param>
	/// <param name="skipAnimation">If set to <c>true</c> skips the animation.</param>
	public void UpdateZoom(float distance, int focusIndex, bool zMode, bool skipAnimation){
		// Asking for the mode already active is ignored unless skipAnimation forces it, and no new
		// zoom starts while one is running.
		if ((skipAnimation == false && zMode == zoomMode) || zooming) {
			return;
		}

		// zoomMode is switched before the tweens, so the progress callback reads the new direction
		// when it eases zoomPercentage up or down.
		zoomMode = zMode;

		zooming = true;

		// The parent moves so that the focused planet, at distance * focusIndex, ends at local x
		// 0.
		var destinationPosition = new Vector3(-distance * focusIndex, 0.0f, 0.0f);

		LeanTween.moveLocal (gameObject, destinationPosition, skipAnimation? 0.0f : zoomInSeconds).setEase(LeanTweenType.easeInOutSine);

		// With skipAnimation the duration is 0, and the completion handler is what clears zooming
		// and snaps zoomPercentage to 0 or 1.
		LeanTween.value (this.gameObject, 0.0f, 1.0f, skipAnimation? 0.0f :  zoomInSeconds).setEase (LeanTweenType.easeInOutSine).setOnUpdate ((float progress) => {
			this.zoomPercentage = Mathf.Clamp01 (this.zoomMode ? progress : 1.0f - progress);
		}).setOnComplete ((object target) => {
			this.zoomPercentage = this.zoomMode ? 1 : 0;
			this.zooming = false;
		});

		for (int i = 0; i < planetInstances.Length; i++) {
			var instLocalPosition = new Vector3 (startingPos.x + distance * i, startingPos.y, startingPos.z);

			var destinationOffset = new Vector3 (-distance * focusIndex , 0.0f, 0.0f) - transform.localPosition;

			// This simplifies to the planet's target local position plus the parent's target
			// position, so the target scale is worked out from where the planet will sit after the
			// zoom, not where it is now.
			var posNow = planetInstances[i].localPosition + (instLocalPosition - planetInstances[i].localPosition) + transform.localPosition + destinationOffset;

			var destinationScale = destinationScaleForPosition (posNow, zoomMode);

			LeanTween.scale (planetInstances[i].gameObject, new Vector3(destinationScale, destinationScale, destinationScale), skipAnimation? 0.0f : zoomInSeconds).setEase (LeanTweenType.easeInOutSine);

			LeanTween.moveLocal(planetInstances[i].gameObject, new Vector3 (startingPos.x + distance * i, startingPos.y, startingPos.z), skipAnimation? 0.0f : zoomInSeconds).setEase(LeanTweenType.easeInOutSine);
		}
		
	}
}
