using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Reads the localization CSV (RFC 4180: fields may be quoted, holding commas, doubled quotes and line breaks).
    /// First row: the key column, then one column per language code ("en", "fr", ...).
    /// Other rows: a LocalizationKey (its number or its name), then its text in each language.
    /// </summary>
    public static class CsvParser
    {
        /// <summary>
        /// Empties strings and fills it with the texts of the column named language.
        /// Empty cells are left out, so their keys are missing (GetLocalizedString gives null for them).
        /// </summary>
        public static void ParseLocalizationCSV(string csv, string language, ref Dictionary<int, string> strings)
        {
            if (strings == null)
            {
                strings = new Dictionary<int, string>();
            }
            strings.Clear();

            List<List<string>> rows = ReadRows(csv ?? string.Empty);
            int column = rows.Count == 0 ? -1 : rows[0].FindIndex(1, name =>
                string.Equals(name.Trim(), language, StringComparison.OrdinalIgnoreCase));
            if (column < 0)
            {
                Debug.LogError($"Localization CSV has no column for language '{language}'");
                return;
            }

            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                string key = row[0].Trim();
                if (key.Length == 0 || column >= row.Count || row[column].Length == 0)
                {
                    continue;
                }

                LocalizationKey id;
                if (!Enum.TryParse(key, out id))
                {
                    Debug.LogWarning($"Localization CSV row {r + 1}: unknown key '{key}'");
                    continue;
                }
                strings[(int)id] = row[column];
            }
        }

        private static List<List<string>> ReadRows(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            int i = csv.Length > 0 && csv[0] == '\uFEFF' ? 1 : 0;   // skip a byte order mark
            for (; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"' && cell.Length == 0)
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Length = 0;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(cell.ToString());
                    cell.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }

            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
