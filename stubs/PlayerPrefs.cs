// Stand-in for Unity's PlayerPrefs: saved values are kept in a plain key=value text file, so that
// progress survives a restart as on a phone. The file is a setting: PlayerPrefs.FilePath, by
// default playerprefs.txt in the working directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath = "playerprefs.txt";
        static Dictionary<string, string> values;

        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return int.TryParse(Get(key), out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void DeleteAll()
        {
            Load().Clear();
            Save();
        }

        static string Get(string key)
        {
            return Load().TryGetValue(key, out string value) ? value : null;
        }

        static void Set(string key, string value)
        {
            Load()[key] = value;
            // Every SetInt, SetString and DeleteAll rewrites the whole file at once, unlike Unity,
            // which keeps changes in memory and writes them to disk on quit or on
            // PlayerPrefs.Save.
            Save();
        }

        static Dictionary<string, string> Load()
        {
            if (values != null)
                return values;

            values = new Dictionary<string, string>();
            if (File.Exists(filePath))
            {
                foreach (string line in File.ReadAllLines(filePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
            return values;
        }

        static void Save()
        {
            File.WriteAllLines(filePath, values.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
        }
    }
}
