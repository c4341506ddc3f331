// Stand-in for I2 Localization's LocalizationManager: the language sources, the current language (kept in
// PlayerPrefs "I2 Language" like I2 does) and term lookup. The one source the game ships starts with the
// languages listed in the data file I2Loc/Languages.csv ("Name;Code" rows, next to the assembly) and no
// terms; terms come from CSV imports. Without a saved choice the language follows the system's UI culture,
// else the first language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PREF_LANGUAGE = "I2 Language";
        static readonly LanguageSource shipped = new LanguageSource();
        static List<LanguageData> known;
        static string currentLanguage, currentCode;

        public static List<LanguageSource> Sources = new List<LanguageSource>();

        // A reset of the engine (a new program start) forgets the language and the imported terms.
        static LocalizationManager()
        {
            Engine.AfterReset += () => { currentLanguage = currentCode = null; shipped.mTerms.Clear(); Sources.Clear(); };
        }

        /// <summary>Raised by LocalizeAll so that text on screen can be refreshed.</summary>
        public static event Action OnLocalizeEvent;

        /// <summary>The languages of the shipped data file.</summary>
        internal static List<LanguageData> KnownLanguages
        {
            get
            {
                if (known == null)
                {
                    known = new List<LanguageData>();
                    string path = Path.Combine(AppContext.BaseDirectory, "I2Loc", "Languages.csv");
                    if (File.Exists(path))
                    {
                        List<List<string>> rows = LanguageSource.ParseCsv(File.ReadAllText(path), ';');
                        for (int i = 1; i < rows.Count; i++)
                            if (rows[i].Count >= 2) known.Add(new LanguageData { Name = rows[i][0].Trim(), Code = rows[i][1].Trim() });
                    }
                    else
                        Debug.LogError("I2 Localization: language list not found at " + path);
                }
                return known;
            }
        }

        public static void InitializeIfNeeded()
        {
            if (currentLanguage != null) return;
            UpdateSources();
            string saved = PlayerPrefs.GetString(PREF_LANGUAGE, string.Empty);
            string system = CultureInfo.CurrentUICulture.Name;
            LanguageData chosen = Find(saved) ?? Find(system) ?? Find(system.Split('-')[0]);
            if (chosen == null)
                foreach (LanguageSource source in Sources)
                    if (source.mLanguages.Count > 0) { chosen = source.mLanguages[0]; break; }
            currentLanguage = chosen != null ? chosen.Name : string.Empty;
            currentCode = chosen != null ? chosen.Code : string.Empty;
        }

        /// <summary>Registers the shipped source (with its languages) if it is not registered yet.</summary>
        public static void UpdateSources()
        {
            if (shipped.mLanguages.Count == 0)
                foreach (LanguageData language in KnownLanguages)
                    shipped.mLanguages.Add(new LanguageData { Name = language.Name, Code = language.Code });
            if (!Sources.Contains(shipped))
                Sources.Add(shipped);
        }

        /// <summary>Setting a code (any case) no source has is ignored.</summary>
        public static string CurrentLanguageCode
        {
            get { InitializeIfNeeded(); return currentCode; }
            set { SetLanguage(Find(value)); }
        }

        static void SetLanguage(LanguageData language)
        {
            InitializeIfNeeded();
            if (language == null || language.Name == currentLanguage) return;
            currentLanguage = language.Name;
            currentCode = language.Code;
            PlayerPrefs.SetString(PREF_LANGUAGE, currentLanguage);
            LocalizeAll(true);
        }

        static LanguageData Find(string nameOrCode)
        {
            if (string.IsNullOrEmpty(nameOrCode)) return null;
            foreach (LanguageSource source in Sources)
            {
                int index = source.GetLanguageIndex(nameOrCode);
                if (index >= 0) return source.mLanguages[index];
            }
            return null;
        }

        public static void LocalizeAll(bool Force = false)
        {
            if (OnLocalizeEvent != null) OnLocalizeEvent();
        }

        /// <summary>The term's text in the current language, or null when the term or its translation is missing.</summary>
        public static string GetTermTranslation(string Term)
        {
            InitializeIfNeeded();
            foreach (LanguageSource source in Sources)
            {
                TermData data = source.GetTermData(Term);
                int index = source.GetLanguageIndex(currentLanguage);
                if (data != null && index >= 0 && index < data.Languages.Count && !string.IsNullOrEmpty(data.Languages[index]))
                    return data.Languages[index];
            }
            return null;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term);
        }
    }
}
