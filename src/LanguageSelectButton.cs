/*
 * One entry in the settings language list. Settings fills its non-serialized fields right after
 * instantiating it, before Start adds the click listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectButton : MonoBehaviour {	
	[System.NonSerialized]
	public string languageKey;
	[System.NonSerialized]
	public string languageDisplay;
	[System.NonSerialized]
	public Settings settings;

	public Sprite normalSprite;
	public Sprite selectedSprite;
	public Text text;
	
	private Button btn;

	public void Awake()
	{
		btn = GetComponent<Button>();
	}
	
	public void Start()
	{
		// The language is set and imported before Settings relabels. Every entry is reset before
		// select(), so only this entry ends up highlighted.
		btn.onClick.AddListener(() =>
		{
			LocalizationManager.Instance.setCurrentLanguage(languageKey);
			LocalizationManager.Instance.importCSVData();
		
			settings.resetDropdownButtons();
			settings.updateLanguage();
			ConfigManager.instance.loadConfigFileFromServer(true);
			select();
		});
	}

	public void select() {
		if (btn) {
			btn.image.overrideSprite = selectedSprite;
		}
	}	

	public void reset() {
		if (btn) {
			btn.image.overrideSprite = normalSprite;
		}
	}



}
