// Stand-in for I2 Localization (I2.Loc.LocalizationManager and its data types): working
// replacement reading translations from Resources/I2Languages (a TextAsset holding JSON).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// The languages and their terms come from the resource file `I2Languages`:
    /// `{"English": {"term": "text", ...}, "Chinese": {...}}`; the file's order is the language
    /// order. Without the file, English is the only language. A term without a translation in
    /// the current language translates to itself.
    /// </summary>
    public static class LocalizationManager
    {
        private const string DefaultLanguage = "English";

        private static List<string> languages;
        private static Dictionary<string, Dictionary<string, string>> terms;
        private static string currentLanguage = DefaultLanguage;

        static LocalizationManager()
        {
            EngineHost.AfterReset += () =>
            {
                languages = null;
                terms = null;
                currentLanguage = DefaultLanguage;
                Localize.enabledInstances.Clear();
            };
        }

        /// <summary>Setting a language the game has no data for keeps the current one.</summary>
        public static string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                if (value == currentLanguage || !HasLanguage(value)) return;
                currentLanguage = value;
                Localize.LocalizeAll();
            }
        }

        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term)) return Term;
            Load();
            if (terms.TryGetValue(currentLanguage, out var table) && table.TryGetValue(Term, out var text))
                return text;
            return Term;
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(languages);
        }

        /// <summary>The headless device reports English.</summary>
        public static string GetCurrentDeviceLanguage() => DefaultLanguage;

        public static bool HasLanguage(string Language)
        {
            if (Language == null) return false;
            Load();
            return languages.Contains(Language);
        }

        private static void Load()
        {
            if (languages != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, Dictionary<string, string>>();
            var asset = Resources.Load<TextAsset>("I2Languages");
            if (asset != null && !string.IsNullOrEmpty(asset.text))
            {
                using (var doc = JsonDocument.Parse(asset.text))
                {
                    foreach (var language in doc.RootElement.EnumerateObject())
                    {
                        var table = new Dictionary<string, string>();
                        if (language.Value.ValueKind == JsonValueKind.Object)
                        {
                            foreach (var term in language.Value.EnumerateObject())
                                table[term.Name] = term.Value.GetString();
                        }
                        languages.Add(language.Name);
                        terms[language.Name] = table;
                    }
                }
            }
            if (languages.Count == 0)
            {
                languages.Add(DefaultLanguage);
                terms[DefaultLanguage] = new Dictionary<string, string>();
            }
        }
    }

    /// <summary>The data of a language source; the stand-in reads its terms from the language file.</summary>
    public class LanguageSourceData { }

    /// <summary>Only named by an alias in SceneStorageManager.cs.</summary>
    public static class LocalizationManagerUtils { }
}
