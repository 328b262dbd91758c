// Stand-in for I2 Localization: languages and terms come from Data/Localization.json; the chosen
// language is remembered through the project's I2CustomPersistentStorage, found by name as I2 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        static readonly List<LanguageSourceData> mSources = new List<LanguageSourceData>();
        public static event OnLocalizeCallback OnLocalizeEvent;
        internal static readonly HashSet<Localize> localizers = new HashSet<Localize>();
        static string mCurrentLanguage, mLanguageCode;
        static bool initialized;

        public static bool IsRight2Left { get; private set; }

        public static List<LanguageSourceData> Sources { get { InitializeIfNeeded(); return mSources; } }

        public static string CurrentLanguage
        {
            get { InitializeIfNeeded(); return mCurrentLanguage; }
        }

        public static string CurrentLanguageCode
        {
            get { InitializeIfNeeded(); return mLanguageCode; }
        }

        public static void InitializeIfNeeded()
        {
            if (!initialized) Initialize();
        }

        // Host/test-facing: (re)loads the data file and picks the start language as at program start:
        // the remembered one, else the system language, else the first.
        public static void Initialize()
        {
            initialized = true;
            mSources.Clear();
            mSources.Add(LanguageSourceData.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Localization.json")));
            mCurrentLanguage = mLanguageCode = null;
            LanguageSourceData source = mSources[0];
            string lang = PersistentStorage.GetSetting_String("I2 Language", string.Empty);
            if (source.GetLanguageIndex(lang) < 0)
            {
                string system = Letters(Application.systemLanguage.ToString());
                lang = source.mLanguages.Count > 0 ? source.mLanguages[0].Name : "";
                foreach (LanguageData l in source.mLanguages) if (Letters(l.Name) == system) lang = l.Name;
            }
            if (source.mLanguages.Count > 0) SetLanguageAndCode(lang, GetLanguageCode(lang), false, true);
        }

        static string Letters(string s)
        {
            StringBuilder b = new StringBuilder();
            foreach (char c in s) if (char.IsLetter(c)) b.Append(char.ToLowerInvariant(c));
            return b.ToString();
        }

        public static void SetLanguageAndCode(string LanguageName, string LanguageCode, bool RememberLanguage = true, bool Force = false)
        {
            InitializeIfNeeded();
            if (mCurrentLanguage == LanguageName && mLanguageCode == LanguageCode && !Force) return;
            if (RememberLanguage)
            {
                PersistentStorage.SetSetting_String("I2 Language", LanguageName);
                PersistentStorage.ForceSaveSettings();
            }
            mCurrentLanguage = LanguageName;
            mLanguageCode = LanguageCode;
            string baseCode = (LanguageCode ?? "").Split('-')[0];
            IsRight2Left = Array.IndexOf(new[] { "ar", "he", "fa", "ur", "yi", "ps" }, baseCode) >= 0;
            LocalizeAll(Force);
        }

        // Refreshes every Localize, then tells the listeners.
        public static void LocalizeAll(bool Force = false)
        {
            foreach (Localize l in new List<Localize>(localizers))
            {
                if (l == null) localizers.Remove(l);
                else l.OnLocalize(Force);
            }
            OnLocalizeEvent?.Invoke();
        }

        public static string GetLanguageCode(string Language)
        {
            InitializeIfNeeded();
            int i = Sources[0].GetLanguageIndex(Language);
            return i < 0 ? string.Empty : Sources[0].mLanguages[i].Code;
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            InitializeIfNeeded();
            // SkipDisabled is ignored and every language is returned, since this stub has no
            // disabled languages.
            return Sources[0].GetLanguages();
        }

        public static TermData GetTermData(string term)
        {
            InitializeIfNeeded();
            foreach (LanguageSourceData s in Sources)
            {
                TermData t = s.GetTermData(term);
                if (t != null) return t;
            }
            return null;
        }

        // The translation in the current language, falling back to the first language that has one
        // (I2's "Fallback" for missing translations). False when the term does not exist.
        public static bool TryGetTranslation(string Term, out string Translation, string overrideLanguage = null)
        {
            Translation = null;
            TermData t = GetTermData(Term);
            if (t == null) return false;
            LanguageSourceData s = Sources[0];
            int i = s.GetLanguageIndex(overrideLanguage ?? CurrentLanguage);
            Translation = t.GetTranslation(i);
            for (int j = 0; string.IsNullOrEmpty(Translation) && j < t.Languages.Length; j++) Translation = t.Languages[j];
            return !string.IsNullOrEmpty(Translation);
        }

        // Null when the term is missing. The stand-in keeps right-to-left text in logical order.
        public static string GetTranslation(string Term, string overrideLanguage = null)
        {
            string translation;
            return TryGetTranslation(Term, out translation, overrideLanguage) ? translation : null;
        }

        public static string GetTermTranslation(string Term, string overrideLanguage = null)
        {
            return GetTranslation(Term, overrideLanguage);
        }
    }

    public class LanguageData
    {
        public string Name, Code;
    }

    public class TermData
    {
        public string Term;
        public string[] Languages = new string[0];

        // Raw text for a language index: empty when not translated, null for an unknown index.
        public string GetTranslation(int idx, string specialization = null)
        {
            // The specialization argument is ignored and the base text is always returned; I2 can
            // return a platform- or device-specific variant of the translation.
            return idx >= 0 && idx < Languages.Length ? Languages[idx] : null;
        }
    }

    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();
        readonly Dictionary<string, TermData> mDictionary = new Dictionary<string, TermData>();

        // {"languages":[{"name":"English","code":"en"},..], "terms":{"Term":["en text","..",..],..}}
        internal static LanguageSourceData Load(string path)
        {
            LanguageSourceData source = new LanguageSourceData();
            if (!File.Exists(path))
            {
                Debug.LogError("I2 Localization: language data not found at " + path);
                return source;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonElement l in doc.RootElement.GetProperty("languages").EnumerateArray())
                    source.mLanguages.Add(new LanguageData { Name = l.GetProperty("name").GetString(), Code = l.GetProperty("code").GetString() });
                foreach (JsonProperty p in doc.RootElement.GetProperty("terms").EnumerateObject())
                {
                    TermData t = new TermData { Term = p.Name, Languages = new string[source.mLanguages.Count] };
                    int i = 0;
                    foreach (JsonElement s in p.Value.EnumerateArray()) if (i < t.Languages.Length) t.Languages[i++] = s.GetString();
                    for (; i < t.Languages.Length; i++) t.Languages[i] = "";
                    source.mTerms.Add(t);
                    source.mDictionary[t.Term] = t;
                }
            }
            return source;
        }

        /// <summary>
        /// allowCategoryMistmatch is ignored and only the exact term matches; in I2, passing true
        /// lets a term match when its category differs.
        /// </summary>
        public TermData GetTermData(string term, bool allowCategoryMistmatch = false)
        {
            TermData t;
            return term != null && mDictionary.TryGetValue(term, out t) ? t : null;
        }

        /// <summary>
        /// AllowDiscartingRegion and SkipDisabled are ignored here, so only an exact name matches;
        /// I2 with AllowDiscartingRegion can also match a name that differs only in its region.
        /// </summary>
        public int GetLanguageIndex(string language, bool AllowDiscartingRegion = true, bool SkipDisabled = true)
        {
            return mLanguages.FindIndex(l => l.Name == language);
        }

        public int GetLanguageIndexFromCode(string Code, bool exactMatch = true, bool ignoreDisabled = false)
        {
            int i = mLanguages.FindIndex(l => string.Equals(l.Code, Code, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && !exactMatch && Code != null) i = mLanguages.FindIndex(l => l.Code.Split('-')[0] == Code.Split('-')[0]);
            return i;
        }

        public List<string> GetLanguages(bool skipDisabled = true)
        {
            return mLanguages.ConvertAll(l => l.Name);
        }

        // No network here: an import from the spreadsheet changes nothing.
        public void Import_Google(bool ForceUpdate, bool justCheck) { }
    }

    // Sets its object's Text from its term in the current language.
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        public string TermSuffix, TermPrefix;
        string lastLanguage, lastTerm, lastSuffix;

        public string Term
        {
            get { return mTerm; }
        }

        void Awake() { LocalizationManager.localizers.Add(this); }

        void OnEnable() { OnLocalize(); }

        void OnDestroy() { LocalizationManager.localizers.Remove(this); }

        public void SetTerm(string primary)
        {
            LocalizationManager.localizers.Add(this);
            if (!string.IsNullOrEmpty(primary)) mTerm = primary;
            OnLocalize(true);
        }

        // Unforced calls skip inactive objects and texts already done for this language and term.
        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled) return;
            if (string.IsNullOrEmpty(mTerm)) return;
            string lang = LocalizationManager.CurrentLanguage;
            if (!Force && lang == lastLanguage && mTerm == lastTerm && TermSuffix == lastSuffix) return;
            string translation;
            if (!LocalizationManager.TryGetTranslation(mTerm, out translation)) return;
            lastLanguage = lang;
            lastTerm = mTerm;
            lastSuffix = TermSuffix;
            // Only a UI Text on the same object is set; I2's Localize can also drive other
            // targets, such as TextMeshPro texts.
            Text text = GetComponent<Text>();
            if (text != null) text.text = TermPrefix + translation + TermSuffix;
        }
    }

    public class I2BasePersistentStorage
    {
        readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public virtual void SetSetting_String(string key, string value) { settings[key] = value; }
        public virtual string GetSetting_String(string key, string defaultValue) { string v; return settings.TryGetValue(key, out v) ? v : defaultValue; }
        public virtual void DeleteSetting(string key) { settings.Remove(key); }
        public virtual void ForceSaveSettings() { }
        public virtual bool HasSetting(string key) { return settings.ContainsKey(key); }
    }

    // Uses the project's I2CustomPersistentStorage when one is loaded, as I2 does.
    public static class PersistentStorage
    {
        static I2BasePersistentStorage mStorage, mDefault = new I2BasePersistentStorage();

        // Looked up by name in the loaded assemblies until found; the in-memory default serves till then.
        static I2BasePersistentStorage Storage
        {
            get
            {
                if (mStorage != null) return mStorage;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType("I2.Loc.I2CustomPersistentStorage", false) ?? assembly.GetType("I2CustomPersistentStorage", false);
                    if (type != null && typeof(I2BasePersistentStorage).IsAssignableFrom(type))
                        return mStorage = (I2BasePersistentStorage)Activator.CreateInstance(type);
                }
                return mDefault;
            }
        }

        public static void SetSetting_String(string key, string value) { Storage.SetSetting_String(key, value); }
        public static string GetSetting_String(string key, string defaultValue) { return Storage.GetSetting_String(key, defaultValue); }
        public static void ForceSaveSettings() { Storage.ForceSaveSettings(); }
    }

    public static class RTLFixer
    {
        // Reverses each line of right-to-left text into display order; line order is kept.
        public static string Fix(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                char[] chars = lines[i].ToCharArray();
                Array.Reverse(chars);
                lines[i] = new string(chars);
            }
            return string.Join("\n", lines);
        }
    }
}
