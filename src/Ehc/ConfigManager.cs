/*
 * Reads and writes single key=value entries in an ini-style text file. Every call rereads the
 * whole file, and SetValue rewrites all of it. All instances share one static lock, so reads and
 * writes made through this class within one process never interleave. Section and key names are
 * compared exactly (case-sensitive), after trimming.
 */
using System.Collections.Generic;
using System.IO;

namespace Velnetix.Ehc.Core
{
    /// <summary>
    /// 读写ini文件：[section]行之后是key=value行
    /// </summary>
    public class ConfigManager
    {
        private static readonly object _fileLock = new object();
        private readonly string _path;

        public ConfigManager(string path, bool createIfMissing)
        {
            // The callers write paths with backslashes; on other systems they are turned into the
            // system's separator.
            _path = path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// value is left as it is when the file, the section or the key is missing.
        /// </summary>
        public void GetValue(string section, string key, ref string value)
        {
            lock (_fileLock)
            {
                if (!File.Exists(_path))
                    return;
                // Lines before the first [section] header have no current section, so they never
                // match a named section.
                string current = null;
                foreach (string line in File.ReadAllLines(_path))
                {
                    string name, text;
                    if (IsSection(line, ref current))
                        continue;
                    // The first matching key wins; a later duplicate of the same key in that
                    // section is never returned.
                    if (current == section && SplitPair(line, out name, out text) && name == key)
                    {
                        value = text;
                        return;
                    }
                }
            }
        }

        public void SetValue(string section, string key, string value)
        {
            lock (_fileLock)
            {
                List<string> lines = File.Exists(_path) ? new List<string>(File.ReadAllLines(_path)) : new List<string>();
                string current = null;
                // insertAt is -1 while the section is not found, -2 once the key has been
                // replaced, and otherwise the index just after the section header or its last
                // key=value line; e.g. lines "[a]", "x=1", "[b]" with SetValue("a", "y", "2") give
                // insertAt 2, so "y=2" lands before "[b]".
                int insertAt = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    string name, text;
                    if (IsSection(lines[i], ref current))
                    {
                        if (current == section)
                            insertAt = i + 1;
                    }
                    else if (current == section && SplitPair(lines[i], out name, out text))
                    {
                        insertAt = i + 1;
                        if (name == key)
                        {
                            lines[i] = key + "=" + value;
                            insertAt = -2;
                            break;
                        }
                    }
                }
                // A section that is missing is appended at the end of the file, together with the
                // new pair.
                if (insertAt == -1)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else if (insertAt >= 0)
                {
                    lines.Insert(insertAt, key + "=" + value);
                }
                // Creates the file's folder when it is missing; CreateDirectory does nothing for a
                // folder that already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllLines(_path, lines.ToArray());
            }
        }

        private static bool IsSection(string line, ref string current)
        {
            line = line.Trim();
            // A header is any trimmed line that starts with [ and ends with ]; "[ main ]" gives
            // the section name "main".
            if (!line.StartsWith("[") || !line.EndsWith("]"))
                return false;
            current = line.Substring(1, line.Length - 2).Trim();
            return true;
        }

        private static bool SplitPair(string line, out string name, out string text)
        {
            int eq = line.IndexOf('=');
            // eq > 0 requires text before '=', so "=x" and lines without '=' are not pairs; the
            // value is everything after the first '=', so "a=b=c" gives name "a" and value "b=c".
            name = eq > 0 ? line.Substring(0, eq).Trim() : null;
            text = eq > 0 ? line.Substring(eq + 1).Trim() : null;
            return eq > 0;
        }
    }
}
