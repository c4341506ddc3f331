/*
 * Drives one planet in the planet menu carousel. It holds the planet's status label, lock icon,
 * selection mark and tutorial marker. Awake caches their containers and original scales and starts
 * everything invisible. LateUpdate counter-scales the title and marker so they keep a steady size
 * while the planet is scaled. AnimateIn and AnimateOut fade either the lock image or the mesh's
 * "_Alpha" material value while sliding the planet vertically. The status setters write localized
 * text and resize the label background through PlanetUI one frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlanetItem : MonoBehaviour {

#region Public properties

	public LocationScene planetSceneType;

	public PlanetFeature[] planetFeatures;

	public bool isLocked;

	public bool isNew;

	/// <summary>
	/// Not serialized; PlanetMenu compares it with its current index and passes it to the scroll
	/// list's Snap, so it is treated as this planet's position in the carousel.
	/// </summary>
	[System.NonSerialized]
	public int id;

	/// <summary>
	/// Changed only by MarkPlanet, together with the mark object; ShowMark and HideMark toggle the
	/// object without touching this flag.
	/// </summary>
	[System.NonSerialized]
	public bool marked;

	/// <summary>
	/// Subtracted from the marker's start position by SetTutorialArrowZoomed (plain zoom) and
	/// SetTutorialArrowFocusedZoomed (focused planet in zoom).
	/// </summary>
	public Vector3 tutorialArrowOffsetInZoom;
	public Vector3 tutorialArrowOffsetInZoomFocused;

	public Text statusText;

	public Image statusBg;

	public GameObject planetStatusObject;

	public GameObject markedPlanetObject;

	public GameObject tutorialPlanetObject;

	public GameObject lockObject;
	public Image lockObjectImage;

	public GameObject planetObject;

	public Transform offset;

	/// <summary>
	/// True after either zoomed arrow setter and false after ResetTutorialArrow, even when there is
	/// no tutorial marker to move.
	/// </summary>
	[System.NonSerialized]
	public bool focused;
	CanvasGroup titleCanvasGroup;
	/// <summary>
	/// Reads and writes the CanvasGroup on the status text's parent, so it is usable only after
	/// Awake has cached it.
	/// </summary>
	public float titleAlpha {
		get {
			return titleCanvasGroup.alpha;
		}
		set {
			titleCanvasGroup.alpha = value;
		}
	}

	#endregion

	#region Unity calls

	void Awake() {
		// Requires statusText's parent to carry a CanvasGroup and a RectTransform; only
		// tutorialPlanetObject may be left unset.
		titleCanvasGroup = statusText.transform.parent.GetComponent<CanvasGroup>();
		titleContainer = titleCanvasGroup.GetComponent<RectTransform>();
		markerContainer = tutorialPlanetObject != null ? tutorialPlanetObject.GetComponent<RectTransform>() : null;

		// Only the x components are kept, and LateUpdate applies a single value to all three axes.
		originalParentScale = transform.localScale.x;
		originalTitleScale = titleContainer.localScale.x;
		
		if (markerContainer) {
			originalMarkerScale = markerContainer.localScale.x;
			tutorialOffsetStartPos = markerContainer.localPosition;
		}
		
		// Uses the first MeshRenderer on this object or its children. Going through materials, not
		// sharedMaterials, edits this renderer's own material instances, so one planet's fade
		// leaves the others alone.
		_planetMeshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
		for (int i = 0; i < _planetMeshRenderer.materials.Length; i++) {
			_planetMeshRenderer.materials[i].SetFloat("_Alpha", 0.0f);
		}
		
		
		lockObjectImage = lockObject.GetComponent<Image>();
		// The lock icon starts as transparent white; AnimateIn raises its alpha only for locked
		// planets.
		lockObjectImage.color = new Color(1, 1, 1, 0);
		
		planetStatusObject.GetComponent<CanvasGroup>().alpha = 0;
		// The stored anchored position is the end point that ShowStatusText slides to and
		// HideStatusText slides away from.
		originStatusObjectPosition = planetStatusObject.GetComponent<RectTransform>().anchoredPosition;
	}
	
	void LateUpdate() {
		// Counter-scales the title against the planet's current scale. For example, an original
		// planet scale of 1 grown to 2 with a title scale of 0.5 gives 1 / 2 * 0.5 = 0.25, so the
		// title keeps its on-screen size.
		float scale = originalParentScale / transform.localScale.x * originalTitleScale;
		titleContainer.localScale = new Vector3(scale, scale, scale);
		
		if (markerContainer) {
			scale = originalParentScale / transform.localScale.x * originalMarkerScale;
			markerContainer.localScale = new Vector3(scale, scale, scale);
		}
	}

	#endregion
	
	RectTransform titleContainer;
	RectTransform markerContainer;
	
	float originalTitleScale;
	float originalMarkerScale;
	float originalParentScale;
	
	Vector3 tutorialOffsetStartPos;
	
	/// <summary>
	/// Waits one frame so PlanetUI reads the label's size on the frame after the text was assigned,
	/// not the same frame.
	/// </summary>
	IEnumerator UpdateTextBox() {
		yield return null;
		statusBg.GetComponent<PlanetUI>().UpdateTextBox();
	}

	public void SetTutorialArrowFocusedZoomed()
	{
		if (tutorialPlanetObject != null) {
			markerContainer.localPosition = tutorialOffsetStartPos - tutorialArrowOffsetInZoomFocused;
		}
		focused = true;
	}

	public void SetTutorialArrowZoomed()
	{
		if (tutorialPlanetObject != null) {
			markerContainer.localPosition = tutorialOffsetStartPos - tutorialArrowOffsetInZoom;
		}
		focused = true;
	}

	public void ResetTutorialArrow()
	{
		if (tutorialPlanetObject != null) {
			markerContainer.localPosition = tutorialOffsetStartPos;
		}
		focused = false;
	}

	/// <summary>
	/// Guards only HideStatusText; ShowStatusText always replays its tween.
	/// </summary>
	bool statusIsVisible;
	
	public void ShowStatusText()
	{
		statusIsVisible = true;
		// Cancelling first stops a running show or hide tween from fighting the new one on the
		// same object.
		LeanTween.cancel(planetStatusObject);
		// Alpha and height both follow progress from 0 to 1 over 0.2 s. With an original y of 40,
		// progress 0.5 gives alpha 0.5 and y 20. It always restarts from 0, whatever the current
		// alpha is.
		LeanTween.value(planetStatusObject, 0, 1, 0.2f).setEase(LeanTweenType.easeOutSine).setOnUpdate((float progress) => {
			planetStatusObject.GetComponent<CanvasGroup>().alpha = progress;
			Vector2 pos = originStatusObjectPosition;
			pos.y = originStatusObjectPosition.y * progress;
			planetStatusObject.GetComponent<RectTransform>().anchoredPosition = pos;
		});
	}

	Vector2 originStatusObjectPosition;

	public void HideStatusText()
	{
		if (!statusIsVisible)
			return;
		
		statusIsVisible = false;
		LeanTween.cancel(planetStatusObject);
		// Runs from full back to 0 over 0.3 s, jumping to full first if an earlier show was cut
		// short.
		LeanTween.value(planetStatusObject, 1, 0, 0.3f).setEase(LeanTweenType.easeInSine).setOnUpdate((float progress) => {
			planetStatusObject.GetComponent<CanvasGroup>().alpha = progress;
			Vector2 pos = originStatusObjectPosition;
			pos.y = originStatusObjectPosition.y * progress;
			planetStatusObject.GetComponent<RectTransform>().anchoredPosition = pos;
		});
	}

#region Status

	public void SetNewStatus()
	{
		statusText.text = LocalizationManager.Instance.Translate("PLANETS/NEWPLANET").ToUpper();
		// Activating the object leaves its CanvasGroup alpha as last tweened; ShowStatusText is
		// what makes it visible.
		planetStatusObject.SetActive(true);
		
		StartCoroutine(UpdateTextBox());
	}

	public void SetLockedStatus()
	{
		statusText.text = LocalizationManager.Instance.Translate("PLANETS/COMINGSOON").ToUpper();
		planetStatusObject.SetActive(true);
		lockObject.SetActive(true);

		//Hide planet object.
		planetObject.GetComponent<MeshRenderer>().enabled = false;

		StartCoroutine(UpdateTextBox());
	}

	/// <summary>
	/// The text is replaced even when set is false; only the object's active state follows the
	/// argument.
	/// </summary>
	public void SetCurrentPlanet(bool set)
	{
		statusText.text = LocalizationManager.Instance.Translate("PLANETS/YOUAREHERE").ToUpper();
		planetStatusObject.SetActive(set);
		
		StartCoroutine(UpdateTextBox());
	}

	public void SetTutorialPlanet()
	{
		tutorialPlanetObject.SetActive(true);
	}

	public void DisableStatus()
	{
		planetStatusObject.SetActive(false);
	}

#endregion



	public void MarkPlanet(bool mark)
	{
		markedPlanetObject.SetActive(mark);
		marked = mark;
	}

	public void ShowMark()
	{
		markedPlanetObject.SetActive(true);
	}

	public void HideMark()
	{
		markedPlanetObject.SetActive(false);
	}

	MeshRenderer _planetMeshRenderer;

	public void AnimateIn(float delay)
	{
		// One cancel covers both the fade and slide tweens of AnimateIn and AnimateOut, since all
		// of them target this GameObject.
		LeanTween.cancel(gameObject);

		// isLocked is read on every update. Locked planets fade only the lock icon, and the others
		// fade every mesh material's "_Alpha".
		LeanTween.value(gameObject, 0.0f, 1.0f, 1.0f).setDelay(delay).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float progress) => {
			if (isLocked) {
				Color color = lockObjectImage.color;
				color.a = progress;
				lockObjectImage.color = color;
			} else {
				for (int i = 0; i < _planetMeshRenderer.materials.Length; i++) {
					_planetMeshRenderer.materials[i].SetFloat("_Alpha", progress);
				}
			}
		}).setOnCompleteOnStart(true).setOnComplete((object target) => {
			// The completion callback is paired with setOnCompleteOnStart(true), which asks
			// LeanTween to run it when the tween starts, so the planet is active while it fades
			// in.
			gameObject.SetActive(true);
		});

		// Slides y from -0.35 up to 0 in 0.3 s, using the same delay as the fade. Progress 0.5
		// gives y = -0.175, and easeOutBack briefly overshoots slightly above 0.
		LeanTween.value(gameObject, 0.0f, 1.0f, 0.3f).setDelay(delay).setEase(LeanTweenType.easeOutBack).setOnUpdate((float progress) => {
			Vector3 position = gameObject.transform.localPosition;
			position.y = -0.35f * (1.0f - progress);
			gameObject.transform.localPosition = position;
		});
	}

	public void AnimateOut(float delay)
	{
		LeanTween.cancel(gameObject);

		// One 0.3 s tween reverses both the fade and the slide, from y 0 down to -0.35, and
		// deactivates the planet when it completes.
		LeanTween.value(gameObject, 1.0f, 0.0f, 0.3f).setDelay(delay).setEase(LeanTweenType.easeInSine).setOnUpdate((float progress) => {
			if (isLocked) {
				Color color = lockObjectImage.color;
				color.a = progress;
				lockObjectImage.color = color;
			} else {
				for (int i = 0; i < _planetMeshRenderer.materials.Length; i++) {
					_planetMeshRenderer.materials[i].SetFloat("_Alpha", progress);
				}
			}
			
			Vector3 position = gameObject.transform.localPosition;
			position.y = -0.35f * (1.0f - progress);
			gameObject.transform.localPosition = position;
		}).setOnComplete(() => {
			gameObject.SetActive(false);
		});
	}

}
