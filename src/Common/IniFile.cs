using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorleLix.Common
{
    /// <summary>
    /// Acc.ini and Settings.ini of one folder, read once and written back by Close. A missing file
    /// reads as empty. Section and key names ignore case.
    /// </summary>
    public class IniFile
    {
        public const string AccountsFile = "Acc.ini";
        public const string SettingsFile = "Settings.ini";

        private readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> _files = [];
        private readonly HashSet<string> _changedFiles = [];
        private readonly string _folder;

        /// <param name="folder">Where both files are read and written.</param>
        internal IniFile(string folder)
        {
            _folder = Path.GetFullPath(folder);
            foreach (var file in new[] { AccountsFile, SettingsFile })
            {
                _files[file] = Read(Path.Combine(_folder, file));
            }
        }

        /// <summary>
        /// Loaded on first use from the working directory.
        /// </summary>
        public static IniFile Instance { get; internal set; } = new(Directory.GetCurrentDirectory());

        /// <summary>
        /// Sections in file order, each a key=value map. Lines outside "[section]" and lines without
        /// '=' are skipped; a missing file gives no sections.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> Read(string path)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                return sections;
            }

            Dictionary<string, string> section = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    var name = line[1..^1].Trim();
                    if (!sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections[name] = section;
                    }
                }
                else if (section != null && line.IndexOf('=') is var separator and > 0)
                {
                    section[line[..separator].Trim()] = line[(separator + 1)..].Trim();
                }
            }

            return sections;
        }

        public string[] GetSections(string file)
        {
            lock (_files)
            {
                return _files[file].Keys.ToArray();
            }
        }

        public string GetValue(string file, string section, string key, string defaultValue)
        {
            lock (_files)
            {
                return _files[file].TryGetValue(section, out var values) && values.TryGetValue(key, out var value)
                    ? value
                    : defaultValue;
            }
        }

        /// <summary>
        /// False unless the value reads as true.
        /// </summary>
        public bool GetBool(string file, string section, string key)
        {
            return bool.TryParse(GetValue(file, section, key, null), out var value) && value;
        }

        public void SetBool(string file, string section, string key, bool value)
        {
            SetValue(file, section, key, value ? "true" : "false");
        }

        public void SetValue(string file, string section, string key, string value)
        {
            lock (_files)
            {
                if (!_files[file].TryGetValue(section, out var values))
                {
                    values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    _files[file][section] = values;
                }

                if (values.TryGetValue(key, out var oldValue) && oldValue == value)
                {
                    return;
                }

                values[key] = value;
                _changedFiles.Add(file);
            }
        }

        /// <summary>
        /// Writes back each file with a changed value; comments and blank lines are not kept.
        /// </summary>
        public void Close()
        {
            lock (_files)
            {
                foreach (var file in _changedFiles)
                {
                    var lines = new List<string>();
                    foreach (var (section, values) in _files[file])
                    {
                        lines.Add("[" + section + "]");
                        lines.AddRange(values.Select(v => v.Key + "=" + v.Value));
                        lines.Add(string.Empty);
                    }

                    File.WriteAllLines(Path.Combine(_folder, file), lines);
                }

                _changedFiles.Clear();
            }
        }
    }
}
