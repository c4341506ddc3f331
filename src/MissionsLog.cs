/*
 * Drives the missions log screen by switching between two views. The list view shows the location
 * dropdown, character select and close button, and the detail view is handled by
 * MissionsLogDetails. Start opens in the list view and shows character select only when some
 * mission is unlocked. selectedPilot hides the list controls, hands the character to
 * MissionsLogDetails and fades in music for the character's side. detailsBackSelected reverses
 * every toggle and brings back ambient sound. HandleSelection reads the dropdown index straight
 * into MissionsLogFilter.filterData, so dropdown options and filterData entries must stay in the
 * same order.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class MissionsLog : MonoBehaviour {

	public Dropdown dropDown;
	public Button closeLogButton;
	public MissionsLogFilter missionFilter;
	public MissionsLogDetails missionsLogDetails;
	public GameObject characterSelect;
	public Text titleText;
	public Text subtitleText;
	public Text noMissionsText;
	public Text dropdownText;
	public GameObject dropdownArrow;
	public GameObject dropdownButton;

	/// <summary>
	/// Written by HandleSelection from the dropdown index and kept out of the Inspector.
	/// </summary>
	[HideInInspector] 
	public Location filter;

	void Start() {
		titleText.enabled = false;
		missionsLogDetails.gameObject.SetActive (false);
		dropdownText.text = LocalizationManager.Instance.Translate("DROID/MISSIONSLOG").ToUpper();
		subtitleText.text = string.Empty;

		// With no unlocked mission at all, the no-missions text takes the place of character
		// select.
		bool hasUnlockedMission = MissionsManager.Instance.allMissions().FindAll (x => x.unlocked == true).Count > 0;
		characterSelect.SetActive (hasUnlockedMission);
		noMissionsText.gameObject.SetActive (!hasUnlockedMission);
	}

	public void selectedPilot(LegoCharacter legoCharacter) {
		titleText.enabled = true;
		dropdownText.enabled = false;
		dropdownArrow.SetActive(false);
		dropdownButton.SetActive(false);
		dropDown.gameObject.SetActive (false);
		characterSelect.gameObject.SetActive (false);
		closeLogButton.gameObject.SetActive (false);
		missionsLogDetails.gameObject.SetActive (true);
		missionsLogDetails.showDetailsForCharacter (legoCharacter);
		string str = LocalizationManager.Instance.Translate("MISSIONBAY/BUILDFOR");
		str = Regex.Replace(str, @"<.*?>", legoCharacter.characterName);
		titleText.text = legoCharacter.characterName.ToUpper();
		subtitleText.text = LocalizationManager.Instance.Translate("PLANETS/CHALLANGES").ToUpper();
		// Only one of the two side tracks is faded in; detailsBackSelected fades both out because
		// it does not know which one is playing.
		if (legoCharacter.isGoodSide ()) {
			SoundManager.instance.fadeIn (SoundEvent.MISSIONSBAY_MUSIC_LIGHT_SIDE);
		}
		else {
			SoundManager.instance.fadeIn (SoundEvent.MISSIONSBAY_MUSIC_DARK_SIDE);
		}
	}

	/// <summary>
	/// Undoes each toggle made in selectedPilot, so the two methods must be kept in step whenever a
	/// control is added.
	/// </summary>
	public void detailsBackSelected() {
		titleText.enabled = false;
		dropdownText.enabled = true;
		dropdownArrow.SetActive(true);
		dropdownButton.SetActive(true);
		dropDown.gameObject.SetActive (true);
		characterSelect.gameObject.SetActive (true);
		closeLogButton.gameObject.SetActive (true);
		missionsLogDetails.gameObject.SetActive(false);
		// Option 0 shows the translated log title instead of its own label; any other option shows
		// the label of the chosen entry.
		if (dropDown.value == 0) {
			dropdownText.text = LocalizationManager.Instance.Translate("DROID/MISSIONSLOG").ToUpper();
		} else {
			dropdownText.text = dropDown.options [dropDown.value].text;
		}
		subtitleText.text = string.Empty;
		SoundManager.instance.fadeIn (SoundEvent.GENERAL_AMBIENT);
		SoundManager.instance.fadeOut (SoundEvent.MISSIONSBAY_MUSIC_LIGHT_SIDE);
		SoundManager.instance.fadeOut (SoundEvent.MISSIONSBAY_MUSIC_DARK_SIDE);
	}

	public void unlockAllMissions() {
		// Unlocks every mission along with its character, then reloads this scene so that Start
		// runs again on the new unlock state.
		MissionsManager.Instance.allMissions ().ForEach (x => {
			MissionsManager.Instance.unlockMission(x);
			CharactersManager.Instance.unlockCharacter(x.legoCharacter);
		});
        //reload the page
        GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSLOG, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
    }

	public void HandleSelection(){
		// An index past the end of filterData throws here, so filterData needs at least as many
		// entries as the dropdown has options.
		filter = missionFilter.filterData [dropDown.value].location;

		if (dropDown.value == 0) {
			dropdownText.text = LocalizationManager.Instance.Translate("DROID/MISSIONSLOG").ToUpper();
		}
	}


}
