// Builders for Prefabs/Settings (the droid menu's settings screen: switches, language list, legal and debug
// buttons) and Prefabs/LanguageDropdownItem (one row of the language list).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Build creates the settings screen, and its Button helper wires each click to a Settings
    /// method by name through PrefabClick.
    /// </summary>
    public static class SettingsPrefab
    {
        public static void Register()
        {
            Engine.RegisterResource("Prefabs/Settings", Build);
            Engine.RegisterResource("Prefabs/LanguageDropdownItem", Item);
        }

        static Object Build()
        {
            var canvas = Kit.Canvas("Settings", 700);
            var settings = canvas.gameObject.AddComponent<Settings>();
            Kit.Panel("SettingsBackground", canvas.transform).AddComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            settings.versionText = Kit.Text("VersionText", canvas.transform, "", 700, -480, 300, 60);
            // The sound and vibration rows are plain UI rectangles; each holds a text at x -200
            // and a switch that the Switch helper places at x 250.
            settings.soundButton = (RectTransform)Kit.Ui("SoundRow", canvas.transform, 0, 200, 800, 100).transform;
            settings.soundText = Kit.Text("SoundText", settings.soundButton, "", -200, 0, 400, 80);
            settings.soundSwitch = Switch("SoundSwitch", settings.soundButton);
            settings.vibrateButton = (RectTransform)Kit.Ui("VibrationRow", canvas.transform, 0, 60, 800, 100).transform;
            settings.vibrationText = Kit.Text("VibrationText", settings.vibrateButton, "", -200, 0, 400, 80);
            settings.vibrationSwitch = Switch("VibrationSwitch", settings.vibrateButton);
            // Of the three rows, only the language row is a clickable button; it opens the list
            // through showLanguageSelect.
            settings.languageButton = (RectTransform)Button(settings, "LanguageButton", canvas.transform, "showLanguageSelect", 0, -166.7f, 800, 100).transform;
            settings.languageText = Kit.Text("LanguageText", settings.languageButton, "", 0, 0, 700, 80);
            // This button gets no PrefabClick or ButtonSound, unlike the ones made through Button.
            var legoId = Kit.Button("LegoIDButton", canvas.transform, null, 0, -300, 400, 100);
            settings.legoIDButton = legoId;
            Kit.Text("LegoIDText", legoId.transform, "", 0, 0, 380, 80);
            // The same button goes into two fields: legoIDButton holds the Button and legoIdButton
            // its RectTransform.
            settings.legoIdButton = (RectTransform)legoId.transform;
            settings.languageDropdown = (RectTransform)Kit.Panel("LanguageDropdown", canvas.transform).transform;
            // The 1920 by 1080 background closes the list on a click; LanguageList is added after
            // it, so taps on the list land on the list.
            settings.languageDropdownBackground = (RectTransform)Button(settings, "LanguageDropdownBackground", settings.languageDropdown, "closeLanguageSelect", 0, 0, 1920, 1080).transform;
            settings.languageDropdownContainer = (RectTransform)Kit.Ui("LanguageList", settings.languageDropdown, 0, 0, 600, 900).transform;
            Button(settings, "SettingsCloseButton", canvas.transform, "Close", 860, 460);
            // The bottom row runs at y -460 in 200 pixel steps from -600 to 600, leaving x 0
            // empty.
            Button(settings, "TermsButton", canvas.transform, "showTerms", -600, -460);
            Button(settings, "PolicyButton", canvas.transform, "showPolicy", -400, -460);
            Button(settings, "CookiesButton", canvas.transform, "showCookies", -200, -460);
            Button(settings, "ResetProgressButton", canvas.transform, "resetProgress", 200, -460);
            Button(settings, "UnlockAllPartsButton", canvas.transform, "unlockAllParts", 400, -460);
            Button(settings, "CompleteAllMissionsButton", canvas.transform, "completeAllMissions", 600, -460);
            return canvas.gameObject;
        }

        /// <summary>A button with its click sound whose click calls the settings method, copied with the prefab as an editor-set entry is.</summary>
        static Button Button(Settings settings, string name, Transform parent, string method, float x, float y, float w = 160, float h = 80)
        {
            // The method name is looked up by reflection when the button is clicked, so a name
            // with no matching public Settings method fails only then.
            var button = Kit.Button(name, parent, null, x, y, w, h);
            // Each button made here also gets a ButtonSound.
            button.gameObject.AddComponent<ButtonSound>();
            var click = button.gameObject.AddComponent<PrefabClick>();
            click.target = settings;
            click.method = method;
            return button;
        }

        static Switch Switch(string name, Transform parent)
        {
            // The switch is 120 by 60 at x 250 in its row; its 50 pixel knob at x -30 spans -55 to
            // -5, the left half.
            var button = Kit.Button(name, parent, null, 250, 0, 120, 60);
            var sw = button.gameObject.AddComponent<Switch>();
            sw.knob = (RectTransform)Kit.Image(name + "Knob", button.transform, -30, 0, 50, 50).transform;
            sw.onGraphic = Kit.Image(name + "On", button.transform, 0, 0, 120, 60).gameObject;
            sw.offGraphic = Kit.Image(name + "Off", button.transform, 0, 0, 120, 60).gameObject;
            return sw;
        }

        static Object Item()
        {
            // This is a bare GameObject given a RectTransform, sized 560 by 60, instead of one
            // made with Kit.Ui.
            var go = new GameObject("LanguageDropdownItem", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(560, 60);
            go.AddComponent<Image>();
            // No PrefabClick is added here, so any click handling has to come from
            // LanguageSelectButton or from whatever code creates the row.
            go.AddComponent<Button>();
            var select = go.AddComponent<LanguageSelectButton>();
            select.normalSprite = Kit.Sprite("language_normal");
            select.selectedSprite = Kit.Sprite("language_selected");
            // The text is 540 wide, 10 pixels inside each side of the 560 row.
            select.text = Kit.Text("LanguageName", go.transform, "", 0, 0, 540, 60);
            return go;
        }
    }
}
