using System;
using System.Collections.Generic;
using System.IO;

namespace Common.Languages {

    /// <summary>
    /// The user interface's texts, read from Data/Languages/&lt;language&gt;.txt beside the program:
    /// one "key=value" a line, with empty lines and lines starting with '#' left out.
    /// </summary>
    public class LanguageBase {

        private static readonly LanguageBase instance = new LanguageBase();

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        private LanguageBase() {
            Load("english");
        }

        public static LanguageBase I {
            get { return instance; }
        }

        private static string LanguagesDirectory {
            get { return Path.Combine(AppContext.BaseDirectory, "Data", "Languages"); }
        }

        /// <summary>
        /// The names of the languages there are files for, sorted.
        /// </summary>
        public List<string> Languages {
            get {
                var languages = new List<string>();
                foreach (string file in Directory.GetFiles(LanguagesDirectory, "*.txt")) {
                    languages.Add(Path.GetFileNameWithoutExtension(file));
                }
                languages.Sort();
                return languages;
            }
        }

        public void Load(string language) {
            string path = Path.Combine(LanguagesDirectory, language + ".txt");
            lock (texts) {
                texts.Clear();
                foreach (string line in File.ReadAllLines(path)) {
                    int split = line.IndexOf('=');
                    if (line.Length > 0 && !line.StartsWith("#") && split > 0) {
                        texts[line.Substring(0, split).Trim()] = line.Substring(split + 1);
                    }
                }
            }
        }

        /// <summary>
        /// A key without a text gives the key itself.
        /// </summary>
        public string this[string key] {
            get {
                lock (texts) {
                    string text;
                    return texts.TryGetValue(key, out text) ? text : key;
                }
            }
        }

    }

}
