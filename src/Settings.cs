/*
 * Runs the settings panel. Start shows the version, loads sound and vibration state from
 * ConfigManager into the switches and labels, hides the vibration row when there is no vibrator,
 * and builds the language list. After that, switch changes go to ConfigManager and relabel their
 * rows. Language entries call back into resetDropdownButtons and updateLanguage, which retranslate
 * every label. Close raises OnCloseSettings and destroys the panel; the other public methods clear
 * or force game progress and then reload a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Settings : MonoBehaviour {
	
	public delegate void OnCloseSettingsEvent();
	public event OnCloseSettingsEvent OnCloseSettings;
	
	public Switch soundSwitch, vibrationSwitch;
	public Button legoIDButton;
	
	public Text soundText;
	public Text vibrationText;
	public Text languageText;
	public RectTransform soundButton;
	public RectTransform vibrateButton;
	
	public RectTransform languageButton;
	public RectTransform legoIdButton;

	public RectTransform languageDropdown;
	public RectTransform languageDropdownBackground;
	public RectTransform languageDropdownContainer;

	public Text versionText;
	
	private string soundLocalisationKey = "SETTINGS/SOUND";
	private string vibrationLocalisationKey = "SETTINGS/VIBRATION";
	private string onLocalisationKey = "SETTINGS/ON";
	private string offLocalisationKey = "SETTINGS/OFF";
	private string languageLocalisationKey = "SETTINGS/LANGUAGE";
	
	
	void Start() {
		versionText.text = GameStateManager.CURRENT_VERSION;

		setSoundStatus(ConfigManager.instance.isSoundOn());
		soundSwitch.on = ConfigManager.instance.isSoundOn();
		soundSwitch.UpdateForState(false);
		vibrateButton.gameObject.SetActive(Vibration.HasVibrator());
		
		// Without the vibration row, the language button moves up to y 16 in its place; otherwise
		// it sits at -166.7.
		if (!Vibration.HasVibrator()) {
			languageButton.anchoredPosition = new Vector2(languageButton.anchoredPosition.x, 16);
		}
		else {
			languageButton.anchoredPosition = new Vector2(languageButton.anchoredPosition.x, -166.7f);
		}

		vibrationSwitch.on = ConfigManager.instance.isVibrationOn();
		setVibrationStatus(ConfigManager.instance.isVibrationOn());
		vibrationSwitch.UpdateForState(false);
		// Callbacks are attached only after the switches have their initial state.
		soundSwitch.switchUpdate = toggleSound;
		vibrationSwitch.switchUpdate = VibrateUpdated;
		setupLanguageDropdown();
		updateLanguage();
		closeLanguageSelect();
		LegoIDLogin.instance.LegoIDButton = legoIDButton;
		AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_SETTINGS,null);
	}

	private void setupLanguageDropdown() {
		string currentlyActive = LocalizationManager.Instance.getCurrentLanguage();

		// Each entry moves lastYPosBottom down by its height plus 20 and is placed at the negated
		// value. With 80-high entries, the first goes to y -15 and the second to -115, and two
		// entries make the container 115 + 150 = 265 high.
		float lastYPosBottom = -85;
		foreach(KeyValuePair<string, string> entry in LocalizationManager.languageTranslationCodes) {
			
			GameObject itemObj = (GameObject) Instantiate(Resources.Load("Prefabs/LanguageDropdownItem"));
			itemObj.transform.SetParent(languageDropdownContainer);
			RectTransform rt = itemObj.GetComponent<RectTransform>();
			lastYPosBottom += rt.sizeDelta.y + 20;

			rt.localScale = new Vector3(1, 1, 1);
			rt.anchoredPosition = new Vector2(20, -lastYPosBottom);

			Text text = itemObj.GetComponentInChildren<Text>();
			text.text = LocalizationManager.Instance.Translate(entry.Value).ToUpper();
			
			LanguageSelectButton languageSelectButton = itemObj.GetComponent<LanguageSelectButton>();
			languageSelectButton.languageKey = entry.Key;
			languageSelectButton.languageDisplay = entry.Value;
			languageSelectButton.settings = this;
			
			// Only the current language starts highlighted; after that, the buttons reset and
			// reselect themselves on clicks.
			if (entry.Key.Equals(currentlyActive)) {
				languageSelectButton.select();
			}
		}

		languageDropdownContainer.sizeDelta = new Vector2(0, lastYPosBottom + 150);
	}
	
	
	
	public void closeLanguageSelect() {
		languageDropdown.gameObject.SetActive(false);
		languageDropdownBackground.gameObject.SetActive(false);
	}
	
	public void resetDropdownButtons() {
		// Every child of the container must have a LanguageSelectButton.
		foreach (RectTransform transform in languageDropdownContainer) {
			transform.GetComponent<LanguageSelectButton>().reset();
		}
	}
	
	public void updateLanguage() {
		string currentlyActive = LocalizationManager.Instance.getCurrentLanguage();
		string displayLanguage = LocalizationManager.Instance.getLanguageTranslationCode(currentlyActive);
		
		string localisedText = LocalizationManager.Instance.Translate(languageLocalisationKey) + " : " + LocalizationManager.Instance.Translate(displayLanguage);
		languageText.text = (localisedText).ToUpper();
		closeLanguageSelect();
		
		LegoIDLogin.instance.updateStatus();
		setSoundStatus(ConfigManager.instance.isSoundOn());
		setVibrationStatus(ConfigManager.instance.isVibrationOn());
	}
	
	public void showLanguageSelect() {
		languageDropdown.gameObject.SetActive(true);
		languageDropdownBackground.gameObject.SetActive(true);
	}
	
	private void VibrateUpdated(bool on) {
		ConfigManager.instance.setVibrationStatus(on);
		setVibrationStatus(on);
	}
	
	private void setSoundStatus(bool on) {
		string localisedText = LocalizationManager.Instance.Translate(soundLocalisationKey) + " : ";
		if (on) {
			// Unlike setVibrationStatus, this also writes the value to ConfigManager, so
			// relabelling from updateLanguage stores the current sound state again.
			ConfigManager.instance.setSoundStatus(true);
			localisedText += LocalizationManager.Instance.Translate(onLocalisationKey);
		} else {
			ConfigManager.instance.setSoundStatus(false);
			localisedText += LocalizationManager.Instance.Translate(offLocalisationKey);
		}
		soundText.text = (localisedText).ToUpper();
	}
	
	private void setVibrationStatus(bool on) {
		string localisedText = LocalizationManager.Instance.Translate(vibrationLocalisationKey) + " : ";
		if (on) {
			localisedText += LocalizationManager.Instance.Translate(onLocalisationKey);
		} else {
			localisedText += LocalizationManager.Instance.Translate(offLocalisationKey);
		}
		vibrationText.text = (localisedText).ToUpper();
	}
	
	public void toggleSound(bool on) {
		setSoundStatus(on);
	}
	
	public void Accept() {
		Close();
	}
	
	/// <summary>
	/// Subscribers run before the panel is destroyed.
	/// </summary>
	public void Close() {
		if (OnCloseSettings != null) {
			OnCloseSettings();
		}
		
		Destroy(gameObject);
	}
	
	public void resetProgress() {
		GameStateManager.instance.specificationsManager.deleteAll();
	
		CharactersManager.Instance.resetCharactersProgress();
		MissionsManager.Instance.resetMissionsProgress();
		PartsManager.Instance.resetPartsProgress();
		ForcePointsManager.Instance.resetForcePoints();
		
		// Deleting all PlayerPrefs also clears the HangarTutorial message keys. The
		// GameStateManager object is destroyed before scene 0 loads.
		PlayerPrefs.DeleteAll();
		Destroy(GameStateManager.instance.gameObject);
		Application.LoadLevel(0);
	}
	
	public void unlockAllParts() {
		PartsManager.Instance.unlockAllParts();
		
		GameStateManager.instance.loadScene(Scene.HANGAR);
	}
	
	public void completeAllMissions() {
		// Each mission is completed, rewarded and unlocked, and its character is unlocked, before
		// the hangar reloads with the new state.
		MissionsManager.Instance.allMissions().ForEach(x => {
			MissionsManager.Instance.completedMission(x);
			MissionsManager.Instance.giveRewardForMission(x);
            MissionsManager.Instance.unlockMission(x);
			CharactersManager.Instance.unlockCharacter(x.legoCharacter);
		});
		
		GameStateManager.instance.loadScene(Scene.HANGAR);
	}

	public void showTerms() {
		LegoIDLogin.instance.showTerms();
	}
	
	public void showPolicy() {
		LegoIDLogin.instance.showPolicy();
	}
	
	public void showCookies() {
		LegoIDLogin.instance.showCookies();
	}

}
