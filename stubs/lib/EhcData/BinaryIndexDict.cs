// Stand-in for the dictionary host program's headword index. Reads a plain text file with
// one headword per line; a headword's id is its 1-based line number.
using System;
using System.Collections.Generic;
using System.IO;

namespace Velnetix.EhcData
{
    public class BinaryIndexDict
    {
        private readonly Dictionary<string, int> ids =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Loads the index; throws (e.g. FileNotFoundException) when the file is missing.</summary>
        public BinaryIndexDict(string path)
        {
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string headword = lines[i].Trim();
                if (headword.Length > 0 && !ids.ContainsKey(headword))
                    ids.Add(headword, i + 1);
            }
        }

        /// <summary>True and sets <paramref name="id"/> when the headword is listed; otherwise false, id unchanged.</summary>
        public bool FindIndex(string headword, ref int id)
        {
            if (headword == null)
                return false;
            int found;
            if (!ids.TryGetValue(headword.Trim(), out found))
                return false;
            id = found;
            return true;
        }
    }
}
