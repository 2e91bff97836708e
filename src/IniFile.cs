/*
 * Reads key values from an ini file in its "[section]" / "key=value" layout. The path field is
 * also used as a plain file path by the logs and the history, which write that file themselves.
 */
using System;
using System.IO;

namespace Wpf
{
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Returns the trimmed text after "key=" in "[section]"; section and key names ignore case.
        /// A missing file, section or key gives an empty string.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path)) return string.Empty;

            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.Contains("=") && string.Equals(current, Section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
