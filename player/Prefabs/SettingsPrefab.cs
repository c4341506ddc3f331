// Builders for Prefabs/Settings (the droid menu's settings screen: switches, language list, legal and debug
// buttons) and Prefabs/LanguageDropdownItem (one row of the language list).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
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
            settings.soundButton = (RectTransform)Kit.Ui("SoundRow", canvas.transform, 0, 200, 800, 100).transform;
            settings.soundText = Kit.Text("SoundText", settings.soundButton, "", -200, 0, 400, 80);
            settings.soundSwitch = Switch("SoundSwitch", settings.soundButton);
            settings.vibrateButton = (RectTransform)Kit.Ui("VibrationRow", canvas.transform, 0, 60, 800, 100).transform;
            settings.vibrationText = Kit.Text("VibrationText", settings.vibrateButton, "", -200, 0, 400, 80);
            settings.vibrationSwitch = Switch("VibrationSwitch", settings.vibrateButton);
            settings.languageButton = (RectTransform)Kit.Button("LanguageButton", canvas.transform, settings.showLanguageSelect, 0, -166.7f, 800, 100).transform;
            settings.languageText = Kit.Text("LanguageText", settings.languageButton, "", 0, 0, 700, 80);
            var legoId = Kit.Button("LegoIDButton", canvas.transform, null, 0, -300, 400, 100);
            settings.legoIDButton = legoId;
            settings.legoIdButton = (RectTransform)legoId.transform;
            settings.languageDropdown = (RectTransform)Kit.Panel("LanguageDropdown", canvas.transform).transform;
            settings.languageDropdownBackground = (RectTransform)Kit.Button("LanguageDropdownBackground", settings.languageDropdown, settings.closeLanguageSelect, 0, 0, 1920, 1080).transform;
            settings.languageDropdownContainer = (RectTransform)Kit.Ui("LanguageList", settings.languageDropdown, 0, 0, 600, 900).transform;
            Kit.Button("SettingsCloseButton", canvas.transform, settings.Close, 860, 460);
            Kit.Button("TermsButton", canvas.transform, settings.showTerms, -600, -460);
            Kit.Button("PolicyButton", canvas.transform, settings.showPolicy, -400, -460);
            Kit.Button("CookiesButton", canvas.transform, settings.showCookies, -200, -460);
            Kit.Button("ResetProgressButton", canvas.transform, settings.resetProgress, 200, -460);
            Kit.Button("UnlockAllPartsButton", canvas.transform, settings.unlockAllParts, 400, -460);
            Kit.Button("CompleteAllMissionsButton", canvas.transform, settings.completeAllMissions, 600, -460);
            return canvas.gameObject;
        }

        static Switch Switch(string name, Transform parent)
        {
            var button = Kit.Button(name, parent, null, 250, 0, 120, 60);
            var sw = button.gameObject.AddComponent<Switch>();
            sw.knob = (RectTransform)Kit.Image(name + "Knob", button.transform, -30, 0, 50, 50).transform;
            sw.onGraphic = Kit.Image(name + "On", button.transform, 0, 0, 120, 60).gameObject;
            sw.offGraphic = Kit.Image(name + "Off", button.transform, 0, 0, 120, 60).gameObject;
            return sw;
        }

        static Object Item()
        {
            var go = new GameObject("LanguageDropdownItem", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(560, 60);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var select = go.AddComponent<LanguageSelectButton>();
            select.normalSprite = Kit.Sprite("language_normal");
            select.selectedSprite = Kit.Sprite("language_selected");
            select.text = Kit.Text("LanguageName", go.transform, "", 0, 0, 540, 60);
            return go;
        }
    }
}
