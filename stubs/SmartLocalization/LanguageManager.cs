// Stands in for the SmartLocalization plugin's LanguageManager: one language, read from
// Resources/Language.txt beside the program (a "KEY=Text" line each, "\n" for a line break,
// "#" comments).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        static Dictionary<string, string> texts;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        /// <summary>
        /// The live manager; one is made on first use if the scene has none.
        /// </summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<LanguageManager>();
                if (instance == null)
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                return instance;
            }
        }

        public static bool HasInstance { get { return instance != null; } }

        static Dictionary<string, string> Texts
        {
            get
            {
                if (texts == null)
                {
                    texts = new Dictionary<string, string>();
                    foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Language.txt")))
                    {
                        int split = line.IndexOf('=');
                        if (line.Trim().Length == 0 || line.StartsWith("#") || split < 0)
                            continue;
                        texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
                    }
                }
                return texts;
            }
        }

        /// <summary>
        /// A key with no entry reads as the key itself.
        /// </summary>
        public string GetTextValue(string key)
        {
            string text;
            return Texts.TryGetValue(key, out text) ? text : key;
        }

        public bool HasKey(string key)
        {
            return Texts.ContainsKey(key);
        }
    }
}
