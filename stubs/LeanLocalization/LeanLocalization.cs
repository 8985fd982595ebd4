// Stand-in for Lean Localization (Lean.Localization): the current language and the phrases of Localization.json.
// The phrases file ships beside the program (AppContext.BaseDirectory/Localization.json): language -> phrase name -> text.
// The language is the one saved under PlayerPrefs "LeanLocalization.CurrentLanguage", else the system language when the
// file has it, else the default language, English; setting it saves it there, as the component's SaveLoad does.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        const string SaveKey = "LeanLocalization.CurrentLanguage";
        const string DefaultLanguage = "English";

        static string currentLanguage;
        static Dictionary<string, Dictionary<string, string>> phrases;

        /// <summary>The phrases file: language -> phrase name -> text; empty (with one warning) when the file is missing or bad.</summary>
        static Dictionary<string, Dictionary<string, string>> Phrases
        {
            get
            {
                if (phrases != null) return phrases;
                var path = Path.Combine(AppContext.BaseDirectory, "Localization.json");
                try
                {
                    phrases = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[localization] no phrases: " + path + ": " + e.Message);
                }
                phrases ??= new Dictionary<string, Dictionary<string, string>>();
                return phrases;
            }
        }

        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    var saved = PlayerPrefs.GetString(SaveKey, "");
                    var system = Application.systemLanguage.ToString();
                    currentLanguage = saved != "" ? saved : Phrases.ContainsKey(system) ? system : DefaultLanguage;
                }
                return currentLanguage;
            }
            set
            {
                if (value == null || value == currentLanguage) return;
                currentLanguage = value;
                PlayerPrefs.SetString(SaveKey, value);
            }
        }

        /// <summary>The phrase's text in the current language, else in the default language, else the fallback.</summary>
        public static string GetTranslationText(string name, string fallback = null)
        {
            if (name == null) return fallback;
            if (Phrases.TryGetValue(CurrentLanguage, out var texts) && texts.TryGetValue(name, out var text)) return text;
            if (Phrases.TryGetValue(DefaultLanguage, out texts) && texts.TryGetValue(name, out text)) return text;
            return fallback;
        }
    }
}
