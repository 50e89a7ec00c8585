// Stand-in for the SmartLocalization library's LanguageManager: reads key=value lines from
// Resources/Localization/<language>.txt beside the program, English until another is chosen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager s_Instance;
        private Dictionary<string, string> texts;

        public static bool HasInstance => s_Instance != null;
        public static LanguageManager Instance => s_Instance ??= new LanguageManager("English");
        public event Action<LanguageManager> OnChangeLanguage;

        private LanguageManager(string language) => Load(language);

        private void Load(string language)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", language + ".txt");
            texts = File.ReadAllLines(file).Where(line => line.Contains('=')).Select(line => line.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1]);
        }

        public void ChangeLanguage(string language)
        {
            Load(language);
            OnChangeLanguage?.Invoke(this);
        }

        /// <summary>The text of the key, or the key itself where the language has none.</summary>
        public string GetTextValue(string key) => texts.TryGetValue(key, out string text) ? text : key;
    }
}
