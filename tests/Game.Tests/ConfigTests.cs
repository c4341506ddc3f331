/*
 * Checks that an online start reads the config served for the game's locales, stores its values
 * and the language CSV in player prefs, and enforces the kill switch and minimum version both
 * online and on an offline restart. ConfigServer writes one JSON body into a folder for each
 * language code, plus one CSV, and serves that folder on a local port with a given cache max-age.
 * Each test starts the program against that host and steps frames with Until until a prefs key or
 * a log line appears. It then checks the stored values, the printed lines and the server's request
 * count.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// J1 boot and remote config: the boot objects of the first scene fetch the config the server stand-in serves,
// store its values, download the language CSV and enforce the kill switch and the minimum version.
public class ConfigTests : GameTest, IDisposable
{
    /// <summary>
    /// Prefs key whose presence the tests take as "a config fetch was stored"; the retry test
    /// deletes it so that the next start fetches again.
    /// </summary>
    const string STAMP = "KEY_UPDATE_TIMESTAMP_1.1.1.32";

    readonly ConfigServer server = new ConfigServer();

    /// <summary>
    /// Binds the shared frame-stepping helper to this test's output, which Restart may have
    /// replaced.
    /// </summary>
    void Until(Func<bool> done) { ConfigServer.Until(Output, done); }

    /// <summary>
    /// Start keeps the same Output, so the lines are cleared first; assertions and Until conditions
    /// then see only this start's lines.
    /// </summary>
    protected void StartOnline()
    {
        Output.Lines.Clear();
        Start(offline: false, server: server.Host, seconds: 0.1f);
    }

    /// <summary>
    /// True while the config manager's kill-switch screen object is active.
    /// </summary>
    bool KillSwitchShown => ConfigManager.instance.killswitchScreen.activeSelf;

    [Fact]
    public void BootFetchesConfigStoresItAndKeepsItForTheCacheWindow()
    {
        server.Write();
        StartOnline();
        // Waits for the CSV's prefs key, so the language file, the second of the two counted
        // requests, has loaded before anything is checked.
        Until(() => PlayerPrefs.HasKey("KEY_LAST_CSV_UPDATE_1.1.1.32"));

        Assert.False(KillSwitchShown);
        Assert.Equal("http://gallery.example/test", ConfigManager.instance.getGalleryUrl());
        Assert.Equal("Test Experience", ConfigManager.instance.getLegoIDExperience());
        // Two requests: the locale's config, then the CSV that the config's languagecsv asset
        // points to inside the same folder.
        Assert.Equal(2, server.Server.Requests);
        Assert.Contains(Output.Lines, l => l.StartsWith("[log] [MyLego] configured: experience 'Test Experience'"));
        Assert.Equal("Tap the droid.", LocalizationManager.Instance.Translate("TUTORIALNEW/HELP"));

        // A second start inside the cache window asks nothing and shows the saved CSV's terms.
        PlayerPrefs.Save();
        StartOnline();
        // One second of play lets the hangar print its tutorial text from the saved CSV.
        Player.Program.Run(1, Output);
        Assert.Equal(2, server.Server.Requests);
        Assert.Contains("[text] InfoMessage: Tap the droid.", Output.Lines);
    }

    [Theory]
    [InlineData("0", "1.0.5", null)] // a greater component of the app passes at once
    [InlineData("0", "1.1.2", "[dialog] kill switch: Warning / Update the app.")]
    [InlineData("1", "", "[dialog] kill switch: Warning / No longer available.")]
    public void StoredKillSwitchAndMinimumVersionBlock(string killswitch, string minimumVersion, string dialog)
    {
        // The expected dialogs are exactly the "warning" title and the killswitchtext or
        // minimumversiontext that Write puts into the config, joined as "title / text".
        server.Write(killswitch, minimumVersion);
        StartOnline();
        // Waits for the config stamp only; one further frame step follows before the screen is
        // checked.
        Until(() => PlayerPrefs.HasKey(STAMP));
        Player.Program.Step(Output);

        Assert.Equal(dialog != null, KillSwitchShown);
        if (dialog == null) return;
        Assert.Contains(dialog, Output.Lines);
        // While the screen is up, game time is stopped.
        Assert.Equal(0f, Time.timeScale);

        // An offline start checks the stored values again.
        Restart();
        // Restart starts offline with a fresh Output, so this dialog can only come from the values
        // stored by the online start.
        Assert.Contains(dialog, Output.Lines);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void MissingKeyOnlyWarnsAndFailedFetchIsRetried()
    {
        // Leaves out the whole endpoints object, so gallerybackend is absent while every other key
        // is present.
        server.Write(endpoints: false);
        StartOnline();
        Until(() => PlayerPrefs.HasKey(STAMP));

        Assert.Contains("[log] warning: Config: missing key -> endpoints", Output.Lines);
        Assert.Equal("Test Experience", ConfigManager.instance.getLegoIDExperience());
        // Without the key the gallery URL falls back to this value, and the other keys are still
        // read.
        Assert.Equal("http://gallery.example/api/v1", ConfigManager.instance.getGalleryUrl());
        Assert.False(KillSwitchShown);

        // A fetch that fails stamps nothing, so the next start asks again.
        PlayerPrefs.DeleteKey(STAMP);
        // Saved so that the next start sees the stamp removed.
        PlayerPrefs.Save();
        // Removes every served config and the CSV, so the next starts' requests find nothing.
        server.Clear();
        StartOnline();
        Until(() => Output.Lines.Contains("[log] warning: couldn't load config url (VPN?)"));
        PlayerPrefs.Save();
        StartOnline();
        Until(() => Output.Lines.Contains("[log] warning: couldn't load config url (VPN?)"));
        // 2 from the first start, then 1 for each failed start: 2 + 1 + 1 = 4. No CSV request
        // follows a config that failed to load.
        Assert.Equal(4, server.Server.Requests);
    }

    [Fact]
    public void ResumePastTheCacheTimeFetchesTheConfigAgain()
    {
        // Max age 0 instead of 60, so the cache window has already passed by the time of the
        // resume.
        using (var uncached = new ConfigServer(0))
        {
            uncached.Write();
            Start(offline: false, server: uncached.Host, seconds: 0.1f);
            Until(() => PlayerPrefs.HasKey("KEY_LAST_CSV_UPDATE_1.1.1.32"));
            Assert.Equal(2, uncached.Server.Requests);

            Act("pause", "resume");
            Until(() => uncached.Server.Requests > 2);
            // Exactly one request more than the boot's two.
            Assert.Equal(3, uncached.Server.Requests);
        }
    }

    [Fact]
    public void ABodyThatIsNoObjectLeavesLaterLoadsFreeAndANullCsvDateStillLoadsTheCsv()
    {
        using (var uncached = new ConfigServer(0))
        {
            // Every locale file now holds a JSON array instead of an object; the CSV is still
            // written.
            uncached.Write(body: "[]");
            Start(offline: false, server: uncached.Host, seconds: 0.1f);
            Until(() => Output.Lines.Any(l => l.StartsWith("[log] warning: Config: could not read the config")));
            // An unreadable body stores no stamp, so the resume below is free to ask again.
            Assert.False(PlayerPrefs.HasKey(STAMP));

            // the resume asks again, and a config whose csv_update_date is null is read whole
            uncached.Write(csvDate: "null");
            Act("pause", "resume");
            // The CSV key appears even though the date is null, which shows that the CSV was still
            // downloaded.
            Until(() => PlayerPrefs.HasKey("KEY_LAST_CSV_UPDATE_1.1.1.32"));
            Assert.Equal("http://gallery.example/test", ConfigManager.instance.getGalleryUrl());
            Assert.Equal("Tap the droid.", LocalizationManager.Instance.Translate("TUTORIALNEW/HELP"));
        }
    }

    public new void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }
}

/// <summary>A config server stand-in over a temp folder holding a config for every locale and the language CSV.</summary>
public sealed class ConfigServer : IDisposable
{
    /// <summary>
    /// Unique per instance: the GUID's "N" form has no dashes.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "config-server-" + Guid.NewGuid().ToString("N"));
    public readonly StubServer.ContentServer Server;
    /// <summary>
    /// Loopback address with the port read back from the started server, which was started with
    /// port 0.
    /// </summary>
    public string Host => "127.0.0.1:" + Server.Port;

    /// <summary>
    /// maxAge is handed to the content server; the tests use 60, or 0 to make every resume a cache
    /// miss.
    /// </summary>
    public ConfigServer(int maxAge = 60)
    {
        Directory.CreateDirectory(folder);
        Server = StubServer.ContentServer.Start(folder, 0, maxAge);
    }

    /// <summary>
    /// Builds the JSON by text replacement. {C} goes in unquoted, so the default carries its own
    /// quotes. {E} adds the endpoints object with its leading comma, or nothing, so the JSON is
    /// valid either way. A non-null body replaces the JSON in every locale file.
    /// </summary>
    public void Write(string killswitch = "0", string minimumVersion = "1.0.5", bool endpoints = true, string csvDate = @"""1600000000""", string body = null)
    {
        string json = @"{ ""configuration"": { ""killswitch"": ""{K}"", ""experience"": ""Test Experience"", ""minimumversion"": ""{M}"",
            ""commonconfigurations"": { ""appdialogue"": { ""customvalues"": { ""warning"": ""Warning"",
                ""killswitchtext"": ""No longer available."", ""minimumversiontext"": ""Update the app."" } } },
            ""customvalues"": { ""system"": ""test-system"", ""csv_update_date"": {C} },
            ""assets"": { ""languagecsv"": ""https://config.example/language.csv"" }{E} } }"
            .Replace("{K}", killswitch).Replace("{M}", minimumVersion).Replace("{C}", csvDate)
            .Replace("{E}", endpoints ? @", ""endpoints"": { ""gallerybackend"": ""http://gallery.example/test"" }" : "");
        // One copy under each language code's path, so whichever locale the game asks for gets the
        // same body; a repeated code just overwrites the same file.
        foreach (string iso in LocalizationManager.languageIsoCodes.Values)
        {
            string dir = Path.Combine(folder, "config.example", iso, "go", "222", "ios");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "1"), body ?? json);
        }
        // Semicolon-separated header and a single key row; the English column supplies the "Tap
        // the droid." translation.
        File.WriteAllText(Path.Combine(folder, "config.example", "language.csv"),
            "Key;Type;Desc;English [en-US];German [de]\nTUTORIALNEW/HELP;Text;;Tap the droid.;Tippe auf den Droiden.\n");
    }

    /// <summary>Runs frames (with a little real time each, for the requests) until done holds or 5 s of game time.</summary>
    public static void Until(Player.Output output, Func<bool> done)
    {
        // done is checked before each step, so a condition that already holds costs no frame. When
        // the limit is reached the loop just returns, and only the following assertions show the
        // failure.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Player.Program.Step(output);
            Thread.Sleep(3);
        }
    }

    /// <summary>
    /// Deletes only the served subtree; the root folder stays, so the server keeps running.
    /// </summary>
    public void Clear() { Directory.Delete(Path.Combine(folder, "config.example"), true); }

    public void Dispose()
    {
        // Stopped first, so nothing is served from the folder while it is deleted; a failed delete
        // leaves the temp folder behind.
        Server.Stop();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
