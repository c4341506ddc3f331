/*
 * Tests the settings panel, reached as a player reaches it and also created straight from its
 * prefab. The first test writes a config file and a language CSV into a unique temp folder and
 * serves them. It starts the game online against that server and checks sound, the language fetch
 * and the progress reset across a restart. The second test checks the vibration switch and how the
 * rows are laid out. Dispose stops the server, runs the base cleanup, then removes the temp
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// J4 settings: opened from the droid menu the way a player gets there; sound, language and reset progress.
public class SettingsTests : GameTest, IDisposable
{
    /// <summary>
    /// A fresh GUID for each test instance keeps runs from sharing or overwriting each other's
    /// files.
    /// </summary>
    readonly string content = Path.Combine(Path.GetTempPath(), "settings-content-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Null unless Serve ran, which is why Dispose uses ?. on it.
    /// </summary>
    StubServer.ContentServer server;

    /// <summary>First run: the help bubble, the droid assembled by holding, the hangar bubble closed.</summary>
    public static readonly string[] AssembleDroid = { "click InfoCloseButton", "hold 960,700 6", "wait 2", "click InfoCloseButton", "wait 3" };

    /// <summary>A config server whose German config names a language CSV with the sign-in term.</summary>
    void Serve()
    {
        // The config is laid out under the served root so that it is found for the de-de locale;
        // it names the language CSV written two lines below.
        string dir = Path.Combine(content, "config.example", "de-de", "go", "222", "ios");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "1"), @"{ ""configuration"": { ""customvalues"": { ""csv_update_date"": ""1600000000"" },
            ""assets"": { ""languagecsv"": ""https://config.example/language.csv"" } } }");
        // Semicolon-separated, with one column for each language; the German cell is the term
        // expected, upper-cased, once the settings are reopened.
        File.WriteAllText(Path.Combine(content, "config.example", "language.csv"), "Key;Type;Desc;English [en-US];German [de]\nSETTINGS/LOGIN;Text;;Log in;Anmelden\n");
        // The game is pointed at server.Port once the server is running.
        server = StubServer.ContentServer.Start(content, 0, 60);
    }

    [Fact]
    public void SoundOffIsRememberedLanguageSwitchesAndResetStartsAfresh()
    {
        Serve();
        // Online, so the config and the CSV are actually fetched from the local server.
        Start(offline: false, server: "127.0.0.1:" + server.Port);
        Act(AssembleDroid);
        Act("tap DroidBody", "wait 1", "click SettingsButton");
        Assert.Contains("[text] VersionText: 1.1.1.32", Output.Lines);

        Act("click SoundSwitch");
        // Switching sound off silences the listener at once, not only in the label.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("[text] SoundText: !!!SETTINGS/SOUND : !!!SETTINGS/OFF", Output.Lines);

        // The German row: the language switches and its CSV is fetched, so the reopened settings show the sign-in term.
        Act("click LanguageButton");
        Assert.Contains("[sound] play sw_general_click_ok", Output.Lines);
        // The German row is found by its languageKey and tapped at its screen point.
        var german = UnityEngine.Object.FindObjectsOfType<LanguageSelectButton>().Single(b => b.languageKey == "de");
        var p = Player.Actions.ScreenPoint(german.gameObject);
        Act("tap " + p.x + "," + p.y, "wait 1", "click SettingsCloseButton", "click SettingsButton");
        // ANMELDEN shows that the CSV was fetched and applied, not just that the language changed.
        Assert.Contains("[text] LegoIDText: ANMELDEN", Output.Lines);

        Restart();
        // Volume is still 0 after a restart, so the sound setting was stored.
        Assert.Equal(0f, AudioListener.volume);
        Act("wait 3", "tap DroidBody", "wait 1", "click SettingsButton", "click ResetProgressButton", "wait 2");

        // Reset returns to a first run: the droid must be assembled again, points are 0 and the
        // sound key is deleted.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<DroidAssembly>());
        Assert.Equal(0, ForcePointsManager.Instance.totalForcePoints());
        Assert.False(PlayerPrefs.HasKey("key_sound"));
    }

    [Fact]
    public void VibrationSwitchIsKeptAndItsRowShowsOnlyWithAVibrator()
    {
        Start(seconds: 0.1f);
        // Creates the prefab directly and waits 0.1 s so it can set itself up before use.
        Settings Open() { var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Settings")); Act("wait 0.1"); return go.GetComponent<Settings>(); }

        var settings = Open();
        Act("click VibrationSwitch");
        Assert.Equal(0, PlayerPrefs.GetInt("key_vibration"));
        settings.Close();

        // With no vibrator reported, the reopened panel hides that row.
        SystemInfo.supportsVibration = false;
        settings = Open();
        Assert.False(settings.vibrateButton.gameObject.activeSelf);
        // The language row takes a different place once the vibration row is hidden.
        Assert.Equal(16f, settings.languageButton.anchoredPosition.y);
    }

    /// <summary>
    /// new hides the base Dispose; the server stops before the base cleanup, and an IOException
    /// while deleting the folder is swallowed so cleanup cannot fail the test.
    /// </summary>
    public new void Dispose()
    {
        server?.Stop();
        base.Dispose();
        try { Directory.Delete(content, true); } catch (IOException) { }
    }
}
