// Stand-in for I2 Localization's LocalizationManager: translations come from the table
// Resources/Localization.tsv in the output folder (header "Term<TAB>English<TAB>German", one term
// a line, "\n" in a text stands for a line break). A term missing from the table gives null, as
// in I2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static string[] m_languages;

        private static Dictionary<string, string[]> m_terms;

        private static string m_currentLanguage = "English";

        public static void SetLanguageAndCode(string LanguageName, string LanguageCode)
        {
            m_currentLanguage = LanguageName;
        }

        public static string GetTranslation(string Term)
        {
            Load();

            string[] row;
            if (Term == null || !m_terms.TryGetValue(Term, out row))
            {
                return null;
            }

            // The column of the current language, the first language if the table lacks it.
            int column = Array.IndexOf(m_languages, m_currentLanguage);
            if (column < 1)
            {
                column = 1;
            }
            return column < row.Length ? row[column] : null;
        }

        public static string GetTermTranslation(string Term)
        {
            return GetTranslation(Term);
        }

        private static void Load()
        {
            if (m_terms != null)
            {
                return;
            }

            m_terms = new Dictionary<string, string[]>();
            m_languages = new string[0];

            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.tsv");
            if (!File.Exists(path))
            {
                Console.Error.WriteLine("[I2] localization table not found: " + path);
                return;
            }

            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length > 0)
            {
                m_languages = lines[0].Split('\t');
            }
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length == 0)
                {
                    continue;
                }
                string[] row = lines[i].Split('\t');
                for (int c = 1; c < row.Length; c++)
                {
                    row[c] = row[c].Replace("\\n", "\n");
                }
                m_terms[row[0]] = row;
            }
        }
    }
}
