/*
 * Wraps the I2 localization library behind a lazily created singleton. It maps the game's short
 * language codes to translation keys, SDK legal-language values and region-qualified ISO codes.
 * Creating the instance initializes I2 and merges any CSV translation data stored in PlayerPrefs
 * under the current language's key, so cached downloads take effect before first use. Lookups read
 * I2's current language code in lowercase, and the three static tables share the same key set.
 * Translation calls go straight to I2 and return a marked key when nothing is found.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using I2.Loc;

public class LocalizationManager {

	/// <summary>
	/// These short codes are the keys of all three lookup tables; they are compared against I2's
	/// lowercased current code, so they must stay lowercase.
	/// </summary>
	static string LANG_EN_US = "en-us";
	static string LANG_DE = "de";
	static string LANG_ES = "es";
	static string LANG_NL = "nl";
	static string LANG_JA = "ja";
	static string LANG_KO = "ko";
	static string LANG_FR = "fr";
	static string LANG_DA = "da";
	static string LANG_FI = "fi";
	static string LANG_SV = "sv";
	static string LANG_NO = "nb";
	static string LANG_ZH = "zh-cn";
	static string LANG_CS = "cs";
	static string LANG_HU = "hu";
	static string LANG_IT = "it";
	static string LANG_PL = "pl";
	static string LANG_RU = "ru";

	private static LocalizationManager instance;

	/// <summary>
	/// I2 is initialized before the import because the import reads I2's source list.
	/// </summary>
	private LocalizationManager() {
		I2.Loc.LocalizationManager.InitializeIfNeeded();
		this.importCSVData();
	}

	/// <summary>
	/// Fills the three tables once, before Instance or any static lookup is first used.
	/// </summary>
	static LocalizationManager() {
		languageTranslationCodes = new Dictionary<string, string>()
		{
			{LANG_EN_US, "LANGUAGES/EN"},
			{LANG_DE, "LANGUAGES/DE"},
			{LANG_ES, "LANGUAGES/ES"},
			{LANG_NL, "LANGUAGES/NL"},
			{LANG_JA, "LANGUAGES/JA"},
			{LANG_KO, "LANGUAGES/KO"},
			{LANG_FR, "LANGUAGES/FR"},
			{LANG_DA, "LANGUAGES/DA"},
			{LANG_FI, "LANGUAGES/FI"},
			{LANG_SV, "LANGUAGES/SV"},
			{LANG_NO, "LANGUAGES/NO"},
			{LANG_ZH, "LANGUAGES/ZHCN"},
			{LANG_CS, "LANGUAGES/CS"},
			{LANG_HU, "LANGUAGES/HU"},
			{LANG_IT, "LANGUAGES/IT"},
			{LANG_PL, "LANGUAGES/PO"},
			{LANG_RU, "LANGUAGES/RU"},
		};

		languageLegoCodeMapping = new Dictionary<string, LEGOSDKLegalLanguages>()
		{
			{LANG_EN_US, LEGOSDKLegalLanguages.LEGO_enUS},
			{LANG_DE, LEGOSDKLegalLanguages.LEGO_deDE},
			{LANG_ES, LEGOSDKLegalLanguages.LEGO_esES},
			{LANG_NL, LEGOSDKLegalLanguages.LEGO_nlBE},
			{LANG_JA, LEGOSDKLegalLanguages.LEGO_jaJP},
			{LANG_KO, LEGOSDKLegalLanguages.LEGO_koKR},
			{LANG_FR, LEGOSDKLegalLanguages.LEGO_frFR},
			{LANG_DA, LEGOSDKLegalLanguages.LEGO_daDK},
			{LANG_FI, LEGOSDKLegalLanguages.LEGO_fiFI},
			{LANG_SV, LEGOSDKLegalLanguages.LEGO_svSE},
			{LANG_NO, LEGOSDKLegalLanguages.LEGO_nbNO},
			{LANG_ZH, LEGOSDKLegalLanguages.LEGO_zhCN},
			{LANG_CS, LEGOSDKLegalLanguages.LEGO_csCZ},
			{LANG_HU, LEGOSDKLegalLanguages.LEGO_huHU},
			{LANG_IT, LEGOSDKLegalLanguages.LEGO_itIT},
			{LANG_PL, LEGOSDKLegalLanguages.LEGO_plPL},
			{LANG_RU, LEGOSDKLegalLanguages.LEGO_ruRU},
		};

		// Most entries add a region suffix; en-us and zh-cn already carry one and map to
		// themselves.
		languageIsoCodes = new Dictionary<string, string>()
		{
			{LANG_EN_US, LANG_EN_US},
			{LANG_DE, "de-de"},
			{LANG_ES, "es-es"},
			{LANG_NL, "nl-nl"},
			{LANG_JA, "ja-jp"},
			{LANG_KO, "ko-kr"},
			{LANG_FR, "fr-fr"},
			{LANG_DA, "da-dk"},
			{LANG_FI, "fi-fi"},
			{LANG_SV, "sv-se"},
			{LANG_NO, "nb-no"},
			{LANG_ZH, LANG_ZH},
			{LANG_CS, "cs-cz"},
			{LANG_HU, "hu-hu"},
			{LANG_IT, "it-it"},
			{LANG_PL, "pl-pl"},
			{LANG_RU, "ru-ru"},
		};
	}
	
	public static LocalizationManager Instance {
		get {
			if(instance == null)
				instance = new LocalizationManager();
			return instance;
		}
	}

	public static Dictionary<string, string> languageTranslationCodes;
	private static Dictionary<string, LEGOSDKLegalLanguages> languageLegoCodeMapping;
	public static Dictionary<string, string> languageIsoCodes;

	/// <summary>
	/// Lowercasing lets an I2 code match the table keys, e.g. "en-US" becomes "en-us".
	/// </summary>
	private static string CurrentLanguage {
		get { return I2.Loc.LocalizationManager.CurrentLanguageCode.ToLower(); }
	}
	
	public static string CurrentLanguageCsvKey {
		get { return string.Format(ConfigManager.PREF_CURRENT_CSV_FORMAT, CurrentLanguage); }
	}
	

	public string getCurrentLanguage() {
		return CurrentLanguage;
	}
	
	public bool translationKeyExists(string localizationKey) {
		// A null or empty result from I2 is treated as a missing key.
		string translatedString = I2.Loc.ScriptLocalization.Get(localizationKey);
		return !string.IsNullOrEmpty(translatedString);
	}

	public void setCurrentLanguage(string language) {
		I2.Loc.LocalizationManager.CurrentLanguageCode = language;
	}
	
	/// <summary>
	/// An unknown code leaves legoCode at the enum's default value instead of signalling failure.
	/// </summary>
	public LEGOSDKLegalLanguages getLanguageLegoCode(string languageCode) {
		LEGOSDKLegalLanguages legoCode;
		languageLegoCodeMapping.TryGetValue(languageCode, out legoCode);
		return legoCode;
	}

	public string Translate(string localizationKey) {
		string sval = I2.Loc.ScriptLocalization.Get(localizationKey);
		if(string.IsNullOrEmpty(sval)) {
			Debug.LogWarning("translation for key " + localizationKey + " not found");
			// Missing keys come back visibly marked, e.g. "menu/title" yields "!!!menu/title", so
			// gaps show on screen.
			return "!!!" + localizationKey;
		}
		else
			return sval;
	}

	/// <summary>
	/// Returns null for a code that is not in the table.
	/// </summary>
	public string getLanguageTranslationCode(string languageCode) {
		string returnString = null;
		languageTranslationCodes.TryGetValue(languageCode, out returnString);
		return returnString;
	}
	
	public string getCurrentLanguageISOCode() {
		string returnString = null;
		languageIsoCodes.TryGetValue(getCurrentLanguage(), out returnString);
		return returnString;
	}

	public bool importCSVData() {
		// The stored CSV is keyed per language, so changing language and calling this again loads
		// that language's cached data.
		string csvData = UnityEngine.PlayerPrefs.GetString(CurrentLanguageCsvKey);
		if (!string.IsNullOrEmpty(csvData)) {
			I2.Loc.LocalizationManager.InitializeIfNeeded();
			bool result = importCSVData(csvData);
			Debug.Log("Loading prev downloaded CSV from PlayerPrefs: " + CurrentLanguageCsvKey + ", success: " + result);
			return result;
		}
		return false;
	}

	/// <summary>
	/// Merges semicolon-separated CSV into the single loaded source and re-applies translations to
	/// localized objects. When I2 has zero or several sources nothing is imported, yet true is
	/// still returned; false means only that I2 reported an import error.
	/// </summary>
	public bool importCSVData(string CSVstring) {
		// Refreshes I2's source list so that the count check below sees the current sources.
		I2.Loc.LocalizationManager.UpdateSources();
		
		if(I2.Loc.LocalizationManager.Sources.Count == 1) {
			LanguageSource source = I2.Loc.LocalizationManager.Sources[0];
			string error = source.Import_CSV(string.Empty, CSVstring, eSpreadsheetUpdateMode.Merge, ';');
			if(!string.IsNullOrEmpty(error)) {
				Debug.Log(error);
				return false;
			}
			
			I2.Loc.LocalizationManager.LocalizeAll(true);
		}
		
		return true;
	}
}
