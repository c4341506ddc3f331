/*
 * The first test loads its terms from a local ConfigServer and waits until the downloaded CSV is
 * saved; the second works offline on CSV text imported directly.
 */
using UnityEngine;
using Xunit;

// J3 localization: terms come from the language CSV the config names, in the current language; the shipped
// language list holds every language of the game's tables.
public class LocalizationTests : GameTest, System.IDisposable
{
    /// <summary>
    /// Each test gets its own server. The class lists System.IDisposable again so that the
    /// interface call reaches the new Dispose, which hides the base one.
    /// </summary>
    readonly ConfigServer server = new ConfigServer();

    [Fact]
    public void DownloadedTermsTranslateInTheCurrentLanguage()
    {
        server.Write();
        Start(offline: false, server: server.Host, seconds: 0.1f);
        // Translating before the current-language CSV key is saved would find no terms.
        ConfigServer.Until(Output, () => PlayerPrefs.HasKey(LocalizationManager.CurrentLanguageCsvKey));
        var loc = LocalizationManager.Instance;

        loc.setCurrentLanguage("en-us");
        Assert.Equal("Tap the droid.", loc.Translate("TUTORIALNEW/HELP"));
        // A key without a term comes back with !!! in front.
        Assert.Equal("!!!NO/SUCH", loc.Translate("NO/SUCH"));
        loc.setCurrentLanguage("de");
        Assert.Equal("de-de", loc.getCurrentLanguageISOCode());
        Assert.Equal("Tippe auf den Droiden.", loc.Translate("TUTORIALNEW/HELP"));
    }

    [Fact]
    public void EveryLanguageIsShippedAndImportsMergePerLanguage()
    {
        Start();
        var loc = LocalizationManager.Instance;
        foreach (string code in LocalizationManager.languageTranslationCodes.Keys)
        {
            loc.setCurrentLanguage(code);
            Assert.Equal(code, loc.getCurrentLanguage());
        }

        loc.setCurrentLanguage("en-us");
        Assert.True(loc.importCSVData("Key;Type;Desc;English\nA;Text;;one\nB;Text;;two\n"));
        // The second import replaces B and keeps A; text that is not a table returns false and
        // leaves both terms.
        Assert.True(loc.importCSVData("Key;Type;Desc;English\nB;Text;;three\n"));
        Assert.False(loc.importCSVData("not a table"));
        Assert.Equal("one", loc.Translate("A"));
        Assert.Equal("three", loc.Translate("B"));

        // Switching language imports that language's saved CSV, as the language buttons do.
        PlayerPrefs.SetString("PREF_CURRENT_CSV_de", "Key;Type;Desc;German\nA;Text;;eins\n");
        loc.setCurrentLanguage("de");
        // With no argument, the import reads the saved CSV of the current language.
        Assert.True(loc.importCSVData());
        Assert.Equal("eins", loc.Translate("A"));
    }

    public new void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }
}
