// Stand-in for the I2 Localization asset: LocalizationManager over the game's term table, which
// ships with the game as src/Localization.csv (one term a row, one column a language).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string current;

        static void Load()
        {
            if (terms != null) return;
            string[] rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv"));
            languages = Split(rows[0]).Skip(1).ToList();
            terms = rows.Skip(1).Where(r => r.Length > 0).Select(Split).ToDictionary(r => r[0], r => r.Skip(1).ToArray());
            current ??= languages[0];
        }

        static string[] Split(string row)
        {
            var cells = new List<string>();
            var cell = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < row.Length; i++)
            {
                char c = row[i];
                if (c == '"') { if (quoted && i + 1 < row.Length && row[i + 1] == '"') { cell.Append('"'); i++; } else quoted = !quoted; }
                else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells.ToArray();
        }

        public static string CurrentLanguage
        {
            get { Load(); return current; }
            set { Load(); if (languages.Contains(value)) current = value; }
        }

        public static bool HasLanguage(string language, bool allowDiscartingRegion = true, bool initialize = true, bool skipDisabled = true)
        {
            Load();
            return languages.Contains(language) || (allowDiscartingRegion && languages.Contains(language.Split('-')[0]));
        }

        /// <summary>The term in the current language; a term the table lacks comes back as it is.</summary>
        public static string GetTranslation(string term, bool fixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, UnityEngine.GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Load();
            // Only the term and overrideLanguage are used here; the right-to-left and parameter
            // arguments are ignored, while I2 can reorder right-to-left text and fill in parameter
            // tokens.
            int column = languages.IndexOf(overrideLanguage ?? current);
            return terms.TryGetValue(term, out string[] row) && column < row.Length && row[column] != "" ? row[column] : term;
        }
    }
}
