/*
 * Shows an end-of-mission screen with two tappable choices: a wheel model and the current
 * mission's planet model, each with a translated label. setUpForMission must run before Show,
 * because Show, Hide and Update use the models and hit areas it creates. A tap on either model
 * sets that choice's flag and calls Hide, which plays the outro animations and sounds. After a
 * delay, Hide raises OnClickWheel or OnClickPlanet, and the flags make Update ignore further taps
 * until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CompletedPart3Controller : MonoBehaviour
{
	public Text gotoWheelText;
	public Text backPlanetText;

	public Text wheelLabelText;
	public Text planetLabelText;

	public GameObject wheelContainer;
	Transform _wheelHitarea;
	public GameObject planetContainer;
	Transform _planetHitarea;

	public GameObject tutorialArrow;

	public DroidBackground flicker;

	public Animator _bgAnimator;
	public Animator _planetsAnimator;

	GameObject wheelInstance;
	GameObject planetInstance;

	bool clickedWheel;
	bool clickedPlanet;

	public delegate void OnClickWheelEvent();
	public event OnClickWheelEvent OnClickWheel;

	public delegate void OnClickPlanetEvent();
	public event OnClickWheelEvent OnClickPlanet;

	/// <summary>
	/// Maps each location to a translation key. setUpForMission looks up the mission's location
	/// with the indexer, so a location missing here throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<Location, string> locationLocalization = new Dictionary<Location, string>()
	{
		{Location.Wheel, "PLANETS/WHEEL"},
		{Location.Hoth, "PLANETS/HOTH"},
		{Location.Jakku, "PLANETS/JAKKU"},
		{Location.Lothal, "PLANETS/LOTHAL"},
	};

	public void Show()
	{
		flicker.show();

		// Play with normalized time 0 on layer 0 restarts the Init state from its first frame on
		// every Show, even if an Outro played before.
		_bgAnimator.Play("Init", 0, 0);
		_planetsAnimator.Play("Init", 0, 0);

		// The mission-complete sound is delayed by 0.5s, and the wheel (0.2s) and planet (0.5s)
		// animate in one after the other.
		SoundManager.instance.playSoundDelayed(SoundEvent.MISSIONSBAY_MISSION_COMPLETE, 0.5f);
		wheelInstance.GetComponentInChildren<PlanetItem>().AnimateIn(0.2f);
		planetInstance.GetComponentInChildren<PlanetItem>().AnimateIn(0.5f);

		SoundManager.instance.playSound(SoundEvent.DROID_SHOWMENU);
		SoundManager.instance.fadeIn(SoundEvent.DROID_MENU_LOOP);
	}

	public void Hide()
	{
		_bgAnimator.SetBool("showOutro", true);
		_bgAnimator.Play("Outro", 0, 0);
		_planetsAnimator.SetBool("showOutro", true);
		_planetsAnimator.Play("Outro", 0, 0);

		SoundManager.instance.playSound(SoundEvent.DROID_HIDEMENU);
		SoundManager.instance.fadeOut(SoundEvent.DROID_MENU_LOOP);
		wheelInstance.GetComponentInChildren<PlanetItem>().AnimateOut(0.5f);
		planetInstance.GetComponentInChildren<PlanetItem>().AnimateOut(0.7f);

		// Waits 1.3s so the outro and the models' out-animations (the last starts at 0.7s) can
		// play before the chosen event fires. Update ignores taps until then, so one event fires, and
		// the flag is cleared with it.
		LeanTween.delayedCall(1.3f, () => {
			// The wheel is checked first. Clearing the flag here makes Update accept taps again
			// after the event fires.
			if (clickedWheel)
			{
				clickedWheel = false;
				if (OnClickWheel != null)
				{
					OnClickWheel();
				}
			} else if (clickedPlanet)
			{
				clickedPlanet = false;
				if (OnClickPlanet != null)
				{
					OnClickPlanet();
				}
			}
		});
	}

	public void setUpForMission(Mission mission)
	{

		// The arrow shows only while the tutorial preference key is unsaved and the mission is on
		// Jakku.
		tutorialArrow.SetActive(!PlayerPrefs.HasKey("KEY_PLANET_COMPLETE_TUTORIAL") && mission.location == Location.Jakku);

		wheelInstance = (GameObject)GameObject.Instantiate(Resources.Load("Locations/Models/" + GameState.locationPrefix[Location.Wheel]));
		// Passing false keeps the prefab's local transform under the container, and zeroing
		// localPosition then centres it.
		wheelInstance.transform.SetParent(wheelContainer.transform, false);
		wheelInstance.transform.localPosition = Vector3.zero;

		planetInstance = (GameObject)GameObject.Instantiate(Resources.Load("Locations/Models/" + GameState.locationPrefix[mission.location]));
		planetInstance.transform.SetParent(planetContainer.transform, false);
		planetInstance.transform.localPosition = Vector3.zero;

		// Each hit area is the first MeshRenderer found under its container. Update accepts a tap
		// only when the raycast's hit transform is that same object.
		_wheelHitarea = wheelContainer.GetComponentInChildren<MeshRenderer>().transform;
		_planetHitarea = planetContainer.GetComponentInChildren<MeshRenderer>().transform;

		wheelLabelText.text = LocalizationManager.Instance.Translate(locationLocalization[Location.Wheel]).ToUpper();
		planetLabelText.text = LocalizationManager.Instance.Translate(locationLocalization[mission.location]).ToUpper();
	}

	void Update()
	{
		// Taps are ignored while either flag is set, so a second tap during the outro can't call
		// Hide again.
		if (Input.GetMouseButtonDown(0) && !clickedWheel && !clickedPlanet)
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform == _wheelHitarea.transform)
				{
					clickedWheel = true;
					Hide();
				}
				else if (hit.transform == _planetHitarea.transform)
				{
					clickedPlanet = true;
					Hide();
				}
			}
		}
	}
}
