// Stand-in for I2 Localization's LanguageSource: a table of languages (name, code) and terms, each term
// holding one translation per language, filled from CSV text by Import_CSV.
using System;
using System.Collections.Generic;
using System.Text;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode { Replace, Merge }

    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class TermData
    {
        public string Term;
        public List<string> Languages = new List<string>();
    }

    public class LanguageSource
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        /// <summary>Index of the language with this name or code (any case), -1 if absent.</summary>
        public int GetLanguageIndex(string language)
        {
            return mLanguages.FindIndex(x => string.Equals(x.Name, language, StringComparison.OrdinalIgnoreCase)
                || string.Equals(x.Code, language, StringComparison.OrdinalIgnoreCase));
        }

        public TermData GetTermData(string term)
        {
            return mTerms.Find(x => x.Term == term);
        }

        /// <summary>
        /// Reads a table whose first row is "Key;Type;Desc;&lt;language&gt;;..." (a language column is a name,
        /// a code, or "Name [code]"), one term per further row; fields may be quoted ("" inside quotes is a
        /// quote, and quoted fields may hold separators and line breaks). Unknown languages are added.
        /// Merge keeps other terms and overwrites the non-empty translations given; Replace drops all terms
        /// first. Keys are prefixed with "category/" when a category is given. Returns an error text or "".
        /// </summary>
        public string Import_CSV(string Category, string CSVstring, eSpreadsheetUpdateMode UpdateMode, char Separator)
        {
            List<List<string>> rows = ParseCsv(CSVstring ?? string.Empty, Separator);
            if (rows.Count == 0 || rows[0].Count < 4 || !string.Equals(rows[0][0].Trim(), "Key", StringComparison.OrdinalIgnoreCase))
                return "Bad Spreadsheet Format: the first row must be Key" + Separator + "Type" + Separator + "Desc" + Separator + "<languages>";
            if (UpdateMode == eSpreadsheetUpdateMode.Replace)
                mTerms.Clear();

            List<int> columns = new List<int>();
            for (int c = 3; c < rows[0].Count; c++)
                columns.Add(AddLanguage(rows[0][c].Trim()));

            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                string key = row[0].Trim();
                if (key.Length == 0) continue;
                string term = string.IsNullOrEmpty(Category) ? key : Category + "/" + key;
                TermData data = GetTermData(term);
                if (data == null)
                    mTerms.Add(data = new TermData { Term = term });
                for (int c = 0; c < columns.Count && c + 3 < row.Count; c++)
                {
                    while (data.Languages.Count <= columns[c]) data.Languages.Add(null);
                    if (row[c + 3].Length > 0) data.Languages[columns[c]] = row[c + 3];
                }
            }
            return string.Empty;
        }

        /// <summary>Finds or adds the language a header column names; returns its index.</summary>
        int AddLanguage(string header)
        {
            string name = header, code = null;
            int open = header.IndexOf('[');
            if (open >= 0 && header.EndsWith("]"))
            {
                name = header.Substring(0, open).Trim();
                code = header.Substring(open + 1, header.Length - open - 2).Trim();
            }
            int index = GetLanguageIndex(code ?? name);
            if (index < 0 && code != null) index = GetLanguageIndex(name);
            if (index >= 0) return index;
            LanguageData known = LocalizationManager.KnownLanguages.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(x.Code, code ?? name, StringComparison.OrdinalIgnoreCase));
            mLanguages.Add(new LanguageData { Name = known != null ? known.Name : name, Code = known != null ? known.Code : code ?? string.Empty });
            return mLanguages.Count - 1;
        }

        internal static List<List<string>> ParseCsv(string text, char separator)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false, any = false;
            int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            for (; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"') { quoted = true; any = true; }
                else if (ch == separator) { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else { field.Append(ch); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
